using System;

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
    }
}
