/*
 * Backs a settings window for a weather tile: on load it fills the controls from saved key-value
 * settings, and the save button writes them back and refreshes the main control before closing.
 * Typing a location name of three or more characters restarts a 1.5-second countdown. When the
 * countdown fires, a worker thread downloads matching locations, parses them and hands them to the
 * result list through the dispatcher. Picking a result puts its name in the text box and keeps its
 * code for saving. The Tile class gives the host this window, the main control and fixed layout
 * values.
 */
namespace Pictures
{
    using MetroSidebarTile;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    public partial class SettingsWindow : Window
    {
        public MainControl mc;
        private SettingsManager _settingsManager = new SettingsManager();
        public MainControl _sender;
        /// <summary>
        /// Code of the chosen location, written under "locationCode" on save; it comes from the
        /// saved settings or from the Tag of a clicked result, and stays empty if neither has
        /// happened.
        /// </summary>
        private string locationCode = "";
        /// <summary>
        /// Starts at "0", takes the loaded value if there is one, and is written back unchanged
        /// under "state"; nothing else in this window changes it.
        /// </summary>
        private string _state = "0";
        /// <summary>
        /// Results of the latest search, filled on a worker thread; the list object itself is also
        /// what the search threads lock on.
        /// </summary>
        private List<LocationData> locations = new List<LocationData>();
        /// <summary>
        /// Created in Window_Loaded_1, so it is null before then; Location_txtbx_TextChanged checks
        /// for that.
        /// </summary>
        private DispatcherTimer searchDelayTimer;

        public SettingsWindow()
        {
            this.InitializeComponent();
        }

        private void interval_sldr_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so a slider value of 12.7 shows as 12 Min., while the save
            // button stores the full value 12.7.
            int minutes = (int) this.interval_sldr.Value;
            this.interval_txtblck.Text = "Refresh interval: " + minutes.ToString() + " Min.";
        }

