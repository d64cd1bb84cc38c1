/*
 * Shows a slideshow of the JPG and PNG files in a configured folder, with each new picture sliding
 * in over the old one. Load reads the interval, folder, subfolder and random settings on a
 * background thread. It builds the file list, hands it to the UI thread and starts a
 * DispatcherTimer. Each tick calls SwitchPicture, which advances or randomly picks the index,
 * decodes that picture into Pic1 and starts the "Anim" storyboard; AnimCompleted then copies Pic1
 * into Pic2. Clicks, resizes and Refresh stop and restart the timer around the same steps, and
 * they all share the list, index and timer fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;
using System.IO;
using System.Windows.Threading;
using System.Security.Permissions;

namespace Pictures
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        public MainControl()
        {
            InitializeComponent();
            // Hands this control to the settings window held in _settingsWindow through its
            // _sender field.
            _settingsWindow._sender = this;
            // Makes the control its own data context, so XAML bindings on me resolve against this
            // object's members.
            me.DataContext = this;
        }

        /// <summary>
        /// List of picture files
        /// </summary>
        private List<string> _picList = new List<string>();

        /// <summary>
        /// Timer
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Settings manager
        /// </summary>
        private MetroSidebarTile.SettingsManager _settingsManager = new MetroSidebarTile.SettingsManager();

        /// <summary>
        /// The Settings Window
        /// </summary>
        public SettingsWindow _settingsWindow = new SettingsWindow();

        /// <summary>
        /// Switching interval
        /// </summary>
        private TimeSpan _timerInterval = new TimeSpan();

        /// <summary>
        /// Counter
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Randomizer
        /// </summary>
        private Random random = new Random(Environment.TickCount);

        /// <summary>
        /// Randomize or not
        /// </summary>
        private bool _isRandom;

        /// <summary>
        /// Loader function
        /// </summary>
        public void Load()
        {
            // Reset at once, so a tick before the new list arrives starts from the first picture;
            // it is reset again when the list is swapped in.
            index = 0;
            new System.Threading.Thread(delegate()
            {
                // The list is built apart and handed to the UI thread when complete, so ticks
                // during the scan keep reading the old one.
                List<string> picList = new List<string>();
                // Removing before adding keeps exactly one TimerTick subscription however many
                // times Refresh runs Load; removing a handler that is not attached does nothing.
                timer.Tick -= new EventHandler(TimerTick);
                timer.Tick += new EventHandler(TimerTick);

                string inter = _settingsManager.GetSetting("interval");
                if (!string.IsNullOrEmpty(inter))
                {
                    try
                    {
                        // The setting is parsed as a double and truncated to whole seconds, so
                        // "12.7" gives 12 s; text that does not parse falls back to 10 s, as does
                        // a missing setting.
                        _timerInterval = TimeSpan.FromSeconds((int)Convert.ToDouble(inter));
                    }
                    catch
                    {
                        _timerInterval = TimeSpan.FromSeconds(10.0);
                    }
                }
                else
                {
                    _timerInterval = TimeSpan.FromSeconds(10.0);
                }

                // The first tick comes after a random 1 to 4 seconds, since Next's upper bound is
                // exclusive; TimerTick then replaces this with _timerInterval, so later ticks use
                // the configured interval.
                timer.Interval = TimeSpan.FromSeconds(new Random().Next(1, 5));
                timer.Start();

                string path = _settingsManager.GetSetting("path");
                string p;
                // A configured folder that no longer exists falls back to the user's Pictures
                // folder, as an empty setting does.
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    p = path;
                }
                else
                {
                    p = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                }

                string subFolders = _settingsManager.GetSetting("subFolders");
                bool s;
                // A missing subFolders setting means subfolders are searched; once set, only "1"
                // turns the search on.
                if (!string.IsNullOrEmpty(subFolders))
                {
                    if (subFolders == "1")
                    {
                        s = true;
                    }
                    else
                    {
                        s = false;
                    }
                }
                else
                {
                    s = true;
                }

                if (s)
                {
                    // The match is on the lower-cased end of the name, so "a.JPG" and "b.png" are
                    // kept while "c.jpeg" is not.
                    foreach (string img in GetFilesOfReadableFolders(p)
                        .Where(x => (x.ToLower().EndsWith("jpg") || x.ToLower().EndsWith("png"))))
                    {
                        picList.Add(img);
                    }
                }
                else
                {
                    // Without subfolders, only files directly inside p are listed.
                    foreach (string img in Directory.GetFiles(p, "*.*")
                    .Where(x => (x.ToLower().EndsWith("jpg") || x.ToLower().EndsWith("png"))))
                    {
                        picList.Add(img);
                    }
                }

                // Random order is on only for an exact "1"; a missing or any other value keeps
                // sequential order.
                string ran = _settingsManager.GetSetting("random");
                if (!string.IsNullOrEmpty(ran))
                {
                    if (ran == "1")
                    {
                        _isRandom = true;
                    }
                    else
                    {
                        _isRandom = false;
                    }
                }
                else
                {
                    _isRandom = false;
                }
                
                // Invoke waits until the swap is done, so the first picture below is loaded only
                // after the new list and index are in place.
                Dispatcher.Invoke(new Action(delegate()
                {
                    _picList = picList;
                    index = 0;
                }), null);

                // The first file goes straight into Pic2 without a slide; an empty folder leaves
                // Pic2 as it is.
                if (picList.Count > 0)
                {
                    LoadPicture(picList[0], Pic2);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Files of the folder and of all its subfolders; a folder that cannot be read is
        /// skipped with its subtree.
        /// </summary>
        private static IEnumerable<string> GetFilesOfReadableFolders(string folder)
        {
            // Each recursive call has its own try, so a denied subfolder drops only its own
            // subtree while its siblings are still read; ToList forces every read to happen during
            // this call.
            try
            {
                return Directory.GetFiles(folder).Concat(Directory.GetDirectories(folder).SelectMany(GetFilesOfReadableFolders)).ToList();
            }
            catch (UnauthorizedAccessException)
            {
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Loads a picture
        /// </summary>
        /// <param name="path">Path to the picture</param>
        /// <param name="image">The image control which is used to diplay the picture</param>
        private void LoadPicture(string path, Image image)
        {
            // The decode runs inside Invoke on the image's UI thread even when called from a
            // worker thread, because WPF lets only that thread set Source. Exceptions are
            // swallowed. A file that cannot be decoded makes LoadDecodedThumbnail return null,
            // which blanks the image.
            try
            {
                image.Dispatcher.Invoke(new Action(delegate()
                        {
                            image.Source = LoadDecodedThumbnail(path, _size);
                        }), null);
            }
            catch { }
        }

        /// <summary>
        /// Timer function raised according to the switch interval to switch the picture
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            // Only the first tick after Load runs at the random startup interval; this check moves
            // every later tick to the configured interval.
            if (timer.Interval != _timerInterval)
            {
                timer.Interval = _timerInterval;
            }
            SwitchPicture();
        }

        /// <summary>
        /// Switching procedure
        /// </summary>
        public void SwitchPicture()
        {
            // In sequential order with 3 pictures, index goes 0, 1, 2, and then 2 is greater than
            // 3 - 2, so it wraps to 0; with an empty list it stays 0.
            if (!_isRandom)
            {
                if (index <= _picList.Count - 2)
                {
                    index++;
                }
                else
                {
                    index = 0;
                }
            }
            else if (_picList.Count > 0)
            {
                // Next's upper bound is exclusive, so i ranges from 0 to Count - 2. Drawing the
                // current index moves to the last picture instead, so with two or more pictures a
                // pick never repeats the current one. With 4 pictures and index 2, drawing 2 gives
                // 3 and drawing 1 gives 1.
                int i = random.Next(0, _picList.Count-1);
                if (i != index)
                {
                    index = i;
                }
                else
                {
                    index = _picList.Count - 1;
                }
            }

            // The path is taken here on the UI thread, which alone reads and replaces the list.
            string path = _picList.Count > 0 ? _picList[index] : null;
            // The picture is loaded from a worker thread, but LoadPicture marshals the decode back
            // to the UI thread; the slide starts only after Pic1 holds the new picture.
            new System.Threading.Thread(delegate()
            {
                if (path == null)
                    return;
                    LoadPicture(path, Pic1);
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        // The end keyframe of the slide is set to minus the control's current
                        // height, reached over 1200 ms; me_SizeChanged sets the same keyframe with
                        // a zero key time.
                        System.Windows.Media.Animation.Storyboard anim = (System.Windows.Media.Animation.Storyboard)Resources["Anim"];
                        ((anim.Children[0] as System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames).KeyFrames[1] as System.Windows.Media.Animation.EasingDoubleKeyFrame).Value = -this.ActualHeight;
                        ((anim.Children[0] as System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames).KeyFrames[1] as System.Windows.Media.Animation.EasingDoubleKeyFrame).KeyTime = TimeSpan.FromMilliseconds(1200);
                        anim.Begin();
                    }), null); 
            }){ IsBackground=true}.Start();
        }

        /// <summary>
        /// The animation End event handler
        /// </summary>
        private void AnimCompleted(object sender, EventArgs e)
        {
            // Copying the new picture into Pic2 makes both images show it, so the next switch
            // slides in over this picture.
            Pic2.Source = Pic1.Source;
        }

        /// <summary>
        /// The UserControl load event handler
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ID is set before Load, which reads its settings through this manager.
            _settingsManager.ID = this;
            try
            {
                // Both images start with img.jpg from the manager's Path until the list is built;
                // any exception while loading it is ignored.
                Pic1.Source = new BitmapImage(new Uri(_settingsManager.Path + "img.jpg", UriKind.Absolute));
                Pic2.Source = new BitmapImage(new Uri(_settingsManager.Path + "img.jpg", UriKind.Absolute));
            }
            catch { }
            Load();
        }

        /// <summary>
        /// Refresh the UserControl
        /// </summary>
        public void Refresh()
        {
            // Clearing Pic2 and stopping the timer before Load keeps the old picture and ticks
            // from carrying over while the new settings are read; Load starts the timer again.
            Pic2.Source = null;
            timer.Stop();
            index = 0;
            Load();
        }

        /// <summary>
        /// Decodes a bitmap for a given size
        /// </summary>
        /// <param name="filename">Path to the image</param>
        /// <param name="decodeSize">Decoded image size</param>
        /// <returns>Decoded BitmapImage</returns>
        public static BitmapSource LoadDecodedThumbnail(string filename, int decodeSize)
        {
            BitmapImage img = new BitmapImage();

            // Only DecodePixelHeight is set, so the picture is decoded 240 high with its aspect
            // ratio kept. OnLoad reads the whole file now, and Freeze lets the bitmap be used from
            // any thread. Any failure returns null.
            try
            {
                img.BeginInit();
                img.UriSource = new Uri(filename);
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.DecodePixelHeight = 240;
                img.EndInit();
                img.Freeze();
            }
            catch (Exception)
            {
                img = null;
            }

            return img;
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Each menu click opens a new settings window whose mc field points back at this
            // control.
            new SettingsWindow()
            {
                mc = this
            }.Show();
        }

        private void me_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer ends ticks while the control is out of the visual tree; if it is
            // loaded again, UserControl_Loaded runs Load, which restarts the timer.
            timer.Stop();
        }

        private void Grid_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click skips ahead at once: Pic2 takes whatever Pic1 holds, any running slide
            // stops, and restarting the timer gives the next automatic switch a full interval.
            Pic2.Source = Pic1.Source;
            ((System.Windows.Media.Animation.Storyboard)Resources["Anim"]).Stop();
            timer.Stop();
            SwitchPicture();
            timer.Start();
        }

        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            timer.Stop();
            // Heights above 125 use a decode size of 240 and smaller ones 120, matching the tile
            // heights of 120 and 240.
            if (this.ActualHeight > 125)
            {
                _size = 240;
            }
            else
            {
                _size = 120;
            }
            ((System.Windows.Media.Animation.Storyboard)Resources["ResizingAnim"]).Begin();
            // A zero key time makes the slide jump straight to the new height, so the offset fits
            // the resized control.
            System.Windows.Media.Animation.Storyboard anim = (System.Windows.Media.Animation.Storyboard)Resources["Anim"];
            ((anim.Children[0] as System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames).KeyFrames[1] as System.Windows.Media.Animation.EasingDoubleKeyFrame).Value = -this.ActualHeight;
            ((anim.Children[0] as System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames).KeyFrames[1] as System.Windows.Media.Animation.EasingDoubleKeyFrame).KeyTime = TimeSpan.FromMilliseconds(0);
            anim.Begin();
        }

        private void Storyboard_Completed_1(object sender, EventArgs e)
        {

            // Reloads the current picture into Pic1 and restarts the timer that me_SizeChanged
            // stops; with an empty list the index lookup throws and is ignored, so only the timer
            // restarts.
            try
            {
                LoadPicture(_picList[index], Pic1);
            }
            catch { }
            timer.Start();
        }

        private void Grid_MouseEnter_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The title text shows only while the mouse is over the grid.
            Title_txtbk.Visibility = Visibility.Visible;
        }

        private void Grid_MouseLeave_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Title_txtbk.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Decode size passed to LoadDecodedThumbnail; it starts at 120, and me_SizeChanged
        /// switches it between 120 and 240.
        /// </summary>
        private int _size = 120;
    }
}
