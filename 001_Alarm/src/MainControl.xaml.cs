/*
 * Shows a single daily alarm as a tile and rings it. Load reads the stored settings into private
 * fields and into the on-screen time, dial angles, status and comment. A half-second
 * DispatcherTimer, started in UserControl_Loaded, compares the clock against those fields. While
 * the current minute matches an enabled alarm, the first tick starts the colour animation, a
 * notification and the tone, and later ticks restart the tone whenever it reaches its end.
 * Clicking the grid silences the alarm for the rest of that minute, leaving the minute resets all
 * playback state, and toggling the status checkbox writes every field back through SaveSettings.
 */
using MetroSidebarTile;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Shapes;
using Alarm;

namespace Alarm
{
    public partial class MainControl : UserControl
    {
        SettingsManager _settingsManager = new SettingsManager();
        public SettingsWindow _settingsWindow = new SettingsWindow();

        /// <summary>
        /// These string fields hold the values read by Load and are written back by SaveSettings;
        /// only _status can also be changed here, by the checkbox.
        /// </summary>
        private string _color;
        private string _status;
        private string _time;
        private string _timeFormat;
        private string _ampm;
        private string _isCustome;
        private string _tone;
        private string _comment;

        DispatcherTimer AlarmTimer;

        /// <summary>
        /// Hour of the alarm on the display scale: 1 to 12 in 12-hour mode, 0 to 23 otherwise, so
        /// it can be compared directly with TimeDate.Time.Hour for the same format.
        /// </summary>
        int AlarmHours;
        int AlarmMinutes;
        
        /// <summary>
        /// Set when the user clicks to silence a ringing alarm, and cleared by the tick once the
        /// alarm minute has passed, so the alarm can ring again the next day.
        /// </summary>
        bool _isAlarmStopped = false;
        /// <summary>
        /// True once playback has been started within the current alarm minute, so later ticks only
        /// loop the tone instead of starting it again.
        /// </summary>
        bool _isStarted =false;
        /// <summary>
        /// Guards against restarting the resize animation while one is already running; cleared in
        /// Storyboard_Completed_2.
        /// </summary>
        bool isAnimStarted = false;

