/*
 * Shows one search result as a clickable entry with the item's name and icon, and runs a supplied
 * callback when the entry or its first menu item is clicked. Files with common image extensions
 * are decoded straight into a small thumbnail. For any other path, a background thread asks
 * IconExtractor to write the shell icon as a PNG into a shared temp subfolder. It then loads that
 * file on the UI thread and empties the folder, falling back to an in-memory icon if any step
 * throws. The context menu also reveals the file in Explorer.
 */
namespace BingSearch
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32;
    using System.Drawing;
    using static System.Drawing.Bitmap;
    using WebSearch;
    using System.Windows.Media.Imaging;
    using System.Windows.Input;

    public partial class SearchItem : UserControl
    {
        private Action _action;
        /// <summary>
        /// Kept for the Explorer menu item, which selects this path.
        /// </summary>
        private string _path;

        public SearchItem(string path, Action action, bool isCustom, bool isPrograms)
        {
            InitializeComponent();
            _action = action;
            _path = path;

            // For program entries, the text is set only when the name contains ".lnk", shown
            // without its extension, so "Notepad.lnk" displays as "Notepad"; other program names
            // leave the text as the XAML sets it.
            if(isPrograms)
            {
                if(Path.GetFileName(path).Contains(".lnk"))
                    Text_txtblc.Text = Path.GetFileNameWithoutExtension(path);
            }
            else
                Text_txtblc.Text = Path.GetFileName(path);

            Button_btn.Click += (o, e) => action();
            // The custom entry replaces whatever name was set above and drops the context menu. It
            // gets a 1-pixel bottom border and 10 pixels of space below it.
            if (isCustom)
            {
                this.ContextMenu = null;
                Text_txtblc.Text = "Open in browser";
                brdr.BorderThickness = new Thickness(0, 0, 0, 1);
                brdr.Margin = new Thickness(0, 0, 0, 10);
            }
            else
            {
                brdr.BorderThickness = new Thickness(0, 0, 0, 0);
                brdr.Margin = new Thickness(0, 0, 0, 0);
            }
            MesurateIcon(path);
        }

        public void MesurateIcon(string path)
        {
            // ToLower makes the check case-insensitive, so "photo.JPG" takes the direct decode
            // path rather than the shell icon path.
            if(path.ToLower().EndsWith(".png") || path.ToLower().EndsWith(".bmp") || path.ToLower().EndsWith(".jpg") || path.ToLower().EndsWith(".jpeg") || path.ToLower().EndsWith(".tiff") || path.ToLower().EndsWith(".ico"))
            {
                Icon_img.Source = LoadDecodedThumbnail(path);
            }
            else
            {
                // The shell call and file I/O run off the UI thread; IsBackground keeps this
                // thread from holding the process open at exit.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        var filename = IconExtractor.GetIcon(path, true);
                        // Invoke blocks until the UI thread has assigned the image, so the folder
                        // is only emptied after that assignment.
                        Dispatcher.Invoke(new Action(() =>
                        {

                            try
                            {
                                Icon_img.Source = new BitmapImage(new Uri(Path.GetTempPath() + "56DQ5F5QS83\\" + filename, UriKind.Absolute));
                            }
                            catch
                            {
                                try
                                {
                                    // Builds the icon in memory instead, used when the saved PNG
                                    // cannot be loaded.
                                    Icon_img.Source = IconExtractor.GetIcon(path);
                                }
                                catch
                                {

                                }
                            }
                        }), null);
                        try
                        {
                            // Empties the whole shared folder, not just this entry's file; any
                            // failure here is swallowed.
                            string[] fileArray = Directory.GetFiles(Path.GetTempPath() + "56DQ5F5QS83\\");
                            foreach (string filePath in fileArray)
                            {
                                File.Delete(filePath);
                            }
                        }
                        catch
                        {

                        }
                    }catch
                    {
                        // Reached when the shell call or saving the PNG throws; tries the
                        // in-memory icon on the UI thread.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                Icon_img.Source = IconExtractor.GetIcon(path);
                            }
                            catch
                            {

                            }
                        }), null);
                    }
                })
                { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Loads image using WIC instead of Image.FromFile
        /// </summary>
        public static BitmapSource LoadDecodedThumbnail(string filename)
        {
            // On any failure the method returns null, which leaves the Image showing nothing.
            var imageSource = new BitmapImage();
            try
            {
                imageSource.BeginInit();
                // new Uri needs an absolute path; a relative one throws and ends in null.
                imageSource.UriSource = new Uri(filename);
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards.
                imageSource.CacheOption = BitmapCacheOption.OnLoad;

                // Only the height is set, so WPF scales the width to keep the aspect ratio: a
                // 1200x800 photo decodes to 36x24.
                imageSource.DecodePixelHeight = 24;
                imageSource.EndInit();
                // Freezing lets the image be used from threads other than the one that built it.
                imageSource.Freeze();
            }
            catch (Exception)
            {
                imageSource = null;
            }
            return imageSource;
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            _action();
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                // The "/select," argument opens the containing folder with this item highlighted;
                // a failed start is ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe") { Arguments = "/select, " + _path, WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized });
            }
            catch
            {

            }
        }

        private void UserControl_MouseRightButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling up to parent elements.
            e.Handled = true;
        }
    }
}
