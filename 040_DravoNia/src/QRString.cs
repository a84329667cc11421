/*
 * Builds a Base64 QR payload from branch, cashier, receipt, amount and date-time fields, returning
 * error text instead of throwing. Generate forces each field to a fixed width, checks the amount
 * and the date, then passes the fixed-width fields to encryptData. encryptData mixes the key into
 * the branch id, appends the other fields, and prefixes an uppercase hex MD5 of a constant plus
 * that text.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace DravoNia
{
    public static class QRString
    {
        /// <summary>
        /// encryptData reads this by character position, so it must be at least four characters
        /// long.
        /// </summary>
        private static string M_Key = "1111";
        private static CultureInfo provider = CultureInfo.InvariantCulture;

        /// <summary>
        /// Any failure, including a null argument, comes back as the exception's text rather than
        /// being thrown, so callers get a string either way.
        /// </summary>
        public static string Generate(string M_BranchId, string M_CashierName, string Trn_ReceiptNo, string Trn_Amount, string Trn_DateTime)
        {
            try
            {
                M_BranchId = M_BranchId.Length > 36 ? M_BranchId.Substring(0, 36) : M_BranchId;
                M_BranchId = M_BranchId.Length < 36 ? M_BranchId.PadRight(36) : M_BranchId;

                M_CashierName = M_CashierName.Length > 15 ? M_CashierName.Substring(0, 15) : M_CashierName;
                M_CashierName = M_CashierName.Length < 15 ? M_CashierName.PadRight(15) : M_CashierName;

                // Keeps the last ten characters, unlike the other fields, which keep the first
                // ones, and pads on the left.
                Trn_ReceiptNo = Trn_ReceiptNo.Length > 10 ? Trn_ReceiptNo.Substring(Trn_ReceiptNo.Length - 10, 10) : Trn_ReceiptNo;
                Trn_ReceiptNo = Trn_ReceiptNo.Length < 10 ? Trn_ReceiptNo.PadLeft(10) : Trn_ReceiptNo;

                Trn_DateTime = Trn_DateTime.Length > 14 ? Trn_DateTime.Substring(0, 14) : Trn_DateTime;
                Trn_DateTime = Trn_DateTime.Length < 14 ? Trn_DateTime.PadLeft(14) : Trn_DateTime;

                // The amount is truncated but not padded, so "1234.567" becomes "1234.56" and only
                // "1234" reaches the payload.
                Trn_Amount = Trn_Amount.Length > 7 ? Trn_Amount.Substring(0, 7) : Trn_Amount;
                try
                {
                    Convert.ToDecimal(Trn_Amount);
                }
                catch
                {
                    return "invalid transaction amount";
                }

                // An unparsable string leaves the default DateTime, which formats as
                // "00010101000000", so that value marks failure.
                DateTime Trn_DateTime2 = FromStringToDate(Trn_DateTime);
                string TYM_Date = FromDateToString(Trn_DateTime2);
                if(TYM_Date == "00010101000000")
                {
                    return "invalid transaction date time";
                }
                // Passes the padded string, not the parsed date, so the payload carries the
                // fourteen characters as given.
                return encryptData(M_BranchId, M_CashierName, Trn_ReceiptNo, Trn_Amount, Trn_DateTime);
            }
            catch(Exception e)
            {
                return e.ToString();
            }
            
        }

        private static string encryptData(string M_BranchId, string M_CashierName, string Trn_ReceiptNo, string Trn_Amount, string Trn_DateTime)
        {
            try
            {
                string M_BranchID_encrypted = M_BranchId;
                string M_Key_encrypted = M_Key;
                string Trn_ReceiptNo_encrypted = Trn_ReceiptNo;
                string M_CashierName_encrypted = M_CashierName;
                string Trn_Amount_encrypted = Trn_Amount;

                string[] Trn_Amount_encrypted_split = Trn_Amount_encrypted.Split('.');
                string Trn_DateTime_encrypted = Trn_DateTime;

                // Takes key character 0, branch characters 0 to 17, key characters 2 and 3, branch
                // characters 18 to 35, then key character 1, giving 40 characters. This needs the
                // 36-character branch id from Generate.
                string qrString = M_Key_encrypted.Substring(0, 1) + M_BranchID_encrypted.Substring(0, 18) +
                                    M_Key_encrypted.Substring(2, 2) + M_BranchID_encrypted.Substring(18, 18) +
                                    M_Key_encrypted.Substring(1, 1);
                string TransactionPrefix = qrString + Trn_DateTime_encrypted + Trn_ReceiptNo_encrypted;

                // This is zero when called from Generate because the receipt is already ten
                // characters, and the cashier loop below likewise adds nothing.
                int s = 10 - Trn_ReceiptNo_encrypted.Length;

                for (int i = 0; i < s; i++)
                {
                    TransactionPrefix = TransactionPrefix + " ";
                }

                TransactionPrefix = TransactionPrefix + M_CashierName_encrypted;

                int s1 = 15 - M_CashierName_encrypted.Length;

                for (int i = 0; i < s1; i++)
                {
                    TransactionPrefix = TransactionPrefix + " ";
                }

                TransactionPrefix = TransactionPrefix + Trn_Amount_encrypted_split[0];

                // The hash is taken over ASCII bytes, so any non-ASCII character hashes as '?',
                // while the Base64 step encodes it as UTF-8.
                string hash = CalculateMD5Hash("merchant1" + TransactionPrefix);
                string base64String = Base64Encode(hash + TransactionPrefix);

                return base64String;
            }
            catch(Exception e)
            {
                return e.ToString();
            }
        }


        private static string CalculateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            var sb = new System.Text.StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        private static string Base64Encode(string plainText)
        {
            
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Only a trimmed length of exactly 8 selects the date-only format, giving midnight. Every
        /// other length is parsed untrimmed against the fourteen-character format.
        /// </summary>
        private static DateTime FromStringToDate(string _dateString)
        {
            DateTime _date;
            int _dateLength = _dateString.Trim().Length;
            switch (_dateLength.ToString())
            {
                case "8":
                    DateTime.TryParseExact(_dateString.Trim(), "yyyyMMdd", provider, DateTimeStyles.None, out _date);
                    break;
                default:
                    DateTime.TryParseExact(_dateString, "yyyyMMddHHmmss", provider, DateTimeStyles.None, out _date);
                    break;
            }
            return _date;
        }

        private static string FromDateToString(DateTime _date)
        {
            return _date.ToString("yyyyMMddHHmmss");
        }

        private static string FromDateToStringFormat(DateTime _date)
        {
            return _date.ToString("dd-MM-yyyy");
        }

    }
}
