/*
 * View model for a dialog where serial numbers are typed in or generated for an item that needs a
 * set number of them. SetModel must run first: it takes the required count from the model and
 * loads any serials kept in the model's dynamic storage under "Serials". addSerial accepts typed
 * text only while slots remain, when it isn't already listed, and when no matching stock serial
 * blocks it. generateSerial fills the remaining slots from a running number. close writes the list
 * back to the model and asks it to recompute its requirement, and when SerialGenerationDuringEnter
 * is set it also saves the last number tried to configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Grassland.Infrastructure;
using System.Collections.ObjectModel;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class SerialEnterVM : Microsoft.Practices.Prism.ViewModel.NotificationObject, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Item whose serials are edited. It is set by SetModel, addSerial reads its ProductId, and
        /// close writes back to it.
        /// </summary>
        IWithSerialEnter model;
        private DelegateCommand addSerialCommand;
        private DelegateCommand<string> deleteSerialCommand;
        private DelegateCommand generateSerialCommand;

        [RaiseChanged]
        public bool ShowSerialEnter { get; set; }
        [RaiseChanged]
        public ObservableCollection<string> Serials { get; set; }
        [RaiseChanged]
        public int SerialRequired { get; set; }
        [RaiseChanged]
        public int SerialFilled { get; set; }
        [RaiseChanged]
        public string SerialToAdd { get; set; }

        [Dependency]
        public Foundation.IServiceBase<StockSerial> StockSerials { get; set; }
        [Dependency]
        public Grassland.Applications.GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public Foundation.IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public Foundation.IServiceBase<Enterprise.Domain.DTO.SerialNumber> SerialNumbers { get; set; }

        public SerialEnterVM(Grassland.Foundation.IConfigurationManager configurationManager)
        {
            // Read here from the constructor argument, not from the ConfigurationManager property,
            // because Unity injects [Dependency] properties only after construction.
            SerialGenerationDuringEnter = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Serial.SerialGenerationDuringEnter);
        }

        public void SetModel(IWithSerialEnter model)
        {
            this.model = model;

            this.SerialRequired = model.SerialQuantityRequired;
            this.SerialToAdd = string.Empty;
            // A null result, meaning nothing is stored yet, gives an empty list. The stored list
            // is copied into the ObservableCollection, so edits reach the model only when close
            // writes them back.
            var serialRetrieved = Foundation.GrasslandDynamicHelper.GetProperty<List<string>>(model.DynamicStorage, "Serials"); 
            if (serialRetrieved != null)
                Serials = new ObservableCollection<string>(serialRetrieved);
            else
                Serials = new ObservableCollection<string>();

            // SerialFilled mirrors Serials.Count, and every method that changes Serials resets it.
            this.SerialFilled = Serials.Count;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public System.Windows.Input.ICommand AddSerialCommand
        {
            get { return addSerialCommand = new DelegateCommand(addSerial); }
        }

        private void addSerial()
        {
            // Once the list is full, input is ignored silently and the typed text stays. For
            // example, with SerialRequired 3 and 3 serials, a fourth entry does nothing.
            if (this.SerialFilled >= this.SerialRequired)
                return;
            // A serial already in the list is ignored without an alert, and the text box is not
            // cleared.
            if (!Serials.Contains(SerialToAdd))
            {
                // Single quotes are doubled so the text stays one literal; A'1 becomes 'A''1'. A
                // null SerialToAdd is queried as empty. Stock is loaded with each match so its
                // ProductId can be compared.
                var serialsExisting = StockSerials.GetCollection(string.Format("it.Serial = '{0}'", (this.SerialToAdd ?? string.Empty).Replace("'", "''")), new string[] { "Stock" });
                if (serialsExisting.Any())
                {
                    // A match blocks the entry when it is on the same product, or on any product
                    // when UniqueAcrossProducts is set. Otherwise the same serial on another
                    // product is accepted.
                    if (serialsExisting.Any(x => x.Stock.ProductId == model.ProductId) || this.ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Serial.UniqueAcrossProducts))
                    {
                        this.InteractionService.Raise(new Infrastructure.Interaction.Alert
                        {
                            Title = "Duplicate Serial",
                            Content = "Same serial number detected in system."
                        });
                        // The input is cleared so the user can type a different serial.
                        this.SerialToAdd = string.Empty;
                        return;
                    }
                }

                Serials.Add(SerialToAdd);
                this.SerialFilled = Serials.Count;
                this.SerialToAdd =string.Empty;
            }
        }

        public System.Windows.Input.ICommand DeleteSerialCommand
        {
            // canDeleteSerial keeps the command from running with a null parameter.
            get { return deleteSerialCommand = new DelegateCommand<string>(deleteSerial, canDeleteSerial); }
        }

        void deleteSerial(string item)
        {
            // Remove drops only the first occurrence. addSerial never adds a duplicate, so that is
            // the only one.
            if (Serials.Contains(item))
            {
                Serials.Remove(item);
                this.SerialFilled = Serials.Count;
            }
        }

        bool canDeleteSerial(string item)
        {
            return item != null; // We should know what we remove
        }

        public int NextSerial { get; set; }

        public System.Windows.Input.ICommand GenerateSerialCommand
        {
            // This command is created once and reused, unlike the other commands.
            get { return generateSerialCommand ?? (generateSerialCommand = new DelegateCommand(generateSerial, canGenerateSerial)); }
        }

        void generateSerial()
        {
            var serialNumber = 0;
            // The record fetched with an empty filter holds the latest number used. With no
            // record, numbering starts at 1.
            var rececordSerialNumber = this.SerialNumbers.GetItem(string.Empty);
            if (rececordSerialNumber != null)
                serialNumber = rececordSerialNumber.LatestSerialNumber;
            var currentSerialNumber = serialNumber + 1;
            var format = ConfigurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.Serial.Format);
            // The format gets the number as {0} and the current time as {1}. A candidate found in
            // stock is skipped, but the counter still advances. For example, with latest 41, two
            // free slots and 42 in stock, 42 is skipped, 43 and 44 are added, and NextSerial ends
            // at 45.
            while (Serials.Count < this.SerialRequired)
            {
                var serials = StockSerials.GetCollection(string.Format("it.Serial = '{0}'",string.Format(format, currentSerialNumber, DateTime.Now).Replace("'", "''")));
                if (serials.Count() == 0)
                {
                    Serials.Add(string.Format(format, currentSerialNumber, DateTime.Now));
                }
                currentSerialNumber++;
            }
            // NextSerial is the first number not tried, so close stores NextSerial - 1.
            this.NextSerial = currentSerialNumber;
            this.SerialFilled = Serials.Count;
        }

        bool canGenerateSerial()
        {
            return true;
        }

        /// <summary>
        /// Runs the same checks as AddSerialCommand for callers that don't go through the command
        /// binding.
        /// </summary>
        internal void EnterSerial()
        {
            this.addSerial();
        }

        private DelegateCommand closeCommand;
        public System.Windows.Input.ICommand CloseCommand
        {
            get { return closeCommand = new DelegateCommand(close); }
        }

        void close()
        {
            // With generation during entry enabled, the counter setting is updated and persisted
            // before the dialog hides.
            if (this.SerialGenerationDuringEnter)
            {
                this.ConfigurationManager.Set<EnterpriseConfiguration>().Configure<int>(x => x.Serial.InternalSimpleSerial, NextSerial - 1);
                this.ConfigurationManager.Save();
            }
            // When SetModel has not run, model is null and the dialog is only hidden.
            if(model != null)
            {
                // A new List is stored, replacing any earlier one, so the model recomputes its
                // requirement from the current entries.
                Foundation.GrasslandDynamicHelper.SetProperty(model.DynamicStorage, "Serials", Serials.ToList());
                model.RefreshSerialRequirement();
            }
            this.ShowSerialEnter = false;
        }

        public bool SerialGenerationDuringEnter { get; set; }

        /// <summary>
        /// Forwards ready-made event args to NotifyHelper, which raises PropertyChanged for this
        /// object.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
