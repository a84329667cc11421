/*
 * Exposes a fixed empty message and upload and download flags that always read false; it holds no
 * state.
 */
namespace FileOrganizer.Applications
{
    public class NorrilorLogoSample
    {
        public string Message
        {
            get
            {
                return "";
            }
        }
        public bool Uploading { get { return false; } }
        public bool Downloading { get { return false; } }
    }
}
