/*
 * Orders item-selection view models so that entries whose item code matches a filter come first.
 * The filter is a regex or a prefix string given to the constructor. With neither, the codes are
 * just sorted case-insensitively. Objects that are not view models sort ahead of all view models.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    public class FilterProductComparer : IComparer
    {
        private Regex regex;
        private string text;
        public FilterProductComparer(Regex regex)
        {
            this.regex = regex;
        }

        public FilterProductComparer(string text)
        {
            this.text = text;
        }


        public int Compare(object x, object y)
        {
            ItemSelectionVM model1 = x as ItemSelectionVM;
            ItemSelectionVM model2 = y as ItemSelectionVM;
            if (model1 == null && model2 == null)
            {
                return 0;
            }
            if (model1 == null && model2 != null)
            {
                return -1;
            }
            if (model1 != null && model2 == null)
            {
                return 1;
            }
            bool matchX = false;
            bool matchY = false;

            if (regex != null)
            {
              matchX = regex.IsMatch(model1.Model.ItemCode);
              matchY = regex.IsMatch(model2.Model.ItemCode);
            }

            // When a prefix is set, its result replaces any regex result. The prefix test is
            // case-sensitive, unlike the fallback ordering.
            if (!string.IsNullOrEmpty(text))
            {
                matchX = model1.Model.ItemCode.StartsWith(text);
                matchY = model2.Model.ItemCode.StartsWith(text);
            }
            else if (regex == null)
            {
                return StringComparer.InvariantCultureIgnoreCase.Compare(model1.Model.ItemCode, model2.Model.ItemCode);
            }

            if (matchX)
            {
                // Two matching entries compare equal, so the sort decides their relative order.
                if (matchY) return 0;
            }

            if (matchX && !matchY) return -1;

            if (!matchX)
            {
                if (matchY) return 1;
            }

            // Reached only when neither entry matches. With prefix "AB", "ABC" versus "XYZ"
            // returns -1 earlier, but "XYZ" versus "QRS" is ordered alphabetically here.
            return StringComparer.InvariantCultureIgnoreCase.Compare(model1.Model.ItemCode, model2.Model.ItemCode);
        }
    }
}
