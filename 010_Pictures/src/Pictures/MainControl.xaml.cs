/*
 * A WPF weather tile that shows current conditions and a short forecast parsed from weather XML,
 * refreshing itself on a DispatcherTimer. Each timer tick calls Load, which rereads the saved
 * settings into fields and calls GetWeather. GetWeather parses on a background thread and changes
 * controls only through Dispatcher.Invoke. It reads a per-tile cache file on the first call and
 * downloads fresh XML, then rewrites that cache, on later calls. Clicking the tile switches
 * between two views with storyboards, and SaveSettings writes the six fields back under the same
 * keywords Load reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using MetroSidebarTile;
using System.Windows.Threading;
using Weather;

namespace Pictures
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        #region Variables

        /// <summary>
        /// Every tick calls Load. The interval is two seconds only until the first tick after
        /// start-up; from then on it is the saved interval in minutes.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        SettingsManager _settingsManager = new SettingsManager();
        public SettingsWindow _settingsWindow = new SettingsWindow();
        /// <summary>
        /// Used only as the value SaveSettings writes back; Load sets the timer from the raw
        /// setting string, not from this field.
        /// </summary>
        string _interval = "5";
        string _degreetype = "c";
        string _location = "New York";
        string _locationCode = "wc:USNY0996";
        string _windType = "kmh";
        /// <summary>
        /// GetWeather fills {0} with _degreetype and {1} with _locationCode.
        /// </summary>
        string url = "http://weather.service.msn.com/data.aspx?src=vista&weadegreetype={0}&culture=&wealocations={1}";
        /// <summary>
        /// Holds the last parsed XML and is replaced on GetWeather's worker thread. When a read or
        /// parse fails it keeps the earlier document, empty before any success, so the display is
        /// rebuilt from that old data.
        /// </summary>
        XDocument doc = new XDocument();
        /// <summary>
        /// Stays true until the first Load finishes its start-up branch. It makes that call show
        /// the cached file and replay the saved week view.
        /// </summary>
        bool isFirstLaunch = true;
        bool _isLoaded = false;
        /// <summary>
        /// Either "0" or "1", flipped by clicking the tile. Load reads it from settings and
        /// SaveSettings writes it, so the chosen view survives a restart.
        /// </summary>
        string _state = "0";
        /// <summary>
        /// Set when a size change starts ResizingAnim and cleared in Storyboard_Completed_2, so a
        /// burst of size changes starts the animation once.
        /// </summary>
        bool isAnimStarted = false;

        #endregion Variables

        #region Constructor & Public Voids

        public MainControl()
        {
            InitializeComponent();

            _settingsWindow._sender = this;
        }

        /// <summary>
        /// Each non-empty saved setting overwrites its field; an empty or missing one keeps the
        /// default or the earlier value. The first call shows the cached file and sets a two-second
        /// interval. The tick that follows calls Load again, which takes the network branch and
        /// switches to the saved interval.
        /// </summary>
        public void Load()
        {
            string location = _settingsManager.GetSetting("location");
            string interval = _settingsManager.GetSetting("interval");
            string locationCode = _settingsManager.GetSetting("locationCode");
            string degreeType = _settingsManager.GetSetting("degreeType");
            string windType = _settingsManager.GetSetting("windType");
            string state = _settingsManager.GetSetting("state");
            
            // The saved interval is taken before the replay below, whose completion handler saves
            // every setting, and on every launch, the first included.
            if (!string.IsNullOrEmpty(interval))
                _interval = interval;

            // State "1" means the week view was showing when settings were last saved; replaying
            // the slide at start-up restores it. Its completion handler saves settings again.
            if (!string.IsNullOrEmpty(state))
            {
                _state = state;

                if (state == "1" && isFirstLaunch)
                {
                    Storyboard anim = (Storyboard)Resources["SwitchAnim"];
                    anim.Begin();
                }
            }

            if (!string.IsNullOrEmpty(location))
            {
                _location = location;
            }

            if (!string.IsNullOrEmpty(locationCode))
            {
                _locationCode = locationCode;
            }

            if (!string.IsNullOrEmpty(degreeType))
            {
                _degreetype = degreeType;
            }

            if (!string.IsNullOrEmpty(windType))
            {
                _windType = windType;
            }

            if (!isFirstLaunch)
            {

                // The interval setting is read fresh on every tick, so a newly saved value takes
                // effect at the next tick.
                if (!string.IsNullOrEmpty(interval))
                {
                    try
                    {
                        // "15" gives a 15-minute refresh. Text such as "ten" makes Convert.ToInt32
                        // throw, and the catch falls back to five minutes.
                        timer.Interval = TimeSpan.FromMinutes(Convert.ToInt32(interval));
                    }
                    catch
                    {
                        timer.Interval = TimeSpan.FromMinutes(5);
                    }
                }
                else
                {
                    timer.Interval = TimeSpan.FromMinutes(5);
                }

                try
                {
                    // GetWeather returns as soon as its thread starts, so this catch only covers
                    // failures before that point.
                    GetWeather(false);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    GetWeather(true);
                }
                catch
                {
                }

                timer.Interval = TimeSpan.FromSeconds(2);
                isFirstLaunch = false;


            }

            // Start runs after the interval is set. On the first call this makes the next tick
            // arrive after two seconds and trigger the network refresh.
            timer.Start();

        }


        /// <summary>
        /// All file, network and parsing work runs on a background thread; controls are touched
        /// only inside Dispatcher.Invoke, since they belong to the UI thread. isLocalFile true
        /// reads the cached copy, and false downloads the XML, parses it and then caches it.
        /// </summary>
        public void GetWeather(bool isLocalFile)
        {
            Storyboard anim = (Storyboard)Resources["Anim"];

            new Thread(() =>
            {
                // The refresh checkbox and spinner animation turn on here. The block at the end
                // turns them off after every run, because each step below swallows its own
                // exceptions.
                Dispatcher.Invoke(new Action(() =>
                {
                    refresh_chkbx.IsChecked = true;
                    anim.Begin();

                }));

                // Captured by the dispatcher lambdas below and only changed inside them. It marks
                // whether tomorrow's summary has been filled during this run.
                bool isfirstday = false;

                if (isLocalFile)
                {
                    try
                    {
                        // Uses the same path the network branch writes to,
                        // SettingsFolder\weather\<ID>.weather. A missing or unparsable file leaves
                        // doc as it was.
                        doc = XDocument.Parse(GeneralHelper.GetXml(_settingsManager.SettingsFolder + "weather\\" + _settingsManager.ID + ".weather"));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {

                        string xml = GeneralHelper.GetXml(string.Format(url, _degreetype, _locationCode));
                        // Parsing comes before the write, so the cache file only ever receives XML
                        // that parsed.
                        doc = XDocument.Parse(xml);


                        // File.WriteAllText does not create folders, so the weather folder must
                        // exist first.
                        if (!Directory.Exists(_settingsManager.SettingsFolder + "weather\\"))
                        {
                            Directory.CreateDirectory(_settingsManager.SettingsFolder + "weather\\");
                        }

                        File.WriteAllText(_settingsManager.SettingsFolder + "weather\\" + _settingsManager.ID + ".weather", xml);


                    }
                    catch
                    {
                    }


                }


                try
                {
                    // Each "weather" element maps to one record, read from its "current" child
                    // element; a missing attribute throws here
                    // and the shared catch below skips the rest of the update, leaving the
                    // previous values on screen.
                    var weathers = doc.Descendants("weather").Select(x => new
                    {
                        xElement = x,
                        aElement = x.Element("current"),
                    })
                    .Select(e => new
                    {
                        temperature = e.aElement.Attribute("temperature").Value,
                        skycode = e.aElement.Attribute("skycode").Value,
                        skytext = e.aElement.Attribute("skytext").Value,
                        date = e.aElement.Attribute("date").Value,
                        day = e.aElement.Attribute("day").Value,
                        shortday = e.aElement.Attribute("shortday").Value,
                        observationtime = e.aElement.Attribute("observationtime").Value,
                        observationpoint = e.aElement.Attribute("observationpoint").Value,
                        feelslike = e.aElement.Attribute("feelslike").Value,
                        humidity = e.aElement.Attribute("humidity").Value,
                        windspeed = e.aElement.Attribute("windspeed").Value,
                        winddisplay = e.aElement.Attribute("winddisplay").Value
                    });

                    // This is null when doc has no weather element, for example the empty document
                    // at a first launch with no cache; the current-conditions block is then
                    // skipped.
                    var currentWeather = weathers.FirstOrDefault();

                    if (currentWeather != null)
                    {

                        // The panel is emptied and isfirstday reset before any forecast is added,
                        // so each run rebuilds the weekly list instead of appending to it.
                        WeeklyView_stkpnl.Dispatcher.Invoke(new Action(() => { isfirstday = false; WeeklyView_stkpnl.Children.Clear(); }));

                        Temp_txtbk.Dispatcher.Invoke(new Action(() =>
                        {
                            Temp_txtbk.Text = currentWeather.temperature;
                            Comment_txtbk.Text = currentWeather.skytext;
                            Region_txtbk.ToolTip = "Exact: " + currentWeather.observationpoint;
                            // Only the text before the first comma is shown, so "Paris, France"
                            // becomes "Paris"; a name without a comma is shown whole.
                            string n = doc.Descendants("weather").FirstOrDefault().Attribute("weatherlocationname").Value;
                            int comma = n.IndexOf(",");
                            Region_txtbk.Text = comma >= 0 ? n.Substring(0, comma) : n;
                            Humid_txtbk.Text = currentWeather.humidity + "%";

                            try
                            {
                                // windspeed must parse as a double. If it does not, the empty
                                // catch leaves the wind text showing its previous value.
                                SetWindSpeed(currentWeather.winddisplay, Convert.ToDouble(currentWeather.windspeed));
                            }
                            catch
                            {
                            }

                            // The icon file is named after the sky code under Path\icons.
                            Icon_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "icons\\" + currentWeather.skycode + ".png", UriKind.Absolute));

                            SetPanoramaImage(currentWeather.skycode);

                        }));
                    }

                    // Nothing is read until the foreach enumerates the query. A forecast missing
                    // any of these attributes then throws, and the remaining rows are skipped.
                    var result = doc.Descendants("forecast").Select(x => new
                    {
                        l = x.Attribute("low").Value,
                        h = x.Attribute("high").Value,
                        skycode = x.Attribute("skycodeday").Value,
                        text = x.Attribute("skytextday").Value,
                        date = x.Attribute("date").Value,
                        day = x.Attribute("day").Value,
                        shortday = x.Attribute("shortday").Value
                    });

                    foreach (var forecast in result)
                    {

                        // The date strings are compared exactly. The forecast dated like the
                        // current observation fills today's texts; every other day goes to the
                        // weekly panel.
                        if (forecast.date == currentWeather.date)
                        {
                            MinMax_txtbk.Dispatcher.Invoke(new Action(() =>
                            {
                                BigToday_txtbk.Text = forecast.h + "°/" + forecast.l + "° " + forecast.text;
                                MinMax_txtbk.Text = forecast.h + "°/" + forecast.l + "°";

                            }));

                        }
                        else
                        {
                            WeeklyView_stkpnl.Dispatcher.Invoke(new Action(() =>
                            {
                                // The first non-today forecast in document order becomes
                                // tomorrow's large summary.
                                if (!isfirstday)
                                {
                                    BigTomorrow_txtbk.Text = forecast.h + "°/" + forecast.l + "° " + forecast.text;
                                    isfirstday = true;
                                }

                                // Each weekly entry shows the day's icon, short day name and
                                // high/low, with the full day and date as its tooltip.
                                WeeklyWeatherControl weatherWeek = new WeeklyWeatherControl();

                                weatherWeek.Icon_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "icons\\" + forecast.skycode + ".png", UriKind.Absolute));
                                weatherWeek.Name_txtbk.Text = forecast.shortday;
                                weatherWeek.MinMax_txtbk.Text = forecast.h + "°/" + forecast.l + "°";
                                weatherWeek.ToolTip = forecast.day + "\n" + forecast.date;

                                WeeklyView_stkpnl.Children.Add(weatherWeek);
                            }));
                        }
                    }

                }
                catch
                {
                }

                WeeklyView_stkpnl.Dispatcher.Invoke(new Action(() =>
                {
                    // This removes only one entry: five weekly controls become four, but six would
                    // leave five.
                    if (WeeklyView_stkpnl.Children.Count  > 4)
                    {
                        WeeklyView_stkpnl.Children.RemoveAt(0);
                    }
                    // Once at least two weekly entries exist, the logo is collapsed and LoadAnim
                    // plays; this happens on every refresh that gets that far.
                    if (WeeklyView_stkpnl.Children.Count > 1)
                    {
                        Logo_grd.Visibility = Visibility.Collapsed;
                        Storyboard anim2 = (Storyboard)Resources["LoadAnim"];
                        anim2.Begin();
                    }
                }));

                Dispatcher.Invoke(new Action(() =>
                { 
                    refresh_chkbx.IsChecked = false;
                    anim.Stop();

                }));
      


            }) { IsBackground = true }.Start();

        }

        /// <summary>
        /// Load throws very little on its own, but an exception escaping here would stop the
        /// DispatcherTimer's tick from completing, so it is swallowed.
        /// </summary>
        void TimerTick(object sender, EventArgs e)
        {
            try
            {
                Load();
            }
            catch
            {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ID must be set before Load, because GetWeather builds the cache file name from it.
            _settingsManager.ID = this;
            // The Tick handler is attached each time Loaded fires.
            timer.Tick += new EventHandler(TimerTick);

            try
            {
                Load();
                // These images load after Load, so an exception from Load skips all of them.
                Humid_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "humidity.png", UriKind.Absolute));
                Wind_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "wind.png", UriKind.Absolute));
                refresh_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "refresh.png", UriKind.Absolute));
                Logo_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "icon.png", UriKind.Absolute));
                iconSmall_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "icon24.png", UriKind.Absolute));
            }
            catch
            {
            }

        }

        /// <summary>
        /// Stopping first lets Load reread the settings and restart the timer with the interval it
        /// reads.
        /// </summary>
        public void Refresh()
        {
            try
            {
                timer.Stop();
                Load();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: display "10 mph", wind 10 and _windType "kmh" give 10 × 1.609344 = 16.09; the
        /// int cast truncates this to "16 km/h". Any other _windType leaves the text unchanged.
        /// </summary>
        void SetWindSpeed(string windspeed, double wind)
        {
            if (_windType == "mph")
            {
                Wind_txtbk.Text = ((int)WindSpeedConvertToMph(wind, GetWindUnit(windspeed))).ToString() + " mph";
            }
            else if (_windType == "kmh")
            {
                Wind_txtbk.Text = ((int)WindSpeedConvertToKmh(wind, GetWindUnit(windspeed))).ToString() + " km/h";
            }
            else if (_windType == "ms")
            {
                Wind_txtbk.Text = ((int)WindSpeedConvertToMs(wind, GetWindUnit(windspeed))).ToString() + " m/s";
            }
        }

       /// <summary>
       /// The checks run case-insensitively in the order mph, kmh, ms. Text containing none of
       /// them, such as "km/h", falls back to "kmh".
       /// </summary>
       public string GetWindUnit(string windspeed)
        {
            if (windspeed.ToLower().Contains("mph"))
            {
                return "mph";
            }
            else if (windspeed.ToLower().Contains("kmh"))
            {
                return "kmh";
            }
            else if (windspeed.ToLower().Contains("ms"))
            {
                return "ms";
            }

            return "kmh";

        }


        /// <summary>
        /// 1 mph is 1.609344 km/h and 1 m/s is 3.6 km/h. An unknown scale returns the value
        /// unchanged.
        /// </summary>
        public static double WindSpeedConvertToKmh(double windSpeed, string scale)
        {
            switch (scale)
            {
                case "mph":
                    return windSpeed * 1.609344;

                case "kmh":
                    return windSpeed;

                case "ms":
                    return windSpeed * 3.6;
            }

            return windSpeed;
        }

        /// <summary>
        /// Example: 10 m/s × 2.23693629 = 22.37 mph, shown as 22 after the int cast.
        /// </summary>
        public static double WindSpeedConvertToMph(double windSpeed, string scale)
        {
            switch (scale)
            {
                case "mph":
                    return windSpeed;

                case "kmh":
                    return windSpeed * 0.621371192;

                case "ms":
                    return windSpeed * 2.23693629;
            }

            return windSpeed;
        }

        /// <summary>
        /// Example: 36 km/h × 0.2777777 = 9.9999972, which the int cast in SetWindSpeed shows as 9.
        /// </summary>
        public static double WindSpeedConvertToMs(double windSpeed, string scale)
        {
            switch (scale)
            {
                case "mph":
                    return windSpeed * 0.44704;

                case "kmh":
                    return windSpeed * 0.2777777;

                case "ms":
                    return windSpeed;
            }

            return windSpeed;
        }

        #endregion Constructor & Public Voids

        #region Events

        /// <summary>
        /// Stop then Start restarts the timer's countdown, so the next automatic refresh comes a
        /// full interval after the click. GetWeather returns at once, so Start does not wait for
        /// the download.
        /// </summary>
        private void refresh_chkbx_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                timer.Stop();
                GetWeather(false);
                timer.Start();
            }
            catch
            {

            }
        }

        private void container_grd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The thread only hands work to the dispatcher, so the toggle itself runs on the UI
            // thread.
            new Thread(() =>
            {

                Dispatcher.Invoke(new Action(() =>
                {
                    

                    // The new value is not saved here; SaveSettings writes it later, and Load uses
                    // it on the next start to choose the view.
                    if (_state == "0")
                    {
                        Storyboard anim = (Storyboard)Resources["SwitchAnim"];
                        anim.Begin();
                        _state = "1";

                    }
                    else
                    {
                        Storyboard anim2 = (Storyboard)Resources["SwitchBackAnim"];
                        anim2.Begin();
                        _state = "0";

                    }

                }));

            }) { IsBackground = true }.Start();

            
        }

        private void me_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer ends the periodic Load calls once the control leaves the tree.
            timer.Stop();
        }

        /// <summary>
        /// Several sky codes share one background, so "1" and "2" both load "10.jpg". A code not
        /// listed uses its own number, so "26" loads "26.jpg". If loading fails, the catch keeps
        /// the previous background.
        /// </summary>
        private void SetPanoramaImage(string code)
        {
            string codeX = code;

            try
            {
                switch (code)
                {
                    case "1":
                        codeX = "10";
                        break;
                    case "2":
                        codeX = "10";
                        break;
                    case "13":
                        codeX = "46";
                        break;
                    case "14":
                        codeX = "15";
                        break;
                    case "35":
                        codeX = "32";
                        break;
                    case "36":
                        codeX = "32";
                        break;
                    case "37":
                        codeX = "3";
                        break;
                    case "38":
                        codeX = "3";
                        break;
                    case "39":
                        codeX = "9";
                        break;
                    case "41":
                        codeX = "46";
                        break;
                    case "42":
                        codeX = "12";
                        break;
                    case "45":
                        codeX = "40";
                        break;
                    case "47":
                        codeX = "4";
                        break;
                }

                Background_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "backgrounds\\" + codeX + ".jpg", UriKind.Absolute));
            }
            catch
            {

            }
        }

        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!isAnimStarted)
            {
                Storyboard anim = (Storyboard)Resources["ResizingAnim"];
                anim.Begin();
                isAnimStarted = true;
            }
        }

        #endregion Events

        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            // Large_grd shows only when the tile is taller than 125 pixels. Hidden keeps its
            // layout space, unlike the Collapsed used for the logo.
            if (me.ActualHeight > 125)
            {
                Large_grd.Visibility = Visibility.Visible;
            }
            else
            {
                Large_grd.Visibility = Visibility.Hidden;
            }

            // Chaining into ResizingAnim2 starts the second resize animation only after the
            // visibility choice is made.
            Storyboard anim = (Storyboard)Resources["ResizingAnim2"];
            anim.Begin();
        }

        private void Storyboard_Completed_2(object sender, EventArgs e)
        {
            // Clearing the flag lets the next size change start ResizingAnim again.
            isAnimStarted = false;
        }

        /// <summary>
        /// This does the same as the refresh checkbox click: a network fetch with the timer's
        /// countdown restarted.
        /// </summary>
        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                timer.Stop();
                GetWeather(false);
                timer.Start();
            }
            catch
            {

            }
        }

        private void Storyboard_Completed_3(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// The keywords must match the names Load passes to GetSetting, or the value written here
        /// is never read back. The current field values are written, _state included, so the
        /// selected view is restored at the next start.
        /// </summary>
        void SaveSettings()
        {
            SettingsManager.SettingData interval = new SettingsManager.SettingData()
            {
                keyword = "interval",
                value = _interval
            };

            SettingsManager.SettingData location = new SettingsManager.SettingData()
            {
                keyword = "location",
                value = _location
            };

            SettingsManager.SettingData locationcode = new SettingsManager.SettingData()
            {
                keyword = "locationCode",
                value = _locationCode
            };

            SettingsManager.SettingData windType = new SettingsManager.SettingData()
            {
                keyword = "windType",
                value = _windType
            };

            SettingsManager.SettingData degreeType = new SettingsManager.SettingData()
            {
                keyword = "degreeType",
                value = _degreetype
            };

            SettingsManager.SettingData state = new SettingsManager.SettingData()
            {
                keyword = "state",
                value =  _state 
            };

            List<SettingsManager.SettingData> settings = new List<SettingsManager.SettingData>();

            settings.Add(interval);
            settings.Add(location);
            settings.Add(locationcode);
            settings.Add(degreeType);
            settings.Add(windType);
            settings.Add(state);

            _settingsManager.SaveSettings(settings);
        }

        private void Storyboard_Completed_4(object sender, EventArgs e)
        {
            SaveSettings();
        }
    }
}
