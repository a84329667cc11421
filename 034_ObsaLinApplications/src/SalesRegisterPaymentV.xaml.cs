/*
 * Code-behind for the sales register's payment panel that keeps keyboard flow between the tender
 * box and each payment row's amount and reference boxes. textBoxes holds the navigation order:
 * txtTender first, then each row's amount box and reference box in the order the rows load. Rows
 * are wired once their item containers are generated, each row once per DataContext. Enter or Down
 * moves focus forward and wraps back to the tender box. Amount keys also reset auto-filled values
 * and ask SalesRegisterVM to recalculate the payments.
 */
using Grassland.Infrastructure.Utility;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesRegisterPaymentV.xaml
    /// </summary>
    public partial class SalesRegisterPaymentV : UserControl
    {
        /// <summary>
        /// Pairs each row's amount box with its reference box.
        /// </summary>
        private List<Tuple<CurrencyTextBoxControl.CurrencyTextBox, TextBox>> paymentTextBoxes = new List<Tuple<CurrencyTextBoxControl.CurrencyTextBox, TextBox>>();
        /// <summary>
        /// Index 0 is always txtTender, and row boxes follow in pairs. A DataContext change trims
        /// the list back to that first entry.
        /// </summary>
        private List<TextBox> textBoxes = new List<TextBox>();

        public SalesRegisterPaymentV()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SalesRegisterPaymentV_Loaded);
            txtTender.PreviewKeyDown += new KeyEventHandler(textBox_PreviewKeyDown);
            textBoxes.Add(txtTender);

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SalesRegisterPaymentV_DataContextChanged);
        }

        /// <summary>
        /// A new DataContext brings new payment rows, so the boxes of the old rows leave the
        /// navigation, and the status handler is attached once.
        /// </summary>
        private void SalesRegisterPaymentV_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            paymentTextBoxes.Clear();
            textBoxes.RemoveRange(1, textBoxes.Count - 1);
            paymentList.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            paymentList.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        /// <summary>
        /// The event payload is ignored, so any publish moves focus to the tender box.
        /// </summary>
        private void registerPaymentFocus(string payment)
        {
            this.txtTender.Focus();
        }

        private void SalesRegisterPaymentV_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception is swallowed, for example the NullReferenceException raised when
            // DataContext is not a SalesRegisterVM. The focus call below is then skipped.
            try
            {
                (this.DataContext as SalesRegisterVM).EventService.GetEvent<RegisterPaymentFocusEvent>().Subscribe(this.registerPaymentFocus);
                this.txtTender.Focus();
            }
            catch
            {
            }
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Containers are fetched only after generation has finished. The first row's Loaded
            // returns focus to the tender box, and every realized row gets currencyTextBox_Loaded.
            // Indexes without a container yet are skipped.
            if (this.paymentList.ItemContainerGenerator.Status
                == GeneratorStatus.ContainersGenerated)
            {
                // Perform tasks after all containers have been generated.
                ContentPresenter firstContainer =
                  this.paymentList.ItemContainerGenerator.ContainerFromIndex(0)
                    as ContentPresenter;

                if (firstContainer != null)
                {
                    firstContainer.Loaded += delegate(Object Loadsender, RoutedEventArgs Loade)
                    {
                        txtTender.Focus();
                    };
                }

                for (int i = 0; i < paymentList.Items.Count; i++)
                {
                    ContentPresenter container =
                      this.paymentList.ItemContainerGenerator.ContainerFromIndex(i)
                        as ContentPresenter;

                    if (container != null)
                    {
                        container.Loaded += new RoutedEventHandler(currencyTextBox_Loaded);
                    }
                }
            }
        }

        private void currencyTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            CurrencyTextBoxControl.CurrencyTextBox currencyTextBox = Grassland.Infrastructure.Utility.UIHelper.FindVisualChild<CurrencyTextBoxControl.CurrencyTextBox>(sender as DependencyObject);
            // A row loaded again (the view shown once more) already has its handlers and its place.
            if (textBoxes.Contains(currencyTextBox))
                return;
            currencyTextBox.PreviewKeyDown += new KeyEventHandler(textBox_PreviewKeyDown);
            // The reference box is found by the name txtReference inside the row template.
            TextBox reference = Grassland.Infrastructure.Utility.UIHelper.FindVisualChild<TextBox>(sender as DependencyObject, "txtReference");
            reference.PreviewKeyDown += new KeyEventHandler(referenceTextBox_PreviewKeyDown);
            paymentTextBoxes.Add(new Tuple<CurrencyTextBoxControl.CurrencyTextBox, TextBox>(currencyTextBox, reference));
            textBoxes.Add(currencyTextBox);
            textBoxes.Add(reference);
        }

        private void referenceTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Visibility is not checked here. The next entry in the list gets focus, or the tender
            // box after the last row.
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                int index = textBoxes.IndexOf(sender as TextBox);

                if (index + 1 < textBoxes.Count)
                {
                    textBoxes[index + 1].Focus();
                    textBoxes[index + 1].SelectAll();
                }
                else
                {
                    textBoxes[0].Focus();
                    textBoxes[0].SelectAll();
                }
            }
        }

        /// <summary>
        /// A hidden next box is stepped over once. Example: the list holds the tender box, a Cash
        /// amount, a hidden reference, a card amount and a card reference, so four boxes are
        /// visible. Enter on the Cash amount at index 1 checks 2 &lt; 4, finds index 2 hidden with
        /// 3 &lt; 5, and focuses the card amount at index 3.
        /// </summary>
        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                int index = textBoxes.IndexOf(sender as TextBox);

                if (index + 1 < textBoxes.Where(x => x.Visibility == Visibility.Visible).Count())
                {
                    if (textBoxes[index + 1].Visibility != Visibility.Visible && index + 2 < textBoxes.Count())
                    {
                        textBoxes[index + 2].Focus();
                        textBoxes[index + 2].SelectAll();
                    }
                    else
                    {
                        textBoxes[index + 1].Focus();
                        textBoxes[index + 1].SelectAll();
                    }
                }
                else
                {
                    textBoxes[0].Focus();
                    textBoxes[0].SelectAll();
                }
            }
        }

        private void AmountHaveFocus(object sender, RoutedEventArgs e)
        {
            CurrencyTextBoxControl.CurrencyTextBox textBox = sender as CurrencyTextBoxControl.CurrencyTextBox;
            // Selecting all on focus lets the first typed digit replace the whole amount.
            textBox.SelectAll();
        }

        private void AmountKeyDown(object sender, KeyEventArgs e)
        {
            // An auto-filled amount is replaced by 0.00 on the first editing key, so typing starts
            // fresh. Enter and Down leave the value in place but still clear the flag.
            var vm = (sender as TextBox).DataContext as SalesPaymentVM;
            if (vm.AutoValue)
            {
                if (e.Key != Key.Enter && e.Key != Key.Down)
                {
                    (sender as TextBox).Text = "0.00";
                }

                vm.AutoValue = false;
            }
        }

        private void AmountKeyUp(object sender, KeyEventArgs e)
        {
            // Recalculates through the parent SalesRegisterVM after every key release, passing the
            // row that changed.
            var vm = (sender as TextBox).DataContext as SalesPaymentVM;
            (this.DataContext as SalesRegisterVM).CalculatePayment(vm);
        }
    }
}
