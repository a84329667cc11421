/*
 * Builds a short server address from this machine's IPv4 address by encoding its four octets with
 * UrlShortener.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Windows;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace FileOrganizer.Applications
{
    public class ServerAddressVM
    {
        public string ServerAddress { get; set; }

        public ServerAddressVM()
        {
            var shortener = new UrlShortener();
            IPHostEntry host;
            string localIP = "?";
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // When several IPv4 addresses exist, the last one in the list wins.
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    localIP = ip.ToString();
                }
            }
            try
            {
                var items = localIP.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries).ToList();
                this.ServerAddress = shortener.Encode(Convert.ToInt32(items[0]), Convert.ToInt32(items[1]), Convert.ToInt32(items[2]), Convert.ToInt32(items[3]));
                shortener.Decode(this.ServerAddress);
            }
            catch
            {
            }
        }
    }
}
