/*
 * Supplies one workflow body to six seed activities, which differ only in the name of the argument
 * the seeds act on. Each InitializeComponent hands the shared builder that name and a reader of
 * its own Seeds argument. Arguments are referenced by name, so each activity must declare Logs,
 * Seeds and its target with matching names and types. InvoiceF declares these arguments in code.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Seeds;

namespace ObsaLin.Seeds
{
    /// <summary>
    /// The bodies of the CRM_*.xaml workflows, built in code as 030's SeedsStandardF: Logs starts as
    /// a new list, then each seed runs ReplaceA and then ModifyA on the target argument.
    /// </summary>
    public static class CRMSeedBody
    {
        /// <summary>
        /// seeds is evaluated once, when ForEach reads its Values, not once per iteration; an empty
        /// sequence runs no seed and leaves Logs as the empty list.
        /// </summary>
        public static Activity Create(string target, System.Func<ActivityContext, IEnumerable<GrasslandSeed>> seeds)
        {
            var seed = new DelegateInArgument<GrasslandSeed>("seed");
            return new Sequence
            {
                Activities =
                {
                    new Assign<List<string>>
                    {
                        // Logs is reset before the loop on every run, so entries from an earlier
                        // run never carry over, and every seed's two activities share this one
                        // list.
                        To = new OutArgument<List<string>>(new ArgumentReference<List<string>>("Logs")),
                        Value = new InArgument<List<string>>(c => new List<string>())
                    },
                    new ForEach<GrasslandSeed>
                    {
                        Values = new InArgument<IEnumerable<GrasslandSeed>>(seeds),
                        Body = new ActivityAction<GrasslandSeed>
                        {
                            Argument = seed,
                            Handler = new Sequence
                            {
                                Activities =
                                {
                                    new ReplaceA
                                    {
                                        // The target is passed in-out, so if ReplaceA swaps the
                                        // object, ModifyA and every later seed work on the
                                        // replacement.
                                        Item = new InOutArgument<object>(new ArgumentReference<object>(target)),
                                        Logs = new InOutArgument<List<string>>(new ArgumentReference<List<string>>("Logs")),
                                        Seed = new InArgument<GrasslandSeed>(seed)
                                    },
                                    new ModifyA
                                    {
                                        Item = new InOutArgument<object>(new ArgumentReference<object>(target)),
                                        Logs = new InOutArgument<List<string>>(new ArgumentReference<List<string>>("Logs")),
                                        Seed = new InArgument<GrasslandSeed>(seed)
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }
    }

    public partial class CustomerInvoicesF
    {
        /// <summary>
        /// Implementation is a factory: the body is built when the runtime asks for it, and the
        /// lambda reads Seeds only while the workflow runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("Invoice", c => this.Seeds.Get(c));
        }
    }

    public partial class CustomerQuotationsF
    {
        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("Quotation", c => this.Seeds.Get(c));
        }
    }

    public partial class CustomerProductInvoiceLinesF
    {
        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("InvoiceLine", c => this.Seeds.Get(c));
        }
    }

    public partial class CustomerProductQuotationLinesF
    {
        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("QuotationLine", c => this.Seeds.Get(c));
        }
    }

    public partial class ProductCustomer
    {
        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("Customer", c => this.Seeds.Get(c));
        }
    }

    /// <summary>
    /// The invoice's own seeds: its arguments stood in its XAML half too.
    /// </summary>
    public partial class InvoiceF
    {
        /// <summary>
        /// Invoice is the target the body resolves by name, Seeds is the loop source and Logs is
        /// the list it resets.
        /// </summary>
        public InOutArgument<Invoice> Invoice { get; set; }

        public InArgument<GrasslandSeed[]> Seeds { get; set; }

        public OutArgument<List<string>> Logs { get; set; }

        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("Invoice", c => this.Seeds.Get(c));
        }
    }
}
