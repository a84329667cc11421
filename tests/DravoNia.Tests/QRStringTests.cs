/*
 * Checks QRString.Generate against a string rebuilt here from fixed-width fields. The fields are
 * padded or cut, an MD5 of the key plus those fields is put in front, and the result is
 * Base64-encoded. Bad amounts, bad dates and null input must come back as error text rather than
 * as exceptions.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using DravoNia;
using Xunit;

public class QRStringTests
{
    // Base64(MD5 hex of "merchant1" + prefix, then the prefix).
    static string Expected(string prefix)
    {
        using (var md5 = MD5.Create())
        {
            // BitConverter gives upper-case hex joined by dashes; removing the dashes leaves 32
            // hex characters.
            string hash = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes("merchant1" + prefix))).Replace("-", "");
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(hash + prefix));
        }
    }

    [Fact]
    public void PadsFieldsAndInterleavesTheKey()
    {
        // The branch is right-padded to 18, the receipt left-padded to 10 and the customer
        // right-padded to 15. Only the amount's integer part is kept, so 150.75 gives "150".
        string prefix = "1" + "BRANCH-0001".PadRight(18) + "11" + new string(' ', 18) + "1"
                      + "20240315103000" + "     12345" + "Alice          " + "150";
        Assert.Equal(Expected(prefix), QRString.Generate("BRANCH-0001", "Alice", "12345", "150.75", "20240315103000"));
        // A date of only 8 digits is left-padded with spaces to 14.
        Assert.Equal(Expected(prefix.Replace("20240315103000", "      20240315")), QRString.Generate("BRANCH-0001", "Alice", "12345", "150.75", "20240315"));
    }

    [Fact]
    public void CutsLongFieldsReceiptKeepingItsEnd()
    {
        string branch = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789XYZ";
        // Over-long fields are cut. The branch's next 18 characters fill the second wide field,
        // the receipt keeps its last 10 digits, the customer its first 15 characters, the amount
        // 12345678 becomes 1234567 and the date keeps its first 14 digits.
        string prefix = "1" + branch.Substring(0, 18) + "11" + branch.Substring(18, 18) + "1"
                      + "20240315103000" + "3456789012" + "Bartholomew Lon" + "1234567";
        Assert.Equal(Expected(prefix), QRString.Generate(branch, "Bartholomew Longname", "123456789012", "12345678.9", "2024031510300099"));
    }

    [Fact]
    public void BadInputGivesErrorText()
    {
        Assert.Equal("invalid transaction amount", QRString.Generate("B", "C", "1", "12x", "20240315103000"));
        Assert.Equal("invalid transaction date time", QRString.Generate("B", "C", "1", "10", "20241345103000"));
        Assert.Contains("NullReferenceException", QRString.Generate(null, "C", "1", "10", "20240315103000"));
    }
}
