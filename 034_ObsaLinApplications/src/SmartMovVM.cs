/*
 * Models an on-screen keypad whose keys follow physical keyboard input, and sets up one such
 * keypad as a cash-register entry pad. The Keys dictionary is built once, in the constructor.
 * processKeyDown and processKeyUp look up the entries bound to a keyboard key and flip their
 * KeyPress flag; only the up call reports the key to SmartKeyPressed subscribers. The
 * cash-register class only gives keys their content and exposes the keypad; it handles no input
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The on-screen numeric keypad: one key per numeric-keypad key, lit while its keyboard key is
    /// down; releasing the key raises SmartKeyPressed with it.
    /// </summary>
    public class SmartMovVM : NotificationObject
    {
        /// <summary>
        /// Id is only stored. Digits answer to both the numeric-pad key and the top-row digit, so
        /// NumPad7 or D7 lights Seven, and Decimal also answers to OemPeriod. No Key value appears
        /// in two entries, so a keyboard key matches at most one keypad key.
        /// </summary>
        public SmartMovVM(int id)
        {
            this.Id = id;
            this.Keys = new Dictionary<SmartMovKey, SmartMovKeyVM>
            {
                { SmartMovKey.NumLock, new SmartMovKeyVM(Key.NumLock) },
                { SmartMovKey.Divide, new SmartMovKeyVM(Key.Divide) },
                { SmartMovKey.Multiply, new SmartMovKeyVM(Key.Multiply) },
                { SmartMovKey.Subtract, new SmartMovKeyVM(Key.Subtract) },
                { SmartMovKey.Seven, new SmartMovKeyVM(Key.NumPad7, Key.D7) },
                { SmartMovKey.Eight, new SmartMovKeyVM(Key.NumPad8, Key.D8) },
                { SmartMovKey.Nine, new SmartMovKeyVM(Key.NumPad9, Key.D9) },
                { SmartMovKey.Add, new SmartMovKeyVM(Key.Add) },
                { SmartMovKey.Four, new SmartMovKeyVM(Key.NumPad4, Key.D4) },
                { SmartMovKey.Five, new SmartMovKeyVM(Key.NumPad5, Key.D5) },
                { SmartMovKey.Six, new SmartMovKeyVM(Key.NumPad6, Key.D6) },
                { SmartMovKey.One, new SmartMovKeyVM(Key.NumPad1, Key.D1) },
                { SmartMovKey.Two, new SmartMovKeyVM(Key.NumPad2, Key.D2) },
                { SmartMovKey.Three, new SmartMovKeyVM(Key.NumPad3, Key.D3) },
                { SmartMovKey.Enter, new SmartMovKeyVM(Key.Enter) },
                { SmartMovKey.Zero, new SmartMovKeyVM(Key.NumPad0, Key.D0) },
                { SmartMovKey.Decimal, new SmartMovKeyVM(Key.Decimal, Key.OemPeriod) },
            };
        }

        public int Id { get; private set; }

        public Dictionary<SmartMovKey, SmartMovKeyVM> Keys { get; private set; }

        public event Action<SmartMovKeyVM> SmartKeyPressed;

        public void processKeyDown(Key key)
        {
            // A key that no entry binds, such as a letter, changes nothing; a second down for a
            // key already lit leaves it true.
            this.Keys.Values.Where(x => x.BindKeys.Contains(key)).ToList().ForEach(x => x.KeyPress = true);
        }

        public void processKeyUp(Key key)
        {
            // The event is raised even when no matching key-down came first, for example for a key
            // released after clearKeys ran.
            foreach (var smartKey in this.Keys.Values.Where(x => x.BindKeys.Contains(key)).ToList())
            {
                smartKey.KeyPress = false;
                // With no subscriber, the key is only turned off.
                this.SmartKeyPressed?.Invoke(smartKey);
            }
        }

        public void clearKeys()
        {
            // Turns every key off without raising SmartKeyPressed; a key that is still held still
            // raises the event on its release.
            this.Keys.Values.ToList().ForEach(x => x.KeyPress = false);
        }
    }

    /// <summary>
    /// The keypad of the cash drawer's opening balance: digits, the decimal point, backspace on the
    /// Add key and OK on Enter.
    /// </summary>
    public class CashRegisterControlStateMachine
    {
        public CashRegisterControlStateMachine()
        {
            // NumLock, Divide, Multiply and Subtract get no content here and stay as the
            // SmartMovVM constructor made them.
            this.SmartMov = new SmartMovVM(1);
            var keys = new Dictionary<SmartMovKey, Tuple<SmartMovFunctionKey, string>>
            {
                { SmartMovKey.Zero, Tuple.Create(SmartMovFunctionKey.Zero, "0") },
                { SmartMovKey.One, Tuple.Create(SmartMovFunctionKey.One, "1") },
                { SmartMovKey.Two, Tuple.Create(SmartMovFunctionKey.Two, "2") },
                { SmartMovKey.Three, Tuple.Create(SmartMovFunctionKey.Three, "3") },
                { SmartMovKey.Four, Tuple.Create(SmartMovFunctionKey.Four, "4") },
                { SmartMovKey.Five, Tuple.Create(SmartMovFunctionKey.Five, "5") },
                { SmartMovKey.Six, Tuple.Create(SmartMovFunctionKey.Six, "6") },
                { SmartMovKey.Seven, Tuple.Create(SmartMovFunctionKey.Seven, "7") },
                { SmartMovKey.Eight, Tuple.Create(SmartMovFunctionKey.Eight, "8") },
                { SmartMovKey.Nine, Tuple.Create(SmartMovFunctionKey.Nine, "9") },
                { SmartMovKey.Decimal, Tuple.Create(SmartMovFunctionKey.Decimal, ".") },
                { SmartMovKey.Add, Tuple.Create(SmartMovFunctionKey.Backspace, "<") },
                { SmartMovKey.Enter, Tuple.Create(SmartMovFunctionKey.OK, "OK") },
            };
            // Each entry's key must exist in SmartMov.Keys, or the indexer throws
            // KeyNotFoundException; all thirteen do. Item1 is the function and Item2 the text
            // passed to SetKeyContent.
            keys.ToList().ForEach(x => this.SmartMov.Keys[x.Key].SetKeyContent(x.Value.Item1, x.Value.Item2));
        }

        public SmartMovVM SmartMov { get; private set; }
    }
}
