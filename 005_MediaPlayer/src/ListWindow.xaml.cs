/*
 * Keeps the playlist and drives the tile's player from it. Songs come in through LoadSongs, which
 * replaces the list with a folder's songs, or through OpenFileDialog, which appends chosen files;
 * both go through LoadSong. Every song started from its beginning goes through Play, which selects
 * the item, opens its path on _mainControl.mediaPlayer_ctrl and starts it. ShowPlaying and
 * ShowStopped keep the tile's images, timer, stopwatch and IndicatorAnim storyboard in step with
 * the player. The list's selection stands for the current song, so PlayNext and PlayPrevious step
 * from SelectedIndex.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MediaPlayer
{
    /// <summary>
    /// The playlist. Each ListBoxItem shows a song's name and holds its ISong in Tag; playing goes
    /// through the tile's mediaPlayer_ctrl and shows on the tile.
    /// </summary>
    public partial class ListWindow : Window
    {
        /// <summary>
        /// Must be set before any play, pause or stop method runs, because each of them
        /// dereferences it.
        /// </summary>
        public MainControl _mainControl;

        private Random _random = new Random();

        public ListWindow()
        {
            InitializeComponent();
        }

        public void LoadSong(string file)
        {
            ListBoxItem item = new ListBoxItem();
            item.Content = System.IO.Path.GetFileNameWithoutExtension(file);
            item.Tag = new Song { path = file };
            listbox_lstbx.Items.Add(item);
        }

        /// <summary>
        /// Replaces the list with the folder's songs (the extensions a drop on the tile accepts)
        /// and selects the first.
        /// </summary>
        public void LoadSongs(string folder, bool play)
        {
            string[] extensions = { ".mp3", ".wav", ".wma", ".aac" };
            // Lowering the extension makes the match ignore case, so "Song.MP3" is kept while
            // "notes.txt" is dropped.
            string[] files = Directory.GetFiles(folder).Where(f => extensions.Contains(System.IO.Path.GetExtension(f).ToLower())).ToArray();

            listbox_lstbx.SelectedIndex = -1;
            listbox_lstbx.Items.Clear();
            foreach (string file in files)
            {
                LoadSong(file);
            }

            // An empty folder leaves the list empty and nothing selected, and playback is not
            // started.
            if (listbox_lstbx.Items.Count != 0)
            {
                listbox_lstbx.SelectedIndex = 0;
                if (play) Play((ListBoxItem)listbox_lstbx.Items[0]);
            }
        }

        public void OpenFileDialog()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Audio files|*.mp3;*.wav;*.wma;*.aac";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Remembers where the new items begin, so that with 3 songs listed and 2 added,
                // the song at index 3 plays.
                int first = listbox_lstbx.Items.Count;
                foreach (string file in openFileDialog.FileNames)
                {
                    LoadSong(file);
                }
                if (listbox_lstbx.Items.Count > first) Play((ListBoxItem)listbox_lstbx.Items[first]);
            }
        }

        /// <summary>
        /// Pauses while playing; otherwise plays the selected song (the first where none is),
        /// resuming it where it is the one already open.
        /// </summary>
        public void PlayPause()
        {
            // The player's own flag decides between pausing and playing, so the state follows the
            // player rather than the images.
            if (_mainControl.mediaPlayer_ctrl._playing)
            {
                _mainControl.mediaPlayer_ctrl.Pause();
                ShowStopped();
                return;
            }
            if (listbox_lstbx.Items.Count == 0) return;

            ListBoxItem item = (ListBoxItem)(listbox_lstbx.SelectedItem ?? listbox_lstbx.Items[0]);
            Uri source = _mainControl.mediaPlayer_ctrl.Source;
            // Equal URIs mean the selected song is the one already open, so Play resumes it where
            // it paused instead of reopening it from the start.
            if (source != null && source == new Uri(((ISong)item.Tag).path))
            {
                _mainControl.mediaPlayer_ctrl.Play();
                ShowPlaying(item);
            }
            else
            {
                Play(item);
            }
        }

        /// <summary>
        /// Plays a random song with shuffle, else the next one; past the last song it goes back to
        /// the first only where repeat is true.
        /// </summary>
        public void PlayNext(bool repeat, bool shuffle)
        {
            int count = listbox_lstbx.Items.Count;
            if (count == 0) return;

            // With nothing selected, SelectedIndex is -1, so the next index is 0. Shuffle may pick
            // the song that is already playing.
            int index = shuffle ? _random.Next(count) : listbox_lstbx.SelectedIndex + 1;
            // With 5 songs and the last selected, the index is 5. Without repeat, the method
            // returns and the current song is left as it is.
            if (index >= count)
            {
                if (!repeat) return;
                index = 0;
            }
            Play((ListBoxItem)listbox_lstbx.Items[index]);
        }

        public void PlayPrevious()
        {
            // Unlike PlayNext, this does not wrap, so on the first song it does nothing.
            if (listbox_lstbx.SelectedIndex > 0)
            {
                Play((ListBoxItem)listbox_lstbx.Items[listbox_lstbx.SelectedIndex - 1]);
            }
        }

        public void StopPalying()
        {
            _mainControl.mediaPlayer_ctrl.Stop();
            ShowStopped();
        }

        public void ShowWindow(Point location, int height)
        {
            Left = location.X;
            Top = location.Y;
            Height = height;
            Show();
            Activate();
        }

        private void Play(ListBoxItem item)
        {
            listbox_lstbx.SelectedItem = item;
            _mainControl.mediaPlayer_ctrl.Open(new Uri(((ISong)item.Tag).path));
            _mainControl.mediaPlayer_ctrl.Play();
            ShowPlaying(item);
        }

        private void ShowPlaying(ListBoxItem item)
        {
            _mainControl.Song_txtbk.Text = System.IO.Path.GetFileNameWithoutExtension(((ISong)item.Tag).path);
            _mainControl.Artist_txtbk.Text = "";
            _mainControl.Pause_img.Visibility = Visibility.Visible;
            _mainControl.Play_img.Visibility = Visibility.Hidden;
            // The timer and stopwatch run only while playing; ShowStopped stops both, so a pause
            // keeps the elapsed time.
            _mainControl._playerTimer.Start();
            _mainControl.playingStopwatch.Start();
            // The indicator animation is started only while _isAnimPaused is false, yet
            // ShowStopped stops it either way.
            if (!_mainControl._isAnimPaused)
            {
                ((Storyboard)_mainControl.Resources["IndicatorAnim"]).Begin();
            }
        }

        private void ShowStopped()
        {
            _mainControl.Play_img.Visibility = Visibility.Visible;
            _mainControl.Pause_img.Visibility = Visibility.Hidden;
            _mainControl._playerTimer.Stop();
            _mainControl.playingStopwatch.Stop();
            ((Storyboard)_mainControl.Resources["IndicatorAnim"]).Stop();
        }

        private void folder_btn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Saved so the tile loads the same folder at its next start.
                _mainControl._path = folderBrowserDialog.SelectedPath;
                // The folder is saved before loading, so it is kept even when it holds no songs.
                _mainControl.SaveSettings();
                LoadSongs(folderBrowserDialog.SelectedPath, true);
            }
        }

        private void files_btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog();
        }

        private void arrow_btn_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void listbox_lstbx_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listbox_lstbx.SelectedItem != null)
            {
                Play((ListBoxItem)listbox_lstbx.SelectedItem);
            }
        }

        private void Resizer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).CaptureMouse();
        }

        private void Resizer_MouseMove(object sender, MouseEventArgs e)
        {
            // While the grip is held, the window's bottom follows the pointer.
            if (((UIElement)sender).IsMouseCaptured)
            {
                // The pointer's distance from the window's top becomes the height, and it never
                // drops below 60.
                Height = Math.Max(60, e.GetPosition(this).Y);
            }
        }

        private void Resizer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// Losing focus hides the window just as the arrow button does. Hiding rather than closing
        /// keeps the list and its selection for the next ShowWindow.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
