/*
 * Provides the recurring-invoice panel of an invoice form. It edits a RecurringDocumentParameter
 * that holds the schedule (first date, frequency, end rule) and previews upcoming occurrence
 * dates. SetModel takes the invoice and derives EnableRecurring from its status. SavingModel later
 * writes that flag back as the invoice status and attaches the parameter object to the invoice's
 * Extension, or removes it. The schedule properties read and write straight through to the
 * parameter object, and PreviewRecurringCommand picks a generator by GenerateMode, each stepping
 * dates with getNextOccur and capping the list, while DatePlaceholder lists text tokens shown with
 * today's date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;
using System.Reflection;
using Microsoft.Practices.Prism.ViewModel;
using System.Linq.Expressions;
using Grassland.Infrastructure;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Grassland.Applications;

namespace ObsaLin.Applications
{
    public class RecurringDocumentVM : NotificationObject, IFormExtension
    {
        bool enableRecurring;

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        DelegateCommand previewRecurringCommand;

        /// <summary>
        /// Every schedule property reads and writes this object, and RetrieveParameters returns it
        /// as is, so SavingModel stores this same instance on the invoice.
        /// </summary>
        RecurringDocumentParameter Model { get; set; }

        public bool EnableRecurring
        {
            get { return enableRecurring; }
            // Switching recurring on also marks the attached invoice as a template at once;
            // switching it off leaves the status unchanged here, and SavingModel clears the
            // recurring parameters and turns a template back into an open invoice.
            set
            {
                enableRecurring = value;
                if (this.invoice != null && enableRecurring)
                {
                    this.invoice.Status = InvoiceStatus.Recurring;
                }
                RaisePropertyChanged(() => EnableRecurring);
            }
        }

        public RecurringDocumentVM()
        {
            // The defaults go into a fresh parameter object: first document tomorrow, monthly,
            // generated forever. The end date is one month and a day ahead, and here only the
            // Period preview reads it.
            Model = new RecurringDocumentParameter();
            NextRecurringOn = DateTime.Today.AddDays(1);
            GenerateMode = RecurringGenerateMode.Forever;
            UntilDate = DateTime.Today.AddMonths(1).AddDays(1);
            Frequency = RecurringFrequency.Monthly;
        }


        public DateTime NextRecurringOn
        {
            get { return Model.NextRecurringOn; }
            set { Model.NextRecurringOn = value; RaisePropertyChanged(() => NextRecurringOn); }
        }

        public RecurringFrequency Frequency
        {
            get { return Model.Frequency; }
            set { Model.Frequency = value; RaisePropertyChanged(() => Frequency); }
        }

        /// <summary>
        /// Built anew on every read by GetValueDescription over the RecurringFrequency type.
        /// </summary>
        public Dictionary<object, string> FrequencyList { get { return typeof(RecurringFrequency).GetValueDescription(); } }

        public RecurringGenerateMode GenerateMode
        {
            get { return Model.GenerateMode; }
            set { Model.GenerateMode = value; RaisePropertyChanged(() => GenerateMode); }
        }

        public DateTime UntilDate
        {
            get { return Model.UntilDate; }
            set { Model.UntilDate = value; RaisePropertyChanged(() => UntilDate); }
        }

        public int GenerateTime
        {
            get { return Model.GenerateTime; }
            set { Model.GenerateTime = value; RaisePropertyChanged(() => GenerateTime); }
        }

        public int GenerateBefore
        {
            get { return Model.GenerateBefore; }
            set { Model.GenerateBefore = value; RaisePropertyChanged(() => GenerateBefore); }
        }

        public Boolean IsGeneratedBefore
        {
            get { return Model.IsGeneratedBefore; }
            set { Model.IsGeneratedBefore = value; RaisePropertyChanged(() => IsGeneratedBefore); }
        }

        public ICommand PreviewRecurringCommand
        {
            get
            {
                return previewRecurringCommand ?? (previewRecurringCommand = new DelegateCommand(PreviewRecurring));
            }
        }

        void PreviewRecurring()
        {
            // A GenerateMode outside these three cases leaves PreviewInvoices unchanged.
            switch (GenerateMode)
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

            }
        }

        /// <summary>
        /// Each step starts from the previous result, and AddMonths clamps to the month's last day.
        /// Monthly from the 31st into a 30-day month gives the 30th, and later steps keep the 30th.
        /// A frequency not listed returns the date unchanged, and the preview loops still stop at
        /// their count caps.
        /// </summary>
        DateTime getNextOccur(DateTime date)
        {
            switch (Frequency)
            {
                case RecurringFrequency.Daily: return date.AddDays(1);
                case RecurringFrequency.Monthly: return date.AddMonths(1);
                case RecurringFrequency.Quarterly: return date.AddMonths(3);
                case RecurringFrequency.Weekly: return date.AddDays(7);
                case RecurringFrequency.Yearly: return date.AddYears(1);
            }

            return date;
        }

        void generatePeriodMode()
        {
            var occurrence = new List<DateTime>();

            var firstDoc = NextRecurringOn;
            // Dates up to UntilDate are listed, and the 30 seconds of slack let an occurrence
            // equal to UntilDate count. With UntilDate exactly one month after NextRecurringOn,
            // monthly frequency lists both dates, and the third date ends the loop.
            while (firstDoc < UntilDate.AddSeconds(30))
            {
                occurrence.Add(firstDoc);


                firstDoc = getNextOccur(firstDoc);
                // The check follows the Add, so at most six dates are listed.
                if (occurrence.Count > 5) break;
            }
            var display = occurrence.Select(x => x.ToString("d")).ToList();

            // If firstDoc is still in range, the cap stopped the loop rather than the end date, so
            // more documents would follow.
            if (firstDoc < UntilDate.AddSeconds(30)) display.Add("and more...");

            PreviewInvoices = display;
        }

        void generateTimesMode()
        {
            var occurrence = new List<DateTime>();

            var firstDoc = NextRecurringOn;
            // A GenerateTime of zero or less lists nothing and adds no suffix.
            for (int i = 0; i < GenerateTime; i++)
            {
                occurrence.Add(firstDoc);


                firstDoc = getNextOccur(firstDoc);
                // At most five dates are listed. With GenerateTime 8 the list holds five dates and
                // the check below appends "and more..."; with GenerateTime 3 it holds three dates
                // and nothing else.
                if (occurrence.Count > 4) break;
            }
            var display = occurrence.Select(x => x.ToString("d")).ToList();

            if (GenerateTime > occurrence.Count) display.Add("and more...");

            PreviewInvoices = display;
        }

        void generateForeverMode()
        {
            var occurrence = new List<DateTime>();

            var firstDoc = NextRecurringOn;
            // Forever mode has no end, so four dates are always shown, followed by the suffix.
            for (int i = 0; i < 4; i++)
            {
                occurrence.Add(firstDoc);

                firstDoc = getNextOccur(firstDoc);
            }
            var display = occurrence.Select(x => x.ToString("d")).ToList();


            display.Add("and more...");


            PreviewInvoices = display;
        }

        IEnumerable<string> previewInvoices;
        public IEnumerable<string> PreviewInvoices
        {
            get
            {
                return previewInvoices;
            }
            set
            {
                previewInvoices = value;
                RaisePropertyChanged(() => PreviewInvoices);
            }
        }

        List<Tuple<string, string>> placeholders;
        public IEnumerable<Tuple<string, string>> Placeholders
        {
            get
            {
                // Reads every DatePlaceholder property through reflection, and GetValue with a
                // null target works because they are static. Each token is paired with today's
                // date in its format, for example "@Date" with the current culture's short date.
                // The list is built once and cached, so it keeps the date of its first read.
                return placeholders ?? (placeholders = typeof(DatePlaceholder).GetProperties().Select(x => x.GetValue(null, null)).OfType<Tuple<string, string>>().Select(x => new Tuple<string, string>(x.Item1, DateTime.Today.ToString(x.Item2))).ToList());
            }
        }

        /// <summary>
        /// Null until SetModel runs, and kept so EnableRecurring can update the status at once.
        /// </summary>
        Invoice invoice;

        public RecurringDocumentParameter RetrieveParameters()
        {
            return Model;
        }

        public void SetParameters(RecurringDocumentParameter parameters)
        {
            // The schedule properties then read their values from the new object.
            this.Model = parameters;
        }

        public void ModelSaved<T>(T model)
        {
        }

        /// <summary>
        /// The model must be an Invoice, because for anything else the as-casts yield null and the
        /// member access throws NullReferenceException.
        /// </summary>
        public void SavingModel<T>(T model)
        {
            // With recurring on, the invoice becomes a template carrying this schedule. With it
            // off, a template reverts to Open while other statuses are kept, and the schedule is
            // detached.
            if (this.EnableRecurring)
            {
                (model as Invoice).Status = InvoiceStatus.Recurring;

                (model as Invoice).Extension.Recurring = RetrieveParameters();
            }
            else
            {
                if ((model as Invoice).Status == InvoiceStatus.Recurring)
                    (model as Invoice).Status = InvoiceStatus.Open;
                (model as Invoice).Extension.Recurring = null;
            }
        }

        public void SetModel<T>(T model)
        {
            this.invoice = model as Invoice;
            // The same Invoice precondition applies. invoice is assigned first so the
            // EnableRecurring setter sees it, and for a Recurring invoice it rewrites the same
            // status.
            this.EnableRecurring = (model as Invoice).Status == InvoiceStatus.Recurring;
        }

        public string ViewName
        {
            get { return "Recurring Invoice"; }
        }
    }

    /// <summary>
    /// Each property pairs a token with a .NET date format string. Placeholders finds them by
    /// reflection, so any further public static property returning Tuple&lt;string, string&gt; is
    /// listed as well.
    /// </summary>
    public static class DatePlaceholder
    {
        public static Tuple<string, string> Month
        {
            get
            {
                return new Tuple<string, string>("@Month", "MMMM");
            }
        }

        public static Tuple<string, string> MonthYear
        {
            get
            {
                return new Tuple<string, string>("@MonthYear", "MMMM yyyy");
            }
        }

        public static Tuple<string, string> Date
        {
            get
            {
                return new Tuple<string, string>("@Date", "d");
            }
        }

        public static Tuple<string, string> DayDate
        {
            get
            {
                return new Tuple<string, string>("@DayDate", "D");
            }
        }

        public static Tuple<string, string> ShortDate
        {
            get
            {
                // A lone "m" is the standard month/day pattern, not minutes.
                return new Tuple<string, string>("@ShortDate", "m");
            }
        }
    }
}
