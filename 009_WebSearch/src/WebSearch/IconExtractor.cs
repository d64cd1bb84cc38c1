/*
 * Wraps the shell's SHGetFileInfo to fetch the icon associated with a path and turn it into an
 * image. One overload writes the icon as a PNG into a temp subfolder and returns the generated
 * name; the other returns an in-memory BitmapImage. Both copy the icon into a GDI+ bitmap and then
 * release the native handle. SearchItem uses the file overload from a background thread and the
 * in-memory one as its fallback.
 */
namespace WebSearch
{
    using System;
    using System.Windows.Media.Imaging;
    using System.Drawing;
    using static System.Drawing.Bitmap;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Windows;
    using System.Drawing.Imaging;

    public class IconExtractor
    {
        /// <summary>
        /// Sequential layout keeps the fields in declared order for marshaling; Marshal.SizeOf of
        /// this struct is what is passed as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
            public string szTypeName;
        };

        private const int SHGFI_ICON = 0x000000100;     // get icon
        private const int SHGFI_SMALLICON = 0x000000001; // get small icon
        /// <summary>
        /// SHGFI_LARGEICON is zero, so passing SHGFI_ICON alone requests the large icon.
        /// </summary>
        private const int SHGFI_LARGEICON = 0x000000000;

        [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            int cbFileInfo,
            uint uFlags);

        /// <summary>
        /// The icon handle returned in SHFILEINFO belongs to the caller and must be freed with
        /// this.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Returns file name of saved icon
        /// </summary>
        public static string GetIcon(string file, bool saveToFile)
        {
            SHFILEINFO shinfo = new SHFILEINFO();
            // The return value is not checked; any exception from a missing icon propagates to the
            // caller's catch blocks.
            SHGetFileInfo(file,
                0,
                ref shinfo,
                Marshal.SizeOf(shinfo),
                SHGFI_ICON);
            Icon icon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
            var bitmap = icon.ToBitmap();
            // The bitmap is a copy, so the icon and the shell's handle are freed here.
            icon.Dispose();
            DestroyIcon(shinfo.hIcon);
            GC.Collect();
            GC.Collect();
            // Stays empty when saveToFile is false, so the caller gets "" back.
            string filename = "";
            if (saveToFile)
            {
                // The name is unique and has no extension, so two entries loading at once do not
                // overwrite each other's file.
                filename = Guid.NewGuid().ToString("N") + "_";
                if (!Directory.Exists(Path.GetTempPath() + "56DQ5F5QS83\\"))
                {
                    Directory.CreateDirectory(Path.GetTempPath() + "56DQ5F5QS83\\");
                }
                // The file has no extension but holds PNG data; WPF's decoder detects the format
                // from the content when SearchItem loads it.
                bitmap.Save(Path.GetTempPath() + "56DQ5F5QS83\\" + filename, System.Drawing.Imaging.ImageFormat.Png);
            }
            bitmap.Dispose();
            return filename;
        }

        public static BitmapImage GetIcon(string file)
        {
            SHFILEINFO shinfo = new SHFILEINFO();
            SHGetFileInfo(file,
                0,
                ref shinfo,
                Marshal.SizeOf(shinfo),
                SHGFI_ICON);

            Icon icon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
            var bitmap = icon.ToBitmap();
            icon.Dispose();
            DestroyIcon(shinfo.hIcon);
            GC.Collect();

            var img = new BitmapImage();
            // The PNG is written to memory and rewound, so the decoder reads from the start.
            var ms = new MemoryStream();
            
            bitmap.Save(ms, ImageFormat.Png);

            img.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            // OnLoad decodes everything during EndInit, which is why the stream can be disposed
            // right after.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.StreamSource = ms;
            // Decode size equals the bitmap's own size, so no scaling happens.
            img.DecodePixelHeight = bitmap.Height;
            img.DecodePixelWidth = bitmap.Width;
            // The image is not frozen, so it belongs to the thread that builds it; SearchItem
            // calls this overload only inside Dispatcher.Invoke.
            img.EndInit();
            img.StreamSource.Dispose();
            ms.Dispose();
            ms = null;
            bitmap.Dispose();
            GC.Collect();
            return img;
        }
    }
}
