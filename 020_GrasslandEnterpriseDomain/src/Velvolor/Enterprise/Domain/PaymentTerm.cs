using System.ComponentModel.DataAnnotations;
using Velvolor.Declarative;
using Velvolor.Domain;

namespace Velvolor.Enterprise.Domain
{
    /// <summary>
    /// Has no data contract or change notification attributes, unlike the other entities here.
    /// </summary>
    public class PaymentTerm : VelvolorStandardEntity
    {
        public string Name { get; set; }

        [DataType(DataType.MultilineText)]
        public string Description { get; set; }
    }
}
