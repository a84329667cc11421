/*
 * Turns an image into an ESC/POS bit-image print string. Base64 input is decoded to a bitmap,
 * scaled to a target width in dots and thresholded on luminance into a row-major BitArray.
 * GetImage then packs that array into 24-dot-high bands, writing three bytes per column for each
 * band. The bytes go back into a string through Encoding.Default, so they can be sent along with
 * other command strings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;

namespace Grassland.POSDevice.Common
{
    public class ESCPOSImage
    {
        /// <summary>
        /// multiplier is the target width in dots. A 400x200 image with multiplier 200 gives scale
        /// 0.5, which makes 200x100 dots and five bands.
        /// </summary>
        public static string GetImage(string base64string, double multiplier)
        {
            BitmapData data = GetBitmapData(base64string, multiplier);
            BitArray dots = data.Dots;
            // Only the low two bytes of Width are sent, in little-endian order on the usual
            // platforms. A width of 300 goes out as 44, 1.
            byte[] widthBytes = BitConverter.GetBytes(data.Width);
            int offset = 0;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // Initialises the printer and sets line spacing to 24, so each band sits directly
            // under the previous one.
            writer.Write('\u001B');
            writer.Write('@');
            writer.Write('\u001B');
            writer.Write('3');
            writer.Write((byte)24);

            // Each pass prints one 24-row band starting at offset.
            while (offset < data.Height)
            {
                writer.Write('\u001B');
                writer.Write('*');
                writer.Write((byte)33);
                writer.Write(widthBytes[0]);
                writer.Write(widthBytes[1]);

                for (int column = 0; column < data.Width; column++)
                {
                    for (int stripe = 0; stripe < 3; stripe++)
                    {
                        byte slice = 0;
                        for (int bit = 0; bit < 8; bit++)
                        {
                            // offset is always a multiple of 24, so this is offset + stripe*8 +
                            // bit. For example, offset 24, stripe 1, bit 3 gives row 35.
                            int row = (offset / 8 + stripe) * 8 + bit;
                            int index = row * data.Width + column;
                            bool dot = false;
                            // Rows below the image in the last band fall past the end of dots and
                            // print blank. For a height of 100 and width 200, rows 100 to 119 give
                            // index 20000 or more.
                            if (index < dots.Length)
                            {
                                dot = dots[index];
                            }
                            // The top dot of each 8-row stripe goes in the most significant bit.
                            slice |= (byte)((dot ? 1 : 0) << 7 - bit);
                        }
                        writer.Write(slice);
                    }
                }

                offset += 24;
                // The line feed moves the paper down by the 24-dot spacing set above.
                writer.Write('\n');
            }

            // Leaves the line spacing at 30 once the image is done.
            writer.Write('\u001B');
            writer.Write('3');
            writer.Write((byte)30);
            writer.Flush();

            byte[] bytes = stream.ToArray();
            return Encoding.Default.GetString(bytes);
        }

        public static BitmapData GetBitmapData(Bitmap bitmap, double multiplier)
        {
            // Luminance uses 0.3/0.59/0.11 weights, and anything below 127 prints as a dot. White
            // (255) stays blank, while a gray of 100 prints.
            int threshold = 127;
            int index = 0;
            double scale = multiplier / bitmap.Width;
            int height = (int)(bitmap.Height * scale);
            int width = (int)(bitmap.Width * scale);
            int dimensions = width * height;
            BitArray dots = new BitArray(dimensions);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Nearest-neighbour sampling: at scale 0.5, output x 3 reads source pixel 6.
                    int sourceX = (int)(x / scale);
                    int sourceY = (int)(y / scale);
                    Color color = bitmap.GetPixel(sourceX, sourceY);
                    int luminance = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
                    dots[index] = luminance < threshold;
                    index++;
                }
            }

            return new BitmapData
            {
                Dots = dots,
                Height = (int)(bitmap.Height * scale),
                Width = (int)(bitmap.Width * scale)
            };
        }

        public static BitmapData GetBitmapData(Stream imageStream, double multiplier)
        {
            // The bitmap is disposed once the dots are extracted, because the returned BitmapData
            // keeps no reference to it.
            using (Bitmap bitmap = (Bitmap)Image.FromStream(imageStream))
            {
                return GetBitmapData(bitmap, multiplier);
            }
        }

        public static BitmapData GetBitmapData(string base64String, double multiplier)
        {
            byte[] imageBytes = Convert.FromBase64String(base64String);
            MemoryStream stream = new MemoryStream(imageBytes, 0, imageBytes.Length);
            stream.Write(imageBytes, 0, imageBytes.Length);
            using (Bitmap bitmap = (Bitmap)Image.FromStream(stream))
            {
                return GetBitmapData(bitmap, multiplier);
            }
        }

        /// <summary>
        /// Dots is row-major, with index = row * Width + column, and true marks a dark dot.
        /// </summary>
        public class BitmapData
        {
            public BitArray Dots { get; set; }

            public int Height { get; set; }

            public int Width { get; set; }
        }
    }
}
