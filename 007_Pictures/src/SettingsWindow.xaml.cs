/*
 * Lets the user choose the picture folder, switching interval, subfolder search and random order,
 * and stores them with MetroSidebarTile.SettingsManager under the keys that MainControl.Load
 * reads. When the window loads, it fills the controls from the saved values, using the same
 * defaults as the slideshow. OK saves all four settings as text, refreshes the slideshow control
 * returned by the manager and closes. Cancel closes without saving.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Pictures
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Settings Manager
        /// </summary>
        private MetroSidebarTile.SettingsManager _settingsManager = new MetroSidebarTile.SettingsManager();

        /// <summary>
        /// Find folder button event handler
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
            f.ShowNewFolderButton = false;
            try
            {
                // Any exception from preselecting the typed path is ignored, so the dialog still
                // opens.
                f.SelectedPath = DesFldr_txtbx.Text;
            }
            catch { }
            // Only a folder that exists is copied into the text box; otherwise the box keeps its
            // old text and an error is shown.
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (Directory.Exists(f.SelectedPath))
                {
                    DesFldr_txtbx.Text = f.SelectedPath;
                }
                else
                {
                    MessageBox.Show("The source folder does not exist. Make sure that the correct path is given.", "Error");
                }
            }
            // The WinForms dialog is disposed after either outcome of the dialog.
            f.Dispose();
        }

        /// <summary>
        /// Switching interval slider
        /// </summary>
        private void interval_sldr_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values under a minute show seconds, and longer ones show whole minutes by integer
            // division, so 90 s reads as "1 Min.".
            int seconds = (int)interval_sldr.Value;
            if (seconds < 60)
            {
                interval_txtblck.Text = "Switching interval: " + seconds.ToString() + " Sec.";
            }
            else
            {
                interval_txtblck.Text = "Switching interval: " + (seconds / 60).ToString() + " Min.";
            }
        }

        /// <summary>
        /// Cancel button event handler
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// OK button event handler
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Each setting is a keyword and value pair; the keywords match the ones
            // MainControl.Load and LoadSettings read.
            MetroSidebarTile.SettingsManager.SettingData pathSetting = new MetroSidebarTile.SettingsManager.SettingData
            {
                keyword = "path",
                value = DesFldr_txtbx.Text
            };
            // The slider value is saved as the text of a double; MainControl.Load truncates it to
            // whole seconds.
            MetroSidebarTile.SettingsManager.SettingData intervalSetting = new MetroSidebarTile.SettingsManager.SettingData
            {
                keyword = "interval",
                value = interval_sldr.Value.ToString()
            };
            string subFolders;
            // IsChecked is a nullable bool, so only true gives "1", while unchecked or
            // indeterminate saves "0".
            if (SubFldr_ckbx.IsChecked == true)
            {
                subFolders = "1";
            }
            else
            {
                subFolders = "0";
            }
            MetroSidebarTile.SettingsManager.SettingData subFoldersSetting = new MetroSidebarTile.SettingsManager.SettingData
            {
                keyword = "subFolders",
                value = subFolders
            };
            string random;
            if (Random_ckbx.IsChecked == true)
            {
                random = "1";
            }
            else
            {
                random = "0";
            }
            MetroSidebarTile.SettingsManager.SettingData randomSetting = new MetroSidebarTile.SettingsManager.SettingData
            {
                keyword = "random",
                value = random
            };
            List<MetroSidebarTile.SettingsManager.SettingData> settings = new List<MetroSidebarTile.SettingsManager.SettingData>();
            settings.Add(pathSetting);
            settings.Add(intervalSetting);
            settings.Add(subFoldersSetting);
            settings.Add(randomSetting);
            // Saving comes before Refresh, so the reloaded slideshow reads the new values.
            _settingsManager.SaveSettings(settings);
            // The control to refresh comes from the manager's MainControl property, cast to
            // MainControl.
            MainControl mc = (MainControl)_settingsManager.MainControl;
            mc.Refresh();
            this.Close();
        }

        /// <summary>
        /// Reads the settings with SettingsManager and fills the controls
        /// </summary>
        public void LoadSettings()
        {
            string path, interval, subFolders, random;
            path = _settingsManager.GetSetting("path");
            interval = _settingsManager.GetSetting("interval");
            subFolders = _settingsManager.GetSetting("subFolders");
            random = _settingsManager.GetSetting("random");

            // Defaults match MainControl.Load: the Pictures folder, 10 seconds, subfolders on and
            // random off.
            if (!string.IsNullOrEmpty(path))
            {
                DesFldr_txtbx.Text = path;
            }
            else
            {
                DesFldr_txtbx.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            if (!string.IsNullOrEmpty(interval))
            {
                try
                {
                    // An interval that does not parse falls back to 10; setting the slider raises
                    // ValueChanged when the value changes, which updates the label.
                    interval_sldr.Value = Convert.ToDouble(interval);
                }
                catch
                {
                    interval_sldr.Value = 10;
                }
            }
            else
            {
                interval_sldr.Value = 10;
            }

            if (!string.IsNullOrEmpty(subFolders))
            {
                // Only "1" checks the box, and a missing setting also checks it, so subfolders are
                // searched by default.
                if (subFolders == "1")
                {
                    SubFldr_ckbx.IsChecked = true;
                }
                else
                {
                    SubFldr_ckbx.IsChecked = false;
                }
            }
            else
            {
                SubFldr_ckbx.IsChecked = true;
            }

            if (!string.IsNullOrEmpty(random))
            {
                if (random == "1")
                {
                    Random_ckbx.IsChecked = true;
                }
                else
                {
                    Random_ckbx.IsChecked = false;
                }
            }
            else
            {
                Random_ckbx.IsChecked = false;
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // ID is assigned before LoadSettings reads values through the manager.
            _settingsManager.ID = this;
            LoadSettings();
        }

        private void DesFldr_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Set by MainControl: mc on each window its menu opens, and _sender on the window each
        /// MainControl creates.
        /// </summary>
        public MainControl mc;
        public MainControl _sender;
    }
}
