/*
 * Sets up a SmartMovVM keypad as a numeric entry pad. The constructor first renders a few
 * FontAwesome icons into a name-keyed image cache. It then builds a table that gives each physical
 * key a function, a caption and an optional icon, and applies it. Applying a table blanks every
 * key before filling the listed ones, so keys missing from the table end up empty.
 */
using Grassland.Applications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications
{
    public class SelectionGridStateMachine
    {
        /// <summary>
        /// Keypad view model whose key contents this class sets.
        /// </summary>
        public SmartMovVM SmartMov { get; set; }
        /// <summary>
        /// Icons keyed by short names, filled by loadImages.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.Media.ImageSource> images = new System.Collections.Generic.Dictionary<string, System.Windows.Media.ImageSource>();
        private System.Collections.Generic.Dictionary<SmartMovKey, System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>> numericKeySet;

        public SelectionGridStateMachine()
        {
            SmartMov = new SmartMovVM(1);
            // Must run before the table below, which reads images["backspace"], images["tick"] and
            // images["undo"]; a missing entry would throw KeyNotFoundException.
            loadImages();
            // Digits and the decimal point use their character as caption with no icon; Add
            // becomes Backspace, Enter becomes OK with the tick, and Subtract becomes Back with
            // the undo icon.
            numericKeySet = new System.Collections.Generic.Dictionary<SmartMovKey, System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>>
            {
                { SmartMovKey.Add,      new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Backspace,  "", images["backspace"]) },
                { SmartMovKey.Zero,     new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Zero,       "0", null) },
                { SmartMovKey.One,      new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.One,        "1", null) },
                { SmartMovKey.Two,      new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Two,        "2", null) },
                { SmartMovKey.Three,    new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Three,      "3", null) },
                { SmartMovKey.Four,     new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Four,       "4", null) },
                { SmartMovKey.Five,     new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Five,       "5", null) },
                { SmartMovKey.Six,      new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Six,        "6", null) },
                { SmartMovKey.Seven,    new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Seven,      "7", null) },
                { SmartMovKey.Eight,    new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Eight,      "8", null) },
                { SmartMovKey.Nine,     new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Nine,       "9", null) },
                { SmartMovKey.Decimal,  new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Decimal,   ".", null) },
                { SmartMovKey.Enter,    new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.OK,        "OK", images["tick"]) },
                { SmartMovKey.Subtract, new System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>(SmartMovFunctionKey.Back, string.Empty, images["undo"]) },
            };
            SetSmartMoveKeySet(numericKeySet);
        }

        private void SetSmartMoveKeySet(System.Collections.Generic.Dictionary<SmartMovKey, System.Tuple<SmartMovFunctionKey, string, System.Windows.Media.ImageSource>> keySet)
        {
            // A null table leaves the current key contents untouched.
            if (keySet != null)
            {
                // Clearing every key first keeps content from an earlier table off keys that the
                // new table omits.
                SmartMov.Keys.ToList().ForEach(x => x.Value.ClearKeyContent());
                // Item1 is the function, Item2 the caption, and Item3 the icon, or null for none.
                keySet.ToList()
                    .ForEach(x => SmartMov.Keys[x.Key].SetKeyContent(x.Value.Item1, x.Value.Item2, x.Value.Item3));
            }

        }

        private void loadImages()
        {
            // BrushConverter accepts colour names such as Lime or hex strings such as #ea5238, and
            // both produce a SolidColorBrush, so the cast holds.
            images.Add("tick", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Check, ((System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("Lime"))));
            images.Add("cross", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Times, ((System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#ea5238"))));
            images.Add("undo", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Reply, ((System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("CornflowerBlue"))));
            images.Add("backspace", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.LongArrowLeft, ((System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("CornflowerBlue"))));
        }

        private System.Windows.Media.ImageSource loadImage(string path)
        {
            // With UriKind.Absolute, a relative path throws UriFormatException.
            var image = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(path, System.UriKind.Absolute));
            // Freezing makes the bitmap read-only, so it can be shared, including across threads.
            image.Freeze();

            return image;
        }

    }
}
