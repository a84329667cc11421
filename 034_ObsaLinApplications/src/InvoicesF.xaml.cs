/*
 * Declares the arguments of a workflow activity defined in XAML: it takes seeds and a subject,
 * passes an invoice both in and out, and returns log lines.
 */
using System.Activities;
using System.Collections.Generic;
using Grassland.Seeds;

namespace ObsaLin.Applications
{
    public partial class InvoicesF
    {
        public OutArgument<List<string>> Logs { get; set; }
        public InArgument<GrasslandSeed[]> Seeds { get; set; }
        public InArgument<object> Subject { get; set; }
        public InOutArgument<object> Invoice { get; set; }

        public InvoicesF()
        {
            InitializeComponent();
        }
    }
}
