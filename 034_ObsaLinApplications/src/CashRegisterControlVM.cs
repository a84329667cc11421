/*
 * Drives a cash-register amount pad and records the result in the CRM configuration. Key input,
 * whether it comes from the state machine's SmartMov through its SmartKeyPressed event or from
 * KeyPressCommand, all goes to one handler, which edits AmountText. On OK, that handler raises
 * ControlClosed with the parsed total, hides the control, and saves the register as running with
 * that balance and reset time. AcknowledgeCommand does the reverse: it closes the sales register
 * view and saves the register as not running.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class CashRegisterControlVM : NotificationObject
    {
        /// <summary>
        /// Unity fills these properties when it builds the instance, which happens after the
        /// constructor runs, so the constructor must not use them.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public CashRegisterControlVM() {
            Machine = new  CashRegisterControlStateMachine();
            // The subscription is made once, here, so every key the SmartMov reports reaches
            // SmartMov_SmartKeyPressed.
            Machine.SmartMov.SmartKeyPressed += new Action<SmartMovKeyVM>(SmartMov_SmartKeyPressed);

        }

        private void SmartMov_SmartKeyPressed(SmartMovKeyVM obj)
        {
            switch (obj.FunctionKey)
            {
                case SmartMovFunctionKey.Zero:
                case SmartMovFunctionKey.One:
                case SmartMovFunctionKey.Two:
                case SmartMovFunctionKey.Three:
                case SmartMovFunctionKey.Four:
                case SmartMovFunctionKey.Five:
                case SmartMovFunctionKey.Six:
                case SmartMovFunctionKey.Seven:
                case SmartMovFunctionKey.Eight:
                case SmartMovFunctionKey.Nine:
                    // Appends the key's underlying enum value as text.
                    AmountText = AmountText + ((int)obj.FunctionKey).ToString();
                    break;
                case SmartMovFunctionKey.Backspace:
                    // A null or empty text is left as it is.
                    if (!string.IsNullOrEmpty(AmountText))
                        AmountText = AmountText.Substring(0, AmountText.Length - 1);
                    break;
                case SmartMovFunctionKey.Decimal:
                    // Any existing point is removed before a new one is added at the end, so the
                    // text holds at most one. For example, "12.5" becomes "125.".
                    AmountText = (AmountText ?? "").Replace(".", "") + ".";
                    break;
                case SmartMovFunctionKey.OK:
                    Machine.SmartMov.clearKeys();
                    decimal total = 0;
                    // If the text is null or does not parse, TryParse leaves total at 0.
                    decimal.TryParse(amountText, out total);
                    // Handlers run and the control is hidden before the configuration below is
                    // written, so handlers still see the previous balance values.
                    OnControlClosed(total);
                    ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Configure(x => x.Retail.CashRegisterBalance.Running, true);
                    ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Configure(x => x.Retail.CashRegisterBalance.Balance, total);
                    ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Configure(x => x.Retail.CashRegisterBalance.ResetTime, DateTime.Now);
                    ConfigurationManager.Save();
                    
                    break;
                default:
                    break;
            }
        }



        public event Action<decimal>  ControlClosed;

        public void OnControlClosed(decimal total)
        {
            if (ControlClosed != null)
                ControlClosed(total);
            ShowControl = false;
        }
        /// <summary>
        /// Each assignment raises a change notification, even when the value is unchanged.
        /// </summary>
        public bool ShowControl
        {
            get { return showControl; }
            set
            {
                showControl = value;
                RaisePropertyChanged(() => ShowControl);

            }
        }

        bool showControl;
       
        public string AmountText
        {
            get { return amountText; }
            set
            {
                // Amount is derived from this text, so its change is raised as well, keeping the
                // formatted display in step.
                amountText = value;
                RaisePropertyChanged(() => Amount);
                RaisePropertyChanged(() => AmountText);
            }
        }

        /// <summary>
        /// Writing this field directly skips the notifications that the AmountText setter raises.
        /// </summary>
        public string amountText;
        public string Amount
        {
            get
            {
                // Unparseable or null text shows as a currency-formatted zero.
                double value = 0;
                double.TryParse(amountText, out value);
                // "c" formats with the current thread's culture, whose NumberFormat the module's
                // log-on handler may replace with a configured one.
                return value.ToString("c");

            }

        }
        public CashRegisterControlStateMachine Machine { get; set; }
       

        /// <summary>
        /// Raw keyboard events are handed to the SmartMov, which is the same source whose
        /// SmartKeyPressed event feeds the key handler.
        /// </summary>
        internal void processKey(System.Windows.Input.Key key)
        {
            Machine.SmartMov.processKeyUp(key);
        }

        internal void processDownKey(Key key)
        {
            Machine.SmartMov.processKeyDown(key);
        }
        private DelegateCommand<SmartMovKeyVM> keyPressCommand;
        public ICommand KeyPressCommand
        {
            get
            {
                // Created on first access and reused after that, so bindings share one command
                // instance.
                return keyPressCommand = keyPressCommand ?? new DelegateCommand<SmartMovKeyVM>(KeyPress);
            }
        }

        private void KeyPress(SmartMovKeyVM obj)
        {
            // On-screen key presses take the same path as SmartMov key events.
            SmartMov_SmartKeyPressed(obj);
        }

        [RaiseChanged]
        public CashRegisterControlMode Mode { get; set; }
        [RaiseChanged]
        public decimal Balance { get; set; }


        public virtual void OnPropertyChanged(string propertyName){
            RaisePropertyChanged(propertyName);
		}

        private DelegateCommand acknowledgeCommand;
        public ICommand AcknowledgeCommand
        {
            get
            {
                return acknowledgeCommand = acknowledgeCommand ?? new DelegateCommand(acknowledge, canAcknowledge);
            }
        }

        private void acknowledge()
        {
            if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Retail.FullScreenRegisterView))
            {
                // The matching windows are copied to a list first, so closing them does not change
                // the collection while it is being enumerated.
                System.Windows.Application.Current.MainWindow.OwnedWindows.OfType<System.Windows.Window>().Where(x => x.Content is SalesRegisterV).ToList().ForEach(x => x.Close());
            }
            else
            {
                NavigationService.RemoveView(typeof(SalesRegisterV));
            }
            // This runs on both paths and clears the running flag that the OK key set.
            ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Configure<bool>(x => x.Retail.CashRegisterBalance.Running, false);
            ConfigurationManager.Save();
            
        }


        private bool canAcknowledge()
        {
            // The command is always enabled.
            return true;
        }
    }
}
