using System;

namespace GarbeZo.Common.DocumentGeneration
{
    public static class TupleExtensions
    {
        /// <summary>
        /// Turns the named property of an object into a (name, value) report parameter, e.g.
        /// new { DateRange = x }.ToTupled("DateRange").
        /// </summary>
        public static Tuple<string, object> ToTupled(this object source, string name)
        {
            return new Tuple<string, object>(name, source.GetType().GetProperty(name).GetValue(source));
        }
    }
}
