/*
 * Holds the schedule settings for a recurring document and the ids of the documents already
 * generated from it.
 */
using System;
using System.Collections.Generic;

namespace Grassland.Enterprise.Domain
{
    [Serializable]
    public class RecurringDocumentParameter
    {
        public DateTime NextRecurringOn { get; set; }

        public RecurringFrequency Frequency { get; set; }
        public RecurringGenerateMode GenerateMode { get; set; }


        public DateTime UntilDate { get; set; }

        /// <summary>
        /// number of times
        /// </summary>
        public int GenerateTime { get; set; }


        public int GenerateBefore { get; set; }

        public bool IsGeneratedBefore { get; set; }

        private List<int> generatedDocuments;

        public List<int> GeneratedDocuments
        {
            // The list is created on first read, so the getter never returns null, even after null
            // has been assigned through the setter.
            get { return generatedDocuments ?? (generatedDocuments = new List<int>()); }
            set { generatedDocuments = value; }
        }
    }
}
