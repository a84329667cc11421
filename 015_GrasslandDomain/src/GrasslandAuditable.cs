/*
 * Base entity that carries a GrasslandAudit, created in the constructor so a new instance never
 * starts without one, and exposes it through IAuditable as IAudit.
 */
using System;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
    [DataContract, Serializable]
    public class GrasslandAuditable : GrasslandStandardEntity, IAuditable
    {
        public GrasslandAuditable()
        {
            Audit = new GrasslandAudit();
        }
        [DataMember]
        public GrasslandAudit Audit { get; set; }
        IAudit IAuditable.Audit
        {
            get
            {
                return this.Audit;
            }
        }
    }
}
