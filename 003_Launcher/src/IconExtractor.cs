using System;
using System.Linq;
using System.Runtime.InteropServices; /* Needed for: Marshal class */
using System.Drawing; /* To extract icons from files clicked */
using System.Windows.Media.Imaging;

namespace Launcher
{
    /// <summary>
    /// Class to extract the needed icons
    /// </summary>
    public class IconExtractor
    {
        /// <summary>
        /// Import shell32.dll
        /// </summary>
        [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);
        /// <summary>
        /// Frees the icon handle that SHGetFileInfo returns
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
        /// <summary>
        /// Needed call when trying to fetch something from shell32.dll
        /// </summary>
        public struct SHFILEINFO
        {

            /// <summary>
            /// Field order and types mirror the native SHFILEINFO layout; reordering or resizing
            /// them breaks marshalling.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// Fixed 256-character buffer matches the native display name array size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }; 
        /// <summary>
        /// Constants
        /// </summary>
        const int SHGFI_ICON = 0x100;
        /// <summary>
        /// Small and large flags are declared here but only SHGFI_ICON is passed, so the shell
        /// returns its default icon size.
        /// </summary>
        const int SHGFI_SMALLICON = 0x1;
        const int SHGFI_LARGEICON = 0x0;

        /// <summary>
        /// Gets the icons from filename by converting Icon object to BitmapImage object
        /// </summary>
        /// <param name="file"></param> File to load from
        /// <returns></returns>
        public static BitmapImage GetIcon(string file)
        {
            /* Load the icon from here */
            SHFILEINFO shinfo = new SHFILEINFO();

            // The returned value is not used; the icon handle comes back through shinfo.hIcon.
            SHGetFileInfo(file, 0, ref shinfo,
                Marshal.SizeOf(shinfo), SHGFI_ICON);

            // If the path has no icon, hIcon stays zero and Icon.FromHandle throws, which callers
            // catch.
            Icon res = Icon.FromHandle(shinfo.hIcon);
            Bitmap bitmap = res.ToBitmap();
            // The bitmap is a copy, so the icon and the shell's handle are freed here.
            res.Dispose();
            DestroyIcon(shinfo.hIcon);
            GC.Collect();
            BitmapImage bmpImage = new BitmapImage();
            System.IO.MemoryStream mem = new System.IO.MemoryStream();
            // Round-tripping through PNG in memory turns the GDI+ bitmap into a frozen WPF
            // BitmapImage that keeps its alpha.
            bitmap.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
            bmpImage.BeginInit();
            mem.Seek(0, System.IO.SeekOrigin.Begin);
            // OnLoad decodes during EndInit, which is what allows the stream to be disposed right
            // after.
            bmpImage.CacheOption = BitmapCacheOption.OnLoad;
            bmpImage.StreamSource = mem;
            bmpImage.DecodePixelHeight = bitmap.Height;
            bmpImage.DecodePixelWidth = bitmap.Width;
            bmpImage.EndInit();
            bmpImage.StreamSource.Dispose();
            mem.Dispose();
            mem = null;
            bitmap.Dispose();
            GC.Collect();
            return bmpImage;
        }
    }
}
