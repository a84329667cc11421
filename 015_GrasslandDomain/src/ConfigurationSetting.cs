/*
 * Entity holding one named configuration value with a type label, stored in the Data context; the
 * value column holds unbounded text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using Grassland.Foundation;
using Grassland.Declarative;

namespace Grassland.Domain
{
    [DataContextNameAttribute(Name = "Data")]
    public class ConfigurationSetting:GrasslandStandardEntity
    {
        public string Name { get; set; }
        [MaxLength]
        [Column(TypeName="ntext")]
        public string Value { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Formats as name and value, e.g. "Theme: Dark".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: {1}", Name, Value);
        }
    }
}
