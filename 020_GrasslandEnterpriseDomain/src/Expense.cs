using Grassland.Domain;
using System;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain
{
    public class Expense : GrasslandAuditable
    {
        public DateTime SpendOn { get; set; }

        /// <summary>
        /// The multiline data type is a display hint for editors; it does not limit or validate the
        /// text.
        /// </summary>
        [DataType(DataType.MultilineText)]
        public string Description { get; set; }

        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        public decimal Amount { get; set; }
    }
}
