using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Business.FNB.Domains
{
    /// <summary>
    /// A table of a layout: its number and name, its place on the plan in pixels, whether it is
    /// hidden or out of use, and the payload sent to the booking system.
    /// </summary>
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContextName(Name = "FNBData")]
    public class OrderPoint : GrasslandStandardEntity
    {
        public int LayoutId { get; set; }

        public int Number { get; set; }

        public string Name { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public bool Hide { get; set; }

        public bool NonFunctional { get; set; }

        public string Payload { get; set; }
    }
}
