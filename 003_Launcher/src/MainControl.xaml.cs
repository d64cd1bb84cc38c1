/*
 * Shows a horizontal, striped list of launcher entries that it reads from an XML data file for
 * each instance, and lets the user add entries by dropping files or picking them in a dialog.
 * GetItems writes default entries when the file is absent, parses the file, and builds one Unit
 * control per Item. Each entry's label, icon and command are kept in a UnitClass stored in that
 * control's Tag. NewItem puts a new entry at the front, and SaveUnits rewrites the whole file from
 * the panel's Tags, so the panel and the file keep the same order. UserControl_Loaded sets the
 * settings ID before the first Load, and the data file name depends on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Launcher
{
    /// <summary>
    /// Lógica de interacción para MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Folder holding the running assembly, found from the assembly's location.
        /// </summary>
        public static string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        private MetroSidebarTile.SettingsManager _settingsManager = new MetroSidebarTile.SettingsManager();
        public SettingsWindow _settingsWindow = new SettingsWindow();
        System.Windows.Media.Animation.DoubleAnimation animation;

        public MainControl()
        {
            InitializeComponent();
            // Gives the settings window a reference back to this control.
            _settingsWindow._sender = this;
            animation = new System.Windows.Media.Animation.DoubleAnimation();
            // A ratio of 1 makes the animation decelerate over its whole duration.
            animation.DecelerationRatio = 1;
        }

        public void Load()
        {
            GetItems();
        }

        /// <summary>
        /// Keeps the last successfully parsed document. If a later parse fails, GetItems rebuilds
        /// the list from this one; if the first load fails, it has no items and the panel ends up
        /// empty.
        /// </summary>
        System.Xml.Linq.XDocument doc = new System.Xml.Linq.XDocument();
        private void GetItems()
        {
            string path = null;
            try
            {
                // Built from the settings folder and the ID that UserControl_Loaded assigns, so
                // each instance reads its own file.
                path = _settingsManager.SettingsFolder + "launcher\\" + _settingsManager.ID + ".data";
                if (!Directory.Exists(_settingsManager.SettingsFolder + "launcher\\"))
                {
                    Directory.CreateDirectory(_settingsManager.SettingsFolder + "launcher\\");
                }
                if (!File.Exists(path))
                {
                    // Default entries, written only when no data file exists yet; their icons
                    // point into the icons folder under the settings manager's Path.
                    string content = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Items>" +

                        "<Item label=\"Computer\" icon=\"" + _settingsManager.Path + "icons\\Computer.png\" cmd=\"::{20d04fe0-3aea-1069-a2d8-08002b30309d}\"/>" +
                        "<Item label=\"Control Panel\" icon=\"" + _settingsManager.Path + "icons\\ControlPanel.png\" cmd=\"control.exe\"/>" +
                        "<Item label=\"Recycle Bin\" icon=\"" + _settingsManager.Path + "icons\\Recycle Bin.png\" cmd=\"::{645FF040-5081-101B-9F08-00AA002F954E}\"/>" +
                        "<Item label=\"Internet Explorer\" icon=\"" + _settingsManager.Path + "icons\\Iexplore.png\" cmd=\"iexplore\"/>" +
                        "<Item label=\"Notepad\" icon=\"" + _settingsManager.Path + "icons\\Notepad.png\" cmd=\"notepad\"/>" +
                        "<Item label=\"Calculator\" icon=\"" + _settingsManager.Path + "icons\\Calc.png\" cmd=\"calc.exe\"/>" +
                        "<Item label=\"Paint\" icon=\"" + _settingsManager.Path + "icons\\Paint.png\" cmd=\"mspaint.exe\"/>" +

                        "</Items>";
                    File.WriteAllText(path, content);
                }
                // Malformed XML throws during parsing and falls to the catch below, leaving doc
                // unchanged.
                doc = System.Xml.Linq.XDocument.Parse(GeneralHelper.GetXml(path));
            }
            catch
            {
                // A data file that cannot be read is copied to .bak, so the next save here or in
                // the settings window, which rewrites the file from its list, does not lose its
                // entries.
                try { File.Copy(path, path + ".bak", true); } catch { }
            }

            // Each Item must carry label, icon and cmd attributes; a missing one makes Value throw
            // during the loop below, and that exception is not caught in this method.
            var items = from x in doc.Descendants("Item")
                        select new
                        {
                            label = x.Attribute("label").Value,
                            icon = x.Attribute("icon").Value,
                            cmd = x.Attribute("cmd").Value
                        };

            // Clearing first means a reload replaces the list instead of appending to it.
            UnitsContainer_stkpnl.Children.Clear();
            foreach (var x in items)
            {
                UnitClass unit = new UnitClass();
                Unit _unit = new Unit();
                unit.label = x.label;
                _unit.Title_txtbk.Text = x.label;
                try
                {
                    unit.icon = x.icon;
                    // If the icon fails to load, icon.png from the settings manager's Path is used
                    // instead; if that also fails, the image is left as it was.
                    MesurateIcon(_unit, x.icon);
                }
                catch
                {
                    try
                    {
                        _unit.Icon_img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_settingsManager.Path + "icon.png", UriKind.Absolute));
                    }
                    catch
                    {
                    }
                }
                _unit._cmd = x.cmd;
                unit.cmd = x.cmd;
                // Striping depends on the shared isPair flag, which is not reset between loads.
                MesurateColor(_unit);
                _unit.Tag = unit;
                UnitsContainer_stkpnl.Children.Add(_unit);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run before Load, because the data file path is built from this ID.
            _settingsManager.ID = this;
            try
            {
                Add_img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_settingsManager.Path + "add.png", UriKind.Absolute));
            }
            catch
            {
            }
            Load();
        }

        public void Refresh()
        {
            Load();
        }

        private void me_Drop(object sender, DragEventArgs e)
        {
            // Each dropped path is tried on its own, so one bad path does not stop the rest.
            string[] str = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            foreach (string fileloc in str)
            {
                try
                {
                    NewItem(fileloc);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Decodes an image file at 32 pixels high and caches it at EndInit so the file is read at
        /// once. It then freezes the image so it can no longer change; any failure returns null
        /// instead of throwing.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource LoadDecodedThumbnail(string filename)
        {
            System.Windows.Media.Imaging.BitmapImage decoder = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                decoder.BeginInit();
                decoder.UriSource = new Uri(filename);
                decoder.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                decoder.DecodePixelHeight = 32;
                decoder.EndInit();
                decoder.Freeze();
            }
            catch (Exception)
            {
                decoder = null;
            }
            return decoder;

        }

        public void MesurateIcon(Unit unit, string path)
        {
            // Compares in lower case, so "Pic.PNG" counts as an image; other paths, such as
            // executables, get their icon from IconExtractor.
            if (path.ToLower().EndsWith(".png") || path.ToLower().EndsWith(".bmp") ||
                path.ToLower().EndsWith(".jpg") || path.ToLower().EndsWith(".jpeg") ||
                path.ToLower().EndsWith(".tiff") || path.ToLower().EndsWith(".ico"))
            {
                // A bad image file yields a null Source here rather than an exception, so the
                // icon.png fallback in the callers is not used for it.
                unit.Icon_img.Source = LoadDecodedThumbnail(path);
            }
            else
            {
                unit.Icon_img.Source = IconExtractor.GetIcon(path);
            }
        }

        public void MesurateColor(Unit unit)
        {
            // Alternates two backgrounds per call: with isPair starting false, the first unit gets
            // transparent, the second the faint #14F9F9F9 tint, and the third transparent again.
            if (isPair)
            {
                unit.MainContainer_grd.Background = (Brush)new BrushConverter().ConvertFromInvariantString("#14F9F9F9");
                isPair = false;
            }
            else
            {
                unit.MainContainer_grd.Background = (Brush)new BrushConverter().ConvertFromInvariantString("#00000000");
                isPair = true;
            }
        }

        private void me_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false) == true)
            {
                // Only file drops are accepted, shown with the link cursor.
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        public void SaveUnits()
        {
            string all = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Items>";
            // Every child of the panel is cast to Unit and its Tag to UnitClass, so the panel must
            // hold only Unit controls built by GetItems or NewItem.
            foreach (Unit unit in UnitsContainer_stkpnl.Children)
            {
                UnitClass data = (UnitClass)unit.Tag;
                // Escaping keeps quotes, ampersands and angle brackets in values from breaking the
                // attribute syntax.
                string _unit = "<Item label=\"" + System.Security.SecurityElement.Escape(data.label) + "\" icon=\"" + System.Security.SecurityElement.Escape(data.icon) + "\" cmd=\"" + System.Security.SecurityElement.Escape(data.cmd) + "\"/>";
                all += _unit;
            }
            all += "</Items>";
            // Overwrites the whole data file in the panel's current order.
            File.WriteAllText(_settingsManager.SettingsFolder + "launcher\\" + _settingsManager.ID + ".data", all);
        }

        private void me_MouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        bool isPair = false;

        private void Add_btn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // Several files may be picked; each goes through NewItem separately, and failures are
            // skipped.
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (string fileloc in openFileDialog.FileNames)
                {
                    try
                    {
                        NewItem(fileloc);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void me_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Turns the vertical wheel into a fixed 30-unit horizontal step, ignoring how far the
            // wheel moved: a Delta of 120 moves the offset left by 30, and a Delta of -240 moves
            // it right by 30.
            double _pos = 30;
            _pos = e.Delta >= 0 ? _pos : _pos * -1;
            TouchScrollViewer_ctrl.ScrollToHorizontalOffset(TouchScrollViewer_ctrl.HorizontalOffset - _pos);
        }

        private void NewItem(string str)
        {
            // Only existing files are added; a directory or a missing path is ignored without
            // error.
            if (File.Exists(str))
            {
                string fileloc = str;
                UnitClass unit = new UnitClass();
                Unit _unit = new Unit();
                // "C:\Tools\app.exe" gets the label "app"; the file itself is both its icon source
                // and its command.
                unit.label = Path.GetFileNameWithoutExtension(fileloc);
                _unit.Title_txtbk.Text = Path.GetFileNameWithoutExtension(fileloc);
                try
                {
                    unit.icon = fileloc;
                    MesurateIcon(_unit, fileloc);
                }
                catch
                {
                    try
                    {
                        _unit.Icon_img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_settingsManager.Path + "icon.png", UriKind.Absolute));
                    }
                    catch
                    {
                    }
                }
                unit.cmd = fileloc;
                _unit._cmd = fileloc;
                MesurateColor(_unit);
                _unit.Tag = unit;
                // New entries go first, the view scrolls back to the start to show them, and the
                // whole list is saved at once.
                UnitsContainer_stkpnl.Children.Insert(0, _unit);
                TouchScrollViewer_ctrl.ScrollToHome();
                SaveUnits();
            }
        }
    }
}
