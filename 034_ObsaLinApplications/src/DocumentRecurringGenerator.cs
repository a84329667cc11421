/*
 * Works out the dates on which a recurring invoice is still due to be generated, up to a target
 * date. Generates reads the invoice's "Recurring" parameters from its dynamic data, fixes the
 * target date, and then dispatches on the generate mode. Each mode walks occurrence dates from
 * NextRecurringOn using getNextOccur, skips as many leading occurrences as GeneratedDocuments
 * already holds, and records the rest through processResult. The working state lives in fields
 * that Generates sets, so the mode methods are valid only during a call to it, and each call
 * starts a fresh result list.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications
{
    public class DocumentRecurringGenerator
    {
        public RecurringDocumentParameter Parameters { get; set; }
        DateTime targetDate { get; set; }
        Invoice mold { get; set; }

        List<DateTime> GeneratedInvoices { get; set; }

        public IEnumerable<DateTime> Generates(Invoice model)
        {
            // preprocessing
            mold = EntityCloner.Clone(model);
            Parameters = GrasslandDynamicHelper.GetProperty<RecurringDocumentParameter>(model.Dynamic, "Recurring");
            // Only an IsGeneratedBefore of true moves the target ahead by GenerateBefore days;
            // otherwise the target is today at midnight.
            targetDate = Parameters.IsGeneratedBefore == true ? DateTime.Today.AddDays(Parameters.GenerateBefore) : DateTime.Today;
            GeneratedInvoices = new List<DateTime>();

            switch (Parameters.GenerateMode)
            {
                case RecurringGenerateMode.Period:
                    generatePeriodMode();
                    break;
                case RecurringGenerateMode.Times:
                    generateTimesMode();
                    break;
                case RecurringGenerateMode.Forever:
                    generateForeverMode();
                    break;
                // An unrecognised mode leaves the returned list empty.
                default:
                    break;
            }

            return GeneratedInvoices;
        }

        private DateTime getNextOccur(DateTime date)
        {
            switch (Parameters.Frequency)
            {
                case RecurringFrequency.Daily: // Daily
                    return date.AddDays(1);
                case RecurringFrequency.Monthly: // Monthly
                    return date.AddMonths(1);
                case RecurringFrequency.Quarterly: // Quarterly
                    return date.AddMonths(3);
                case RecurringFrequency.Weekly: // Weekly
                    return date.AddDays(7);
                case RecurringFrequency.Yearly: // Yearly
                    return date.AddYears(1);
                default:
                    return date;
            }
        }

        private void generatePeriodMode()
        {
            var nextReocurOn = Parameters.NextRecurringOn;
            var position = 0;
            // The 30-second margin lets an occurrence at exactly UntilDate or at exactly the
            // target date still count, so monthly occurrences that start two months before the
            // target visit three dates.
            while (nextReocurOn < Parameters.UntilDate.AddSeconds(30) && nextReocurOn < targetDate.AddSeconds(30))
            {
                position++;
                // position counts occurrences from NextRecurringOn, so the first
                // GeneratedDocuments.Count of them are treated as already produced; with 2
                // generated and 3 occurrences in range, only the third is added.
                if (position > Parameters.GeneratedDocuments.Count)
                {
                    processResult(mold, nextReocurOn);
                }
                nextReocurOn = getNextOccur(nextReocurOn);
            }
        }

        private void generateTimesMode()
        {
            var nextReocurOn = Parameters.NextRecurringOn;
            for (int i = 0; i < Parameters.GenerateTime; i++)
            {
                // This mode stops at GenerateTime occurrences, or at the first occurrence later
                // than 30 seconds before the target, so an occurrence exactly at the target date
                // is left out here, while the other two modes include it.
                if (nextReocurOn > targetDate.AddSeconds(-30)) return;
                if (i + 1 > Parameters.GeneratedDocuments.Count)
                {
                    processResult(mold, nextReocurOn);
                }
                nextReocurOn = getNextOccur(nextReocurOn);
            }
        }

        private void generateForeverMode()
        {
            var nextReocurOn = Parameters.NextRecurringOn;
            var position = 0;
            // Bounded only by the target date, with no UntilDate and no count.
            while (nextReocurOn < targetDate.AddSeconds(30))
            {
                position++;
                if (position > Parameters.GeneratedDocuments.Count)
                {
                    processResult(mold, nextReocurOn);
                }
                nextReocurOn = getNextOccur(nextReocurOn);
            }
        }


        /// <summary>
        /// Records the occurrence date, so Generates returns dates rather than invoices.
        /// </summary>
        void processResult(Invoice mold, DateTime date)
        {
            GeneratedInvoices.Add(date);
        }
    }
}
