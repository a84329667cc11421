/*
 * Shows a preview of raw ESC/POS printer text in a rich text box. SetText removes or relabels
 * printer commands, escapes the rest, wraps it in FlowDocument XAML and parses it. Raster image
 * blocks are cut out first, stored in images and replaced by named Image placeholders; after
 * parsing, these are filled with bitmaps built by ConvertToImage. Formatting other than double
 * size is dropped, and cuts, beeps and the cash drawer appear as bracketed labels.
 */
using Grassland.POSDevice.Common;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// ESCPOSPrinterDemo.xaml 的交互逻辑
    /// </summary>
    public partial class ESCPOSPrinterDemo : Window
    {
        /// <summary>
        /// Raw image blocks in the order found; the entry at position n fills the placeholder named
        /// image{n+1}.
        /// </summary>
        public List<string> images = new List<string>();
        public ESCPOSPrinterDemo()
        {
            InitializeComponent();
            // A monospaced font keeps fixed-width receipt columns aligned.
            richTextBox.FontFamily = new FontFamily("Consolas");

        }

        public void SetText(string text, string printer)
        {
            this.Title = printer;
            text = text.Replace(ESCPOSCommands.EnterChineseMode, string.Empty);
            text = text.Replace(ESCPOSCommands.ExitChineseMode, string.Empty);
            // The lazy pattern ends each image block at the first end marker, so consecutive
            // blocks are taken one by one.
            if (System.Text.RegularExpressions.Regex.IsMatch(text,  "\x001b\x0040\x001b\x0033(.|\n)+?\x001b\x0033\x001e"))
            {
                var ms = System.Text.RegularExpressions.Regex.Matches(text, "\x001b\x0040\x001b\x0033(.|\n)+?\x001b\x0033\x001e").OfType<Match>().ToList();
                foreach (var item in ms)
                {
                    var gp = item.Groups.OfType<Group>().FirstOrDefault(x => x.Value.Contains("\x001b\x0040\x001b\x0033"));
                    if (gp != null)
                    {
                        // Code page 28591 maps every byte to the char of the same value, which
                        // ConvertToImage relies on when it casts each char back to a byte.
                        var bytes = Encoding.Default.GetBytes(gp.Value);
                        var imageCode = Encoding.GetEncoding(28591).GetString(bytes);

                        images.Add(imageCode);
                        // Placeholders are numbered from images.Count, so the first block becomes
                        // image1.
                        text = text.Replace(gp.Value, string.Format("<Image Name=\"{0}\" />", "image" + images.Count));
                    }
                }
            }
            // Markup characters in the receipt text are escaped before the XAML tags are added;
            // the image placeholders inserted above are then restored as tags.
            text = text.Replace(ESCPOSCommands.CashDrawer, "(----Cash Drawer Open----)");
            // Ampersands are escaped before angle brackets so the entities produced next are not
            // escaped a second time.
            text = text.Replace("&", "&amp;");
            text = text.Replace("<", "&lt;").Replace(">", "&gt;");
            text = System.Text.RegularExpressions.Regex.Replace(text, "&lt;Image Name=\"(image\\d+)\" /&gt;", "<Image Name=\"$1\" />");

            // Each newline becomes a LineBreak element, and xml:space="preserve" in the wrapper
            // keeps runs of spaces.
            text = System.Text.RegularExpressions.Regex.Replace(text, "\n", "<LineBreak />");

            // Text inside the double-height and double-width pair becomes a 24px Run; the
            // character class excludes \x001b, '!' and NUL, so a match cannot run across another
            // command.
            text = System.Text.RegularExpressions.Regex.Replace(text,
                ESCPOSCommands.EnterDoubleHeight
                + ESCPOSCommands.EnterDoubleWidth
                + "([^\x001b!\0]*)?"
                + ESCPOSCommands.ExitDoubleHeight
                + ESCPOSCommands.ExitDoubleWidth, "<Run FontSize=\"24px\">$1</Run>");

            ////  exit bold
            text = text.Replace(ESCPOSCommands.EnterBold, string.Empty);
            text = text.Replace(ESCPOSCommands.ExitBold, string.Empty);

            ////  left align
            text = text.Replace(ESCPOSCommands.LeftAlign, string.Empty);

            ////  center align
            text = text.Replace(ESCPOSCommands.CenterAlign, string.Empty);

            ////  right align
            text = text.Replace(ESCPOSCommands.RightAlign, string.Empty);

            ////  exit underline
            text = text.Replace(ESCPOSCommands.ExitUnderline, string.Empty);
            text = text.Replace(ESCPOSCommands.EnterUnderline, string.Empty);
            text = text.Replace(ESCPOSCommands.FullCut, "(----Full Cut----)");
            text = text.Replace(ESCPOSCommands.PartialCut, "(----Partial Cut----)");

            text = text.Replace(ESCPOSCommands.Beep, "(----Beep----)");

            text = "<FlowDocument xml:space=\"preserve\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Paragraph>" + text + "</Paragraph></FlowDocument>";

            // Parsing fails if any markup is left unescaped, so every replacement above must run
            // first.
            this.richTextBox.Document = (FlowDocument)XamlReader.Parse(text);

            foreach (var item in images)
            {
                var index = images.IndexOf(item) + 1;

                // Each placeholder is found by name in the parsed document and given its decoded
                // bitmap, shown at the pixel size divided by 1.7.
                var find = this.richTextBox.Document.FindName("image" + index) as System.Windows.Controls.Image;


                var dims = ConvertToImage(item);

                find.Source = dims.Item3;
                find.Width = dims.Item1 / 1.7;
                find.Height = dims.Item2 / 1.7;
            }

        }

        /// <summary>
        /// Returns width, height and bitmap for one image block. After the outer chars are trimmed,
        /// bytes 3 and 4 give the width as low + high × 256, so 64 and 1 give 320 columns; imgWidth
        /// triples that and the division below undoes it.
        /// </summary>
        public Tuple<int, int, BitmapImage> ConvertToImage(string imageCode)
        {
            var encoded = new string(imageCode.Skip(5).Take(imageCode.Length - 5 - 3).ToArray());
            var command = encoded.Select(x => (byte)x).ToArray();
            var lowSeg = command[3];
            var highSeg = command[4];

            var imgWidth = (lowSeg + highSeg * 256) * 3;

            var str = new string(command.Take(5).Select(x => (char)x).ToArray());

            // The first five bytes serve as the separator between stripes, so splitting yields one
            // piece per stripe. Each piece loses its last byte, and every stripe adds 24 rows to
            // the height.
            var strlist = encoded.Split(new string[] { str }, StringSplitOptions.RemoveEmptyEntries);
            byte[][] imageDataList = strlist.Select(x => x.Select(y => (byte)y).Take(x.Length - 1).ToArray()).ToArray();

            int imageWidth = imgWidth / 3;
            int imageHeight = imageDataList.Count() * 3 * 8;

            //使用8位图绘制
            var image = new System.Drawing.Bitmap(imageWidth, imageHeight, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            // The palette is a gray ramp, entry n being gray level n, so pixel byte 0 is black and
            // 255 is white; the buffer starts all zero, that is black.
            var plt = image.Palette;
            for (int j = 0; j < 256; j++)
            {
                plt.Entries[j] = System.Drawing.Color.FromArgb(255, j, j, j);
            }
            image.Palette = plt;

            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, imageWidth, imageHeight);
            System.Drawing.Imaging.BitmapData bmpDate = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
            System.IntPtr ptr = bmpDate.Scan0;

            int bytes = (bmpDate.Stride) * image.Height;
            byte[] rgbValues = new byte[bytes];

            var alldataList = imageDataList.SelectMany(x => x).ToArray();
            var bitArray = new System.Collections.BitArray(alldataList);

            // Each column of a stripe uses 3 bytes, 24 bits. BitArray reads bits low first, so the
            // remap puts each byte's high bit on top: bit i = 25 is column 1, byte 0, bit 1, and
            // lands on row 6. Rows are offset by 24 strides per stripe, and only clear bits are
            // painted white.
            for (int i = 0; i < bitArray.Length; i++)
            {
                int j = i / 24;
                int blockIndex = j / imageWidth; //获取当前输出的块索引（每块高度24dpi）
                int span = j - blockIndex * imageWidth;   //计算从块里面开始的跨度
                int sIndex = i - (i / 24) * 24;
                //锁定点位置
                if (sIndex < 8)
                {
                    sIndex = 7 - sIndex;
                }
                else if (sIndex < 16)
                {
                    sIndex = 23 - sIndex;
                }
                else
                {
                    sIndex = 39 - sIndex;
                }
                var spanIn = blockIndex * (24 * bmpDate.Stride) + span;
                var index = sIndex * bmpDate.Stride + spanIn;
                if (!bitArray[i])
                {
                    rgbValues[index] = 255;
                }
            }



            System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);
            image.UnlockBits(bmpDate);

            using (var ms = new MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                ms.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad decodes the stream during EndInit, so the bitmap stays usable after the
                // MemoryStream is disposed.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return new Tuple<int, int, BitmapImage>(imageWidth, imageHeight, bitmapImage); ;
            }
        }
    }
}
