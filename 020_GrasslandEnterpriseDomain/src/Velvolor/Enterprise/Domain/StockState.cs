namespace Velvolor.Enterprise.Domain
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Velvolor.Domain;
    using Velvolor.Declarative;

    [DataContract()]
    [AutoDataContract()]
    [AutoNotifyPropertyChanged()]
    public partial class StockState : VelvolorAuditable
    {
        /// <summary>
        /// Name of a stock condition that transactions can reference through StockStateId.
        /// </summary>
        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string Description { get; set; }
    }
}
