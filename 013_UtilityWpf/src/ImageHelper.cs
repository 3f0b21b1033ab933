/*
 * Builds a BitmapImage that loads from the given URI; UriSource has to be set between BeginInit
 * and EndInit.
 */
namespace Utility.Wpf
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public static class ImageHelper
    {
        public static BitmapImage ImageSource(Uri imageLocation)
        {
            var s = new BitmapImage();
            s.BeginInit();
            s.UriSource = imageLocation;
            s.EndInit();
            return s;
        }
    }
}
