/*
 * Hands out serial numbers one at a time from a running counter. The constructor takes the counter
 * from the latest SerialNumber record and the format string from configuration, using its
 * arguments because the injected properties are not yet set at that point. Each Generate call
 * advances the counter past numbers whose formatted text is already in the caller's list or in
 * stock serials, and Save writes the counter to the InternalSimpleSerial setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Common;

namespace Grassland.Enterprise.Applications
{
    public class SerialGenerator
    {
        [Dependency]
        public IServiceBase<ConfigurationSetting> ConfigurationSettings { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IServiceBase<StockSerial> StockSerials { get; set; }
        [Dependency]
        public IServiceBase<SerialNumber> SerialNumbers { get; set; }

        /// <summary>
        /// Last number handed out. It is 0 when no SerialNumber record exists, so the first
        /// Generate tries 1.
        /// </summary>
        int serial;
        string format;
        public SerialGenerator(IConfigurationManager configurationManager, IServiceBase<ConfigurationSetting> configurationSettings, IServiceBase<SerialNumber> serialNumbers)
        {
            var number = serialNumbers.GetItem(string.Empty);
            if (number != null)
            {
                this.serial = number.LatestSerialNumber;
            }
            this.format = configurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.Serial.Format);
        }

        public string Generate(List<string> currentSerials)
        {
            // continue jumps to the while test with markRequired false, so the next number is
            // tried. The loop ends only on text found in neither list nor stock. For example, with
            // counter 10, "11" in currentSerials and "12" in stock, the call returns 13 and the
            // counter becomes 13.
            var currentSerial = serial;
            var markRequired = false;
            do
            {
                currentSerial++;
                if (currentSerials.Contains(string.Format(format, currentSerial, DateTime.Now)))
                {
                    markRequired = false;
                    continue;
                }
                var serials = StockSerials.GetCollection(string.Format("it.Serial = '{0}'", string.Format(format, currentSerial, DateTime.Now).Replace("'", "''")));
                markRequired = serials.Count() == 0;
            }
            while (markRequired == false);
            serial = currentSerial;
            // The result is formatted again with a fresh DateTime.Now.
            return string.Format(format, serial, DateTime.Now);
        }

        public void Save()
        {
            // If no setting row with this name exists, nothing is saved.
            var setting = ConfigurationSettings.GetCollection("it.Name = 'EnterpriseConfiguration.Serial.InternalSimpleSerial'").FirstOrDefault();
            if (setting != null)
            {
                setting.Value = serial.ToString();
                this.ConfigurationSettings.Submit(setting);
            }
        }
    }
}
