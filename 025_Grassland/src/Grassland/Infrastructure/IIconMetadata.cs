using System.Windows;
using System.Windows.Media;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Icon Property Metadata data.
    /// </summary>
    public interface IIconMetadata
    {
        /// <summary>
        /// Header Resource.
        /// </summary>
        ImageSource Icon { get; }
    }
}
