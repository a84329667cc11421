/*
 * Auditable, serializable record of a sales person that holds only a name and free-text contact
 * details, with change notification requested by attribute.
 */
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [DataContract]
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public partial class SalesPerson : GrasslandAuditable
    {
        #region Spec Props
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        public string Contact
        {
            get;
            set;
        }

    #endregion
    }
}