        private void DesFldr_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Each setting becomes one keyword-value pair. Celsius checked gives "c" and anything
            // else "f"; wind is "mph" or "ms" when those are checked and "kmh" otherwise. The
            // location name is taken as typed, so it is saved even when no result was clicked,
            // alongside whatever code was last picked or loaded.
            SettingsManager.SettingData intervalSetting = new SettingsManager.SettingData {
                keyword = "interval",
                value = this.interval_sldr.Value.ToString()
            };
            SettingsManager.SettingData locationSetting = new SettingsManager.SettingData {
                keyword = "location",
                value = this.Location_txtbx.Text
            };
            SettingsManager.SettingData locationCodeSetting = new SettingsManager.SettingData {
                keyword = "locationCode",
                value = this.locationCode
            };
            SettingsManager.SettingData degreeTypeSetting = new SettingsManager.SettingData {
                keyword = "degreeType",
                value = (this.Celsuis_rdbtn.IsChecked == true) ? "c" : "f"
            };
            SettingsManager.SettingData windTypeSetting = new SettingsManager.SettingData {
                keyword = "windType",
                value = (this.mph_rdbtn.IsChecked == true) ? "mph" : ((this.ms_rdbtn.IsChecked == true) ? "ms" : "kmh")
            };
            SettingsManager.SettingData stateSetting = new SettingsManager.SettingData {
                keyword = "state",
                value = this._state
            };
            List<MetroSidebarTile.SettingsManager.SettingData> settings = new List<MetroSidebarTile.SettingsManager.SettingData>();
            settings.Add(intervalSetting);
            settings.Add(locationSetting);
            settings.Add(locationCodeSetting);
            settings.Add(degreeTypeSetting);
            settings.Add(windTypeSetting);
            settings.Add(stateSetting);
            this._settingsManager.SaveSettings(settings);
            ((MainControl) this._settingsManager.MainControl).Refresh();
            this.Close();
        }

        /// <summary>
        /// A missing or empty interval, degree type or wind type falls back to 10, Celsius or km/h;
        /// an empty location, code or state leaves the text box, code and state as they are.
        /// </summary>
        public void LoadSettings()
        {
            string location = this._settingsManager.GetSetting("location");
            string interval = this._settingsManager.GetSetting("interval");
            string savedLocationCode = this._settingsManager.GetSetting("locationCode");
            string degreeType = this._settingsManager.GetSetting("degreeType");
            string windType = this._settingsManager.GetSetting("windType");
            string state = this._settingsManager.GetSetting("state");
            if (!string.IsNullOrEmpty(state))
            {
                this._state = state;
            }
            if (!string.IsNullOrEmpty(location))
            {
                this.Location_txtbx.Text = location;
            }
            if (!string.IsNullOrEmpty(interval))
            {
                try
                {
                    this.interval_sldr.Value = Convert.ToDouble(interval);
                }
                catch
                {
                    this.interval_sldr.Value = 10.0;
                }
            }
            else
            {
                this.interval_sldr.Value = 10.0;
            }
            if (!string.IsNullOrEmpty(savedLocationCode))
            {
                this.locationCode = savedLocationCode;
            }
            if (!string.IsNullOrEmpty(degreeType))
            {
                // Only "f" selects Fahrenheit; any other stored text, such as "c", selects
                // Celsius.
                if (degreeType == "f")
                {
                    this.Fahrenheit_rdbtn.IsChecked = true;
                }
                else
                {
                    this.Celsuis_rdbtn.IsChecked = true;
                }
            }
            else
            {
                this.Celsuis_rdbtn.IsChecked = true;
            }
            if (!string.IsNullOrEmpty(windType))
            {
                // Values other than "mph" and "ms" fall back to km/h, the same choice the save
                // button writes when neither of those is checked.
                if (windType == "mph")
                {
                    this.mph_rdbtn.IsChecked = true;
                }
                else if (windType == "ms")
                {
                    this.ms_rdbtn.IsChecked = true;
                }
                else
                {
                    this.kmh_rdbtn.IsChecked = true;
                }
            }
            else
            {
                this.kmh_rdbtn.IsChecked = true;
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            this._settingsManager.ID = this;
            // Settings are loaded before the timer exists. Setting the location text raises
            // Location_txtbx_TextChanged, which does nothing while the timer is null, so a saved
            // location does not start a search when the window opens.
            this.LoadSettings();
            this.searchDelayTimer = new DispatcherTimer();
            // Every trigger calls Stop and then Start, so the countdown restarts on each change
            // and a search runs only after 1.5 seconds without typing.
            this.searchDelayTimer.Interval = TimeSpan.FromMilliseconds(1500.0);
            this.searchDelayTimer.Tick += new EventHandler(this.SearchDelayTimerTick);
        }

        private void Location_txtbx_KeyDown(object sender, KeyEventArgs e)
        {
            // Return with more than two characters restarts the same countdown as typing does,
            // rather than searching at once.
            if (((e.Key == Key.Return) && !string.IsNullOrEmpty(this.Location_txtbx.Text)) && (this.Location_txtbx.Text.Length > 2))
            {
                this.SearchPopup.Visibility = Visibility.Visible;
                this.searchDelayTimer.Stop();
                this.searchDelayTimer.Start();
                this.SearchResultBox.Items.Clear();
                this.LoaderProgress_txtblck.Visibility = Visibility.Visible;
            }
        }

        private void SearchDelayTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes each pause start one search, not one every 1.5 seconds.
            this.searchDelayTimer.Stop();
            // The text is read here on the UI thread; the worker keeps this copy, and GetLocations
            // compares it with the box later to tell whether the user has typed since.
            string query = this.Location_txtbx.Text;
            // One search runs at a time, so a later one waits instead of sharing the result list
            // and the popup with an earlier one still running.
            ThreadStart start = delegate {
                lock (this.locations) this.GetLocations(query);
            };
            Thread thread = new Thread(start);
            // SetApartmentState works only on a thread that has not started, so the
            // single-threaded apartment is set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. If the download fails, GetXml returns an empty string, Parse
        /// throws on it, and the catch leaves an empty document, which yields no results and takes
        /// the no-result path below. Every change to controls goes through their Dispatcher, since
        /// they belong to the UI thread.
        /// </summary>
        private void GetLocations(string query)
        {
            this.locations.Clear();
            string url = "http://weather.service.msn.com/find.aspx?weasearchstr=";
            XDocument document = new XDocument();
            try
            {
                document = XDocument.Parse(Weather.GeneralHelper.GetXml(url + query + "&src=win7"), LoadOptions.None);
            }
            catch
            {
            }
            var results = from x in document.Descendants("weather") select new { locationCode = x.Attribute("weatherlocationcode").Value, locationName = x.Attribute("weatherlocationname").Value };
            foreach (var result in results)
            {
                LocationData item = new LocationData {
                    City = result.locationName,
                    Code = result.locationCode
                };
                this.locations.Add(item);
            }
            if ((this.locations != null) && (this.locations.Count > 0))
            {
                this.SearchResultBox.Dispatcher.Invoke(new Action(delegate {
                    this.SearchResultBox.Items.Clear();
                }));
                foreach (LocationData location in this.locations)
                {
                    this.SearchResultBox.Dispatcher.Invoke(new Action(delegate {
                        // WPF binding reads properties, not fields, so the values are copied into
                        // the Text properties before the item is added.
                        location.CityText = location.City;
                        location.CodeText = location.Code;
                        location.CountryText = location.Country;
                        this.SearchResultBox.Items.Add(location);
                    }));
                }
            }
            else
            {
                // With no results, the popup closes rather than showing an empty list. Once more
                // has been typed, the popup and the countdown belong to the newer search.
                this.SearchPopup.Dispatcher.Invoke(new Action(delegate {
                    if (query == this.Location_txtbx.Text)
                    {
                        this.SearchPopup.Visibility = Visibility.Hidden;
                        this.searchDelayTimer.Stop();
                    }
                }));
            }
            // The loading text is hidden at the end of every search, with or without results.
            this.LoaderProgress_txtblck.Dispatcher.Invoke(new Action(delegate {
                this.LoaderProgress_txtblck.Visibility = Visibility.Hidden;
            }));
        }

        private void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender has to be a TextBlock holding the name as Text and the code in Tag;
            // anything else throws InvalidCastException.
            this.Location_txtbx.Text = ((TextBlock) sender).Text;
            this.locationCode = ((TextBlock) sender).Tag.ToString();
            // Setting Text above raises Location_txtbx_TextChanged, which shows the popup and
            // restarts the countdown. The timer is therefore stopped and the popup hidden only
            // after that, so the chosen name is not searched again.
            this.searchDelayTimer.Stop();
            this.SearchPopup.Visibility = Visibility.Hidden;
        }

        private void Location_txtbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.searchDelayTimer != null)
            {
                // More than two characters starts a search: "Par" restarts the countdown, while
                // "Pa" or an empty box closes the popup and cancels any pending search.
                if (!string.IsNullOrEmpty(this.Location_txtbx.Text) && (this.Location_txtbx.Text.Length > 2))
                {
                    this.SearchPopup.Visibility = Visibility.Visible;
                    this.searchDelayTimer.Stop();
                    this.searchDelayTimer.Start();
                    this.SearchResultBox.Items.Clear();
                    this.LoaderProgress_txtblck.Visibility = Visibility.Visible;
                }
                else
                {
                    this.SearchPopup.Visibility = Visibility.Hidden;
                    this.SearchResultBox.Items.Clear();
                    this.LoaderProgress_txtblck.Visibility = Visibility.Hidden;
                    this.searchDelayTimer.Stop();
                }
            }
        }

        private void Window_Closing_1(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// One search result. City and Code come from the response; members marked XmlIgnore are
        /// left out when the type goes through XmlSerializer, so only the plain fields would be
        /// written.
        /// </summary>
        public class LocationData
        {
            public string City;
            public string Code;
            public string Country;
            public double Lat;
            public double Lon;
            [XmlIgnore]
            public int Skycode;
            [XmlIgnore]
            public int Temperature;
            private string cityText;
            private string codeText;
            private string countryText;
            private BitmapImage icon;
            private string temperatureText;

            [XmlIgnore]
            public string CityText
            {
                get { return this.cityText; }
                set { this.cityText = value; }
            }

            [XmlIgnore]
            public string CodeText
            {
                get { return this.codeText; }
                set { this.codeText = value; }
            }

            [XmlIgnore]
            public string CountryText
            {
                get { return this.countryText; }
                set { this.countryText = value; }
            }

            [XmlIgnore]
            public BitmapImage Icon
            {
                get { return this.icon; }
                set { this.icon = value; }
            }

            [XmlIgnore]
            public string TemperatureText
            {
                get { return this.temperatureText; }
                set { this.temperatureText = value; }
            }
        }
    }

    /// <summary>
    /// Describes the tile to its host: each call to MainControl or SettingsWindow builds a new
    /// instance, and the other methods return constant sizes, a separator flag and a background
    /// colour.
    /// </summary>
    public class Tile : MetroSidebarTile.Tile
    {
        public UserControl MainControl()
        {
            return new MainControl();
        }
        public Window SettingsWindow()
        {
            return new SettingsWindow();
        }
        public int Height()
        {
            return 120;
        }
        public int LargeHeight()
        {
            return 264;
        }
        public bool Separator()
        {
            return true;
        }
        public string Background()
        {
            // The colour is returned as a #RRGGBB hex string.
            return "#00509B";
        }
    }
}
