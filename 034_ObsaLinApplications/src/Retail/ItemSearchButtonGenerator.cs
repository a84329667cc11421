/*
 * Builds the labels for search buttons that narrow a product list by item code. RetrieveStartMoves
 * gives the first buttons: "123" for numeric codes plus the letter prefixes that come before the
 * first digit. RetrievePossibleMoves gives the next non-digit characters that can follow text
 * already typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications.Retail
{
    public class ItemSearchButtonGenerator
    {
        /// <summary>
        /// Example: with currentText "AB" and optionCharacter "-", the codes "ABC1", "ABD" and
        /// "AB-X" yield "C", "D" and "X". Products whose remainder is empty or starts with a digit
        /// add no button.
        /// </summary>
        public static List<string> RetrievePossibleMoves(string currentText, List<Grassland.Enterprise.Domain.Product> filteredList, string optionCharacter)
        {
            return filteredList.Where(x=>!string.IsNullOrEmpty(x.ItemCode)).Where(x => x.ItemCode.StartsWith(currentText)).ToList()
                .Select(x =>
                {
                    var afterString = x.ItemCode.Remove(0, currentText.Length);
                    if (!string.IsNullOrEmpty(optionCharacter))
                    {
                        afterString = afterString.Replace(optionCharacter, "");
                    }

                    if (afterString.Length > 0)
                    {
                        return afterString.Substring(0, 1);
                    }

                    return string.Empty;
                })
                .Distinct()
                .Where(x => !string.IsNullOrEmpty(x) && !char.IsNumber(x, 0))
                .OrderBy(x=>x)
                .ToList();
        }

        /// <summary>
        /// Example: the codes "AB12", "C5" and "123" give "123", "AB", "C". A code with no digit
        /// (IndexOfAny returns -1) or starting with a digit adds no prefix, and "123" always comes
        /// first.
        /// </summary>
        public static List<string> RetrieveStartMoves(List<Grassland.Enterprise.Domain.Product> filteredList)
        {
            var startMoves = new List<string>();

            var itemCodeNumberList = filteredList.Where(x => !string.IsNullOrEmpty(x.ItemCode) && char.IsDigit(x.ItemCode[0]));
            if (itemCodeNumberList.Any())
            {
                startMoves.Add("123");
            }

            var nonItemCodeNumberList = filteredList.Where(x => !string.IsNullOrEmpty(x.ItemCode) && !char.IsDigit(x.ItemCode[0]));
            if (nonItemCodeNumberList.Any())
            {
                startMoves.AddRange(nonItemCodeNumberList.OrderBy(x=>x.ItemCode).Select(x => 
                {
                    var index = x.ItemCode.IndexOfAny("1234567890".ToCharArray());
                    if (index > 0)
                    {
                        return x.ItemCode.Substring(0, index);
                    }

                    return string.Empty;
                }).Distinct().ToList());
            }

            startMoves.RemoveAll(x => string.IsNullOrEmpty(x));

            // A lone "123" offers no real choice, so no start buttons are returned.
            if (startMoves.Count == 1 && startMoves.First() == "123")
            {
                return new List<string>();
            }
            return startMoves;
        }
    }
}
