/*
 * Backs a settings screen that edits how tax and charge lines are computed. It turns the user's
 * choices into a TaxChargeSettings list of named formula components and previews them on generated
 * sample invoice lines. RetrieveAndProcessCurrentTaxSettings loads saved settings into editable
 * state: two fixed StandardRates slots for single- and two-tier structures, deco flags for
 * subtotal, rounding and grand total, or a free list of ComplexTaxCharges for multi-tier. Every
 * assignment of TaxStructure, and the UpdateSettingsCommand, runs UpdateSettings. It rebuilds
 * CurrentSettings through one translate method per structure and pushes the result into
 * SampleProcessor so Summary recomputes.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using System;
using System.Windows.Input;
using Grassland.Foundation;
using Grassland.Infrastructure;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Grassland.Enterprise.Applications;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace ObsaLin.Applications
{
    public class TaxChargeSettingsVM : NotificationObject
    {
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Created with two entries in RetrieveAndProcessCurrentTaxSettings and null until that
        /// method runs, so the tier translators, which index it directly, need that call first.
        /// </summary>
        public List<TaxChargeStandardEditVM> StandardRates { get; set; }

        /// <summary>
        /// Starts as a single blank row; translateComplexSettings treats that exact shape, one item
        /// with no VariableName, as untouched and replaces it with a copy of CurrentSettings.
        /// </summary>
        private ObservableCollection<TaxChargeComplexEditVM> complexTaxCharges;
        public ObservableCollection<TaxChargeComplexEditVM> ComplexTaxCharges
        {
            get { return complexTaxCharges; }
            set
            {
                complexTaxCharges = value;
                this.RaisePropertyChanged(() => this.ComplexTaxCharges);
            }
        }

        public SummaryVM Summary { get; set; }
        public SampleLines SampleLines { get; set; }

        /// <summary>
        /// Becomes Summary.SummaryProcessor.TaxChargeProcessor in
        /// RetrieveAndProcessCurrentTaxSettings, so from then on each SetSettings call here changes
        /// what the summary computes.
        /// </summary>
        public GrasslandTaxChargeProcessor SampleProcessor = new GrasslandTaxChargeProcessor();

        /// <summary>
        /// Sets up the preview before any settings load. The sample lines are generated before the
        /// summary update that reads them. A currency is assigned so that UpdateSettings later
        /// passes its Summary.Currency check. TaxStructure is not set here, so no translation runs
        /// yet.
        /// </summary>
        public TaxChargeSettingsVM(SummaryVM summary, IConfigurationManager configurationManager)
        {
            Summary = summary;
            TaxChargeDecoSetting = new TaxChargeDecoSettingVM();

            ComplexTaxCharges = new ObservableCollection<TaxChargeComplexEditVM>()
            {
                new TaxChargeComplexEditVM()
            };

            this.SampleLines = new SampleLines();
            SampleLines.GenerateSample();
            this.ConfigurationManager = configurationManager;

            Summary.Currency = new GrasslandCurrency();
            Summary.UpdateSummary(SampleLines.Model.InvoiceLines);
            Summary.TaxTableSelection = null;
        }

        public TaxChargeSettings CurrentSettings { get; set; }

        public TaxChargeDecoSettingVM TaxChargeDecoSetting { get; set; }

        private string taxTableName;
        public string TaxTableName
        {
            get { return taxTableName; }
            set
            {
                taxTableName = value;
                this.RaisePropertyChanged(() => this.TaxTableName);
            }
        }

        [Display(Name = "Tax Rate or Structure Changed")]
        public bool TaxRateStructureChanged { get; set; }
        #region Standard
        /// <summary>
        /// Assigning TaxStructure runs UpdateSettings against the default rates and replaces
        /// CurrentSettings, so the loaded settings are assigned only afterwards and then handed to
        /// SampleProcessor. The later edits to StandardRates and the deco flags trigger no
        /// UpdateSettings, so CurrentSettings stays as loaded until the structure or a command
        /// changes it.
        /// </summary>
        public void RetrieveAndProcessCurrentTaxSettings(TaxStructure taxStructure, 
            TaxChargeSettings taxChargeSettings)
        {
            // Defaults that the loaded tier settings may overwrite; index 0 and 1 are fixed slots
            // read by the tier translators.
            StandardRates = new List<TaxChargeStandardEditVM>
            {
                new TaxChargeStandardEditVM
                {
                    Name = "Service Tax",
                    Rate = 0.10,
                    ShortName = "SVC @10%"
                },
                new TaxChargeStandardEditVM
                {
                    Name = "Government Service Tax",
                    Rate = 0.06,
                    ShortName = "GST @6%"
                }
            };

            TaxStructure = taxStructure;

            CurrentSettings = taxChargeSettings;
            Summary.SummaryProcessor.TaxChargeProcessor = this.SampleProcessor;

            SampleProcessor.SetSettings(CurrentSettings);

            // With nothing saved, the structure falls back to NoTaxCharge, whose setter rebuilds
            // CurrentSettings from the current deco flags and replaces the null or empty input.
            if (CurrentSettings == null || CurrentSettings.TaxComponents.Count == 0)
            {
                TaxStructure = TaxStructure.NoTaxCharge;
                return;
            }

            // Parameter and property hold the same value here, because TaxStructure was assigned
            // from the parameter above.
            if (taxStructure == TaxStructure.NoTaxCharge || TaxStructure == TaxStructure.SingleTier || TaxStructure == TaxStructure.TwoTier)
            {
                if (TaxStructure == TaxStructure.SingleTier || TaxStructure == TaxStructure.TwoTier)
                {
                    // Reads the rate back from formula text in the shape translateTier1 writes,
                    // e.g. "SUM * 0.06" yields the group "0.06" and an upperRate of 0.06. A TIER1
                    // component must exist or First throws, and the formula must hold "* "
                    // followed by a number, or converting the empty group throws.
                    Match rateMatch = Regex.Match(CurrentSettings.TaxComponents.First(x=>x.VariableName == "TIER1").Formula, @"\* (?<rate>(\d+(\.\d+)?))");
                    double upperRate = 0;
                    if (rateMatch != null && rateMatch.Groups != null)
                    {
                        upperRate = Convert.ToDouble(rateMatch.Groups["rate"].ToString());
                    }

                    // A single-tier rate lives in slot 1, the slot translateTier1 reads; slot 0
                    // keeps its default.
                    StandardRates[1].Name = CurrentSettings.TaxComponents.First(x => x.VariableName == "TIER1").Name;
                    StandardRates[1].Rate = upperRate;
                    StandardRates[1].ShortName = CurrentSettings.TaxComponents.First(x => x.VariableName == "TIER1").ShortName;

                    if (TaxStructure == TaxStructure.TwoTier && CurrentSettings.TaxComponents.Count > 1)
                    {
                        // Same extraction for the TIER2 formula, e.g. "(SUM + TIER1) * 0.06" gives
                        // 0.06; the pattern's leading space matches the space before the asterisk.
                        Match rateUpperMatch = Regex.Match(CurrentSettings.TaxComponents.First(x => x.VariableName == "TIER2").Formula, @" \* (?<rate>(\d+(\.\d+)?))");
                        double lowerRate = 0;
                        if (rateUpperMatch != null && rateUpperMatch.Groups != null)
                        {
                            lowerRate = Convert.ToDouble(rateUpperMatch.Groups["rate"].ToString());
                        }

                        // translateTier2 turns index 0 back into TIER1 and index 1 into TIER2.
                        StandardRates[0].Name = StandardRates[1].Name;
                        StandardRates[0].Rate = upperRate;
                        StandardRates[0].ShortName = StandardRates[1].ShortName;
                        StandardRates[1].Name = CurrentSettings.TaxComponents.First(x => x.VariableName == "TIER2").Name;
                        StandardRates[1].Rate = lowerRate;
                        StandardRates[1].ShortName = CurrentSettings.TaxComponents.First(x => x.VariableName == "TIER2").ShortName;
                    }
                }

                // Each deco flag is recovered from whether its component exists, and these flags
                // decide what processTaxChargeDecoItems regenerates on the next UpdateSettings.
                TaxChargeDecoSetting.WithSubtotal = CurrentSettings.TaxComponents.Any(x => x.VariableName == "SUBTOTAL");
                if (TaxChargeDecoSetting.WithSubtotal)
                {
                    TaxChargeDecoSetting.SubtotalName = CurrentSettings.TaxComponents.First(x=>x.VariableName == "SUBTOTAL").ShortName;
                }

                TaxChargeDecoSetting.WithRounding = CurrentSettings.TaxComponents.Any(x => x.VariableName == "RND");
                if (TaxChargeDecoSetting.WithRounding)
                {
                    TaxChargeDecoSetting.RoundingName = CurrentSettings.TaxComponents.First(x=>x.VariableName == "RND").ShortName;
                    // Only the rounding style is recovered, from whether the formula calls
                    // FIVESEN; any other rounding formula is read as Normal.
                    TaxChargeDecoSetting.RoundingType = CurrentSettings.TaxComponents.First(x => x.VariableName == "RND").Formula
                        .Contains("FIVESEN") ? RoundingType.FiveSen : RoundingType.Normal;
                }

                TaxChargeDecoSetting.WithGrandTotal = CurrentSettings.TaxComponents.Any(x => x.VariableName == "GTOTAL");
                if (TaxChargeDecoSetting.WithGrandTotal)
                {
                    TaxChargeDecoSetting.GrandTotalName = CurrentSettings.TaxComponents.First(x => x.VariableName == "GTOTAL").ShortName;
                }

                return;

            } else
            {
                //Complex
                this.ComplexTaxCharges = new ObservableCollection<TaxChargeComplexEditVM>(CurrentSettings.TaxComponents
                    .Select(x => new TaxChargeComplexEditVM
                    {
                        Name = x.Name,
                        ShortName = x.ShortName,
                        ShortCode = x.ShortCode,
                        Formula = x.Formula,
                        VariableName = x.VariableName,
                        Description = x.Description,
                        Final = x.Grand,
                        ManualInput = x.ManualInput,
                        InputVariable = x.InputVariable,
                        InputDescription = x.InputDescription,
                        ShowOnlyIfHasValue = x.ShowOnlyIfHasValue
                    }).ToList());
                // Reached for MultiTier: the copy above maps each saved component one-to-one into
                // an editable row, Grand becoming Final, and CurrentSettings stays as loaded.
                this.RaisePropertyChanged(() => this.ComplexTaxCharges);
            }
        }
        #endregion

        /// <summary>
        /// Built again on each read from the TaxStructure enum type through the GetValueDescription
        /// extension.
        /// </summary>
        public Dictionary<object, String> TaxStructureList
        {
            get
            {
                return typeof(TaxStructure).GetValueDescription();
            }
        }

        private TaxStructure taxStructure;
        public TaxStructure TaxStructure
        {
            get
            {
                return taxStructure;
            }
            // Rebuilds CurrentSettings on every assignment, even of the same value, because
            // UpdateSettings runs unconditionally after the notification.
            set
            {
                taxStructure = value;
                this.RaisePropertyChanged(() => this.TaxStructure);

                UpdateSettings();
            }
        }

        private string error;
        public string Error
        {
            get { return error; }
            // HasError is derived from Error, so its change is raised here as well.
            set
            {
                error = value;
                this.RaisePropertyChanged(() => this.Error);
                this.RaisePropertyChanged(() => this.HasError);
            }
        }

        public bool HasError
        {
            get { return !String.IsNullOrEmpty(Error); }
        }

        private DelegateCommand updateSettingsCommand;

        public ICommand UpdateSettingsCommand
        {
            get
            {
                // Created lazily once; CanUpdateSettings always allows it.
                return updateSettingsCommand ?? (updateSettingsCommand = new DelegateCommand(this.UpdateSettings, this.CanUpdateSettings));
            }
        }

        /// <summary>
        /// Translates the editor state for the current structure into a new CurrentSettings, then
        /// feeds it to SampleProcessor and refreshes the summary from the sample lines. Only that
        /// second stage is inside the try, so its failures land in Error, while an exception from a
        /// translator reaches the caller.
        /// </summary>
        public void UpdateSettings()
        {
            switch (TaxStructure)
            {
                case TaxStructure.NoTaxCharge:
                    CurrentSettings = translateNoTax();
                    // NoTaxCharge also pushes its settings here, before and regardless of the
                    // currency check below.
                    SampleProcessor.SetSettings(CurrentSettings);
                    break;
                case TaxStructure.SingleTier:
                    CurrentSettings = translateTier1();
                    break;
                case TaxStructure.TwoTier:
                    CurrentSettings = translateTier2();
                    break;
                case TaxStructure.MultiTier:
                    CurrentSettings = translateComplexSettings();
                    break;
            }

            try
            {
                // Cleared first so a successful rebuild removes a message left by an earlier
                // failure.
                Error = String.Empty;
                // The preview refreshes only while a currency is set; the constructor assigns one.
                if (Summary.Currency != null)
                {
                    SampleProcessor.SetSettings(CurrentSettings);
                    Summary.UpdateSummary(this.SampleLines.Model.InvoiceLines);
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
        }

        private bool CanUpdateSettings()
        {
            return true;
        }

        /// <summary>
        /// Adds optional decoration components around the tier components, whose formulas refer to
        /// the others by VariableName. Order counts: subtotal goes first so the later steps can
        /// drop it from their sums, and rounding is appended before the grand total so the total
        /// includes it.
        /// </summary>
        private void processTaxChargeDecoItems(TaxChargeSettings settings)
        {
            if (TaxChargeDecoSetting.WithSubtotal)
            {
                TaxChargeSetting subtotal = new TaxChargeSetting
                {
                    Name = "Subtotal",
                    ShortName = TaxChargeDecoSetting.SubtotalName,
                    Formula = "SUM",
                    VariableName = "SUBTOTAL",
                };

                // Index 0 puts it ahead of the tiers; its formula is the bare SUM.
                settings.TaxComponents.Insert(0, subtotal);
            }

            if (TaxChargeDecoSetting.WithRounding)
            {
                // Example with subtotal and two tiers: [SUBTOTAL, TIER1, TIER2] becomes [TIER1,
                // TIER2, SUM], giving "ROUND(TIER1 + TIER2 + SUM, 2) - (TIER1 + TIER2 + SUM)" when
                // NearestDecimal is 2, the amount that moves the total to its rounded value.
                List<string> formulaElements = settings.TaxComponents.Select(x => x.VariableName).ToList();
                formulaElements.Remove("SUBTOTAL");
                formulaElements.Add("SUM");

                TaxChargeSetting rounding = new TaxChargeSetting
                {
                    Name = "Rounding",
                    ShortName = TaxChargeDecoSetting.RoundingName,
                    Formula = String.Format("ROUND({1}, {0}) - ({1})", TaxChargeDecoSetting.NearestDecimal, String.Join(" + ", formulaElements)),
                    VariableName = "RND"
                };

                if (TaxChargeDecoSetting.RoundingType == RoundingType.FiveSen)
                {
                    // Replaces the ROUND formula; the same example becomes "FIVESEN(TIER1 + TIER2
                    // + SUM) - (TIER1 + TIER2 + SUM)", and that FIVESEN text is what
                    // RetrieveAndProcessCurrentTaxSettings detects when loading.
                    rounding.Formula = String.Format("FIVESEN({0}) - ({0})", String.Join(" + ", formulaElements));
                }

                settings.TaxComponents.Add(rounding);
            }

            if (TaxChargeDecoSetting.WithGrandTotal)
            {
                // Read after rounding was appended, so the same example sums "TIER1 + TIER2 + RND
                // + SUM".
                List<string> formulaElements = settings.TaxComponents.Select(x => x.VariableName).ToList();
                formulaElements.Remove("SUBTOTAL");
                formulaElements.Add("SUM");

                TaxChargeSetting grandTotal = new TaxChargeSetting
                {
                    Name = "Grand Total",
                    ShortName = TaxChargeDecoSetting.GrandTotalName,
                    Formula = String.Join(" + ", formulaElements),
                    VariableName = "GTOTAL"
                };

                settings.TaxComponents.Add(grandTotal);
            }
        }

        private TaxChargeSettings translateNoTax()
        {
            // Receives only deco components, so with rounding on, the rounding formula sums just
            // SUM, e.g. "ROUND(SUM, 2) - (SUM)".
            TaxChargeSettings noTaxSettings = new TaxChargeSettings();
            processTaxChargeDecoItems(noTaxSettings);

            return noTaxSettings;
        }

        private TaxChargeSettings translateTier1()
        {
            // Reads slot 1 only, where RetrieveAndProcessCurrentTaxSettings puts a single-tier
            // rate, and writes the rate after "SUM * ", the shape the loader's regex reads back.
            TaxChargeSetting tier1Settings = new TaxChargeSetting
            {
                Name = StandardRates[1].Name,
                ShortName = StandardRates[1].ShortName,
                Formula = String.Format("SUM * {0}", StandardRates[1].Rate),
                VariableName = "TIER1"
            };

            TaxChargeSettings tier1 = new TaxChargeSettings
            {
                TaxComponents = new List<TaxChargeSetting>() { tier1Settings }
            };

            processTaxChargeDecoItems(tier1);

            return tier1;
        }

        private TaxChargeSettings translateTier2()
        {
            TaxChargeSetting tier1Settings = new TaxChargeSetting
            {
                Name = StandardRates[0].Name,
                ShortName = StandardRates[0].ShortName,
                Formula = String.Format("SUM * {0}", StandardRates[0].Rate),
                VariableName = "TIER1"
            };

            // TIER2 compounds on TIER1: if SUM evaluates to 100 with rates 0.10 and 0.06, TIER1 is
            // 10 and TIER2 is (100 + 10) * 0.06 = 6.6.
            TaxChargeSetting tier2Settings = new TaxChargeSetting
            {
                Name = StandardRates[1].Name,
                ShortName = StandardRates[1].ShortName,
                Formula = String.Format("(SUM + TIER1) * {0}", StandardRates[1].Rate),
                VariableName = "TIER2"
            };

            var tier2 = new TaxChargeSettings
            {
                TaxComponents = new List<TaxChargeSetting>() { tier1Settings, tier2Settings }
            };

            processTaxChargeDecoItems(tier2);

            return tier2;
        }

        private TaxChargeSettings translateComplexSettings()
        {
            // Seeds the editor from CurrentSettings only while it still holds the single blank row
            // from the constructor. Switching to MultiTier then starts from whatever the previous
            // structure produced, deco components included. Once a row has a VariableName, user
            // edits are kept.
            if (CurrentSettings != null && StandardRates.Any() && ComplexTaxCharges.Count == 1 && 
                String.IsNullOrEmpty(ComplexTaxCharges[0].VariableName))
            {
                //Copy from current
                this.ComplexTaxCharges = new ObservableCollection<TaxChargeComplexEditVM>(CurrentSettings.TaxComponents
                    .Select(x => new TaxChargeComplexEditVM
                    {
                        Name = x.Name,
                        ShortName = x.ShortName,
                        ShortCode = x.ShortCode,
                        Formula = x.Formula,
                        VariableName = x.VariableName,
                        Description = x.Description,
                        Final = x.Grand,
                        ManualInput = x.ManualInput,
                        InputVariable = x.InputVariable,
                        InputDescription = x.InputDescription,
                        ShowOnlyIfHasValue = x.ShowOnlyIfHasValue
                    }).ToList());
            }

            // Maps each row back to a component in list order, Final becoming Grand; no deco
            // components are added for this structure, so any subtotal, rounding or total must be
            // rows in the list.
            List<TaxChargeSetting> complexSettings = this.ComplexTaxCharges.Select(
                x => new TaxChargeSetting
                {
                    Name = x.Name,
                    ShortName = x.ShortName,
                    ShortCode = x.ShortCode,
                    Formula = x.Formula,
                    VariableName = x.VariableName,
                    Description = x.Description,
                    Grand = x.Final,
                    ManualInput = x.ManualInput,
                    InputVariable = x.InputVariable,
                    InputDescription = x.InputDescription,
                    ShowOnlyIfHasValue = x.ShowOnlyIfHasValue
                }).ToList();

            TaxChargeSettings tSettings = new TaxChargeSettings();
            tSettings.TaxComponents.AddRange(complexSettings);

            return tSettings;
        }

        private DelegateCommand addSettingCommand;

        public ICommand AddSettingCommand
        {
            get
            {
                return this.addSettingCommand ?? (this.addSettingCommand = new DelegateCommand(this.AddSetting, this.CanAddSetting));
            }
        }

        private void AddSetting()
        {
            // Appends a blank row, which becomes a component with empty fields on the next
            // UpdateSettings.
            this.ComplexTaxCharges.Add(new TaxChargeComplexEditVM());
        }

        private bool CanAddSetting()
        {
            return true;
        }

        private DelegateCommand<TaxChargeComplexEditVM> removeSettingCommand;

        public ICommand RemoveSettingCommand
        {
            get
            {
                return this.removeSettingCommand ?? (this.removeSettingCommand = new DelegateCommand<TaxChargeComplexEditVM>(this.RemoveSetting));
            }
        }

        private void RemoveSetting(TaxChargeComplexEditVM item)
        {
            // Items not in the list are ignored.
            if (ComplexTaxCharges.Contains(item))
            {
                ComplexTaxCharges.Remove(item);
            }
        }

        private DelegateCommand<TaxChargeComplexEditVM> upCommand;

        public ICommand UpCommand
        {
            get
            {
                return (this.upCommand ?? (this.upCommand = new DelegateCommand<TaxChargeComplexEditVM>(this.up, this.canUp)));
            }
        }

        private void up(TaxChargeComplexEditVM item)
        {
            // canUp keeps this from running on the first row, so for an item in the list, index -
            // 1 is never negative.
            int index = ComplexTaxCharges.IndexOf(item);
            ComplexTaxCharges.Move(index, index - 1);
        }

        private bool canUp(TaxChargeComplexEditVM item)
        {
            return item != null && ComplexTaxCharges.IndexOf(item) != 0;
        }

        private DelegateCommand<TaxChargeComplexEditVM> downCommand;

        public ICommand DownCommand
        {
            get
            {
                return (this.downCommand ?? (this.downCommand = new DelegateCommand<TaxChargeComplexEditVM>(this.down, this.canDown)));
            }
        }

        private void down(TaxChargeComplexEditVM item)
        {
            int index = ComplexTaxCharges.IndexOf(item);
            // canDown excludes the last row, so for an item in the list, index + 1 stays within
            // the list.
            ComplexTaxCharges.Move(index, index + 1);
        }

        private bool canDown(TaxChargeComplexEditVM item)
        {
            return item != null && ComplexTaxCharges.IndexOf(item) != ComplexTaxCharges.Count - 1;
        }
    }
}
