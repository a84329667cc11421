/*
 * Describes an extension by a pair of types exposed as Payload; the generic subclass returns its
 * two type arguments in order. ShowActionWindow and CloseActionWindow are settable callbacks.
 */
using System;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    public abstract class LineExtension
    {
        public abstract Tuple<Type, Type> Payload { get; }

        public Action<object> ShowActionWindow{ get; set; }

        public Action CloseActionWindow{ get; set; }
    }

    public class LineExtension<TPayloadV, TPayloadVM> : LineExtension
    {
        public override Tuple<Type, Type> Payload
        {
            get { return new Tuple<Type, Type>(typeof(TPayloadV), typeof(TPayloadVM)); }
        }
    }
}
