using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace ELDALIA.PerformanceRigging.Resources
{
    /// <summary>
    /// Provide icon image access to the calling application
    /// </summary>
    public static class ResourceImage
    {
        /// <summary>
        /// Get an icon based on its filename
        /// </summary>
        /// <param name="name">The full name of the icon, eg "shackle16.png"</param>
        /// <returns>Icon bitmap image</returns>
        public static BitmapImage GetIcon(string name)
        {
            Assembly asm = ResourceAssembly.GetAssembly();
            string nameSpace = ResourceAssembly.GetNameSpace();

            // For example, "shackle16.png" becomes
            // "ELDALIA.PerformanceRigging.Resources.Images.Icons.shackle16.png". The lookup is
            // case-sensitive.
            string iconPath = nameSpace + "Images.Icons." + name;

            // An unknown name gives a null stream, so EndInit throws.
            Stream iconStream = asm.GetManifestResourceStream(iconPath);

            BitmapImage bitmap = new BitmapImage();
            try
            {
                bitmap.BeginInit();
                bitmap.StreamSource = iconStream;
                bitmap.EndInit();

                return bitmap;
            }
            catch
            {
                // Callers must handle a null image for a missing or unreadable resource.
                return null;
            }
        }
    }
}
