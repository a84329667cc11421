/*
 * Maps each physical key of a SmartMovVM keypad to a function key, a caption and an optional icon,
 * keeping one such layout per screen state and repainting the keypad whenever the state changes.
 * The constructor first builds an icon cache, then builds every layout from it and adjusts several
 * layouts from configuration flags, then creates the keypad and paints the ItemSelection layout.
 * Key presses from the keypad, or passed in through ProcessSmartKey, come back into one handler
 * that forwards the current state and the pressed function key to MachineOutput subscribers. The
 * only press handled internally is Search in ItemInputReady, which switches to ItemSearchInput.
 * Assigning State and calling SetState, SetKeyNumberKeySet, SetPossibleMoves or ResetPossibleMoves
 * each clear the keypad and paint one layout, so the last of these calls decides what is shown.
 */
using ObsaLin.Common;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FontAwesome.WPF;

namespace ObsaLin.Applications
{
    /// <summary>
    /// One instance owns one keypad view model and the current state, and every paint method writes
    /// into that same keypad, replacing whatever an earlier call painted.
    /// </summary>
    public class SmartMovStateMachine
    {
        /// <summary>
        /// Raised with the state that is current at the moment of the press and the pressed key's
        /// function key. With no subscriber, presses in forwarded states have no effect, and in
        /// ItemSearchInput KeyContent is not filled either.
        /// </summary>
        public event Action<SmartMovState, SmartMovFunctionKey> MachineOutput;

