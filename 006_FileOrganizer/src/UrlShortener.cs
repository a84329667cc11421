/*
 * Turns an IPv4 address into a short code of digits and capital letters, and back again. Encode
 * packs the four octets into one number and writes it in base 36 with the most significant digit
 * first; Decode reverses both steps.
 */
using System;
using System.Linq;

namespace FileOrganizer
{
    public class UrlShortener
    {
        char[] validCharaters = {
                                    '0','1','2','3','4','5','6','7','8','9',
                                    'A','B','C','D','E','F','G','H','I','J',
                                    'K','L','M','N','O','P','Q','R','S','T',
                                    'U','V','W','X','Y','Z'
                                };
        public string Encode(int p1, int p2, int p3, int p4)
        {
            // The 192.168 and 0.0 prefixes are swapped, so 192.168 addresses pack to small numbers
            // and get short codes; Decode swaps them back.
            if (p1 == 192 && p2 == 168)
            {
                p1 = 0;
                p2 = 0;
            }
            else if (p1 == 0 && p2 == 0)
            {
                p1 = 192;
                p2 = 168;
            }

            double ip = (p1 * Math.Pow(256, 3) + p2 * Math.Pow(256, 2) + p3 * Math.Pow(256, 1) + p4);
            uint m = (uint)ip;

            int base62Value = validCharaters.Length;
            string s = string.Empty;

            while (m >= base62Value)
            {
                long quotient = m / base62Value; // calculate the quotient
                long remainder = m - (quotient * base62Value); // calculate the rest
                m = (uint)quotient;
                s = s.Insert(0, validCharaters[remainder].ToString());
            }

            s = s.Insert(0, validCharaters[m].ToString());
            return s;
        }

        public Tuple<uint, uint, uint, uint> Decode(string encoded)
        {
            uint decoded = 0;

            for (int i = 0; i < encoded.Length; i++)
            {
                char c = encoded[encoded.Length - i - 1];
                var index = validCharaters.ToList().IndexOf(c);
                // Characters are read from the right, each weighted by a growing power of 36, so
                // "76" gives 6 + 7 × 36 = 258.
                decoded += (uint)index * (uint)Math.Pow(validCharaters.Length, i);
            }

            var op = new uint[4];

            for (int p = 0; p < 4; p++)
            {
                // Each octet is the integer part of the remaining value divided by its power of
                // 256, so 258 splits into 0, 0, 1, 2; the prefix swap then restores 192.168.
                op[p] = (uint)(decoded / Math.Pow(256, (3 - p)));
                decoded = decoded - (uint)(op[p] * Math.Pow(256, (3 - p)));
            }

            if (op[0] == 0 && op[1] == 0)
            {
                op[0] = 192;
                op[1] = 168;
            }
            else if (op[0] == 192 && op[1] == 168)
            {
                op[0] = 0;
                op[1] = 0;
            }

            return new Tuple<uint, uint, uint, uint>(op[0], op[1], op[2], op[3]);
        }
    }
}
