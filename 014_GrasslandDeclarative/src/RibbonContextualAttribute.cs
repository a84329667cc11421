using System;
using System.Windows.Media;

namespace Grassland.Declarative
{
    /// <summary>
    /// Ribbon, RibbonTab, or RibbonGroup包含于哪个Ribbon下
    /// </summary>
    public class RibbonContextualAttribute : Attribute
    {
        /// <summary>
        /// 在哪个ContextualTab显示
        /// </summary>
        public Type ContextualTab { get; set; }
        /// <summary>
        /// Ribbon, RibbonTab, or RibbonGroup包含于哪个Ribbon下
        /// </summary>
        /// <param name="contextualTab">在哪个ContextualTab显示</param>
        public RibbonContextualAttribute(Type contextualTab)
        {
            // No null check or type check here: any Type, including null, is stored as given, so
            // readers of ContextualTab must handle both.
            this.ContextualTab = contextualTab;
        }

        /// <summary>
        /// For a Domain only: the tab takes the domain type's display name and UIPresentation colour.
        /// </summary>
        public RibbonContextualAttribute()
        {
        }

        /// <param name="header">Header of the contextual tab group</param>
        /// <param name="backgroundColor">Its colour, a name or "#AARRGGBB"</param>
        public RibbonContextualAttribute(string header, string backgroundColor)
        {
            this.Header = header;
            this.backgroundColor = backgroundColor;
        }

        /// <summary>
        /// The domain type whose contextual tab group this is.
        /// </summary>
        public Type Domain { get; set; }

        public string Header { get; set; }

        private readonly string backgroundColor;

        /// <summary>
        /// Converted when read, so reading the attribute itself needs no WPF.
        /// </summary>
        public Color BackgroundColor => (Color)ColorConverter.ConvertFromString(backgroundColor);
    }
}
