/*
 * Shows a clock tile with digital hour, minute, AM/PM and date text plus rotating analog hands,
 * driven by two dispatcher timers. On Loaded, the control hooks up the timer handlers and runs
 * Load to read the saved settings into fields. It then loads the face and hand images from the
 * settings path and starts a one-second clock timer. Each tick of that timer recomputes every
 * displayed value. Refresh reruns Load so that changes saved by the settings window take effect
 * without reattaching handlers. Size changes run a storyboard whose completion picks the small or
 * large layout by height, and TimeDate holds the hour conversions the tick uses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using MetroSidebarTile;

namespace Clock
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Reads and writes the saved key/value settings. UserControl_Loaded sets its ID to this
        /// control before any setting is read.
        /// </summary>
        private MetroSidebarTile.SettingsManager _settingsManager = new MetroSidebarTile.SettingsManager();
        /// <summary>
        /// Created along with the control, and the constructor points its _sender back at this
        /// instance.
        /// </summary>
        public SettingsWindow _settingsWindow = new SettingsWindow();

        private string _color;
        private string _timeFormat;
        private string _ampm;
        private string _useNonSysTime;
        /// <summary>
        /// Default date pattern with full weekday and month names. It is kept unless a non-empty
        /// dateFormat setting is saved.
        /// </summary>
        private string _dateFormat = "dddd, MMMM d, yyyy";

        /// <summary>
        /// Set while the resize storyboard chain runs, so further SizeChanged events don't restart
        /// it. Storyboard_Completed_2 clears it.
        /// </summary>
        bool isAnimStarted = false;
        DateTime _dateTime = new DateTime();

        DispatcherTimer ClockTimer = new DispatcherTimer();
        /// <summary>
        /// When the colon setting is 1, this timer toggles the colon's opacity every 500 ms, which
        /// gives a one-second blink cycle.
        /// </summary>
        DispatcherTimer DotsTimer = new DispatcherTimer();

        /// <summary>
        /// The UTC offset applied on every tick in other-zone mode. It is computed once per Load
        /// from the current instant, so a daylight-saving change is picked up only at the next
        /// Load.
        /// </summary>
        TimeSpan baseUtcOffset;

        private string _timezone;
        private string _comment;

        public MainControl()
        {
            InitializeComponent();
            _settingsWindow._sender = this;
        }

        /// <summary>
        /// Copies the saved settings into fields and controls. Missing or unrecognised values fall
        /// back to defaults: 24-hour format, Pacific Standard Time and the default date pattern. It
        /// attaches no handlers, so Refresh can call it repeatedly.
        /// </summary>
        public void Load()
        {
            string colon = _settingsManager.GetSetting("colon");
            string format = _settingsManager.GetSetting("timeFormat");
            string ampm = _settingsManager.GetSetting("ampm");
            string nonsystime = _settingsManager.GetSetting("useNonSysTime");
            string timezone = _settingsManager.GetSetting("timezone");
            string comment = _settingsManager.GetSetting("comment");
            string dateFormat = _settingsManager.GetSetting("dateFormat");

            if (!string.IsNullOrEmpty(format) && format == "12")
            {
                _timeFormat = "12";
                AMPM_txtbk.Visibility = Visibility.Visible;
            }
            else
            {
                _timeFormat = "24";
                AMPM_txtbk.Visibility = Visibility.Hidden;
            }


            // An empty saved comment leaves the label text as it was.
            if (!string.IsNullOrEmpty(comment))
            {
                _comment = comment;
                Comment_txtbk.Text = comment;
            }

            if (!string.IsNullOrEmpty(timezone))
            {
                _timezone = timezone;
            }
            else
            {
                _timezone = "Pacific Standard Time";
            }

            // Only the exact value 1 switches to the chosen zone. FindSystemTimeZoneById throws if
            // the saved id is not a zone on this system.
            if (!string.IsNullOrEmpty(nonsystime) && nonsystime == "1")
            {
                _useNonSysTime = "1";
                baseUtcOffset = TimeZoneInfo.FindSystemTimeZoneById(_timezone).GetUtcOffset(System.DateTime.Now);
            }
            else
            {
                // In local mode the label always reads Local Time, replacing any saved comment set
                // above.
                Comment_txtbk.Text = "Local Time";
                _useNonSysTime = "0";
                baseUtcOffset = TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now);
            }

            if (!string.IsNullOrEmpty(dateFormat))
            {
                _dateFormat = dateFormat;
            }

            // Colon setup
            if (!string.IsNullOrEmpty(colon))
            {
                // With no saved colon value neither branch runs, so the blink timer keeps whatever
                // state it had. When the timer is stopped, opacity is forced to 1 so the colon
                // isn't left hidden mid-blink.
                if (colon == "1")
                {
                    DotsTimer.Start();
                }
                else
                {
                    DotsTimer.Stop();
                    TimeDots_txtbk.Opacity = 1;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _settingsManager.ID = this;
            // The tick handlers are attached here, not in Load, so repeated Refresh calls add no
            // duplicate handlers; removing them first keeps one each when Loaded is raised again.
            DotsTimer.Tick -= new System.EventHandler(DotsTimer_Tick);
            DotsTimer.Tick += new System.EventHandler(DotsTimer_Tick);
            // The interval is set before Load, because Load may start the timer.
            DotsTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);

            Load();

            try
            {
                // Each image load is wrapped separately, so a missing or unreadable file leaves
                // only that image unchanged. Path is joined directly to the file name, so it must
                // end with a separator.
                bkg_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "bkg.png", UriKind.Absolute));
            }
            catch
            { }
            try
            {
                Hbkg_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "hrs.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Mbkg_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "mins.png", UriKind.Absolute));
            }
            catch
            {
            }

            try
            {
                Sbkg_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "secs.png", UriKind.Absolute));
            }
            catch
            {
            }

            // Same remove-then-add pattern as the blink timer. The first tick, and so the first
            // drawn time, comes one interval after Start.
            ClockTimer.Tick -= new System.EventHandler(ClockTimer_Tick);
            ClockTimer.Tick += new System.EventHandler(ClockTimer_Tick);
            ClockTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            ClockTimer.Start();
        }

        public void Refresh()
        {
            Load();
        }

        private void DotsTimer_Tick(object sender, EventArgs e)
        {
            if (TimeDots_txtbk.Opacity == 1)
            {
                TimeDots_txtbk.Opacity = 0;
            }
            else
            {
                TimeDots_txtbk.Opacity = 1;
            }

        }

        /// <summary>
        /// Reads the clock once per tick and derives hour, minute and date from that single
        /// reading, so all displayed values agree. In other-zone mode the reading is converted to
        /// UTC and shifted by baseUtcOffset.
        /// </summary>
        private void ClockTimer_Tick(object sender, EventArgs e)
        {
            int hour;
            int minute;
            string date;

            _dateTime = DateTime.Now;

            if (_useNonSysTime == "1")
            {
                // Example: with an offset of -8 hours at 18:30 UTC, hour is 10 and minute is 30.
                hour = (_dateTime.ToUniversalTime() + baseUtcOffset).Hour;
                minute = (_dateTime.ToUniversalTime() + baseUtcOffset).Minute;
                date = (_dateTime.ToUniversalTime().Add(baseUtcOffset)).ToString(_dateFormat);
            }
            else
            {
                hour = _dateTime.Hour;
                minute = _dateTime.Minute;
                date = _dateTime.ToString(_dateFormat);
            }

            // AM/PM is taken from the 24-hour value before Hour converts it for display.
            AMPM_txtbk.Text = TimeDate.Time.TimeAP(hour);
            TimeHour_txtbk.Text = TimeDate.Time.Hour(_timeFormat, hour).ToString("00");
            TimeMinute_txtbk.Text = minute.ToString("00");

            Date_txtbk.Text = date;

            // Uses integer arithmetic. The hour hand moves 30 degrees per hour plus 0 to 29
            // degrees for the minutes: at 15:45 the angle is 450 + 22 = 472, which draws the same
            // as 112. The minute and second hands move 6 degrees per unit.
            HRotate.Angle = (hour * 360 / 12) + ((minute * 30) / 60);
            MRotate.Angle = minute * 360 / 60;
            SRotate.Angle = _dateTime.Second * 360 / 60;
        }

        private void SaveSettings()
        {
            SettingsManager.SettingData bgClass = new SettingsManager.SettingData { keyword = "background", value = _color };
            SettingsManager.SettingData tfClass = new SettingsManager.SettingData { keyword = "timeFormat", value = _timeFormat };
            SettingsManager.SettingData ampmClass = new SettingsManager.SettingData { keyword = "ampm", value = _ampm };

            //Save the settings in an easy to use list form
            List<SettingsManager.SettingData> settings = new List<SettingsManager.SettingData>();
            settings.Add(bgClass);
            settings.Add(tfClass);
            settings.Add(ampmClass);

            //Save to disk file
            _settingsManager.SaveSettings(settings);
        }

        /// <summary>
        /// Stops both timers so no ticks run while the control is unloaded. UserControl_Loaded
        /// restarts the clock timer and reruns Load, which restarts the blink timer when the colon
        /// setting is 1.
        /// </summary>
        private void me_Unloaded(object sender, RoutedEventArgs e)
        {
            ClockTimer.Stop();
            DotsTimer.Stop();
        }

        /// <summary>
        /// Starts the first resize storyboard with the large layout hidden. Further size changes
        /// are ignored until the chain finishes.
        /// </summary>
        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!isAnimStarted)
            {
                Large_grd.Visibility = Visibility.Hidden;
                ((Storyboard)this.Resources["ResizingAnim"]).Begin();
                isAnimStarted = true;
            }
        }

        /// <summary>
        /// Heights above 125, which lies between the tile's small height of 120 and large height of
        /// 264, show the large layout. Any other height shows the small one.
        /// </summary>
        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            if (me.ActualHeight > 125)
            {
                Small_grd.Visibility = Visibility.Hidden;
                Large_grd.Visibility = Visibility.Visible;
                ((Storyboard)this.Resources["ResizingAnim2"]).Begin();
            }
            else
            {
                Large_grd.Visibility = Visibility.Hidden;
                Small_grd.Visibility = Visibility.Visible;
            }

            ((Storyboard)this.Resources["ResizingAnim2"]).Begin();
        }

        private void Storyboard_Completed_2(object sender, EventArgs e)
        {
            isAnimStarted = false;
        }
    }

    public class TimeDate
    {
        public class Time
        {
            /// <summary>
            /// Hours 0 to 11 give AM and 12 to 23 give PM, so midnight is AM and noon is PM.
            /// </summary>
            public static string TimeAP(int hour)
            {
                if (hour < 12)
                {
                    return "AM";
                }
                else
                {
                    return "PM";
                }
            }

            /// <summary>
            /// In 12-hour format, the absolute difference from 12 maps 0 to 12 and 13 to 23 onto 1
            /// to 11, while 1 to 12 pass through unchanged. Any other format string returns the
            /// hour as given.
            /// </summary>
            public static int Hour(string format, int hour)
            {
                if (format == "12")
                {
                    if (hour > 12 || hour == 0)
                    {
                        return Math.Abs(hour - 12);
                    }
                    else
                    {
                        return hour;
                    }
                }
                else
                {
                    return hour;
                }
            }
        }
    }
}
