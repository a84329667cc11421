using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Drawing = System.Drawing;
using System.Drawing.Imaging;
using DocumentFormat.OpenXml.Packaging;
using System.Runtime.InteropServices; // ExternalException
using OpenXmlPowerTools;

namespace WordHTMLConverter
{
    public class HtmlRenderer
    {
        private static XElement RenderImage(ImageInfo imageInfo)
        {
            string extension = imageInfo.ContentType.Split('/')[1].ToLower();

            ImageFormat imageFormat = null;
            if (extension == "png")
            {
                extension = "gif";
                imageFormat = ImageFormat.Gif;
            }
            else if (extension == "gif")
            {
                imageFormat = ImageFormat.Gif;
            }
            else if (extension == "bmp")
            {
                imageFormat = ImageFormat.Bmp;
            }
            else if (extension == "jpeg")
            {
                imageFormat = ImageFormat.Jpeg;
            }
            else if (extension == "tiff")
            {
                // Convert tiff to gif.
                extension = "gif";
                imageFormat = ImageFormat.Gif;
            }
            else if (extension == "x-wmf")
            {
                extension = "wmf";
                imageFormat = ImageFormat.Wmf;
            }

            // If the image format isn't one that we expect, ignore it,
            // and don't return markup for the link.
            if (imageFormat == null)
                return null;

            MemoryStream ms = new MemoryStream();
            string imageBase64;
            try
            {
                imageInfo.Bitmap.Save(ms, imageFormat);
                imageBase64 = Convert.ToBase64String(ms.ToArray());
            }
            catch (ExternalException)
            {
                return null;
            }

            var img = new XElement(Xhtml.img,
                new XAttribute(NoNamespace.src,
                    String.Format("data:image/{0};base64,{1}",
                        extension, imageBase64)),
                imageInfo.ImgStyleAttribute,
                new XAttribute("class", "img-responsive"),
                imageInfo.AltText != null ? new XAttribute(NoNamespace.alt, imageInfo.AltText) : null
            );
            return img;
        }


        public static Tuple<string, string> RenderHtml(FileInfo file)
        {
            Tuple<string, string> returnRes = null;
              

            if (file.Extension == ".docx")
            {

                byte[] byteArray = File.ReadAllBytes(file.FullName);
                returnRes = ConvertToHtml(byteArray);
            }
            else if (file.Extension == ".txt" || file.Extension == ".srt" || file.Extension == ".vtt" || file.Extension == ".lrc")
            {
                returnRes = new Tuple<string, string>(File.ReadAllText(file.FullName, Encoding.Default), string.Empty); 
            }
            



            return returnRes;


        }


        private static Tuple<string, string> ConvertToHtml(byte[] byteArray)
        {
            string html = string.Empty;
            string style = string.Empty;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(byteArray, 0, byteArray.Length);
                using (WordprocessingDocument wDoc = WordprocessingDocument.Open(memoryStream, true))
                {
                    var settings = GetConverterSettings(wDoc);
                    XElement htmlElement = HtmlConverter.ConvertToHtml(wDoc, settings);
                    XElement styleElement = htmlElement.Elements(Xhtml.head).FirstOrDefault().Element(Xhtml.style);
                    XElement htmlBody = htmlElement.Element(Xhtml.body);

                    string styleString = styleElement.Nodes() != null ? string.Concat(styleElement.Nodes()) : "";
                    string htmlString = htmlBody.Nodes() != null ? string.Concat(htmlBody.Nodes()) : "";
                    style = styleString;
                    html = htmlString;
#if DEBUG
                    try
                    {
                    FileInfo fileInfo = new FileInfo(Path.Combine("./", $"sample.html"));
                  System.IO.File.WriteAllText(fileInfo.FullName, html, System.Text.Encoding.UTF8);
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
#endif
                }
            }
            return new Tuple<string, string>(html, style);
        }


        private static HtmlConverterSettings GetConverterSettings(WordprocessingDocument wDoc)
        {

            int imageCounter = 0;
            string pageTitle = (string)wDoc.CoreFilePropertiesPart.GetXDocument().Descendants(DC.title).FirstOrDefault();

            HtmlConverterSettings settings = new HtmlConverterSettings
            {
                PageTitle = pageTitle,
                FabricateCssClasses = true,
                CssClassPrefix = "pt-",
                RestrictToSupportedLanguages = false,
                RestrictToSupportedNumberingFormats = false,
                ImageHandler = imageInfo =>
                {
                    ++imageCounter;
                    return RenderImage(imageInfo);
                }
            };
            return settings;
        }
    }
}
