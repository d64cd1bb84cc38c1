/*
 * Edits the clock's saved settings in a window. On load it reads each setting into its control,
 * fills the zone list from the system zones, and enables the zone and label controls only when the
 * other-zone box is checked. The save button turns the controls back into six keyword/value pairs,
 * writes them through the settings manager, tells the clock control to Refresh and closes the
 * window. Zone list items follow the order of TimeZoneInfo.GetSystemTimeZones, and both saving and
 * SelectionChanged map the selected index back through that same list. Tile supplies the tile's
 * factories, heights and background colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MetroSidebarTile;
using System.Diagnostics;
using System.Windows.Threading;


namespace Clock
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public MainControl mc;
        public MainControl _sender;
        /// <summary>
        /// A separate manager instance. Its ID is set to this window before LoadSettings reads from
        /// it.
        /// </summary>
        private SettingsManager _settingsManager = new SettingsManager();
        string _Sender;
        string _Status;
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        DispatcherTimer timer = new DispatcherTimer();

        public SettingsWindow()
        {
            InitializeComponent();

        }
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds every setting from the controls, including disabled ones, so the zone and label
        /// are saved in local mode too.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            string colon;
            if (Colon_ckbx.IsChecked == true)
            {
                colon = "1";
            }
            else
            {
                colon = "0";
            }

            SettingsManager.SettingData ColonClass = new SettingsManager.SettingData { keyword = "colon", value = colon };

            string format;
            if (Format12_rdbtn.IsChecked == true)
            {
                format = "12";
            }
            else
            {
                format = "24";
            }

            SettingsManager.SettingData FormatClass = new SettingsManager.SettingData { keyword = "timeFormat", value = format };

            string comment;
            // An empty label falls back to the selected zone's display name. With nothing selected
            // the index is -1, the lookup throws, and the label is saved empty.
            if (!string.IsNullOrEmpty(Comment_txtbx.Text))
            {
                comment = Comment_txtbx.Text;
            }
            else
            {
                try
                {
                    TimeZoneInfo currentSetTimeZone = TimeZoneInfo.GetSystemTimeZones()[TimeZone_cbbx.SelectedIndex];
                    comment = currentSetTimeZone.DisplayName;
                }
                catch
                {
                    comment = "";
                }
            }

            SettingsManager.SettingData CommentClass = new SettingsManager.SettingData { keyword = "comment", value = comment };

            string timezone = "";

            // The index lookup assumes the combo box holds exactly the system zones in their
            // returned order, as LoadSettings adds them. An empty id makes MainControl.Load use
            // Pacific Standard Time.
            if (TimeZone_cbbx.SelectedIndex >= 0)
            {
                TimeZoneInfo currentSetTimeZone = TimeZoneInfo.GetSystemTimeZones()[TimeZone_cbbx.SelectedIndex];
                timezone = currentSetTimeZone.Id;
            }


            SettingsManager.SettingData TimeZoneClass = new SettingsManager.SettingData { keyword = "timezone", value = timezone };

            string nonsystime;

            if (NonSysTime_ckbx.IsChecked == true)
            {
                nonsystime = "1";
            }
            else
            {
                nonsystime = "0";
            }

            SettingsManager.SettingData NonSystimeClass = new SettingsManager.SettingData { keyword = "useNonSysTime", value = nonsystime };
            // The date box text is saved as it stands, and an empty value makes the clock keep its
            // default pattern.
            SettingsManager.SettingData DateFormatClass = new SettingsManager.SettingData { keyword = "dateFormat", value = Date_cbbx.Text };

            //Save the settings in an easy to use list form
            List<SettingsManager.SettingData> settings = new List<SettingsManager.SettingData>();
            settings.Add(ColonClass);
            settings.Add(FormatClass);
            settings.Add(CommentClass);
            settings.Add(TimeZoneClass);
            settings.Add(NonSystimeClass);
            settings.Add(DateFormatClass);

            //Save to disk file
            _settingsManager.SaveSettings(settings);

            //Refresh the parent MainControl to reflect the settings changes
            ((MainControl)_settingsManager.MainControl).Refresh();

            //Close the settings window
            this.Close();
        }

        /// <summary>
        /// Any value other than the expected ones gives the unchecked or 24-hour state. Zone items
        /// are appended on every call without clearing the list first.
        /// </summary>
        public void LoadSettings()
        {
            // Load the settings into the controls accordingly
            string colon = _settingsManager.GetSetting("colon");
            string format = _settingsManager.GetSetting("timeFormat");
            string comment = _settingsManager.GetSetting("comment");
            string timezone = _settingsManager.GetSetting("timezone");
            string nonsystime = _settingsManager.GetSetting("useNonSysTime");
            string dateFormat = _settingsManager.GetSetting("dateFormat");

            if (!string.IsNullOrEmpty(colon))
            {
                if (colon == "1")
                {
                    Colon_ckbx.IsChecked = true;
                }
                else
                {
                    Colon_ckbx.IsChecked = false;
                }

            }
            else
            {
                Colon_ckbx.IsChecked = false;
            }

            if (!string.IsNullOrEmpty(format))
            {
                if (format == "12")
                {
                    Format12_rdbtn.IsChecked = true;
                }
                else
                {
                    Format24_rdbtn.IsChecked = true;
                }
            }
            else
            {
                Format24_rdbtn.IsChecked = true;
            }

            if (!string.IsNullOrEmpty(nonsystime) && nonsystime == "1")
            {
                NonSysTime_ckbx.IsChecked = true;
                TimeZone_cbbx.IsEnabled = true;
                Comment_txtbx.IsEnabled = true;
            }
            else
            {
                NonSysTime_ckbx.IsChecked = false;
                TimeZone_cbbx.IsEnabled = false;
                Comment_txtbx.IsEnabled = false;

            }

            // An empty saved zone selects the same default zone that MainControl.Load uses.
            if (string.IsNullOrEmpty(timezone))
            {
                timezone = "Pacific Standard Time";
            }


            foreach (TimeZoneInfo tZ in TimeZoneInfo.GetSystemTimeZones())
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = tZ.DisplayName;
                item.Tag = tZ.Id;

                TimeZone_cbbx.Items.Add(item);

                if (tZ.Id == timezone)
                {
                    // Selecting by text raises SelectionChanged, which puts the zone's display
                    // name in the label box; a saved label replaces it below.
                    TimeZone_cbbx.Text = tZ.DisplayName;
                }

            }

            if (!string.IsNullOrEmpty(comment))
            {
                Comment_txtbx.Text = comment;
            }

            if (!string.IsNullOrEmpty(dateFormat))
            {
                Date_cbbx.Text = dateFormat;
            }
        }

        /// <summary>
        /// ID is assigned before LoadSettings reads anything. Any exception there is swallowed,
        /// leaving the controls filled only up to the failing step.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            _settingsManager.ID = this;

            try
            {
                LoadSettings();
            }
            catch
            {
            } 
        }

        private void Format24_rdbtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Format12_rdbtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_SourceInitialized_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Picking a zone overwrites the label box with its display name, so a custom label must be
        /// typed after the zone is chosen. The index maps back through GetSystemTimeZones, as in
        /// the save handler.
        /// </summary>
        private void TimeZone_cbbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TimeZone_cbbx.SelectedIndex >= 0)
            {
                TimeZoneInfo currentSetTimeZone = TimeZoneInfo.GetSystemTimeZones()[TimeZone_cbbx.SelectedIndex];
                Comment_txtbx.Text = currentSetTimeZone.DisplayName;
            }
        }

        /// <summary>
        /// Keeps the zone and label controls enabled only while the other-zone box is checked,
        /// matching the state LoadSettings sets.
        /// </summary>
        private void NonSysTime_ckbx_Click(object sender, RoutedEventArgs e)
        {
            if (NonSysTime_ckbx.IsChecked == true)
            {
                TimeZone_cbbx.IsEnabled = true;
                Comment_txtbx.IsEnabled = true;
            }
            else
            {
                TimeZone_cbbx.IsEnabled = false;
                Comment_txtbx.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Each factory call returns a new instance. The small height of 120 and the large height of
    /// 264 bracket the 125 threshold MainControl uses to choose its layout, and Background is a hex
    /// RGB colour string.
    /// </summary>
    public class Tile : MetroSidebarTile.Tile
    {
        public UserControl MainControl() { return new MainControl(); }
        public System.Windows.Window SettingsWindow() { return new SettingsWindow(); }

        public int Height() { return 120; }
        public int LargeHeight() { return 264; }
        public bool Separator() { return true; }
        public string Background() { return "#c60000"; }
    }
}
