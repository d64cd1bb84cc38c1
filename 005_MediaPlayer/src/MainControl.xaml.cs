/*
 * Runs a compact music player control. It ties together a media player, a 500-millisecond refresh
 * timer and a separate list window, and turns user input into calls on them. On load it sets
 * button images from files in the settings folder, restores volume, folder, repeat and shuffle
 * from the settings store, and prepares the list window off-screen. Play, pause, next and previous
 * go through the list window. This control updates the 244-pixel progress bar and the time labels
 * on each timer tick and on seek clicks. Settings are written back when the volume panel closes
 * and from the shuffle and checkbox click handlers; the resize and indicator animations are
 * storyboards in the control's resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using System.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using MetroSidebarTile;
using System.Windows.Markup;

namespace MediaPlayer
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Gets this control as its ID in UserControl_Loaded, before any image path or setting is
        /// read through it.
        /// </summary>
        public SettingsManager _settingsManager = new SettingsManager();

        /// <summary>
        /// Volume here runs from 0 to 1, while the slider and the stored setting use 0 to 100.
        /// </summary>
        public BetterMediaPlayer mediaPlayer_ctrl = new BetterMediaPlayer();

        private string _background;

        /// <summary>
        /// Folder restored from the "path" setting and written back by SaveSettings; it stays null
        /// if no folder was stored.
        /// </summary>
        public string _path;

        public DispatcherTimer _playerTimer = new DispatcherTimer();

        public Stopwatch playingStopwatch = new Stopwatch();

        private ListWindow _listWindow = new ListWindow();

        public static string AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        public bool _isAnimPaused = false;

        /// <summary>
        /// Target width of the last seek animation, kept so dblAnim_Completed can make it the bar's
        /// lasting width.
        /// </summary>
        private double ProgressWidth;

        public MainControl()
        {
            InitializeComponent();

            _listWindow._mainControl = this;

            // Only the interval and handler are set here; the timer is not started in this class.
            _playerTimer.Interval = TimeSpan.FromMilliseconds(500);
            _playerTimer.Tick += new EventHandler(mediaPlayer_ctrl_Changed);

            mediaPlayer_ctrl.MediaEnded += new EventHandler(MediaPlaybackCompleted);
            mediaPlayer_ctrl.MediaFailed += new EventHandler<ExceptionEventArgs>(MediaPlaybackFailed);

            // Matches the 70 default that Load puts on the slider.
            mediaPlayer_ctrl.Volume = 0.7;
        }

        public void Load()
        {
            // Defaults are set first, so a missing or empty "volume" setting leaves 70 in place.
            Volume_sldr.Value = 70;
            mediaPlayer_ctrl.Volume = 0.7;
            Volume_txtbk.Text = "70";
            string volume = _settingsManager.GetSetting("volume");
            if (!string.IsNullOrEmpty(volume))
            {
                // A stored value that is not a number throws here; the try around Load in
                // UserControl_Loaded swallows it and the settings after this one are not read.
                Volume_sldr.Value = Convert.ToDouble(volume);
                mediaPlayer_ctrl.Volume = Convert.ToDouble(volume) / 100;
                Volume_txtbk.Text = volume;
            }

            string folder = _settingsManager.GetSetting("path");
            if (!string.IsNullOrEmpty(folder))
            {
                _path = folder;
                try
                {
                    // Songs are loaded, and the window is shown at Y -999 with height 0; any
                    // exception from a folder that no longer exists is swallowed.
                    _listWindow.LoadSongs(folder, false);
                    _listWindow.ShowWindow(new Point(0, -999), 0);
                }
                catch
                {
                }
            }

            string repeat = _settingsManager.GetSetting("repeat");
            if (!string.IsNullOrEmpty(repeat))
            {
                // "1" checks the button and any other non-empty value clears it; a missing setting
                // keeps the state set in XAML.
                if (repeat == "1")
                    Repeat_btn.IsChecked = true;
                else
                    Repeat_btn.IsChecked = false;
            }

            string shuffle = _settingsManager.GetSetting("shuffle");
            if (!string.IsNullOrEmpty(shuffle))
            {
                if (shuffle == "1")
                    Shuffle_btn.IsChecked = true;
                else
                    Shuffle_btn.IsChecked = false;
            }
        }

        /// <summary>
        /// Maps true to "1", and false or null to "0", the form Load reads back for repeat and
        /// shuffle.
        /// </summary>
        private string boolToString(bool? _bool)
        {
            if (_bool == true)
                return "1";
            else
                return "0";
        }

        public void SaveSettings()
        {
            // The volume is taken from the text box, which holds the slider value cut to a whole
            // number, for example "45".
            SettingsManager.SettingData sVolume = new SettingsManager.SettingData()
            {
                keyword = "volume",
                value = Volume_txtbk.Text
            };

            SettingsManager.SettingData sFolder = new SettingsManager.SettingData()
            {
                keyword = "path",
                value = _path
            };

            SettingsManager.SettingData sRepeat = new SettingsManager.SettingData()
            {
                keyword = "repeat",
                value = boolToString(Repeat_btn.IsChecked)
            };

            SettingsManager.SettingData sShuffle = new SettingsManager.SettingData()
            {
                keyword = "shuffle",
                value = boolToString(Shuffle_btn.IsChecked)
            };

            List<SettingsManager.SettingData> list = new List<SettingsManager.SettingData>();
            list.Add(sVolume);
            list.Add(sFolder);
            list.Add(sRepeat);
            list.Add(sShuffle);
            // All four keyword/value pairs go to the settings manager in one call each time.
            _settingsManager.SaveSettings(list);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Must come before the image loads below, which build their paths from
            // _settingsManager.Path.
            _settingsManager.ID = this;

            try
            {
                // Path is joined to the file name with no separator added, so it must already end
                // with one. Each image has its own try, so a missing file leaves only that image
                // blank.
                Previous_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "previous.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Play_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "play.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Pause_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "pause.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Next_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "next.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                indicator1_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "indicator.png", UriKind.Absolute));
                indicator2_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "indicator.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                List_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "list.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Volume_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "volume.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                AlbumArtSmall_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "albumArt.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                _listWindow.folder_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "folder.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                _listWindow.files_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "add.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                _listWindow.arrow_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "arrow.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Repeat_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "repeat.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Shuffle_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "shuffle.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                _listWindow.Resizer_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "resizer.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                // Settings are restored only after the images, and any failure inside Load is
                // swallowed here.
                Load();
            }
            catch
            {
            }

            // Showing and then hiding the list window at Top -9999 means its first Show happens
            // off-screen.
            _listWindow.Top = -9999;
            _listWindow.Show();
            _listWindow.Hide();
        }

        public void Refresh()
        {
        }

        private void Grid_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Maps the click X to a percentage of the 244-pixel bar that starts 10 pixels from
                // the control's left edge. For example, a click at X 132 gives (132 - 10) *
                // 100 / 244 = 50.
                double width = ((e.GetPosition(this).X - 10) * 100) / 244;
                // Scales the track length in seconds by that percentage. A 50 percent click on a
                // 200-second track gives 100 seconds.
                double sTot = mediaPlayer_ctrl.NaturalDuration.TimeSpan.TotalSeconds * (width) / 100;
                double tHour = (int)(sTot / 216000);
                double tMinute = ((int)(sTot / 60)) - tHour * 60 * 60 * 60;
                double tSecond = sTot - tMinute * 60;

                // If anything above throws, for example when no duration is known yet, the empty
                // catch drops the rest of the click.
                mediaPlayer_ctrl.Position = new TimeSpan((int)tHour, (int)tMinute, (int)tSecond);

                if (mediaPlayer_ctrl.Position.Hours > 0)
                    StatusCurrent_txtbk.Text = mediaPlayer_ctrl.Position.Hours.ToString("00") + ":" + mediaPlayer_ctrl.Position.Minutes.ToString("00");
                else
                    StatusCurrent_txtbk.Text = mediaPlayer_ctrl.Position.Minutes.ToString("00") + ":" + mediaPlayer_ctrl.Position.Seconds.ToString("00");

                // The bar width is taken from the control's left edge minus the 10-pixel margin.
                ProgressWidth = e.GetPosition(this).X - 10;

                DoubleAnimation dblAnim = new DoubleAnimation();
                dblAnim.To = ProgressWidth;
                dblAnim.DecelerationRatio = 0.8;
                // FillBehavior.Stop lets go of the animated value when the animation ends, so
                // dblAnim_Completed writes ProgressWidth as the bar's width to keep it from
                // snapping back.
                dblAnim.FillBehavior = FillBehavior.Stop;
                dblAnim.Completed += new EventHandler(dblAnim_Completed);
                dblAnim.Duration = new Duration(TimeSpan.FromSeconds(0.1));

                Progress_rect.BeginAnimation(FrameworkElement.WidthProperty, dblAnim);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Completed handler of the seek animation; it makes the animated target width the bar's
        /// lasting width.
        /// </summary>
        private void dblAnim_Completed(object sender, EventArgs e)
        {
            Progress_rect.Width = ProgressWidth;
        }

        public void MediaPlaybackCompleted(object sender, EventArgs e)
        {
            if (mediaPlayer_ctrl != null)
            {
                // True when the selected item is the last one, or when nothing is selected. For
                // example, index 4 of 5 items gives 4 + 2 > 5. The player then reloads the selected
                // song, if any, and resets the display before PlayNext runs.
                if (_listWindow.listbox_lstbx.SelectedIndex + 2 > _listWindow.listbox_lstbx.Items.Count)
                {
                    mediaPlayer_ctrl.Reset();
                    if (_listWindow.listbox_lstbx.SelectedItem != null)
                        mediaPlayer_ctrl.Open(new Uri(((ISong)(((ListBoxItem)(_listWindow.listbox_lstbx.SelectedItem)).Tag)).path));
                    Progress_rect.MinWidth = 0;
                    Progress_rect.Width = 0;
                    StatusCurrent_txtbk.Text = "00:00";
                    StatusTotal_txtbk.Text = "00:00";
                    _listWindow.StopPalying();
                }

                // Always runs after the end-of-list reset, passing the current repeat and shuffle
                // states.
                _listWindow.PlayNext(Repeat_btn.IsChecked.Value, Shuffle_btn.IsChecked.Value);
            }
        }

        /// <summary>
        /// Stops the list window's playback and shows the message in the artist label.
        /// </summary>
        public void MediaPlaybackFailed(object sender, ExceptionEventArgs e)
        {
            _listWindow.StopPalying();

            Artist_txtbk.Text = "Failed to play song";
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // With an empty list, the play button opens the file dialog instead of toggling
            // playback.
            if (_listWindow.listbox_lstbx.Items.Count == 0)
            {
                _listWindow.OpenFileDialog();
            }
            else
            {
                _listWindow.PlayPause();
            }
        }

        public void mediaPlayer_ctrl_Changed(object sender, EventArgs e)
        {
            try
            {
                // Maps elapsed seconds onto a 244-pixel bar. For example, 100 s of a 200 s track
                // gives 122.
                Progress_rect.Width = mediaPlayer_ctrl.Position.TotalSeconds * 244 / mediaPlayer_ctrl.NaturalDuration.TimeSpan.TotalSeconds;

                // From one hour up, seconds are dropped; a position of 1:05:30 shows as 01:05.
                if (mediaPlayer_ctrl.Position.Hours > 0)
                    StatusCurrent_txtbk.Text = mediaPlayer_ctrl.Position.Hours.ToString("00") + ":" + mediaPlayer_ctrl.Position.Minutes.ToString("00");
                else
                    StatusCurrent_txtbk.Text = mediaPlayer_ctrl.Position.Minutes.ToString("00") + ":" + mediaPlayer_ctrl.Position.Seconds.ToString("00");

                // Like the position, the total shows hours:minutes from an hour up and
                // minutes:seconds below.
                if (mediaPlayer_ctrl.NaturalDuration.TimeSpan.Hours > 0)
                    StatusTotal_txtbk.Text = mediaPlayer_ctrl.NaturalDuration.TimeSpan.Hours.ToString("00") + ":" + mediaPlayer_ctrl.NaturalDuration.TimeSpan.Minutes.ToString("00");
                else
                    StatusTotal_txtbk.Text = mediaPlayer_ctrl.NaturalDuration.TimeSpan.Minutes.ToString("00") + ":" + mediaPlayer_ctrl.NaturalDuration.TimeSpan.Seconds.ToString("00");
            }
            catch
            {
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            _listWindow.PlayPrevious();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Passes true as the first argument whatever the repeat button shows, while the
            // end-of-track handler passes the repeat button's state.
            _listWindow.PlayNext(true, Shuffle_btn.IsChecked.Value);
        }

        private void Volume_sldr_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double value = Volume_sldr.Value;
            Volume_txtbk.Text = ((int)value).ToString();
            // Also fires when Load sets the slider, so the player volume and text follow any
            // change.
            mediaPlayer_ctrl.Volume = value / 100;
            Volume_btn.ToolTip = "Volume: " + ((int)value).ToString() + "%";

            // Shifts the volume image by the slider level: 0 gives margin 0, 1 to 50 gives -19,
            // above 50 gives -42. For example, 30 gives -19.
            if (value == 0)
                Volume_img.Margin = new Thickness(0, 0, 0, 0);
            else
            {
                if (value > 50)
                    Volume_img.Margin = new Thickness(-42, 0, 0, 0);
                else
                    Volume_img.Margin = new Thickness(-19, 0, 0, 0);
            }
        }

        public void ShowVolumeController()
        {
            ((Storyboard)this.Resources["ShowVolumeAnim"]).Begin();
        }

        public void HideVolumeController()
        {
            // Closing the volume panel is the point where a changed volume is saved.
            SaveSettings();
            ((Storyboard)this.Resources["HideVolumeAnim"]).Begin();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            ShowVolumeController();
        }

        private void Volume_grd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideVolumeController();
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            int left = System.Windows.Forms.Control.MousePosition.X;
            int topTotal = System.Windows.Forms.Control.MousePosition.Y;
            int height = 0;
            int holdTop = 0;

            // Places the list window relative to the cursor. With Y 600 on a 1040-pixel working
            // area, top is 350 and height 250. With Y 100 the top is -10 and height 110. With Y
            // 1000 the top becomes 1040 - 330 = 710 and height 290.
            if (System.Windows.Forms.Control.MousePosition.Y - 250 < 0)
                holdTop = -10;
            else if (System.Windows.Forms.Control.MousePosition.Y + 80 > System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height)
                holdTop = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - 330;
            else
                holdTop = System.Windows.Forms.Control.MousePosition.Y - 250;

            height = topTotal - holdTop;

            // The window's left edge goes 240 pixels left of the cursor.
            _listWindow.ShowWindow(new Point(left - 240, holdTop), height);
        }

        private void me_Drop(object sender, DragEventArgs e)
        {
            // Dropping files replaces the whole list; the selection is cleared before the items.
            _listWindow.listbox_lstbx.SelectedIndex = -1;
            _listWindow.listbox_lstbx.Items.Clear();

            string[] data = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

            if (data != null)
            {
                foreach (string file in data)
                {
                    // Only .mp3, .wav, .wma and .aac files are loaded, whatever the letter case of
                    // the extension; other dropped files are ignored.
                    if (System.IO.Path.GetExtension(file).ToLower() == ".mp3" || System.IO.Path.GetExtension(file).ToLower() == ".wav" || System.IO.Path.GetExtension(file).ToLower() == ".wma" || System.IO.Path.GetExtension(file).ToLower() == ".aac")
                    {
                        _listWindow.LoadSong(file);
                    }
                }
            }
            if (_listWindow.listbox_lstbx.Items.Count != 0)
            {
                // Selects the first loaded song; if none matched, the list stays empty with no
                // selection.
                _listWindow.listbox_lstbx.SelectedIndex = 0;
            }
        }

        private void me_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops list playback, the stopwatch and the player when the control is unloaded.
            _listWindow.StopPalying();
            playingStopwatch.Stop();

            mediaPlayer_ctrl.Stop();
        }

        /// <summary>
        /// Guards against starting the resize storyboard again while one is still running; it is
        /// cleared in Storyboard_Completed_2.
        /// </summary>
        private bool isAnimStarted = false;
        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!isAnimStarted)
            {
                // Removes the blur and hides the large grid for the duration of the resize
                // animation.
                blurEffect.Radius = 0;
                Large_grd.Visibility = Visibility.Hidden;
                ((Storyboard)this.Resources["ResizingAnim"]).Begin();

                isAnimStarted = true;
            }
        }

        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            // Above 125 pixels of height, the blur and large grid come back. ResizingAnim2 is
            // begun in either case.
            if (this.me.ActualHeight > 125)
            {
                blurEffect.Radius = 10;
                Large_grd.Visibility = Visibility.Visible;
                ((Storyboard)this.Resources["ResizingAnim2"]).Begin();
            }
            ((Storyboard)this.Resources["ResizingAnim2"]).Begin();
        }

        private void Storyboard_Completed_2(object sender, EventArgs e)
        {
            isAnimStarted = false;
        }

        private void gradient_rect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks toggle the indicator animation only while the player is playing; otherwise
            // nothing happens.
            if (mediaPlayer_ctrl._playing)
            {
                if (_isAnimPaused)
                {
                    // The background thread only marshals Begin back to the UI thread through
                    // Dispatcher.Invoke and waits for it there.
                    new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                    {
                        indicator1_img.Dispatcher.Invoke(new Action(() =>
                        {
                            indicator2_img.Dispatcher.Invoke(new Action(() =>
                            {
                                ((Storyboard)this.Resources["IndicatorAnim"]).Begin();
                            }));
                        }));
                    })) { IsBackground = true }.Start();

                    // Set at once on the UI thread, before the marshalled Begin has run.
                    _isAnimPaused = false;
                }
                else
                {
                    ((Storyboard)this.Resources["IndicatorAnim"]).Stop();
                    _isAnimPaused = true;
                }
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            // Saves all four settings, not only the one that was clicked.
            SaveSettings();
        }

        private void Shuffle_btn_Click(object sender, RoutedEventArgs e)
        {
            // Saves the new shuffle state along with the other three settings.
            SaveSettings();
        }
    }
}
