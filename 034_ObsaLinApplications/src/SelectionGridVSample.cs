/*
 * Provides fixed sample values for a selection grid: a title, a selection name, two icons and
 * eight option entries. The constructor fills a private icon dictionary once, and every image
 * getter reads from it by key, so the dictionary must be loaded before any getter runs. The
 * Options getter builds a new list on each read but reuses the same icon instances.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace ObsaLin.Applications
{
    /// <summary>
    /// 9宫格选择样本
    /// </summary>
    public class SelectionGridVSample
    {
        /// <summary>
        /// Holds icons by short key; it is filled only by loadImages, and Add throws if the same
        /// key is added twice.
        /// </summary>
        private Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>();


        public SelectionGridVSample()
        {
            // This has to run before any property is read, because the image getters index the
            // dictionary and throw on a missing key.
            loadImages();
        }

        /// <summary>
        /// 选择图片
        /// </summary>
        public ImageSource SelectionImage
        {
            get
            {
                return images["format_percentage"];
            }
        }

        /// <summary>
        /// 选择名称
        /// </summary>
        public string SelectionName
        {
            get { return "Discount";}
        }

        /// <summary>
        /// 手动输入-图片
        /// </summary>
        public ImageSource ManualInputImage
        {
            get
            {
                return images["bricks"];
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title 
        {
            get { return "Any Amount?";}
        }

        /// <summary>
        /// 选项卡
        /// </summary>
        public List<RetailSelectionOptionVM> Options
        {
            get
            {
                // KeyId values follow the order 7, 8, 9, 4, 6, 1, 2, 3, and no entry uses 5.
                return new List<RetailSelectionOptionVM>()
                { 
                    new RetailSelectionOptionVM(){ Name="A",Description="This is description for...",KeyId="7",Image=images["bricks"] },
                    new RetailSelectionOptionVM(){ Name="B",Description="This is description for...",KeyId="8",Image=images["bricks"] },
                    new RetailSelectionOptionVM(){ Name="C",Description="This is description for...",KeyId="9",Image=images["receipt"] },
                    new RetailSelectionOptionVM(){ Name="D",Description="This is description for...",KeyId="4",Image=images["bricks"] },
                    new RetailSelectionOptionVM(){ Name="F",Description="This is description for...",KeyId="6",Image=images["bricks"] },
                    new RetailSelectionOptionVM(){ Name="G",Description="This is description for...",KeyId="1",Image=images["bricks"] },
                    new RetailSelectionOptionVM(){ Name="H",Description="This is description for...",KeyId="2",Image=images["bricks"] },
                    new RetailSelectionOptionVM(){ Name="I",Description="This is description for...",KeyId="3",Image=images["bricks"] }
                };
            }
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        private void loadImages()
        {
            // Each icon is a FontAwesome glyph drawn with a brush parsed from a named colour.
            // Callers must use these keys, not the glyph names; "bricks", for example, holds the
            // CartPlus glyph.
            images.Add("bricks", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.CartPlus, (Brush)new BrushConverter().ConvertFrom("CornflowerBlue")));

            images.Add("format_percentage", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Usd, (Brush)new BrushConverter().ConvertFrom("CornflowerBlue")));

            images.Add("receipt", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.File, (Brush)new BrushConverter().ConvertFrom("Orange")));
        }
    }
}
