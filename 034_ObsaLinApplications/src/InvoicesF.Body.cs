using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using Grassland.Seeds;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The body of InvoicesF, built in code as 030's SeedsStandardF (its XAML is not in the code): Logs
    /// starts as a new list, then each seed runs ReplaceA and then ModifyA on Invoice.
    /// </summary>
    public partial class InvoicesF : Activity
    {
        private void InitializeComponent()
        {
            this.Implementation = this.createBody;
        }

        private Activity createBody()
        {
            var seed = new DelegateInArgument<GrasslandSeed>("seed");
            return new Sequence
            {
                Activities =
                {
                    new Assign<List<string>>
                    {
                        To = new OutArgument<List<string>>(new ArgumentReference<List<string>>("Logs")),
                        Value = new InArgument<List<string>>(c => new List<string>())
                    },
                    new ForEach<GrasslandSeed>
                    {
                        Values = new InArgument<IEnumerable<GrasslandSeed>>(c => this.Seeds.Get(c)),
                        Body = new ActivityAction<GrasslandSeed>
                        {
                            Argument = seed,
                            Handler = new Sequence
                            {
                                Activities =
                                {
                                    new ReplaceA
                                    {
                                        Item = new InOutArgument<object>(new ArgumentReference<object>("Invoice")),
                                        Logs = new InOutArgument<List<string>>(new ArgumentReference<List<string>>("Logs")),
                                        Seed = new InArgument<GrasslandSeed>(seed)
                                    },
                                    new ModifyA
                                    {
                                        Item = new InOutArgument<object>(new ArgumentReference<object>("Invoice")),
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
}
