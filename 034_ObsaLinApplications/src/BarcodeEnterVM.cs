/*
 * Collects key presses into a barcode string and, when Return is pressed, raises BarcodeEntered
 * with that text. The buffer is then cleared. The text is exposed through a change-notifying
 * property, so a bound view shows it as it grows.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class BarcodeEnterVM : NotificationObject
    {
        private string barcodeEnter;
        public string BarcodeEnter
        {
            get { return barcodeEnter; }
            set
            {
                barcodeEnter = value;
                RaisePropertyChanged(()=>BarcodeEnter);
            }
        }

        public bool NotFound { get; set; }

        public event Action<string> BarcodeEntered;

        /// <summary>
        /// Only digits, letters A to Z and the main-keyboard minus are accepted. Shift state is
        /// ignored, so letters are always upper case, and keypad digits are dropped.
        /// </summary>
        Dictionary<Key, string> validKeys = new Dictionary<Key, string>
        {
            {Key.D0,"0"},
            {Key.D1,"1"},
            {Key.D2,"2"},
            {Key.D3,"3"},
            {Key.D4,"4"},
            {Key.D5,"5"},
            {Key.D6,"6"},
            {Key.D7,"7"},
            {Key.D8,"8"},
            {Key.D9,"9"},
            {Key.A,"A"},
            {Key.B,"B"},
            {Key.C,"C"},
            {Key.D,"D"},
            {Key.E,"E"},
            {Key.F,"F"},
            {Key.G,"G"},
            {Key.H,"H"},
            {Key.I,"I"},
            {Key.J,"J"},
            {Key.K,"K"},
            {Key.L,"L"},
            {Key.M,"M"},
            {Key.N,"N"},
            {Key.O,"O"},
            {Key.Q,"Q"},
            {Key.P,"P"},
            {Key.R,"R"},
            {Key.S,"S"},
            {Key.T,"T"},
            {Key.U,"U"},
            {Key.V,"V"},
            {Key.W,"W"},
            {Key.X,"X"},
            {Key.Y,"Y"},
            {Key.Z,"Z"},
            {Key.OemMinus,"-"},
        };

        public void ProcessInput(Key keyInput)
        {
            Console.WriteLine(keyInput.ToString());
            // Clearing happens before the key is handled, so the buffer holds at most 21
            // characters. If Return arrives when the buffer holds 21, it is cleared first and no
            // event fires.
            if (!string.IsNullOrEmpty(BarcodeEnter) && BarcodeEnter.Length>20)
                BarcodeEnter = string.Empty;
            // Return is not in validKeys, so it only fires the event and resets the buffer;
            // nothing is appended.
            if (keyInput == Key.Return)
            {
                if (barcodeEnter != string.Empty && BarcodeEntered != null)
                {
                    BarcodeEntered(barcodeEnter);
                }
                BarcodeEnter = string.Empty;
            }
            if (isValidKey(keyInput))
            {
                BarcodeEnter += validKeys[keyInput];
            }
        }

        bool isValidKey(Key key)
        {
            return validKeys.ContainsKey(key);
        }

    }
}
