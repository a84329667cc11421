/*
 * Builds two addresses from this machine's IPv4 address and the configured server port, and shows
 * them as QR codes. One points at the server's starting address, the other at an APK download on
 * the same host and port. The constructor computes both URLs once. Each navigation to the view
 * renders them again as 300 by 300 QR images, which are exposed as WPF bitmaps for binding.
 */
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Net;
using ZXing;
using System.Windows.Media.Imaging;
using ZXing.Common;
using System.IO;

namespace ObsaLin.Applications
{
    public class AndroidSetupVM : INavigationAware
    {
        public String AddressUrl { get; set; }
        public String AppDownloadUrl { get; set; }

        public System.Windows.Media.Imaging.BitmapSource QRCode { get; set; }
        public System.Windows.Media.Imaging.BitmapSource DownloadQRCode { get; set; }

        public AndroidSetupVM(IConfigurationManager configurationManager)
        {

            String hostIp = "?";
            IPHostEntry ipHost = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in ipHost.AddressList)
            {
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    hostIp = ip.ToString();
                }
            }

            AddressUrl = "http://" + hostIp + ":" + configurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.ServerAddress.Port) + configurationManager.Set<EnterpriseConfiguration>().Get<String>(x => x.ServerAddress.StartingAddress);
            AppDownloadUrl = "http://" + hostIp + ":" + configurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.ServerAddress.Port) + "/velvolor.apk";
        }

        /// <summary>
        /// Returning true lets Prism reuse the existing instance, so the QR codes are regenerated
        /// in OnNavigatedTo on every visit.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {


        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            // PureBarcode draws only the code, with no human-readable text beneath it.
            writer.Options = new EncodingOptions
            {
                Height = 300,
                Width = 300,
                PureBarcode = true
            };

            var barcodeBitmap = writer.Write(AddressUrl);

            MemoryStream stream = new MemoryStream();
            barcodeBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // The stream is rewound so that BitmapImage reads the bitmap from its start.
            stream.Position = 0;
            BitmapImage bmpImage = new BitmapImage();
            bmpImage.BeginInit();
            bmpImage.StreamSource = stream;
            // OnLoad decodes the pixels at EndInit, so the image does not depend on the stream
            // afterwards.
            bmpImage.CacheOption = BitmapCacheOption.OnLoad;
            bmpImage.EndInit();
            QRCode = bmpImage;

            {
                // The download code uses the same settings, but encodes AppDownloadUrl.
                var writer2 = new BarcodeWriter();
                writer2.Format = BarcodeFormat.QR_CODE;
                writer2.Options = new EncodingOptions
                {
                    Height = 300,
                    Width = 300,
                    PureBarcode = true
                };

                var barcodeBitmap2 = writer2.Write(AppDownloadUrl);

                stream = new System.IO.MemoryStream();
                barcodeBitmap2.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                stream.Position = 0;
                BitmapImage bmpImage2 = new BitmapImage();
                bmpImage2.BeginInit();
                bmpImage2.StreamSource = stream;
                bmpImage2.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage2.EndInit();
                DownloadQRCode = bmpImage2;

            }
        }

        public string ViewName
        {
            get
            {
                return "Android Setup";
            }
        }
    }
}
