namespace Lanvaria.Presentation.Composite.Metadata
{
    /// <summary>
    /// Header metadata indicates that a user interface portion is a logical unit. 
    /// This way title information can also be added to items that have no title like toolbars.
    /// </summary>
    public interface IHeaderMetadata
    {
        /// <summary>
        /// Defines a title that is shown to the user when the titled portion is added to a region.
        /// </summary>
        /// <value>The header.</value>
        string Header { get; }
    }

    /// <summary>
    /// Provides an icon for a user interface portion.
    /// </summary>
    /// <remarks>This metadata can affect rendering and assembly of the user interface.</remarks>
    public interface IIconMetadata
    {
        /// <summary>
        /// Allows you to specify an icon.
        /// </summary>
        /// <remarks>This Icon is not intended to be used in an appearance or visual way (like an image in a cell in a datagrid),
        /// but rather more as a visual replacement for the Title/Header.</remarks>
        /// <example>If you have a small workspace where the space to show the Title for your view is limited, you could show the Icon instead.</example>
        System.Windows.Media.ImageSource Icon { get; }
    }
}