        /// <summary>
        /// Order matters here. Images must exist before any layout indexes them, and every layout
        /// must exist before the first paint reads one. SmartMov must be created before painting,
        /// because painting writes into SmartMov.Keys. Configuration flags are read only here, so a
        /// flag changed later has no effect on an instance already built.
        /// </summary>
        public SmartMovStateMachine(IConfigurationManager configurationManager)
        {
            images = new Dictionary<string, ImageSource>();
            // Must run before the layouts below are built, because their initializers index images
            // by name and would throw KeyNotFoundException on an empty cache.
            loadImages();

            // Each layout maps a physical key to a tuple of the function key sent on press, the
            // caption, and an icon or null. In quantity entry the digits send their own digit,
            // Subtract sends Backspace, Enter confirms and Divide sends Back. Keys not listed come
            // up blank after a repaint.
            quantityInputKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) }
            };

            // Has the same mapping as the quantity layout but is held as a separate dictionary, so
            // either can be changed without touching the other. CashDrawerUnlock paints it.
            unlockDrawerKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) }
            };

            // Shown in ItemInputReady. Enter here sends Search, which the press handler intercepts
            // to switch into ItemSearchInput instead of forwarding it. Eight and Two send Up and
            // Down, and Add and Subtract send Plus and Minus.
            itemReadyKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Minus, "QTY -1", null) },
                { SmartMovKey.Add, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Plus, "QTY +1", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Up, "↑", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Down, "↓", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Search, "Search", null) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Clear, "Clear", null) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) }
            };

            // Phone-style text entry: each digit key carries a letter group plus its digit as the
            // caption, and a function key of its own. This class does not turn repeated presses
            // into letters; it only forwards the function key of each press.
            searchInputKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.symbol7, "-.7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.abc8, "abc8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.def9, "def9", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.ghi4, "ghi4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.jkl5, "jkl5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.mno6, "mno6", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.pqrs1, "pqrs1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.tuv2, "tuv2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.wxyz3, "wxyz3", null) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.space0, "(space)0", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) }
            };

            // When order points are enabled, the letter groups are replaced by plain digits 0 to
            // 9. Each key is removed before it is added because Dictionary.Add throws
            // ArgumentException on a key already present. Subtract, Enter and Divide keep their
            // entries.
            if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.EnableOrderPoint)) {
                searchInputKeySet.Remove(SmartMovKey.Zero);
                searchInputKeySet.Remove(SmartMovKey.One);
                searchInputKeySet.Remove(SmartMovKey.Two);
                searchInputKeySet.Remove(SmartMovKey.Three);
                searchInputKeySet.Remove(SmartMovKey.Four);
                searchInputKeySet.Remove(SmartMovKey.Five);
                searchInputKeySet.Remove(SmartMovKey.Six);
                searchInputKeySet.Remove(SmartMovKey.Seven);
                searchInputKeySet.Remove(SmartMovKey.Eight);
                searchInputKeySet.Remove(SmartMovKey.Nine);
                // Entries appended here are not tied to insertion order. Painting looks each entry
                // up by its SmartMovKey, so a digit lands on the same physical key it had before.
                searchInputKeySet.Add(SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null));
                searchInputKeySet.Add(SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null));
                searchInputKeySet.Add(SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null));
                searchInputKeySet.Add(SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null));
                searchInputKeySet.Add(SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null));
                searchInputKeySet.Add(SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null));
                searchInputKeySet.Add(SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null));
                searchInputKeySet.Add(SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null));
                searchInputKeySet.Add(SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null));
                searchInputKeySet.Add(SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null));
            }

            // Starts identical to searchInputKeySet but is a separate dictionary. It is never
            // painted for a state; only SetPossibleMoves, working on a copy, and
            // ResetPossibleMoves use it, so suggestion screens never alter the layout shown in
            // ItemSearchInput.
            alphaKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.symbol7, "-.7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.abc8, "abc8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.def9, "def9", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.ghi4, "ghi4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.jkl5, "jkl5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.mno6, "mno6", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.pqrs1, "pqrs1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.tuv2, "tuv2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.wxyz3, "wxyz3", null) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.space0, "(space)0", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) }
            };

            // Applies the same digit replacement as for the search layout, under the same flag.
            // With order points on, both text layouts show plain digits, and SetPossibleMoves
            // starts from digits as well.
            if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.EnableOrderPoint)) {
                alphaKeySet.Remove(SmartMovKey.Zero);
                alphaKeySet.Remove(SmartMovKey.One);
                alphaKeySet.Remove(SmartMovKey.Two);
                alphaKeySet.Remove(SmartMovKey.Three);
                alphaKeySet.Remove(SmartMovKey.Four);
                alphaKeySet.Remove(SmartMovKey.Five);
                alphaKeySet.Remove(SmartMovKey.Six);
                alphaKeySet.Remove(SmartMovKey.Seven);
                alphaKeySet.Remove(SmartMovKey.Eight);
                alphaKeySet.Remove(SmartMovKey.Nine);
                alphaKeySet.Add(SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null));
                alphaKeySet.Add(SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null));
                alphaKeySet.Add(SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null));
                alphaKeySet.Add(SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null));
                alphaKeySet.Add(SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null));
                alphaKeySet.Add(SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null));
                alphaKeySet.Add(SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null));
                alphaKeySet.Add(SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null));
                alphaKeySet.Add(SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null));
                alphaKeySet.Add(SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null));
            }

            // Main layout, painted by the constructor and for ItemSelection. Fifteen keys are
            // mapped here. Six starts unmapped and can only receive the kitchen printer toggle
            // further down.
            productSelectionKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Up, "Products", images["arrow_up_bricks"]) }, 
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Down, "Products", images["arrow_down_bricks"]) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CartUp, "Cart", images ["arrow_up_cart"]) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CartDown, "Cart", images ["arrow_down_cart"]) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CartPut, "+1", images ["cart_put"]) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CartRemove, "-1", images ["cart_remove"]) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CartDelete, "Delete", images ["cart_delete"]) },
                { SmartMovKey.Add, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Search, "Search", images ["magnifier"]) },
                { SmartMovKey.Multiply, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.EditQuantity, "Quantity", images ["counter"]) },
                { SmartMovKey.Decimal, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Clear, "Clear", images["draw_eraser"]) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Pay, "Pay", images ["money"]) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Hold, "Hold", images["control_pause_blue"]) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Options, "Category", images["categories"]) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Discount, "Discount", images["format_percentage"]) },
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OpenCashDrawer, "Open Drw", images["cash_register_unlocked"]) },
            };

            // Order point mode rewires five keys. Seven becomes Layout with the caption Back, Five
            // and Two become CustomizedOrder and TakeAwayToggle, One becomes PrintBill, and Four
            // loses its cart entry. Traced: 15 entries, minus and plus Seven gives 15, four
            // removals give 11, and three adds give 14. Four stays blank unless the sales person
            // flag re-adds it.
            if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.EnableOrderPoint)) {
                productSelectionKeySet.Remove(SmartMovKey.Seven);
                // Hold, which Seven held, is no longer reachable from this layout in order point
                // mode.
                productSelectionKeySet.Add(SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Layout, "Back", images["google_map"]));

                productSelectionKeySet.Remove(SmartMovKey.Four);
                productSelectionKeySet.Remove(SmartMovKey.One);
                productSelectionKeySet.Remove(SmartMovKey.Five);
                productSelectionKeySet.Remove(SmartMovKey.Two);
                productSelectionKeySet.Add(SmartMovKey.Five,  new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CustomizedOrder, "Special", images["bookmark_red"]));
                productSelectionKeySet.Add(SmartMovKey.Two,  new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.TakeAwayToggle, "Take Away", images["package"]));
                productSelectionKeySet.Add(SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.PrintBill, "Bill", images["receipt"]));

                enableOrderPoint = true;
            } else {
                // Kiosk mode is only consulted when order points are off. It swaps Five and Two
                // the same way but re-adds neither One nor Four, so both cart navigation keys are
                // left unmapped: 15 entries drop to 11 and come back to 13.
                if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.EnableRetailKiosk)) {
                    productSelectionKeySet.Remove(SmartMovKey.Four);
                    productSelectionKeySet.Remove(SmartMovKey.One);
                    productSelectionKeySet.Remove(SmartMovKey.Five);
                    productSelectionKeySet.Remove(SmartMovKey.Two);
                    productSelectionKeySet.Add(SmartMovKey.Five,  new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.CustomizedOrder, "Special", images["bookmark_red"]));
                    productSelectionKeySet.Add(SmartMovKey.Two,  new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.TakeAwayToggle, "Take Away", images["package"]));
                }
            }

            // Runs after both mode branches, so it applies in every mode. The Remove is needed
            // because in the default mode Four still holds CartUp and Add would throw. In the
            // other two modes Four is already gone and Remove simply returns false.
            if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.EnableSalesPersonPerItem)) {
                productSelectionKeySet.Remove(SmartMovKey.Four);
                productSelectionKeySet.Add(SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.SalesPerson, "Sales P.", images["user"]));
            }

            // Payment layout. Add sends NextPaymentMethod with an empty caption, and Decimal sends
            // DoubleZero. Enter and Multiply are not mapped here; they are added below according
            // to a configuration flag, so the Adds there cannot collide.
            numericKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Add, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.NextPaymentMethod, "", images ["textfield_go"]) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null) },
                { SmartMovKey.Decimal, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.DoubleZero, "00", null) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) }
            };

            // Order point entry has digits, Switch on Multiply, and a Special key on Decimal with
            // an empty caption and no icon. Divide is not mapped here, so the Add below cannot
            // collide.
            orderPointSelectionSet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Multiply, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.SwitchOrderPoint, "Switch", images ["arrow_switch"]) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null) },
                { SmartMovKey.Decimal, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Special, "", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]) }
            };

            // With order point closing enabled, Divide sends OrderPointClose with the cross icon.
            // Otherwise Divide stays blank in this layout.
            if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.EnableOrderPointClose)) {
                orderPointSelectionSet.Add(SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OrderPointClose, "Close", images ["cross"]));
            }

            // Used for both OrderPointSwitch and OrderPointCloseSelection. It differs from the
            // selection layout in two ways: Divide sends Layout with the undo icon, and there is
            // no Switch key on Multiply.
            orderPointSwitchKeySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>
            {
                { SmartMovKey.Subtract, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Backspace, "Backspace", images ["backspace"]) },
                { SmartMovKey.Divide, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Layout, string.Empty, images["undo"]) },
                { SmartMovKey.Zero, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Zero, "0", null) },
                { SmartMovKey.One, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.One, "1", null) },
                { SmartMovKey.Two, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Two, "2", null) },
                { SmartMovKey.Three, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Three, "3", null) },
                { SmartMovKey.Four, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Four, "4", null) },
                { SmartMovKey.Five, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Five, "5", null) },
                { SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Six, "6", null) },
                { SmartMovKey.Seven, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Seven, "7", null) },
                { SmartMovKey.Eight, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Eight, "8", null) },
                { SmartMovKey.Nine, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Nine, "9", null) },
                { SmartMovKey.Decimal, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.Special, "", null) },
                { SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]) }
            };

            // This flag is read through a plain string key rather than the typed CRMConfiguration
            // path used elsewhere. Either way, Enter and Multiply get one confirm variant each.
            // With the flag true, Enter sends OKWithReceipt and Multiply sends plain OK; with it
            // false, the roles swap. Icons move with the function key, and plain OK on Multiply
            // has an empty caption.
            if (configurationManager.Get<bool>("WithoutPrintReceipt"))
            {
                // Enter keeps the OK caption here but carries OKWithReceipt and the receipt_tick
                // icon.
                numericKeySet.Add(SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OKWithReceipt, "OK", images ["receipt_tick"]));
                numericKeySet.Add(SmartMovKey.Multiply, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, string.Empty, images ["tick"]));
            }
            else {
                numericKeySet.Add(SmartMovKey.Enter, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OK, "OK", images ["tick"]));
                numericKeySet.Add(SmartMovKey.Multiply, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.OKWithReceipt, "OK", images ["receipt_tick"]));
            }

            // If either category printer is enabled, the kitchen print toggle is added on Six. Six
            // is unmapped after every branch above, so this Add cannot collide.
            if (configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.Category1Printer.Enable) ||
                configurationManager.Set<CRMConfiguration> ().Get<bool> (x => x.Retail.Category2Printer.Enable))
            {
                productSelectionKeySet.Add(SmartMovKey.Six, new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.PrintToggle, "Kitchen", images["printer"]));
            }

            // Created only after every layout exists and before the first paint, which writes into
            // its Keys.
            SmartMov = new SmartMovVM(1);
            // The handler is attached to this instance only. ProcessSmartKey feeds the same
            // handler directly without going through the event.
            SmartMov.SmartKeyPressed += SmartMov_SmartKeyPressed;
            // Paints the ItemSelection layout without assigning State. The state field keeps its
            // default enum value until State is set or SetState is called, and a press before then
            // is dispatched under that default value.
            SetSmartMoveSet(SmartMovState.ItemSelection);
        }

        /// <summary>
        /// Every paint method writes into whichever instance this property holds. The
        /// SmartKeyPressed subscription, however, was made only on the instance created in the
        /// constructor.
        /// </summary>
        public SmartMovVM SmartMov { get; set; }

        /// <summary>
        /// Fills the icon cache with 34 entries. Each is a FontAwesome glyph rendered as an
        /// ImageSource in a brush that BrushConverter parses from a color name or hex string. Names
        /// must be unique because Dictionary.Add throws on a duplicate, and every name a layout
        /// indexes must be added here. The names are lookup keys only and need not match the glyph
        /// they hold.
        /// </summary>
        private void loadImages()
        {
            images.Add("cart", ImageAwesome.CreateImageSource(FontAwesomeIcon.ShoppingCart, new BrushConverter().ConvertFrom("#fa981c") as SolidColorBrush));
            images.Add("cart_edit", ImageAwesome.CreateImageSource(FontAwesomeIcon.ShoppingCart, new BrushConverter().ConvertFrom("#fa981c") as SolidColorBrush));
            images.Add("pencil", ImageAwesome.CreateImageSource(FontAwesomeIcon.Pencil, new BrushConverter().ConvertFrom("#fa981c") as SolidColorBrush));
            images.Add("tick", ImageAwesome.CreateImageSource(FontAwesomeIcon.Check, new BrushConverter().ConvertFrom("Lime") as SolidColorBrush));
            images.Add("cross", ImageAwesome.CreateImageSource(FontAwesomeIcon.Times, new BrushConverter().ConvertFrom("#ea5238") as SolidColorBrush));
            images.Add("magnifier", ImageAwesome.CreateImageSource(FontAwesomeIcon.Search, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("bricks", ImageAwesome.CreateImageSource(FontAwesomeIcon.CartPlus, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("cart_put", ImageAwesome.CreateImageSource(FontAwesomeIcon.CartPlus, new BrushConverter().ConvertFrom("LimeGreen") as SolidColorBrush));
            images.Add("cart_remove", ImageAwesome.CreateImageSource(FontAwesomeIcon.ShoppingCart, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("counter", ImageAwesome.CreateImageSource(FontAwesomeIcon.Calculator, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("arrow_up", ImageAwesome.CreateImageSource(FontAwesomeIcon.LongArrowUp, new BrushConverter().ConvertFrom("LimeGreen") as SolidColorBrush));
            images.Add("arrow_down", ImageAwesome.CreateImageSource(FontAwesomeIcon.LongArrowDown, new BrushConverter().ConvertFrom("LimeGreen") as SolidColorBrush));
            images.Add("money", ImageAwesome.CreateImageSource(FontAwesomeIcon.Money, new BrushConverter().ConvertFrom("LimeGreen") as SolidColorBrush));
            images.Add("draw_eraser", ImageAwesome.CreateImageSource(FontAwesomeIcon.Eraser, new BrushConverter().ConvertFrom("#ea5238") as SolidColorBrush));
            images.Add("cart_delete", ImageAwesome.CreateImageSource(FontAwesomeIcon.MinusCircle, new BrushConverter().ConvertFrom("#ea5238") as SolidColorBrush));
            images.Add("arrow_up_cart", ImageAwesome.CreateImageSource(FontAwesomeIcon.ChevronUp, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("arrow_down_cart", ImageAwesome.CreateImageSource(FontAwesomeIcon.ChevronDown, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("arrow_up_bricks", ImageAwesome.CreateImageSource(FontAwesomeIcon.ArrowCircleOutlineUp, new BrushConverter().ConvertFrom("LimeGreen") as SolidColorBrush));
            images.Add("arrow_down_bricks", ImageAwesome.CreateImageSource(FontAwesomeIcon.ArrowCircleOutlineDown, new BrushConverter().ConvertFrom("LimeGreen") as SolidColorBrush));
            images.Add("backspace", ImageAwesome.CreateImageSource(FontAwesomeIcon.LongArrowLeft, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("textfield_go", ImageAwesome.CreateImageSource(FontAwesomeIcon.LevelDown, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("undo", ImageAwesome.CreateImageSource(FontAwesomeIcon.Reply, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("control_pause_blue", ImageAwesome.CreateImageSource(FontAwesomeIcon.Pause, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("categories", ImageAwesome.CreateImageSource(FontAwesomeIcon.Th, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("format_percentage", ImageAwesome.CreateImageSource(FontAwesomeIcon.Usd, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            // receipt_tick and the receipt entry below share the File glyph and differ only in
            // color.
            images.Add("receipt_tick", ImageAwesome.CreateImageSource(FontAwesomeIcon.File, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("cash_register_unlocked", ImageAwesome.CreateImageSource(FontAwesomeIcon.UnlockAlt, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("google_map", ImageAwesome.CreateImageSource(FontAwesomeIcon.ReplyAll, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("printer", ImageAwesome.CreateImageSource(FontAwesomeIcon.Print, new BrushConverter().ConvertFrom("DarkGray") as SolidColorBrush));
            images.Add("arrow_switch", ImageAwesome.CreateImageSource(FontAwesomeIcon.Random, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("receipt", ImageAwesome.CreateImageSource(FontAwesomeIcon.File, new BrushConverter().ConvertFrom("Orange") as SolidColorBrush));
            images.Add("package", ImageAwesome.CreateImageSource(FontAwesomeIcon.Cube, new BrushConverter().ConvertFrom("Orange") as SolidColorBrush));
            images.Add("bookmark_red", ImageAwesome.CreateImageSource(FontAwesomeIcon.Bookmark, new BrushConverter().ConvertFrom("Orange") as SolidColorBrush));
            images.Add("user", ImageAwesome.CreateImageSource(FontAwesomeIcon.User, new BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
        }

        private ImageSource loadImage(string path)
        {
            var imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Absolute));
            imageSource.Freeze();
            return imageSource;
        }

        /// <summary>
        /// Lets other code inject a key press. It takes the same path as a press raised by the
        /// keypad, including the Search interception and the KeyContent handling.
        /// </summary>
        internal void ProcessSmartKey(SmartMovKeyVM item)
        {
            SmartMov_SmartKeyPressed(item);
        }

        /// <summary>
        /// Reset to null at the start of every press. It is set only for an AlphabetKey press in
        /// ItemSearchInput while a MachineOutput subscriber exists, so handlers can read the
        /// pressed key's content during that event. It holds that value until the next press clears
        /// it.
        /// </summary>
        public string KeyContent { get; set; }

        /// <summary>
        /// Dispatches on the current state. Every tested state forwards to MachineOutput, except
        /// that Search in ItemInputReady changes the state instead. Any state not tested below
        /// ignores the press after KeyContent is cleared.
        /// </summary>
        void SmartMov_SmartKeyPressed(SmartMovKeyVM key)
        {
            // Cleared first so content from a previous press cannot reach the handlers of this
            // one.
            KeyContent = null;

            // Each branch returns right after raising the event. A handler that changes State
            // therefore cannot cause a later branch to run for the same press.
            if (State == SmartMovState.CashDrawerUnlock)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }

            if (State == SmartMovState.OrderPointSelection)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }

            if (State == SmartMovState.OrderPointSwitch)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }

            if (State == SmartMovState.OrderPointCloseSelection)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }

            // ItemSelection, the layout shown after construction, forwards every press including
            // Search. Only ItemInputReady intercepts Search.
            if (State == SmartMovState.ItemSelection)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }
            
            // Quantity entry forwards digits, Backspace, OK and Back one by one. This class does
            // not accumulate the number.
            if (State == SmartMovState.ItemQuantityInput)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }
            
            // Search is consumed here: assigning State repaints the keypad with the search layout,
            // and MachineOutput is not raised for this press. Every other key in this state is
            // forwarded.
            if (State == SmartMovState.ItemInputReady)
            {
                if (key.FunctionKey == SmartMovFunctionKey.Search)
                {
                    State = SmartMovState.ItemSearchInput;
                    return;
                }

                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }
           
            // A subscriber check wraps both the KeyContent assignment and the event. With no
            // subscriber, KeyContent stays null even for an AlphabetKey press.
            if (State == SmartMovState.ItemSearchInput)
            {
                if (MachineOutput != null)
                {
                    // Only AlphabetKey presses, which SetPossibleMoves puts on the suggestion
                    // keys, carry content. Letter-group and digit function keys arrive with
                    // KeyContent null.
                    if (key.FunctionKey == SmartMovFunctionKey.AlphabetKey)
                        KeyContent = key.Content;
                    MachineOutput(State, key.FunctionKey);
                }
                return;
            }

            // Pay forwards every key, including OK, OKWithReceipt, DoubleZero and
            // NextPaymentMethod; this class does not act on any of them.
            if (State == SmartMovState.Pay)
            {
                if (MachineOutput != null)
                    MachineOutput(State, key.FunctionKey);
                return;
            }
        }

        /// <summary>
        /// Equivalent to assigning State: it repaints the keypad, even when the state is unchanged.
        /// </summary>
        public void SetState(SmartMovState state)
        {
            State = state;
        }

        private SmartMovFunctionKey directionKey(SmartMovKey key)
        {
            switch(key)
            {
                case SmartMovKey.Eight: return SmartMovFunctionKey.Up; 
                case SmartMovKey.Two: return SmartMovFunctionKey.Down; 
                case SmartMovKey.Four: return SmartMovFunctionKey.Left; 
                case SmartMovKey.Six: return SmartMovFunctionKey.Right;
                case SmartMovKey.Add: return SmartMovFunctionKey.Plus;
                case SmartMovKey.Subtract: return SmartMovFunctionKey.Minus;
                default: return SmartMovFunctionKey.None;
            }
        }

        /// <summary>
        /// Every set repaints, including setting the value already held. A MachineOutput handler
        /// that sets it gets the new layout painted before the press handler returns.
        /// </summary>
        public SmartMovState State 
        { 
            get { return state; }
            set
            {
                state = value;
                SetSmartMoveSet(state);
            }
        }
        /// <summary>
        /// Only the State setter writes this field. State and the painted layout therefore agree,
        /// except after the constructor, SetKeyNumberKeySet, SetPossibleMoves and
        /// ResetPossibleMoves, which paint without changing it.
        /// </summary>
        private SmartMovState state;

        /// <summary>
        /// Shows up to nine suggestions on the digit keys while keeping Subtract, Zero, Enter and
        /// Divide from alphaKeySet. State is not changed, so presses on suggestion keys are handled
        /// under whatever State already holds, and their content reaches KeyContent only in
        /// ItemSearchInput.
        /// </summary>
        public void SetPossibleMoves(List<string> possibleMoves, bool firstEntry = false)
        {
            // Edits a copy of alphaKeySet, so the suggestion labels written here and the digit
            // keys removed here leave the shared layout that ResetPossibleMoves shows unchanged.
            var keySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>(alphaKeySet);

            // On a null or empty list the copy is left unchanged and the keypad is simply
            // repainted from alphaKeySet. The firstEntry parameter has no effect on the result.
            if (possibleMoves != null && possibleMoves.Any())
            {
                // Slots fill in the order Seven, Eight, Nine, Four, Five, Six, One, Two, Three, so
                // suggestion i lands on the i-th key of that order. For example, three suggestions
                // fill Seven, Eight and Nine and remove Four through Three, which stay blank after
                // the clear below. A tenth suggestion or any later one is ignored.
                keySet[SmartMovKey.Seven] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[0], null);

                // Keys beyond the list length are removed rather than left with their alphaKeySet
                // mapping, so no letter group or digit mapping stays between or after the
                // suggestions. With exactly one suggestion, only Seven is set and all eight
                // following keys are removed.
                if (possibleMoves.Count > 1)
                    keySet[SmartMovKey.Eight] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[1], null);
                else 
                    keySet.Remove(SmartMovKey.Eight);

                if (possibleMoves.Count > 2)
                    keySet[SmartMovKey.Nine] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[2], null);
                else
                    keySet.Remove(SmartMovKey.Nine);

                if (possibleMoves.Count > 3)
                    keySet[SmartMovKey.Four] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[3], null);
                else
                    keySet.Remove(SmartMovKey.Four);

                if (possibleMoves.Count > 4)
                    keySet[SmartMovKey.Five] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[4], null);
                else
                    keySet.Remove(SmartMovKey.Five);

                if (possibleMoves.Count > 5)
                    keySet[SmartMovKey.Six] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[5], null);
                else
                    keySet.Remove(SmartMovKey.Six);

                if (possibleMoves.Count > 6)
                    keySet[SmartMovKey.One] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[6], null);
                else
                    keySet.Remove(SmartMovKey.One);

                if (possibleMoves.Count > 7)
                    keySet[SmartMovKey.Two] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[7], null);
                else
                    keySet.Remove(SmartMovKey.Two);

                // Three is the ninth and last slot. With nine or more suggestions, every digit key
                // except Zero shows a suggestion.
                if (possibleMoves.Count > 8)
                    keySet[SmartMovKey.Three] = new Tuple<SmartMovFunctionKey, string, ImageSource>(SmartMovFunctionKey.AlphabetKey, possibleMoves[8], null);
                else
                    keySet.Remove(SmartMovKey.Three);
            }

            if (keySet != null)
            {
                // Every keypad key is cleared first, so a key removed from the copy shows nothing
                // instead of the content of the previous layout.
                SmartMov.Keys.ToList().ForEach(x => x.Value.ClearKeyContent());
                keySet.ToList().ForEach(x =>
                {
                    // Item1, Item2 and Item3 are the function key, caption and icon. The keypad is
                    // indexed by each layout key, so every such key must exist in SmartMov.Keys.
                    SmartMov.Keys[x.Key].SetKeyContent(x.Value.Item1, x.Value.Item2, x.Value.Item3);
                });
            }
        }

        /// <summary>
        /// Repaints the keypad from alphaKeySet, which SetPossibleMoves leaves as it was built.
        /// </summary>
        public void ResetPossibleMoves()
        {
            // Paints the shared dictionary itself, not a copy, and leaves State as it is.
            var keySet = alphaKeySet;

            if (keySet != null)
            {
                // Clearing first matters for keys that alphaKeySet does not map, such as Add,
                // Multiply and Decimal, which an earlier layout may have set.
                SmartMov.Keys.ToList().ForEach(x => x.Value.ClearKeyContent());
                keySet.ToList().ForEach(x =>
                {
                    SmartMov.Keys[x.Key].SetKeyContent(x.Value.Item1, x.Value.Item2, x.Value.Item3);
                });
            }
        }

        /// <summary>
        /// Chooses the stored layout for a state and paints it. The dictionaries are used by
        /// reference, not copied.
        /// </summary>
        private void SetSmartMoveSet(SmartMovState state)
        {
            var keySet = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>>();

            switch (state) {
            // A state with no case leaves keySet null. The keypad is then neither cleared nor
            // repainted, so the previous layout stays visible.
            default: keySet = null; break;
            case SmartMovState.ItemInputReady: keySet = itemReadyKeySet; break;
            case SmartMovState.ItemQuantityInput: keySet = quantityInputKeySet; break;
            case SmartMovState.ItemSearchInput: keySet = searchInputKeySet; break;
            case SmartMovState.ItemSelection: keySet = productSelectionKeySet; break;
            case SmartMovState.Pay: keySet = numericKeySet; break;
            case SmartMovState.OrderPointSelection: keySet = orderPointSelectionSet; break;
            case SmartMovState.CashDrawerUnlock: keySet = unlockDrawerKeySet; break;
            case SmartMovState.OrderPointSwitch: keySet = orderPointSwitchKeySet; break;
            // OrderPointCloseSelection is painted with the same layout as OrderPointSwitch, so
            // both show Layout on Divide and no Switch key.
            case SmartMovState.OrderPointCloseSelection: keySet = orderPointSwitchKeySet; break;
            }

            if (keySet != null)
            {
                // Because the keypad is cleared before setting, a key missing from the chosen
                // layout comes up blank. For example, moving from Pay to ItemInputReady leaves
                // only seven keys labeled.
                SmartMov.Keys.ToList().ForEach(x => x.Value.ClearKeyContent());
                keySet.ToList().ForEach(x =>
                {
                    SmartMov.Keys[x.Key].SetKeyContent(x.Value.Item1, x.Value.Item2, x.Value.Item3);
                });
            }
        }

        /// <summary>
        /// Paints the search layout without changing State, so presses are still dispatched under
        /// the current state, and the next State assignment repaints over it. With order points on,
        /// this shows plain digits, because the constructor replaced the letter groups.
        /// </summary>
        public void SetKeyNumberKeySet()
        {
            var searchKeySet = searchInputKeySet;
            if (searchKeySet != null)
            {
                SmartMov.Keys.ToList().ForEach(x => x.Value.ClearKeyContent());
                searchKeySet.ToList().ForEach(x =>
                {
                    SmartMov.Keys[x.Key].SetKeyContent(x.Value.Item1, x.Value.Item2, x.Value.Item3);
                });
            }
        }

        /// <summary>
        /// The layouts are built once by the constructor and reused on every repaint, so a change
        /// to one appears the next time it is painted.
        /// </summary>
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> quantityInputKeySet;
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> itemReadyKeySet;
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> searchInputKeySet;
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> productSelectionKeySet;
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> numericKeySet;
        /// <summary>
        /// Holds a Divide entry only when order point closing is enabled.
        /// </summary>
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> orderPointSelectionSet;
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> unlockDrawerKeySet;
        /// <summary>
        /// Serves both OrderPointSwitch and OrderPointCloseSelection.
        /// </summary>
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> orderPointSwitchKeySet;
        /// <summary>
        /// Not used by any state in SetSmartMoveSet; only SetPossibleMoves, through a copy, and
        /// ResetPossibleMoves read it.
        /// </summary>
        Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string, ImageSource>> alphaKeySet;

        /// <summary>
        /// Filled by loadImages before any layout is built; nothing in this class removes entries
        /// afterwards.
        /// </summary>
        Dictionary<string, ImageSource> images;

        bool enableOrderPoint;
    }
}
