/*
 * Edits the launcher's list of entries, each a label, an icon path and a command, and writes them
 * back as an Items XML file. On load the window sets the settings manager's ID, loads the arrow
 * images and reads the file named after that ID into list box items whose Tag holds a UnitClass.
 * Selecting an item copies its fields into the three text boxes, and each text box's TextChanged
 * handler writes its text back into the selected item's UnitClass, so edits need no separate apply
 * step. Saving rebuilds the whole file in list order and then refreshes the main control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MetroSidebarTile;
using Application = System.Windows.Application;

using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Launcher
{
    /// <summary>
    /// One launcher entry, kept in a ListBoxItem's Tag and written as the label, icon and cmd
    /// attributes of an Item element.
    /// </summary>
    public class UnitClass
    {
        /* All of the variables in a unit class */
        public string label;
        public string icon;
        public string cmd;
    }
    /// <summary>
    /// Settings window overload, the current settings are specific to this tile, however to save
    /// the console window is used to load and save items
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public MainControl _sender;//Sender control object
        /// <summary>
        /// Supplies the settings folder, ID, image path and main control that loading, saving and
        /// the image fallbacks all build on.
        /// </summary>
        SettingsManager _settingsManager = new SettingsManager();//Settings manager
        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
            
        }
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// The file is written before Refresh is called, so the main control is refreshed only
        /// after the new file is on disk.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            SaveUnits();
            ((MainControl)_settingsManager.MainControl).Refresh();
            Close();
        }
        public void LoadSettings()
        {
            GetItems();
        }
        /// <summary>
        /// Starts as an empty document, so if the download or parse fails the query below finds no
        /// items and the list stays empty.
        /// </summary>
        XDocument doc = new XDocument();
        /// <summary>
        /// Method to get items from the settings folder and populate the list box
        /// </summary>
        private void GetItems()
        {
            try
            {
                // GetXml returns an empty string on any error, and parsing that throws, which the
                // empty catch absorbs.
                doc = XDocument.Parse(GeneralHelper.GetXml(_settingsManager.SettingsFolder + "launcher\\" + _settingsManager.ID + @".data"));//try to parse the document as an XML
            }
            catch { 
                //nothing
            }
            /* load all of the data items */
            var data = doc.Descendants("Item").Select(x => new { label = x.Attribute("label").Value, icon = x.Attribute("icon").Value,
                cmd = x.Attribute("cmd").Value});
            // Each Item element needs all three attributes, since Value is read from each without
            // a null check.
            UnitClass ucs;
            ListBoxItem unit_item;
            /* Extract all of the items from the data */
            foreach (var item in data)
            {
                ucs = new UnitClass();
                unit_item = new ListBoxItem();
                
                ucs.label = item.label;
                ucs.icon = item.icon;
                ucs.cmd = item.cmd;
                // The UnitClass in Tag is the model; Content is only the text shown in the list.
                unit_item.Tag = ucs;
                unit_item.Content = item.label;
                unit_item.Selected += UnitItem;
                Units_listbx.Items.Add(unit_item);
            }
            // Selecting the first item fires SelectionChanged, which fills the text boxes from it.
            Units_listbx.SelectedIndex = 0;
        }
        /// <summary>
        /// On load event set the inits
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Must run before LoadSettings, because the data file's name is built from ID.
            _settingsManager.ID = this;
            try
            {
                // A missing arrow image is ignored and leaves that image empty.
                var res = new BitmapImage(new Uri(_settingsManager.Path + @"down.png", UriKind.Absolute));
                Down_img.Source = res;
            }
            catch { 

            }
            try
            {
                var res = new BitmapImage(new Uri(_settingsManager.Path + @"up.png", UriKind.Absolute));
                Up_img.Source = res;
            }
            catch { 
            
            }
            LoadSettings();
        }

        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        /// <summary>
        /// On selected method for item handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UnitItem(object sender, RoutedEventArgs e)
        {

        }

        private void Name_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The preview label follows the text even when no item is selected; the catch below
            // covers a null selection.
            Label_txtblck.Text = Name_txtbx.Text;
            try
            {
                ((UnitClass)((ListBoxItem)Units_listbx.SelectedItem).Tag).label = Name_txtbx.Text;
                ((ListBoxItem)Units_listbx.SelectedItem).Content = Name_txtbx.Text;
            }
            catch { 
                
            }
        }

        private void Icon_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Paths ending in a listed image extension are loaded as pictures; anything else,
                // such as an exe, gets the shell's icon for that file through IconExtractor.
                if (Icon_txtbx.Text.ToLower().EndsWith(".png") ||
                    Icon_txtbx.Text.ToLower().EndsWith(".bmp") ||
                    Icon_txtbx.Text.ToLower().EndsWith(".jpg") ||
                    Icon_txtbx.Text.ToLower().EndsWith(".jpeg") ||
                    Icon_txtbx.Text.ToLower().EndsWith(".tiff")||
                    Icon_txtbx.Text.ToLower().EndsWith(".ico"))
                {
                    Icon_img.Source = new BitmapImage(new Uri(Icon_txtbx.Text, UriKind.Absolute));
                }
                else
                {
                    Icon_img.Source = IconExtractor.GetIcon(Icon_txtbx.Text);
                }
            }
            catch { 
                //get the default icon 
              Icon_img.Source =  new BitmapImage(new Uri(_settingsManager.Path + "icon.png", UriKind.Absolute));
            }
            try
            {
                ((UnitClass)((ListBoxItem)Units_listbx.SelectedItem).Tag).icon = Icon_txtbx.Text;
            }
            catch { 
            
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            /* Open dialog box for the url of the exe */
            var filedialog = new OpenFileDialog();
            filedialog.Multiselect = false;
            if (filedialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (File.Exists(filedialog.FileName))
                {
                    // For C:\Tools\app.exe the name becomes app and both target and icon become
                    // the full path; setting these boxes fires their TextChanged handlers, which
                    // store the values in the selected item.
                    Name_txtbx.Text = Path.GetFileNameWithoutExtension(filedialog.FileName);
                    Target_txtbx.Text = filedialog.FileName;
                    Icon_txtbx.Text = filedialog.FileName;
                }
                else
                {
                    System.Windows.MessageBox.Show("The file does not exist. Make sure that the correct path is given.", "Error");
                }
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var filedialog = new OpenFileDialog();
            filedialog.Multiselect = false;
            // The first entry limits the dialog to image types; the second lets the user pick any
            // file, whose shell icon is then shown.
            filedialog.Filter = "Image files (*.bmp, *.jpg, *.jpeg, *.png, *.ico, *.tiff)|*.bmp;*.jpg;*.jpeg;*.png;*.ico;*.png;*.tiff" +
                "|All files (*.*)|*.*";
            if (filedialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (File.Exists(filedialog.FileName))
                {
                    Icon_txtbx.Text = filedialog.FileName;
                }
                else
                {
                    System.Windows.MessageBox.Show("The file does not exist. Make sure that the correct path is given.", "Error");
                }
            }
        }
        /// <summary>
        /// Writes unit to a specific xml file that can be read by the sidebar tile
        /// </summary>
        public void SaveUnits()
        {
            string uxml = @"<?xml version=""1.0"" encoding=""utf-8""?><Items>";
            foreach (ListBoxItem item in Units_listbx.Items)
            {
                // SecurityElement.Escape turns characters such as quotes, ampersands and angle
                // brackets into entities, so a label like Tom & Jerry is written as Tom &amp;
                // Jerry and the attribute stays well formed.
                var model_item = "<Item label=\"" + System.Security.SecurityElement.Escape(((UnitClass)item.Tag).label) +
                    "\" icon=\"" + System.Security.SecurityElement.Escape(((UnitClass)item.Tag).icon) +
                    "\" cmd=\"" + System.Security.SecurityElement.Escape(((UnitClass)item.Tag).cmd) + "\"/>";
                uxml += model_item;
            }
            uxml += "</Items>";
            // Same path GetItems reads from, so the file is replaced with the list's current order
            // and contents.
            File.WriteAllText(_settingsManager.SettingsFolder + "launcher" + "\\" + _settingsManager.ID + @".data", uxml);
        }

        private void Target_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ((UnitClass)((ListBoxItem)Units_listbx.SelectedItem).Tag).cmd = Target_txtbx.Text;
            }
            catch
            {

            }
        }

        private void Units_listbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Setting these boxes fires their TextChanged handlers, which write the same
                // values back into the newly selected item.
                Name_txtbx.Text = ((UnitClass)((ListBoxItem)Units_listbx.SelectedItem).Tag).label;
                Target_txtbx.Text = ((UnitClass)((ListBoxItem)Units_listbx.SelectedItem).Tag).cmd;
                Icon_txtbx.Text = ((UnitClass)((ListBoxItem)Units_listbx.SelectedItem).Tag).icon;
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Clearing the boxes first runs the TextChanged handlers, blanking the selected item's
        /// fields just before it is removed.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            /* Remove the items selected */
            Name_txtbx.Text = "";
            Target_txtbx.Text = "";
            Icon_txtbx.Text = "";
            Icon_img.Source = null;
            Units_listbx.Items.Remove(Units_listbx.SelectedItem);
            // Removal clears the selection, so the first remaining item is selected and its fields
            // shown.
            Units_listbx.SelectedIndex = 0;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            /* move an item down the list */
            int index_of_item = Units_listbx.Items.IndexOf((ListBoxItem)Units_listbx.SelectedItem) + 1;
            if (index_of_item < Units_listbx.Items.Count)
            {
                ListBoxItem cpy_item = (ListBoxItem)Units_listbx.SelectedItem;
                Units_listbx.Items.Remove(cpy_item);
                Units_listbx.Items.Insert(index_of_item, cpy_item);
                /* Reset the selected index as it is removed */
                Units_listbx.SelectedItem = cpy_item;
            }
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            /* move an item up the list */
            int index_of_item = Units_listbx.Items.IndexOf((ListBoxItem)Units_listbx.SelectedItem) - 1;
            if (index_of_item >= 0)
            {
                ListBoxItem cpy_item = (ListBoxItem)Units_listbx.SelectedItem;
                Units_listbx.Items.Remove(cpy_item);
                Units_listbx.Items.Insert(index_of_item, cpy_item);
                /* Reset the selected index as it is removed */
                Units_listbx.SelectedItem = cpy_item;
            }
        }
     
    }
}