        public MainControl()
        {
            InitializeComponent();
            
            // Gives the settings window a reference back to this control.
            _settingsWindow._sender = this;
        }
        /// <summary>
        /// Every setting has a fallback: empty or unrecognised values give pm, 24-hour format,
        /// 00:00, the bundled tone and a "Good morning" comment, while an empty status leaves the
        /// current status untouched.
        /// </summary>
        public void Load()
        {
            string Status = _settingsManager.GetSetting("status");
            string Time = _settingsManager.GetSetting("time");
            string TimeFormat = _settingsManager.GetSetting("timeFormat");
            string AMPM = _settingsManager.GetSetting("ampm");
            string Comment = _settingsManager.GetSetting("comment");
            string File = _settingsManager.GetSetting("file");
            string IsCustome = _settingsManager.GetSetting("isCustome");
            string Volume = _settingsManager.GetSetting("volume");
            
            #region 12 Hourr AMPM
            if (!string.IsNullOrEmpty(AMPM) && AMPM == "am")
            {
                _ampm = "am";
                AMPM_txtbk.Text = "AM";
            }
            else
            {
                _ampm = "pm";
                AMPM_txtbk.Text = "PM";
            }

            if (!string.IsNullOrEmpty(TimeFormat) && TimeFormat == "12")
            {
                _timeFormat = "12";
                AMPM_txtbk.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _timeFormat = "24";
                AMPM_txtbk.Visibility = System.Windows.Visibility.Collapsed;
            } 
            #endregion
            
            #region Set Time
            string hours = "";
            if (!string.IsNullOrEmpty(Time))
            {
                _time = Time;
                // The stored time is "hours:minutes", so "15:30" gives hours "15" and minutes 30;
                // a value without a colon or with non-digits throws here, since this part has no
                // try.
                hours = Time.Substring(0, Time.IndexOf(":"));
                AlarmMinutes = Convert.ToInt32(Time.Substring(Time.IndexOf(":") + 1, Time.Length - Time.IndexOf(":") - 1));
            }
            else
            {
                hours = "00";
                AlarmMinutes = 00;
            }
            AlarmHours=Convert.ToInt32(hours);

            // Converts to the 12-hour scale: "15" gives 3, midnight "00" becomes 12 below, and
            // "12" stays 12; in 24-hour mode the stored hour is kept as is.
            if (Convert.ToInt32(hours) > 12 && Convert.ToInt32(hours)!=0 && _timeFormat == "12")
            {
                AlarmHours = Convert.ToInt32(hours) - 12;
            }
            if (Convert.ToInt32(hours) == 0 && _timeFormat != "24")
            {
                AlarmHours = 12;
            }
            Time_txtbk.Text = AlarmHours.ToString("00") + ":" + AlarmMinutes.ToString("00"); 
            #endregion
            
            #region Circular Progress Bar
            try
            {
                // In 24-hour mode the ring spans 24 hours, e.g. 18 gives 18*360/24 = 270 degrees;
                // in 12-hour mode 3 gives 90.
                if (_timeFormat == "24" && AlarmHours != 0)
                {
                    CirculaHour_ctrl.Angle = AlarmHours * 360 / 24;
                }
                else
                {
                    // A zero hour or minute draws a full ring of 360 degrees rather than an empty
                    // one; in 12-hour mode AlarmHours cannot be 0 after the conversion above, so
                    // only 24-hour midnight reaches the 360 branch for hours.
                    if (AlarmHours != 0)
                        CirculaHour_ctrl.Angle = AlarmHours * 360 / 12;
                    else
                        CirculaHour_ctrl.Angle = 360;

                }
                if (AlarmMinutes != 0)
                    CirculaMinute_ctrl.Angle = AlarmMinutes * 360 / 60;
                else
                    CirculaMinute_ctrl.Angle = 360;
            }
            catch { }
            #endregion
            
            #region Custome File
            // A custom tone is used only when the flag is "1" and a file path is stored; with no
            // path the flag is forced to "0" and _tone keeps whatever it held before.
            if (!string.IsNullOrEmpty(IsCustome) && IsCustome == "1") 
            {
                _isCustome = "1";
            }
            else
            {
                _isCustome = "0";
            }
            if (!string.IsNullOrEmpty(File))
            {
                _tone = File;
            }
            else
            {
                _isCustome = "0";
            } 
            #endregion
            
            #region Status
            // With no stored status, _status keeps its previous value, which is null on the first
            // load, and the tick's "on" check then fails.
            if (!string.IsNullOrEmpty(Status))
            {
                _status = Status;
                if (Status == "on")
                {
                    status_chkbx.IsChecked = true;
                    Status_txtbk.Text = "ON";
                }
                else
                {
                    status_chkbx.IsChecked = false;
                    Status_txtbk.Text = "OFF";
                }
            } 
            #endregion
            
            #region Comment
            if (!string.IsNullOrEmpty(Comment))
            {
                _comment = Comment;
                Comment_txtbk.Text = Comment;
            }
            else
            {
                _comment = "Good morning";
                Comment_txtbk.Text = "Good morning";
            } 
            #endregion
            
            #region Volume
            // Volume is stored as a percentage, so "70" gives 0.7; a value that fails to parse
            // leaves the volume as it was, which on first load is the 0.7 set in
            // UserControl_Loaded.
            if (!string.IsNullOrEmpty(Volume))
            {
                try
                {
                    mediaPlayer.Volume = Convert.ToDouble(Volume) / 100;
                }
                catch { }
            }
            else
            {
                mediaPlayer.Volume = 0.7;
            } 
            #endregion
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _settingsManager.ID = this;
            // Set before Load so that an unparsable stored volume still leaves a usable level.
            mediaPlayer.Volume = 0.7;
            Load();
            try
            {
                icon_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "icon.png", UriKind.Absolute));
            }
            catch { }
            AlarmTimer = new DispatcherTimer();
            // Ticking every 500 ms means the start of the alarm minute is noticed within half a
            // second, and the tick runs about 120 times during that minute.
            AlarmTimer.Interval = TimeSpan.FromMilliseconds(500);
            AlarmTimer.Tick += AlarmTimerTick;
            AlarmTimer.Start();
        }
        /// <summary>
        /// Reloads all settings into the fields and the display without saving anything.
        /// </summary>
        public void Refresh()
        {
            Load();
        }
        /// <summary>
        /// Flipping the checkbox saves every field, not just the status, so the values from the
        /// last Load are written back as well.
        /// </summary>
        private void status_chkbx_Click(object sender, RoutedEventArgs e)
        {
            if (status_chkbx.IsChecked == true)
            {
                Status_txtbk.Text = "ON";
                _status = "on";
            }
            else
            {
                Status_txtbk.Text = "OFF";
                _status = "off";
            }
            SaveSettings();
        }
        private void AlarmTimerTick(object sender, EventArgs e)
        {
            // Both sides use the same 12/24 conversion, so AlarmHours is compared on the scale the
            // clock is read in; in 12-hour mode the half of the day must match too.
            if (_status == "on" && TimeDate.Time.Hour(_timeFormat) == AlarmHours && DateTime.Now.Minute == AlarmMinutes
                && (_timeFormat != "12" || TimeDate.Time.TimeAP() == _ampm))
            {
                // Inside the alarm minute and not silenced: the first tick starts everything, and
                // later ticks only keep the tone looping.
                if (!_isAlarmStopped)
                {
                    try
                    {
                        if (!_isStarted)
                        {
                            container_grd.Cursor = Cursors.Hand;
                            ColorAnimator_ctrl.StartAnimation();
                            Notification.Show(_comment, "Alarm");
                            // A custom tone path is used as given, so it must form an absolute
                            // URI; the bundled tone is looked up under _settingsManager.Path.
                            if (_isCustome == "1")
                            {
                                mediaPlayer.Source = new Uri(_tone);
                            }
                            else
                            {
                                mediaPlayer.Source = new Uri(_settingsManager.Path + "alarm.wma", UriKind.Absolute);
                            }
                            mediaPlayer.Play();
                            _isStarted = true;
                        }
                    }
                    catch { }
                    // Restarts the tone once playback has reached its end, so it repeats until the
                    // minute ends or the user clicks; this check runs on every tick, outside the
                    // try.
                    if (mediaPlayer.NaturalDuration.HasTimeSpan && mediaPlayer.Position >= mediaPlayer.NaturalDuration.TimeSpan)
                    {
                        mediaPlayer.Position = TimeSpan.Zero;
                        mediaPlayer.Play();
                    }
                }
                else
                {
                    // Silenced by a click: playback stays stopped for the rest of the minute while
                    // _isAlarmStopped remains true.
                    _isStarted = false;
                    mediaPlayer.Stop();
                    mediaPlayer.Position = TimeSpan.Zero;
                    mediaPlayer.Source = null;
                }
            }
            else
            {
                // Outside the alarm minute, or with the alarm off, all ringing state is reset,
                // including _isAlarmStopped, so a click only silences the current occurrence.
                _isStarted = false;
                mediaPlayer.Stop();
                container_grd.Cursor = Cursors.Arrow;
                ColorAnimator_ctrl.StopAnimation();
                _isAlarmStopped = false;
                mediaPlayer.Position = TimeSpan.Zero;
                mediaPlayer.Source = null;
            }
        }
        /// <summary>
        /// Writes all eight fields as keyword/value pairs under the same keywords Load reads; the
        /// volume is multiplied by 100 so that Load's division by 100 restores it.
        /// </summary>
        private void SaveSettings()
        {
            #region List
            SettingsManager.SettingData SD = new SettingsManager.SettingData();
            SD.keyword = "status";
            SD.value = _status;
            
            SettingsManager.SettingData SD1 = new SettingsManager.SettingData();
            SD1.keyword = "time";
            SD1.value = _time;

            SettingsManager.SettingData SD2 = new SettingsManager.SettingData();
            SD2.keyword = "timeFormat";
            SD2.value = _timeFormat;

            SettingsManager.SettingData SD4 = new SettingsManager.SettingData();
            SD4.keyword = "ampm";
            SD4.value = _ampm;

            SettingsManager.SettingData SD5 = new SettingsManager.SettingData();
            SD5.keyword = "comment";
            SD5.value = _comment;

            SettingsManager.SettingData SD6 = new SettingsManager.SettingData();
            SD6.keyword = "isCustome";
            SD6.value = _isCustome;

            SettingsManager.SettingData SD7 = new SettingsManager.SettingData();
            SD7.keyword = "file";
            SD7.value = _tone;

            SettingsManager.SettingData SD8 = new SettingsManager.SettingData();
            SD8.keyword = "volume";
            SD8.value = (mediaPlayer.Volume * 100).ToString();

            List<SettingsManager.SettingData> Settings = new List<SettingsManager.SettingData>();
            Settings.Add(SD);
            Settings.Add(SD1);
            Settings.Add(SD2);
            Settings.Add(SD4);
            Settings.Add(SD5);
            Settings.Add(SD6);
            Settings.Add(SD7);
            Settings.Add(SD8);
            #endregion

            _settingsManager.SaveSettings(Settings);
        }
        
        /// <summary>
        /// Clicking the tile silences a ringing alarm for the rest of its minute; outside the alarm
        /// minute the next tick clears _isAlarmStopped again.
        /// </summary>
        private void container_grd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mediaPlayer.Stop();
            mediaPlayer.Source = null;
            _isAlarmStopped = true;
            ColorAnimator_ctrl.StopAnimation();
            container_grd.Cursor = Cursors.Arrow;
            _isStarted = false;
        }
        /// <summary>
        /// Stops the timer so no ticks run while the control is unloaded; UserControl_Loaded
        /// creates a new timer if the control is loaded again.
        /// </summary>
        private void me_Unloaded(object sender, RoutedEventArgs e)
        {
            AlarmTimer.Stop();
            mediaPlayer.Stop();
            ColorAnimator_ctrl.StopAnimation();
        }
        /// <summary>
        /// Only one resize sequence runs at a time: the large grid is hidden, ResizingAnim runs,
        /// and isAnimStarted stays set until Storyboard_Completed_2 clears it.
        /// </summary>
        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!isAnimStarted)
            {
                Large_grd.Visibility = System.Windows.Visibility.Hidden;
                Storyboard story = (Storyboard)Resources["ResizingAnim"];
                story.Begin();
                isAnimStarted = true;
            }
        }
        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            // The large grid is shown again only when the control is taller than 125; otherwise it
            // stays hidden from the size-change handler.
            if (me.ActualHeight > 125)
            {
                Large_grd.Visibility = System.Windows.Visibility.Visible;
                Storyboard story = (Storyboard)Resources["ResizingAnim2"];
                story.Begin();
            }
            Storyboard story1 = (Storyboard)Resources["ResizingAnim2"];
            story1.Begin();
        }
        private void Storyboard_Completed_2(object sender, EventArgs e)
        {
            isAnimStarted = false;
        }
    }
}
