/*
 * Drives a paged nine-slot pick grid and a keypad entry panel for a retail cart. It is used to
 * apply discounts, pick categories, add product customisations, assign a sales person, enter a
 * measured quantity or type a serial. Each Show method fills the paged options view and sets Mode.
 * A click, or a numpad key mapped to a slot in processKey, reaches SelectOption, which changes the
 * cart at once, raises an event, or switches to keypad entry and keeps the chosen discount
 * pending. In keypad entry the keys build discountAmountRateText, and OK hands the pending
 * discount to updateCart, whose helpers change PriceAdjust, UnitPrice or ItemExtra of cart lines;
 * discounts reach the cart only after ShowDiscountOptions has stored the cart list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Infrastructure;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using System.Windows.Data;
using FontAwesome.WPF;
using System.Windows.Media;
using Grassland.Enterprise.Domain.BusinessDomain;
using System.Windows;
using ObsaLin.Common;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    public class SelectionGridVM : NotificationObject
    {
        /// <summary>
        /// Unity fills these by property injection after the constructor runs, so none of the four
        /// services can be used from the constructor, and the constructor reads none of them.
        /// </summary>
        [Dependency]
        public IServiceBase<RetailDiscount> RetailDiscounts { get; set; }
        [Dependency]
        public IServiceBase<ProductCategory> Categories { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IServiceBase<SalesPerson> SalesPersons { get; set; }
        /// <summary>
        /// When false, ShowDiscountOptions drops every option whose target is the whole bill.
        /// </summary>
        public bool EnableWholeBillDiscount { get; set; }

        public SelectionGridVM(IConfigurationManager configurationManager)
        {
            // The image map must exist before loadImages fills it.
            images = new Dictionary<String, ImageSource>();
            // Machine is created before Mode is set, because the Mode setter calls
            // Machine.SmartMov.clearKeys and would throw on a null Machine.
            Machine = new SelectionGridStateMachine();
            // Keypad presses from the state machine go to the same handler that on-screen keys
            // reach through KeyPressCommand.
            Machine.SmartMov.SmartKeyPressed += SmartMov_SmartKeyPressed;
            Mode = SelectionGridMode.Selection;
            loadImages();
            // Starting with an empty view keeps Options, ShowNext and ShowPrevious usable before
            // any Show method has run.
            options = new PagedCollectionView(Enumerable.Empty<RetailSelectionOptionVM>());
            // Nine per page matches the nine numpad slot keys handled in processKey.
            options.PageSize = 9;
            EnableWholeBillDiscount = configurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.EnableWholeBillDiscount);
        }

        #region View Event
        /// <summary>
        /// Raised with the changed line, or with null when the grid closes without one, as after a
        /// whole-bill discount or the Subtract key.
        /// </summary>
        public event Action<CartListItem> SelectionClosed;
        public event Action<int?> CategorySelected;

        /// <summary>
        /// Listeners run before the grid is hidden, and hiding also clears the keypad keys through
        /// the ShowSelection setter.
        /// </summary>
        public void OnSelectionClosed(CartListItem item)
        {
            if (SelectionClosed != null)
                SelectionClosed(item);
            ShowSelection = false;
        }
        /// <summary>
        /// A null id tells listeners that the category list was left without a choice, as Cancel
        /// and the Subtract key do.
        /// </summary>
        public void OnCategorySelected(int? id)
        {
            if (CategorySelected != null)
                CategorySelected(id);
            ShowSelection = false;
        }

        /// <summary>
        /// Digits append to the raw text, Decimal moves the point, Backspace trims one character,
        /// Back returns to the option grid, and OK commits. DoubleZero, Cancel and OKWithReceipt do
        /// nothing here.
        /// </summary>
        void SmartMov_SmartKeyPressed(SmartMovKeyVM key)
        {
            switch (key.FunctionKey)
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
                    // The appended text is the enum member's underlying integer, so Zero to Nine
                    // must hold 0 to 9 for the typed digit to match the key. For example, pressing
                    // Four after "1" gives "14".
                    DiscountAmountRateText = DiscountAmountRateText + (int)key.FunctionKey;
                    break;
                case SmartMovFunctionKey.Back:
                    Mode = SelectionGridMode.Selection;
                    break;
                case SmartMovFunctionKey.Backspace:
                    // Returning on null or empty text keeps Substring from being asked for a
                    // length of minus one.
                    if (String.IsNullOrEmpty(DiscountAmountRate) || String.IsNullOrEmpty(DiscountAmountRateText))
                        return;
                    DiscountAmountRateText = DiscountAmountRateText.Substring(0, DiscountAmountRateText.Length - 1);
                    break;
                case SmartMovFunctionKey.DoubleZero:
                    break;
                case SmartMovFunctionKey.Decimal:
                    // Any earlier point is removed and one point is put at the end, so "12.5"
                    // followed by Decimal becomes "125.".
                    DiscountAmountRateText = DiscountAmountRateText.Replace(".", "") + ".";
                    break;
                case SmartMovFunctionKey.Cancel:
                    break;
                case SmartMovFunctionKey.OK:
                    // Keys are cleared before the value is applied. A pending discount from
                    // SelectOption is applied with the typed text and then dropped, so a second OK
                    // cannot apply it again.
                    Machine.SmartMov.clearKeys();
                    if (manualInputDiscount != null)
                    {
                        updateCart(manualInputDiscount);
                        manualInputDiscount = null;
                    }

                    // Only ShowContinuousMeasurementOption sets Measurement, and it also stores
                    // the line in selectedCartItem.
                    if (InputType == InputType.Measurement)
                    {
                        if (selectedCartItem != null && selectedCartItem.ProductId != null)
                        {
                            // The product is used without a null check, so the line's product id
                            // must resolve to a product.
                            var product = Products.GetItemById(selectedCartItem.ProductId.Value);

                            decimal rate = 0;
                            if (!String.IsNullOrEmpty(discountAmountRateText) && decimal.TryParse(discountAmountRateText, out rate))
                            {
                                rate = Convert.ToDecimal(discountAmountRateText);
                                if (!String.IsNullOrEmpty(product.Description))
                                {
                                    // The product description is used as a format string for the
                                    // rate with two decimals, so any braces in it must form valid
                                    // placeholders or String.Format throws.
                                    selectedCartItem.ItemExtra = String.Format(product.Description, rate.ToString("F2"));
                                }
                                // The line becomes one unit priced at rate times the product's
                                // unit price. Typing 2.5 for a unit price of 4 gives Price and
                                // UnitPrice 10, Quantity 1 and ContinuousQuantity 2.5.
                                selectedCartItem.Price = rate * product.UnitPrice;
                                selectedCartItem.UnitPrice = rate * product.UnitPrice;
                                selectedCartItem.Quantity = 1;
                                selectedCartItem.ContinuousQuantity = (double)rate;
                                OnSelectionClosed(selectedCartItem);
                            }
                            else
                            {
                                // Reached when nothing, or only a point, was typed. The dialog
                                // stays open so the cashier can enter a value.
                                MessageBox.Show("Measurement not allow value 0", "Invalid Value", MessageBoxButton.OK);
                            }
                        }
                    }
                    break;
                case SmartMovFunctionKey.OKWithReceipt:
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region State Machine
        public SelectionGridStateMachine Machine { get; set; }
        #endregion

        #region Amount
        /// <summary>
        /// Raw text typed on the keypad. Setting it also announces DiscountAmountRate, so the
        /// formatted display follows every key.
        /// </summary>
        public string DiscountAmountRateText
        {
            get { return discountAmountRateText; }
            set
            {
                discountAmountRateText = value;
                base.RaisePropertyChanged(() => DiscountAmountRateText);
                base.RaisePropertyChanged(() => DiscountAmountRate);
            }
        }
        /// <summary>
        /// Parses the raw text as a double, using 0 when parsing fails, then formats it by
        /// InputType. Amount gives culture currency, Percent gives a trailing percent sign, and any
        /// other type gives the plain number. Typing "12.5" under Percent shows "12.5%", and empty
        /// text shows 0. The same string fills the print text of AnyAmount discounts.
        /// </summary>
        public string DiscountAmountRate
        {
            get
            {
                double amount = 0;
                double.TryParse(discountAmountRateText, out amount);
                if (InputType == InputType.Amount)
                    return amount.ToString("c");
                else if (InputType == InputType.Percent)
                    return amount.ToString() + "%";
                return amount.ToString(); ;
            }
        }
        #endregion

        #region View
        /// <summary>
        /// Stores the cart list for later discount application, then builds choices from all retail
        /// discounts. With no line selected, options targeting Product or Item are removed, since
        /// both act on the selected line. A new paged view replaces the old one, so the page size
        /// is set again and the bindings are refreshed.
        /// </summary>
        public void ShowDiscountOptions(ObservableCollection<CartListItem> cartItems)
        {
            currentCartItems = cartItems;
            Mode = SelectionGridMode.Selection;
            var processor = new DiscountToSelectionProcessor();
            var discountOptions = processor.GetOptions(RetailDiscounts.GetCollection().ToList());
            if (!cartItems.Any(x => x.IsSelected))
            {
                discountOptions.RemoveAll(x => !filterItemProduct(x.Discount.Target));
            }
            if (!EnableWholeBillDiscount)
            {
                discountOptions.RemoveAll(x => x.Discount.Target == RetailDiscountTarget.Whole);
            }
            options = new PagedCollectionView(discountOptions);
            options.PageSize = 9;
            base.RaisePropertyChanged(() => Options);
            base.RaisePropertyChanged(() => ShowNext);
            base.RaisePropertyChanged(() => ShowPrevious);
        }

        /// <summary>
        /// Opens keypad entry for a measured quantity of the given line; the OK key later prices it
        /// in SmartMov_SmartKeyPressed.
        /// </summary>
        public void ShowContinuousMeasurementOption(CartListItem cartItem)
        {
            Machine.SmartMov.clearKeys();
            selectedCartItem = cartItem;
            Mode = SelectionGridMode.ManualInput;
            InputType = ObsaLin.Applications.InputType.Measurement;
            Title = "Measurement";
            base.RaisePropertyChanged(() => DiscountAmountRate);
            DiscountAmountRateText = String.Empty;
        }

        /// <summary>
        /// Text typed for selectedCartItem; okFreeText copies it into the line's ItemExtra.
        /// </summary>
        string freeText;
        public string FreeText
        {
            get { return freeText; }
            set { freeText = value; base.RaisePropertyChanged(() => FreeText); }
        }

        /// <summary>
        /// The final Mode is FreeText, and each Mode assignment also clears the keypad keys.
        /// </summary>
        public void ShowSerialTrackingOption(CartListItem cartItem)
        {
            Mode = SelectionGridMode.ManualInput;
            Machine.SmartMov.clearKeys();
            selectedCartItem = cartItem;
            Mode = SelectionGridMode.FreeText;
            InputType = ObsaLin.Applications.InputType.Text;
            Title = "Serial";
            FreeText = string.Empty;
            base.RaisePropertyChanged(() => FreeText);
        }

        /// <summary>
        /// Lists every sales person as an option whose KeyId is the id as text. SelectOption parses
        /// the id back, and Clear recognises this list by the SalesPerson option type.
        /// </summary>
        public void ShowSalesPersonOption(CartListItem cartItem)
        {
            Machine.SmartMov.clearKeys();
            selectedCartItem = cartItem;
            Mode = SelectionGridMode.Selection;
            Title = "Sales Person";

            var list = SalesPersons.GetCollection().Select(x => new RetailSelectionOptionVM()
                {
                    KeyId = x.Id.ToString(),
                    Name = x.Name,
                    Type = SelectionOptionType.SalesPerson
                }).ToList();

            options = new PagedCollectionView(list);
            options.PageSize = 9;
            base.RaisePropertyChanged(() => Options);
            base.RaisePropertyChanged(() => ShowNext);
            base.RaisePropertyChanged(() => ShowPrevious);
        }

        /// <summary>
        /// Returns false for Product and Item targets and true for any other, so
        /// ShowDiscountOptions keeps only the others when no line is selected.
        /// </summary>
        bool filterItemProduct(RetailDiscountTarget target)
        {
            switch (target)
            {
                case RetailDiscountTarget.Product:
                case RetailDiscountTarget.Item:
                    return false;
            }
            return true;
        }

        private bool showSelection;

        /// <summary>
        /// Each change, whether showing or hiding, clears the keypad keys.
        /// </summary>
        public bool ShowSelection
        {
            get { return showSelection; }
            set
            {
                showSelection = value;
                base.RaisePropertyChanged(() => ShowSelection);
                Machine.SmartMov.clearKeys();
            }
        }

        /// <summary>
        /// Each Show method replaces this view, and every assignment creates a new one, so it is
        /// never null after the constructor.
        /// </summary>
        private PagedCollectionView options;
        /// <summary>
        /// processKey indexes into this same sequence, so its order decides which numpad key picks
        /// which option.
        /// </summary>
        public IEnumerable<RetailSelectionOptionVM> Options
        {
            get
            {
                return options.OfType<RetailSelectionOptionVM>();
            }
        }

        DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(Cancel, CanCancel));
            }
        }

        /// <summary>
        /// A list with any nonzero CategoryId is taken as the category list, and leaving it reports
        /// a null category before the grid is hidden.
        /// </summary>
        private void Cancel()
        {
            if (Options.Any(x => x.CategoryId != 0))
                OnCategorySelected(null);
            ShowSelection = false;
        }

        bool CanCancel()
        {
            return true;
        }

        DelegateCommand previousCommand;

        public ICommand PreviousCommand
        {
            get
            {
                return previousCommand ?? (previousCommand = new DelegateCommand(Previous, CanPrevious));
            }
        }

        /// <summary>
        /// Paging changes the visible items, so Options and both arrow flags are announced again.
        /// </summary>
        private void Previous()
        {
            options.MoveToPreviousPage();
            base.RaisePropertyChanged(() => Options);
            base.RaisePropertyChanged(() => ShowNext);
            base.RaisePropertyChanged(() => ShowPrevious);
        }

        bool CanPrevious()
        {
            return true;
        }

        /// <summary>
        /// False only on the first page.
        /// </summary>
        public bool ShowPrevious
        {
            get
            {
                return options.PageIndex != 0;
            }
        }

        DelegateCommand nextCommand;
        public ICommand NextCommand
        {
            get
            {
                return nextCommand ?? (nextCommand = new DelegateCommand(Next, CanNext));
            }
        }

        /// <summary>
        /// Same refresh as Previous, moving one page forward.
        /// </summary>
        private void Next()
        {
            options.MoveToNextPage();
            base.RaisePropertyChanged(() => Options);
            base.RaisePropertyChanged(() => ShowNext);
            base.RaisePropertyChanged(() => ShowPrevious);
        }

        bool CanNext()
        {
            return true;
        }

        /// <summary>
        /// True while later pages exist. For example, 20 options at 9 per page make 3 pages; on
        /// PageIndex 2 the check 3 &gt; 3 is false and the next arrow hides.
        /// </summary>
        public bool ShowNext
        {
            get
            {
                return options.PageCount > options.PageIndex + 1;
            }
        }

        DelegateCommand clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                return clearCommand ?? (clearCommand = new DelegateCommand(Clear, CanClear));
            }
        }

        /// <summary>
        /// The cases are checked in order. If the sales-person list is shown and a line is stored,
        /// the sales person is removed from that line. Otherwise, if ShowProductOptions has stored
        /// a line in currentCart, that line loses its extra text and price adjustment. Failing
        /// both, the first selected line of the stored cart list is cleared. currentCart is not
        /// reset anywhere in this class, so after any ShowProductOptions call the second branch is
        /// taken ahead of the third. Clearing ItemExtra also removes discount labels.
        /// </summary>
        private void Clear()
        {
            if (selectedCartItem != null)
            {
                if (Options.Any(x => x.Type == SelectionOptionType.SalesPerson))
                {
                    selectedCartItem.SalesPersonId = null;
                    selectedCartItem.SalesPersonName = null;
                    OnSelectionClosed(selectedCartItem);
                    return;
                }
            }
            if (currentCart != null)
            {
                currentCart.ItemExtra = String.Empty;
                currentCart.PriceAdjust = 0;
                OnSelectionClosed(currentCart);
            }
            else
            {
                if (currentCartItems == null)
                    return;
                var cartItem = currentCartItems.FirstOrDefault(x => x.IsSelected);
                if (cartItem == null)
                    return;
                cartItem.ItemExtra = String.Empty;
                cartItem.PriceAdjust = 0;
                OnSelectionClosed(cartItem);
            }
        }

        bool CanClear()
        {
            return true;
        }
        #endregion

        #region Image and Icon
        private Dictionary<String, ImageSource> images;
        /// <summary>
        /// Builds the icon images once, keyed by name. updateManualInputImage reads
        /// "receipt_invoice", "brick" and "bricks" by key, so renaming one makes that lookup throw
        /// KeyNotFoundException.
        /// </summary>
        void loadImages()
        {
            images.Add("undo", ImageAwesome.CreateImageSource(FontAwesomeIcon.Reply, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("bricks", ImageAwesome.CreateImageSource(FontAwesomeIcon.Cubes, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("brick", ImageAwesome.CreateImageSource(FontAwesomeIcon.Cube, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("format_percentage", ImageAwesome.CreateImageSource(FontAwesomeIcon.Usd, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("categories", ImageAwesome.CreateImageSource(FontAwesomeIcon.Th, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("receipt_invoice", ImageAwesome.CreateImageSource(FontAwesomeIcon.File, new BrushConverter().ConvertFrom("Orange") as SolidColorBrush));
        }

        /// <summary>
        /// The path must parse as an absolute URI or the Uri constructor throws. Freezing makes the
        /// bitmap read-only and usable from other threads.
        /// </summary>
        ImageSource loadImage(String path)
        {

            var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Absolute));
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// In keypad entry, Subtract closes the grid and every other key goes to the keypad state
        /// machine. In other modes, NumPad0 and Return page back and forward, and Decimal runs
        /// Clear. Subtract closes the grid and also reports a null category when categories are
        /// shown. The numpad digits pick a slot on the page.
        /// </summary>
        internal void processKey(System.Windows.Input.Key key)
        {
            if (Mode == SelectionGridMode.ManualInput)
            {
                if (key == System.Windows.Input.Key.Subtract)
                {
                    ShowSelection = false;
                    OnSelectionClosed(null);
                    return;
                }
                Machine.SmartMov.processKeyUp(key);
                return;
            }
            switch (key)
            {
                case System.Windows.Input.Key.Subtract:
                    ShowSelection = false;
                    OnSelectionClosed(null);
                    if (Options.Any(x => x.CategoryId != 0))
                        OnCategorySelected(null);
                    break;
                case System.Windows.Input.Key.NumPad0:
                    Previous();
                    break;
                case System.Windows.Input.Key.Return:
                    Next();
                    break;
                // Slots follow a numeric keypad layout: 7, 8 and 9 pick items 0 to 2; 4, 5 and 6
                // pick 3 to 5; 1, 2 and 3 pick 6 to 8. Each count check skips keys beyond the
                // available options.
                case System.Windows.Input.Key.NumPad7:
                    if (options.Count > 0)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[0]);
                    break;
                case System.Windows.Input.Key.NumPad8:
                    if (options.Count > 1)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[1]);
                    break;
                case System.Windows.Input.Key.NumPad9:
                    if (options.Count > 2)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[2]);
                    break;
                case System.Windows.Input.Key.NumPad4:
                    if (options.Count > 3)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[3]);
                    break;
                case System.Windows.Input.Key.NumPad5:
                    if (options.Count > 4)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[4]);
                    break;
                case System.Windows.Input.Key.NumPad6:
                    if (options.Count > 5)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[5]);
                    break;
                case System.Windows.Input.Key.NumPad1:
                    if (options.Count > 6)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[6]);
                    break;
                case System.Windows.Input.Key.NumPad2:
                    if (options.Count > 7)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[7]);
                    break;
                case System.Windows.Input.Key.NumPad3:
                    if (options.Count > 8)
                        SelectOption(options.OfType<RetailSelectionOptionVM>().ToList()[8]);
                    break;
                case System.Windows.Input.Key.Decimal:
                    Clear();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Key-down events are forwarded only in keypad entry and ignored in every other mode.
        /// </summary>
        internal void processDownKey(System.Windows.Input.Key key)
        {
            if (Mode == SelectionGridMode.ManualInput)
            {
                Machine.SmartMov.processKeyDown(key);
            }
        }

        DelegateCommand oKFreeTextCommand;
        public ICommand OKFreeTextCommand
        {
            get
            {
                return oKFreeTextCommand ?? (oKFreeTextCommand = new DelegateCommand(okFreeText));
            }
        }

        /// <summary>
        /// Replaces the line's ItemExtra with the typed text and trims trailing spaces from Item,
        /// which must be non-null. The grid is then hidden without raising SelectionClosed.
        /// </summary>
        private void okFreeText()
        {
            if (selectedCartItem != null)
            {
                selectedCartItem.ItemExtra = FreeText;
                selectedCartItem.Item = selectedCartItem.Item.TrimEnd();
            }
            FreeText = String.Empty;
            ShowSelection = false;
        }

        DelegateCommand<RetailSelectionOptionVM> selectOptionCommand;
        public ICommand SelectOptionCommand
        {
            get
            {
                return selectOptionCommand ?? (selectOptionCommand = new DelegateCommand<RetailSelectionOptionVM>(SelectOption));
            }
        }
        /// <summary>
        /// Discount waiting for a typed value; SelectOption sets it and the OK key consumes it.
        /// </summary>
        RetailDiscount manualInputDiscount = null;

        /// <summary>
        /// Clears any pending discount first, so one left from an abandoned entry is never applied.
        /// AnyAmount, AnyPercentage and Absolute need a typed value and switch to keypad entry. Any
        /// other discount type is applied at once. Options that are not discounts are dispatched on
        /// their option type.
        /// </summary>
        private void SelectOption(RetailSelectionOptionVM item)
        {
            manualInputDiscount = null;
            if (item != null && item.Discount != null)
            {
                switch (item.Discount.Type)
                {
                    case RetailDiscountType.AnyAmount:
                        Mode = SelectionGridMode.ManualInput;
                        InputType = ObsaLin.Applications.InputType.Amount;
                        Title = item.Discount.ShortName;
                        updateManualInputImage(item.Discount.Target);
                        base.RaisePropertyChanged(() => DiscountAmountRate);
                        DiscountAmountRateText = String.Empty;
                        Machine.SmartMov.clearKeys();
                        manualInputDiscount = item.Discount;
                        return;
                    case RetailDiscountType.AnyPercentage:
                        Mode = SelectionGridMode.ManualInput;
                        InputType = ObsaLin.Applications.InputType.Percent;
                        Title = item.Discount.ShortName;
                        updateManualInputImage(item.Discount.Target);
                        base.RaisePropertyChanged(() => DiscountAmountRate);
                        DiscountAmountRateText = String.Empty;
                        Machine.SmartMov.clearKeys();
                        manualInputDiscount = item.Discount;
                        return;
                    // Absolute reuses the Amount input type, so its typed price is shown as
                    // currency.
                    case RetailDiscountType.Absolute:
                        Mode = SelectionGridMode.ManualInput;
                        InputType = ObsaLin.Applications.InputType.Amount;
                        Title = item.Discount.ShortName;
                        updateManualInputImage(item.Discount.Target);
                        base.RaisePropertyChanged(() => DiscountAmountRate);
                        DiscountAmountRateText = String.Empty;
                        Machine.SmartMov.clearKeys();
                        manualInputDiscount = item.Discount;
                        return;
                    default:
                        updateCart(item.Discount);
                        break;
                }
            }
            else if (item != null && item.Type == SelectionOptionType.Category)
            {
                OnCategorySelected(item.CategoryId);
            }
            else if (item != null && item.Type == SelectionOptionType.Option)
            {
                if (currentCart != null)
                {
                    if (!String.IsNullOrEmpty(currentCart.ItemExtra))
                        currentCart.ItemExtra += ", ";
                    currentCart.ItemExtra += item.CustomizedOrder.Name;
                    // The adjustment scales with quantity: 2 units with a 0.50 adjustment add 1.00
                    // to PriceAdjust.
                    currentCart.PriceAdjust += currentCart.Quantity * item.CustomizedOrder.PriceAdjustment;
                }
                ShowSelection = false;
            }
            else if (item != null && item.Type == SelectionOptionType.SalesPerson)
            {
                if (selectedCartItem != null)
                {
                    int result = 0;
                    // An id that doesn't parse, or parses to 0, leaves the line unchanged.
                    if (int.TryParse(item.KeyId, out result) && result != 0)
                    {
                        selectedCartItem.SalesPersonId = result;
                        selectedCartItem.SalesPersonName = item.Name;
                    }
                }
                ShowSelection = false;
            }
        }

        /// <summary>
        /// Does nothing until ShowDiscountOptions has stored the cart list, and targets other than
        /// Item, Product and Whole are ignored.
        /// </summary>
        private void updateCart(RetailDiscount discount)
        {
            if (currentCartItems == null)
                return;
            switch (discount.Target)
            {
                case RetailDiscountTarget.Item:
                    processItemDiscount(discount);
                    break;
                case RetailDiscountTarget.Product:
                    processProductDiscount(discount);
                    break;
                case RetailDiscountTarget.Whole:
                    processWholeDiscount(discount);
                    break;
            }
        }

        /// <summary>
        /// The discount goes on a new line that is added only after processDiscount runs, so the
        /// cart total used for percentages does not include it.
        /// </summary>
        private void processWholeDiscount(RetailDiscount discount)
        {
            var item = new CartListItem();
            processDiscount(item, discount);
            currentCartItems.Add(item);
            OnSelectionClosed(null);
        }

        /// <summary>
        /// Applies the discount to the whole selected line, every unit included. Without a selected
        /// line nothing happens.
        /// </summary>
        private void processProductDiscount(RetailDiscount discount)
        {
            var selectedItem = currentCartItems.FirstOrDefault(x => x.IsSelected);
            if (selectedItem == null)
                return;
            processDiscount(selectedItem, discount);
            OnSelectionClosed(selectedItem);
        }

        /// <summary>
        /// Applies the discount to a single unit. A one-unit line takes it directly. Otherwise one
        /// unit is split into a new line inserted right after, carrying its share of PriceAdjust,
        /// and selection moves to it. With Quantity 3 and PriceAdjust -6, the new line gets -2 and
        /// the original keeps -4 with Quantity 2.
        /// </summary>
        private void processItemDiscount(RetailDiscount discount)
        {
            var selectedItem = currentCartItems.FirstOrDefault(x => x.IsSelected);
            if (selectedItem == null)
                return;
            if (selectedItem.Quantity == 1)
            {
                processDiscount(selectedItem, discount);
                OnSelectionClosed(selectedItem);
                return;
            }
            var index = currentCartItems.IndexOf(selectedItem);

            var newItem = new CartListItem()
            {
                Item = selectedItem.Item,
                ItemExtra = selectedItem.ItemExtra,
                ProductId = selectedItem.ProductId,
                Quantity = 1,
                Unit = selectedItem.Unit,
                UnitPrice = selectedItem.UnitPrice,
                TaxChargeCode = selectedItem.TaxChargeCode,
                Price = selectedItem.UnitPrice,
                PriceAdjust = selectedItem.PriceAdjust / selectedItem.Quantity
            };
            processDiscount(newItem, discount);

            // The remainder is computed from the old quantity, so this must run before the
            // decrement below.
            selectedItem.PriceAdjust = selectedItem.PriceAdjust / selectedItem.Quantity * (selectedItem.Quantity - 1);
            selectedItem.Quantity -= 1;
            currentCartItems.Insert(index + 1, newItem);
            selectedItem.IsSelected = false;

            newItem.IsSelected = true;
            OnSelectionClosed(newItem);
        }

        /// <summary>
        /// A line with Quantity 0 is treated as bill-level: fixed amounts apply once, and
        /// percentages use the cart total, summed over all lines as PriceAdjust plus UnitPrice
        /// times Quantity before this change. On other lines, fixed amounts apply per unit and
        /// percentages apply to the line's Price.
        /// </summary>
        private void processDiscount(CartListItem selectedItem, RetailDiscount discount)
        {
            var beforeTax = currentCartItems.Sum(x => x.PriceAdjust + x.UnitPrice * x.Quantity);
            switch (discount.Type)
            {
                case RetailDiscountType.Amount:
                    addItemExtra(selectedItem, discount.PrintFormat);
                    // For example, Amount 1.50 on 3 units adds -4.50.
                    if (selectedItem.Quantity == 0)
                        selectedItem.PriceAdjust += -(discount.Amount);
                    else
                        selectedItem.PriceAdjust += -(discount.Amount * selectedItem.Quantity);
                    break;
                case RetailDiscountType.Percentage:
                    addItemExtra(selectedItem, discount.PrintFormat);
                    // Rate 10 on a Price of 25 adds -2.50. On a bill-level line with a cart total
                    // of 200 it adds -20.
                    if (selectedItem.Quantity == 0)
                        selectedItem.PriceAdjust += -(beforeTax) * (decimal)discount.Rate / 100;
                    else
                        selectedItem.PriceAdjust += -(selectedItem.Price) * (decimal)discount.Rate / 100;
                    break;
                case RetailDiscountType.AnyAmount:
                    double amount = 0;
                    double.TryParse(discountAmountRateText, out amount);
                    // The typed amount is subtracted once whatever the quantity, and its currency
                    // text from DiscountAmountRate fills the print format.
                    addItemExtra(selectedItem, String.Format(discount.PrintFormat, DiscountAmountRate));
                    if (selectedItem.Quantity == 0)
                        selectedItem.PriceAdjust += -(decimal)amount;
                    else
                        selectedItem.PriceAdjust += -(decimal)amount;
                    break;
                case RetailDiscountType.Absolute:
                    double amount2 = 0;
                    double.TryParse(discountAmountRateText, out amount2);
                    // The typed value replaces the unit price and Price is recomputed, so 7 on 2
                    // units gives Price 14. No label is added and PriceAdjust is left as it was.
                    selectedItem.UnitPrice = (decimal)amount2;
                    selectedItem.Price = selectedItem.UnitPrice * selectedItem.Quantity;
                    break;
                case RetailDiscountType.AnyPercentage:
                    double rate = 0;
                    double.TryParse(discountAmountRateText, out rate);
                    // The label holds the raw number rather than percent-formatted text. Typing 15
                    // on a bill-level line with a cart total of 200 adds -30.
                    addItemExtra(selectedItem, String.Format(discount.PrintFormat, rate));
                    if (selectedItem.Quantity == 0)
                        selectedItem.PriceAdjust += -((decimal)rate / 100 * beforeTax);
                    else
                        selectedItem.PriceAdjust += -((decimal)rate / 100 * selectedItem.Price);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Joins labels with a comma and space: "No ice" then "10% off" gives "No ice, 10% off".
        /// </summary>
        private void addItemExtra(CartListItem selectedItem, String option)
        {
            if (!String.IsNullOrEmpty(selectedItem.ItemExtra))
                selectedItem.ItemExtra += ", ";
            selectedItem.ItemExtra += option;
        }

        /// <summary>
        /// Targets other than these three leave the previous image in place.
        /// </summary>
        private void updateManualInputImage(RetailDiscountTarget target)
        {
            switch (target)
            {
                case RetailDiscountTarget.Whole:
                    ManualInputImage = images["receipt_invoice"];
                    return;
                case RetailDiscountTarget.Item:
                    ManualInputImage = images["brick"];
                    return;
                case RetailDiscountTarget.Product:
                    ManualInputImage = images["bricks"];
                    return;
            }
        }
        private SelectionGridMode mode;
        /// <summary>
        /// Every Mode change clears the keypad keys.
        /// </summary>
        public SelectionGridMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                base.RaisePropertyChanged(() => Mode);
                Machine.SmartMov.clearKeys();
            }
        }
        private InputType inputType;
        /// <summary>
        /// Decides both how DiscountAmountRate formats the text and whether OK prices a
        /// measurement.
        /// </summary>
        public InputType InputType
        {
            get { return inputType; }
            set
            {
                inputType = value;
                base.RaisePropertyChanged(() => InputType);
            }
        }
        /// <summary>
        /// Raw keypad text shared by the display, the OK handler and processDiscount.
        /// </summary>
        private string discountAmountRateText;
        /// <summary>
        /// Line chosen for measurement, serial or sales-person entry; it stays set after the grid
        /// closes.
        /// </summary>
        private CartListItem selectedCartItem;
        /// <summary>
        /// Cart list stored by ShowDiscountOptions; discount application does nothing while it is
        /// null.
        /// </summary>
        private ObservableCollection<CartListItem> currentCartItems;
        private ImageSource manualInputImage;
        public ImageSource ManualInputImage
        {
            get { return manualInputImage; }
            set
            {
                manualInputImage = value;
                base.RaisePropertyChanged(() => ManualInputImage);
            }
        }
        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                base.RaisePropertyChanged(() => Title);
            }
        }
        DelegateCommand<SmartMovKeyVM> keyPressCommand;
        public ICommand KeyPressCommand
        {
            get
            {
                return keyPressCommand ?? (keyPressCommand = new DelegateCommand<SmartMovKeyVM>(KeyPress));
            }
        }

        /// <summary>
        /// Routes on-screen key presses into the same handler the keypad state machine uses.
        /// </summary>
        private void KeyPress(SmartMovKeyVM key)
        {
            SmartMov_SmartKeyPressed(key);
        }

        /// <summary>
        /// Cancel and the Subtract key recognise this list by any option having a nonzero
        /// CategoryId.
        /// </summary>
        internal void ShowCategory()
        {
            var list = Categories.GetCollection().Select(x => new RetailSelectionOptionVM()
                {
                    Name = x.Name,
                    CategoryId = x.Id,
                    Type = SelectionOptionType.Category

                }).ToList();
            options = new PagedCollectionView(list);
            Mode = SelectionGridMode.Selection;
            options.PageSize = 9;
            base.RaisePropertyChanged(() => Options);
            base.RaisePropertyChanged(() => ShowNext);
            base.RaisePropertyChanged(() => ShowPrevious);
            Machine.SmartMov.clearKeys();
        }

        /// <summary>
        /// Line whose customisations are being picked; Option picks and Clear act on it.
        /// </summary>
        CartListItem currentCart;
        /// <summary>
        /// Shows the customisation options stored on the product's category under the dynamic
        /// property "CustomizedOrders", each with its price adjustment to two decimals. If there is
        /// no product, no category id, no matching category or no such property, the page stays
        /// empty. SingleOrDefault throws if two categories share the id.
        /// </summary>
        internal void ShowProductOptions(CartListItem cartItem, Product product)
        {
            currentCart = cartItem;
            options = new PagedCollectionView(Enumerable.Empty<RetailSelectionOptionVM>());
            Mode = SelectionGridMode.Selection;
            if (product != null)
            {
                if (product.ProductCategoryId.HasValue)
                {
                    var categories = Categories.GetCollection().ToList();
                    var category1 = categories.SingleOrDefault(x => x.Id == product.ProductCategoryId.Value);
                    if (category1 != null)
                    {
                        var customizedOrders = category1.Dynamic.GetProperty<List<CustomizedOrder>>("CustomizedOrders");
                        if (customizedOrders != null)
                        {
                            var list = customizedOrders.Select(x => new RetailSelectionOptionVM()
                                {
                                    Name = x.Name,
                                    Description = x.PriceAdjustment.ToString("F2"),
                                    Type = SelectionOptionType.Option,
                                    CustomizedOrder = x
                                }).ToList();
                            options = new PagedCollectionView(list);
                        }
                    }
                }
            }
            // Set after the view is final, since the branch above may replace it.
            options.PageSize = 9;
            base.RaisePropertyChanged(() => Options);
            base.RaisePropertyChanged(() => ShowNext);
            base.RaisePropertyChanged(() => ShowPrevious);
        }
        #endregion
    }
}
