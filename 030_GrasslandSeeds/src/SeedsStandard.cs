using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Grassland.Seeds
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SeedsStandardF : Activity, ISupportInitialize
    {
        /// <summary>
        /// Set before loading so a nested call returns at once.
        /// </summary>
        private bool _contentLoaded;
        private InOutArgument<object> _Target;
        private InOutArgument<List<string>> _Logs;
        private InArgument<GrasslandSeed[]> _Seeds;

        public SeedsStandardF()
        {
            // Sets the activity body; without this call the activity has no implementation to run.
            this.InitializeComponent();
        }

        /// <summary>
        /// Passed in and out so the workflow can replace the target object, not just change it.
        /// </summary>
        public InOutArgument<object> Target { get { return _Target; } set {_Target = value;} }
        public InOutArgument<List<string>> Logs { get { return _Logs; } set {_Logs = value; }}
 
        public InArgument<GrasslandSeed[]> Seeds { get { return _Seeds; } set{ _Seeds = value; }}

        /// <summary>
        /// Sets the body at most once; the flag stops the constructor and EndInit from setting it
        /// twice.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.Implementation = this.createBody;
        }

        /// <summary>
        /// The body: Logs gets a list when the caller gave none, then each seed runs ReplaceA and
        /// then ModifyA on Target.
        /// </summary>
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
                        Value = new InArgument<List<string>>(c => this.Logs.Get(c) ?? new List<string>())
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
                                        Item = new InOutArgument<object>(new ArgumentReference<object>("Target")),
                                        Logs = new InOutArgument<List<string>>(new ArgumentReference<List<string>>("Logs")),
                                        Seed = new InArgument<GrasslandSeed>(seed)
                                    },
                                    new ModifyA
                                    {
                                        Item = new InOutArgument<object>(new ArgumentReference<object>("Target")),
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

        void ISupportInitialize.BeginInit()
        {
        }

        /// <summary>
        /// XAML loading calls EndInit after setting properties, so content is loaded here too,
        /// guarded by the flag.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            this.InitializeComponent();
        }
    }


    [Serializable]
    public enum TextPlacement
    {
        [Display(Name = "Insert Before")]
        InsertBefore,

        [Display(Name = "Insert Line Before")]
        InsertLineBefore,

        [Display(Name = "Insert After")]
        InsertAfter,
        
        [Display(Name = "Insert Line After")]
        InsertLineAfter,

        [Display(Name = "Replace")]
        Replace,
    }

    public enum CalculationType
    {
        /// <summary>
        /// Mark up by exact percentage
        /// </summary>
        [Display(Name = "Mark Up by Percentage")]
        MarkUpByPercent,

        /// <summary>
        /// Mark down by exact percentage
        /// </summary>
        [Display(Name = "Mark Down by Percentage")]
        MarkDownByPercent,

        /// <summary>
        /// Mark up by exact amount
        /// </summary>
        [Display(Name = "Mark Up")]
        MarkUp,

        /// <summary>
        /// Mark down by exact amount
        /// </summary>
        [Display(Name = "Mark Down")]
        MarkDown,

        /// <summary>
        /// Use fixed value
        /// </summary>
        [Display(Name = "Fixed")]
        Fixed,
    }

    /// <summary>
    /// object that has an associated seeds
    /// </summary>
    public interface IWithSeed
    {
        GrasslandSeeds Seeds { get; }
    }

    public interface IGeneralSeedService
    {
        void Save(GenericSeed seeds);

        /// <summary>
        /// Seeds are looked up by the full type name of the object they apply to.
        /// </summary>
        GenericSeed Retrieve(string typeFullName);
    }
}
