/*
 * Defines the configuration shape read through the class marked GrasslandConfigurations: a root
 * object holds one synchronization section, and that section holds shared settings plus one
 * SynchronizationItem for each kind of record, each with its own switches and last sync time.
 */
using Grassland.Declarative;
using System;

namespace BusinessAPIExtension
{
    [GrasslandConfigurations]
    public class BusinessAPIConfiguration
    {
        public SynchronizationConfiguration Synchronization { get; set; }
    }

    public class SynchronizationConfiguration
    {
        public bool Enable { get; set; }

        /// <summary>
        /// If no value is configured, SynchronizeInterval takes the default given here, 1.
        /// </summary>
        [DefaultConfiguration("1")]
        public int SynchronizeInterval { get; set; }
        public string InvoiceDocumentInitial { get; set; }
        public string CashBillDocumentInitial { get; set; }
        public int BranchIdentifier { get; set; }
        public string ServerAddress { get; set; }
        public SynchronizationItem Product { get; set; }
        public SynchronizationItem Stock { get; set; }
        public SynchronizationItem Invoice { get; set; }
        public SynchronizationItem CashBill { get; set; }
        public SynchronizationItem SalesBill { get; set; }
        public SynchronizationItem Customer { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// One of these is held for each kind of record above, so each kind keeps its own enable and
    /// direction switches.
    /// </summary>
    public class SynchronizationItem
    {
        public bool Enable { get; set; }
        public bool SyncToServer { get; set; }
        public bool SyncToClient { get; set; }
        /// <summary>
        /// The annotation marks LastSyncTime as a date and time value for code that reads data
        /// annotations.
        /// </summary>
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.DateTime)]
        public DateTime LastSyncTime { get; set; }
    }
}
