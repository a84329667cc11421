/*
 * Builds two URLs on the machine's IPv4 address and renders each as a QR code image for the view.
 * One URL points at the configured server starting address, and the other points at an APK on the
 * same port. The URLs are fixed once in the constructor from DNS and configuration. The two images
 * are rebuilt on every navigation to the view. As a Prism navigation target it accepts every
 * navigation request and does nothing on leaving.
 */
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using System.Net;
using System.Windows.Media.Imaging;

namespace Grassland.Enterprise.Applications
{
    public class ServerAddressVM : INavigationAware
    {
        public string AddressUrl { get; set; }
        public string AppDownloadUrl { get; set; }

        public System.Windows.Media.Imaging.BitmapSource QRCode { get; set; }

        public System.Windows.Media.Imaging.BitmapSource DownloadQRCode { get; set; }

        public ServerAddressVM(IConfigurationManager configurationManager)
        {
            IPHostEntry localhost = Dns.GetHostEntry(Dns.GetHostName());
            // Stays "?" when the host has no IPv4 address, so both URLs then carry "?" as their
            // host.
            string localaddr = "?";

            // The loop keeps the last InterNetwork (IPv4) address in the list, so with several
            // adapters the later one wins.
            foreach (IPAddress p in localhost.AddressList)
            {
                if (p.AddressFamily.ToString() == "InterNetwork")
                {
                    localaddr = p.ToString();
                }
            }
            AddressUrl = $"http://{localaddr}:{configurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.ServerAddress.Port)}{configurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.ServerAddress.StartingAddress)}";
            AppDownloadUrl = $"http://{localaddr}:{configurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.ServerAddress.Port)}/grassland.apk";
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // PureBarcode gives a bare 300x300 code with no text drawn under it.
            var writer = new ZXing.BarcodeWriter()
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions() { Height = 300, Width = 300, PureBarcode = true }
            };

            var bmp = writer.Write(AddressUrl);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();  //实例化内存流
            // The bitmap is serialized to BMP in memory so that WPF's BitmapImage can decode it.
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);      //将二维码图片写入内存流

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            // OnLoad makes BitmapImage read the whole stream during EndInit, so the finished image
            // no longer needs the stream.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            this.QRCode = bitmapImage;

            // Same steps again for the APK download URL.
            writer = new ZXing.BarcodeWriter()
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions() { Height = 300, Width = 300, PureBarcode = true }
            };

            bmp = writer.Write(AppDownloadUrl);
            ms = new System.IO.MemoryStream();  //实例化内存流
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);      //将二维码图片写入内存流

             bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            this.DownloadQRCode = bitmapImage;
        }

        public string ViewName
        {
            get
            {
                return "Server Address";
            }
        }
    }
}
