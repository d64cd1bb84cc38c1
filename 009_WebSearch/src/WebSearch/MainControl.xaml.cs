/*
 * Implements a search tile. Typing starts a search after a 450 ms pause, runs it on a background
 * thread for the scope shown in Menu_txtblc, and fills Items_stkpnl with result items.
 * "Everywhere" and "Web" add a web item whose action calls VisitWeb; the file scopes walk folders
 * recursively from the system drive root or from a special folder. The one searchThread field is
 * shared by every search, and it is aborted whenever a new search starts, the box is emptied or
 * the result list is full. The worker reads UI text and adds items only through Dispatcher.Invoke,
 * and _isExtended keeps the tile's Maximized/Normal switches from repeating.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;

namespace WebSearch
{
    public partial class MainControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Gets this control as ID in UserControl_Loaded; its Path prefixes every image and html
        /// file name, and TileState resizes the tile.
        /// </summary>
        MetroSidebarTile.SettingsManager _settingsManager = new MetroSidebarTile.SettingsManager();
        /// <summary>
        /// Folder of the running assembly, taken from its Location.
        /// </summary>
        public static string AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Debounce timer created in UserControl_Loaded; each text change restarts it, so a search
        /// starts only after 450 ms without typing.
        /// </summary>
        DispatcherTimer searchDelayTimer;
        /// <summary>
        /// Fires every 15 minutes into an empty handler; stopped on unload and on every size
        /// change.
        /// </summary>
        DispatcherTimer updateTimer = new DispatcherTimer();
        /// <summary>
        /// True after this control set TileState to Maximized and until it sets Normal again, so
        /// each switch is assigned only once.
        /// </summary>
        bool _isExtended = false;
        
        public MainControl()
        {
            InitializeComponent();
            updateTimer.Interval = TimeSpan.FromMinutes(15);
            updateTimer.Tick += updateTimerTick;
        }

        void updateTimerTick(object sender, EventArgs e)
        {
            
        }

        public void Load()
        {
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _settingsManager.ID = this;

            // Each image has its own try, so a missing or bad file leaves only that image empty.
            // Path is joined to the name with no separator added, and the result must form an
            // absolute URI.
            try
            {
                search_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "icon.png", UriKind.Absolute));
            }
            catch { }
            try
            {
                cancel_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "cancel.png", UriKind.Absolute));
            }
            catch { }
            try
            {
                arrow_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "arrow.png", UriKind.Absolute));
            }
            catch { }
            try
            {
                mask_img.ImageSource = new BitmapImage(new Uri(_settingsManager.Path + "box.png", UriKind.Absolute));
            }
            catch { }
             
            
            Load();
            searchDelayTimer = new DispatcherTimer();
            searchDelayTimer.Interval = TimeSpan.FromMilliseconds(450);
            searchDelayTimer.Tick += SearchDelayTimerTick;
        }

        public void Refresh()
        {
            Load();
        }

        private void me_Unloaded(object sender, RoutedEventArgs e)
        {
            updateTimer.Stop();
        }

        private void Search_txtbx_GotFocus(object sender, RoutedEventArgs e)
        {

        }
        private void Search_txtbx_LostFocus(object sender, RoutedEventArgs e)
        {

        }
        private void Search_txtbx_KeyDown(object sender, KeyEventArgs e)
        {
            // Clearing raises TextChanged with empty text, which stops the timer, clears results
            // and aborts any running search.
            if (e.Key == Key.Escape)
            {
                Search_txtbx.Clear();
            }
            if (e.Key == Key.Return)
            {
            }
        }

        /// <summary>
        /// Whitespace-only text opens nothing. The text is encoded with UrlEncode and appended as
        /// the q parameter, and the browser is started on a background thread with launch errors
        /// swallowed.
        /// </summary>
        public void VisitWeb()
        {
            var text = Search_txtbx.Text;
            if (!string.IsNullOrWhiteSpace(text))
            {
                new Thread(() => {
                    try
                    {
                        Process.Start("http://trovi.com/Results.aspx?ctid=YOUR_CTID&searchsource=67&UM=6&&q="+UrlEncode(text));
                    }
                    catch { }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string. EscapeDataString runs first, then lowercase
        /// hex pairs are uppercased, ( ) $ ! * ' are percent-escaped and %7E turns back into ~. For
        /// example, "C# ~" becomes "C%23%20~".
        /// </summary>
        public static string UrlEncode(string value)
        {
            if (String.IsNullOrEmpty(value))
                return String.Empty;

            value = Uri.EscapeDataString(value);
            value = Regex.Replace(
                value,
                "(%[0-9a-f][0-9a-f])",
                c => c.Value.ToUpper());

            value = value.Replace("(", "%28")
                    .Replace(")", "%29")
                    .Replace("$", "%24")
                    .Replace("!", "%21")
                    .Replace("*", "%2A")
                    .Replace("'", "%27");

            value = value.Replace("%7E", "~");

            return value;
        }

        /// <summary>
        /// Non-blank text shows the cancel button, maximizes the tile once and restarts the
        /// debounce. Blank text undoes all of that and drops the results.
        /// </summary>
        private void Search_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Search_txtbx.Text))
            {
                cancel_btn.Visibility = Visibility.Visible;
                search_btn.Visibility = Visibility.Hidden;
                if (!_isExtended)
                {
                    _isExtended = true;
                    _settingsManager.TileState = MetroSidebarTile.SettingsManager.State.Maximized;
                }
                    // Stopping before starting resets the interval, so each keystroke pushes the
                    // search back by a full 450 ms.
                    searchDelayTimer.Stop();
                    searchDelayTimer.Start();
            }
            else
            {
                searchDelayTimer.Stop();
                search_btn.Visibility = Visibility.Visible;
                cancel_btn.Visibility = Visibility.Hidden;
               Items_stkpnl.Children.Clear();
               try
               {
                  // The catch also covers a searchThread that is still null because no search has
                  // run.
                  searchThread.Abort();
               }
               catch { }
               // Only a maximized tile goes back to Normal; the recorded height is 0 before any Maximize.
               if (_isExtended)
               {
                   _isExtended = false;
                   _settingsManager.TileState = MetroSidebarTile.SettingsManager.State.Normal;
               }
            }
        }
        /// <summary>
        /// Stopping keeps the tick from repeating every 450 ms, and old results are cleared before
        /// the new search adds items.
        /// </summary>
        private void SearchDelayTimerTick(object sender, EventArgs e)
        {
            searchDelayTimer.Stop();
            Items_stkpnl.Children.Clear();
            StartSearch();
        }
        Thread searchThread;

        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Plays the ResizingAnim storyboard on every size change.
            updateTimer.Stop();
            ((Storyboard)this.Resources["ResizingAnim"]).Begin();
        }

        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            Search_txtbx.Clear();
        }

        /// <summary>
        /// Fills the buffer with the path of the special folder whose id is passed in nFolder.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

        private void StartSearch()
        {
            // The key is read once on the UI thread, so typing during the search does not change
            // what it looks for.
            string key = "";
            this.Dispatcher.Invoke(new System.Action(() => { key = this.Search_txtbx.Text; }));
            // Any earlier search is aborted before a new one starts. The try covers the first
            // call, when searchThread is still null.
            try { searchThread.Abort(); }
            catch { }
            searchThread = new Thread(new ThreadStart(() =>
            {
                // Scope is read when the worker runs, so it reflects Menu_txtblc at that moment;
                // text matching none of the four cases yields no results.
                string scope = "";
                this.Dispatcher.Invoke(new System.Action(() => { scope = this.Menu_txtblc.Text; }));
                StringBuilder sb = new StringBuilder(260);
                if (scope == "Everywhere")
                {
                    this.Dispatcher.Invoke(new System.Action(() => { var i = new BingSearch.SearchItem(this._settingsManager.Path + "web.html", new System.Action(() => { VisitWeb(); }), true ,false); this.Items_stkpnl.Children.Add(i); }));
                    sb.Clear();
                    // The system drive root, for example "C:\" from "C:\Windows\system32".
                    sb.Append((System.IO.Path.GetPathRoot(Environment.SystemDirectory)));
                    DirSearch(sb.ToString(), key, false, false);
                }
                if (scope == "Programs")
                {
                    sb.Clear();
                    // Programs walks only the folder with id 0x0017 and, through the isPrograms
                    // flag, keeps only ".lnk" files.
                    SHGetSpecialFolderPath(IntPtr.Zero, sb, 0x0017, false);
                    DirSearch(sb.ToString(), key, true,false);
                }
                if (scope == "Files")
                {
                    sb.Clear();
                    // Files walks the whole system drive but passes ignorePrograms, so subfolders
                    // under the 0x0017 folder are skipped.
                    sb.Append((System.IO.Path.GetPathRoot(Environment.SystemDirectory)));
                    DirSearch(sb.ToString(), key, false, true);
                }
                if (scope == "Web")
                {
                    this.Dispatcher.Invoke(new System.Action(() => { var i = new BingSearch.SearchItem(this._settingsManager.Path + "web.html", new System.Action(() => { VisitWeb(); }), true, false); this.Items_stkpnl.Children.Add(i); }));
                }
            }));
            searchThread.Start();
        }

        /// <summary>
        /// Matching is case-insensitive. A one-character key matches name prefixes and a longer key
        /// matches anywhere in the name, so "n" matches "notepad.exe" but not "on.txt", while "pad"
        /// matches "notepad.exe". Each match is handled on the UI thread.
        /// </summary>
        private void SearchFiles(string dir, string key, bool isPrograms)
        {
            // Items are added while the panel holds 90 or fewer children, so at most 91 appear;
            // the next match aborts searchThread.
            double limit = 90;
            string[] files = System.IO.Directory.GetFiles(dir);
            for (int i = 0; i < files.Length; i++)
            {
                string f = files[i];
                if (key.Length == 1)
                {
                    if ((System.IO.Path.GetFileName(f).ToLower().StartsWith(key.ToLower())))
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (!isPrograms)
                            {
                                if (Items_stkpnl.Children.Count <= limit)
                                {
                                    // The item's action opens the file through the shell and
                                    // swallows any launch error; f is declared inside the loop, so
                                    // each lambda keeps its own file.
                                    BingSearch.SearchItem item = new BingSearch.SearchItem(f, new System.Action(() => { try { Process.Start(f); }catch {} }), false,isPrograms);
                                    Items_stkpnl.Children.Add(item);
                                }
                                else try { searchThread.Abort(); } catch { }
                            }
                            // Program scope lists only names containing ".lnk".
                            if (System.IO.Path.GetFileName(f).Contains(".lnk") && isPrograms)
                            {
                                if (Items_stkpnl.Children.Count <= limit)
                                {
                                    BingSearch.SearchItem item = new BingSearch.SearchItem(f, new System.Action(() => { try { Process.Start(f); }catch {} }), false, isPrograms);
                                    Items_stkpnl.Children.Add(item);
                                }
                                else try { searchThread.Abort(); } catch { }
                            }
                        }));
                    }
                }
                else
                {
                    if ((System.IO.Path.GetFileName(f.ToLower()).Contains(key.ToLower())))
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (!isPrograms)
                            {
                                if (Items_stkpnl.Children.Count <= limit)
                                {
                                    BingSearch.SearchItem item = new BingSearch.SearchItem(f, new System.Action(() => { try { Process.Start(f); }catch {}}), false, isPrograms);
                                    Items_stkpnl.Children.Add(item);
                                }
                                else try { searchThread.Abort(); } catch { }
                            }
                            if (System.IO.Path.GetFileName(f).Contains(".lnk") && isPrograms)
                            {
                                if (Items_stkpnl.Children.Count <= limit)
                                {
                                    BingSearch.SearchItem item = new BingSearch.SearchItem(f, new System.Action(() => { try { Process.Start(f); }catch {} }), false, isPrograms);
                                    Items_stkpnl.Children.Add(item);
                                }
                                else try { searchThread.Abort(); } catch { }
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that lists a folder's own files before its subfolders. An error listing
        /// a folder's files is swallowed and its subfolders are still searched, while an error
        /// inside a subfolder drops that whole subtree.
        /// </summary>
        private void DirSearch(string sDir, string key, bool isPrograms, bool ignorePrograms)
        {
            try
            {
                SearchFiles(sDir, key, isPrograms);
            }
            catch (Exception e) { }
            string[] dirs = System.IO.Directory.GetDirectories(sDir);
            for (int i = 0; i < dirs.Length; i++)
            {
                string d = dirs[i];
                try
                {
                    if (ignorePrograms)
                    {
                        // The 0x0017 folder path is fetched again for each subfolder, and any path
                        // containing it, compared in lowercase, is not entered.
                        StringBuilder sb = new StringBuilder(260);
                        SHGetSpecialFolderPath(IntPtr.Zero, sb, 0x0017, false);
                        if (!d.ToLower().Contains(sb.ToString().ToLower()))
                        {
                            // The recursive call searches the folder's files, then its subfolders.
                            DirSearch(d, key, isPrograms, ignorePrograms);
                        }
                    }
                    else
                    {
                        DirSearch(d, key, isPrograms, ignorePrograms);
                    }
                }
                catch (Exception e) { }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Hit-test visibility of Menu_grd doubles as the menu's open flag.
            if (Menu_grd.IsHitTestVisible)
            {
                HideMenu();
            }
            else
            {
                ShowMenu();
            }
        }
        /// <summary>
        /// Opens the menu and maximizes the tile if it is not already extended.
        /// </summary>
        void ShowMenu()
        {
            Menu_grd.IsHitTestVisible = true;
            ((Storyboard)this.Resources["ShowMenuAnim"]).Begin();
            if (!_isExtended)
            {
                _isExtended = true;
                _settingsManager.TileState = MetroSidebarTile.SettingsManager.State.Maximized;
            }
        }
        /// <summary>
        /// Closes the menu and leaves TileState unchanged.
        /// </summary>
        void HideMenu()
        {
            Menu_grd.IsHitTestVisible = false;
            ((Storyboard)this.Resources["HideMenuAnim"]).Begin();
        }

        /// <summary>
        /// Any mouse press on the menu grid closes it.
        /// </summary>
        private void Menu_grd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideMenu();
        }

        /// <summary>
        /// The checked button's content becomes the scope. If the box has text, the search reruns
        /// at once, skipping the debounce; any error here is swallowed.
        /// </summary>
        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            try
            {
                Menu_txtblc.Text = (sender as System.Windows.Controls.RadioButton).Content.ToString();
                if (!string.IsNullOrWhiteSpace(Search_txtbx.Text))
                {
                    searchDelayTimer.Stop();
                    Items_stkpnl.Children.Clear();
                    StartSearch();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// If the box is empty when this storyboard finishes, results are cleared, any search is
        /// aborted and the tile returns to Normal.
        /// </summary>
        private void Storyboard_Completed_2(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Search_txtbx.Text))
            {
                Items_stkpnl.Children.Clear();
                try
                {
                    searchThread.Abort();
                }
                catch { }
                if (_isExtended)
                {
                    _isExtended = false;
                    _settingsManager.TileState = MetroSidebarTile.SettingsManager.State.Normal;
                }
            }
        }
    }
}
