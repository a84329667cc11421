/*
 * Stamps audit data on an entity's Audit object with the current user from the injected
 * SecurityGuard and the local time from DateTime.Now. Unity sets SecurityGuard through the
 * Dependency attribute, and it must be present before either method runs; every auditable passed
 * in needs a non-null Audit.
 */
using Grassland.Foundation;
using System;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using Grassland.License;

namespace Grassland.Services
{
    /// <summary>
    /// Represents a grassland audit service.
    /// </summary>
    [LicenseCheck]
    public class GrasslandAuditService : IGrasslandAuditService
    {

        /// <summary>
        /// Gets or sets the security guard.
        /// </summary>
        /// <value>
        /// The security guard.
        /// </value>
        [Dependency]
        public IGrasslandAuthenticationManager SecurityGuard { get; set; }

        /// <summary>
        /// Records the audit entry.
        /// </summary>
        /// <param name="auditable">The auditable.</param>
        [LicenseKey("gAAAAIAAAAATAbnT+wgAiLmV96Wm2Nzi4XNF37iXFbC994ecySfn1NqEEe0Mz7Ti27j9OV7CcvABqXol4JNGRiwac3lBXDzc6bxP1kiSP31MOOrweKX7RyVdqAmg6ngT7XwgluB2IfRz+oBTU+AqB6E7VNx+Lx791sM4ECmjqNJM31glEJU0SmkXmxZCTfVEqs2yQu8MBKZYPttHFxBgG/xjq/euDNRj4M115Kx8RLusDlIMqx1GwxMbz+IPfdmfyjnqM+vWrT6EX3AG3aRZkgIZbAyZU+aolhFeGOmYIL4YyTTiEKd7kKlhSeNM4PeT3+EqOk+O92/KJ4p+DwJxbkNX5+ns7BXf E0wfG1cNjvVcgECYpINnD7G3pDSEd67wvkljUOsJfX7PbGZVODcuG5k7hMWBtWmGP2Ar3IXmk/nk4/itIgAfyDRJycjhkEphUaYwSkHcxuZWOVfhqqpGl2qHh+NKl3eoMyJ+paF/i5DMSwsDk/uDIBprY1aLPI6r2omrnYQMFwM=", "Oq6zoHW24KeVsFN5id4hrL==")]
        public void RecordAudit(IAuditable auditable)
        {
            // A null CreatedBy marks an entity never recorded before, so the creation fields are
            // filled once and left alone on later calls.
            if (auditable.Audit.CreatedBy == null)
            {
                auditable.Audit.CreatedBy = this.SecurityGuard.CurrentUser;
                auditable.Audit.CreatedDate = DateTime.Now;
            }
            // Updated fields are written on every call, so a first call sets both pairs; each
            // DateTime.Now is read separately, so CreatedDate and UpdatedDate can differ by a
            // tick.
            auditable.Audit.UpdatedBy = this.SecurityGuard.CurrentUser;
            auditable.Audit.UpdatedDate = DateTime.Now;
        }

        [LicenseKey("gAAAAIAAAABYEu9AbZeaJeKheJIBrQz9j6x6XjXBbPhURk+t3xTh+j6tXinhUWjX1SaQH63N8qctDsTzGPwD65mlE4c0naH4YOiTDwCb1wKgjFdGlgnSwLXFeLuEh9ya8QE/TGeAPbHT5TLxOVbhrQMkirXfHWkD5gciSWLWHrL0nJMwo22qjo0k3qLTd1LJlAacRPlveJn10LSImH5m86ZX6gjktY1ryFt/shEQ5vjxRYjWboWNI7i5hHGHVIcNVaL4RPIWKd5V8NYiccHReQEVQKZ6xqejHpFHe9nUEoGPwB0T09bNWs3QXKmJdbz5XOx/VLqMVU4SfTowjvopTSvT3T9eaVcz U4mME3pLF2FIxB3XCL245/e7PAnzNBJTcobD8GCTrZvZr990b1bbkQAoLjhqjLCCsXqCYQ1HjJuz2nZBR2h0TqMt/cK0J7S2bXsLLgNvQYuPUr8lWABQPCRBdtc9uxvI3YjXqB1+ImyBX0ZXwkzKpgauHybynHDvaEri1uAMBiU=", "rTmmZJd7vwB6zLytSVIIIV==")]
        public void Delete(IAuditable auditable)
        {
            // Only flags the audit as deleted and stamps the update fields; the entity itself is
            // not removed here and creation fields stay unchanged.
            auditable.Audit.Deleted = true;
            auditable.Audit.UpdatedBy = this.SecurityGuard.CurrentUser;
            auditable.Audit.UpdatedDate = DateTime.Now;
        }
    }
}
