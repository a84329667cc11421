using FileOrganizer.Common;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;

namespace FileOrganizer
{
    /// <summary>
    /// Cloud assist: the key (CloudAssist.Guid) by which api/IPValidate/CheckIP recognises this installation.
    /// </summary>
    public class CloudAssistManager
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// The stored key, made and stored on first use.
        /// </summary>
        public Guid RetrieveKey()
        {
            var settings = ConfigurationManager.Set<NorrilorConfiguration>();
            var key = settings.Get(x => x.CloudAssist.Guid);
            if (key == Guid.Empty)
            {
                key = Guid.NewGuid();
                settings.Configure(x => x.CloudAssist.Guid, key);
            }
            return key;
        }
    }
}
