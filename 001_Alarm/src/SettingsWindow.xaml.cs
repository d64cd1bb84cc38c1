/*
 * Lets the user edit and store the alarm's settings: time, 12- or 24-hour format, AM/PM, comment,
 * optional custom ring file and volume. Window_Loaded_1 links the settings manager to this window,
 * fills the controls through LoadSettings and prepares the repeat timer. The hour and minute
 * buttons step values through Regler, once on press and then on each 50 ms tick after the button
 * has been held 700 ms. SettingsManagerTime_Format holds the current mode and sets the hour range
 * for stepping and conversion. button3_Click turns the shown hour back into 24-hour form and saves
 * every value as a keyword/value pair.
 */
using MetroSidebarTile;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Windows.Threading;
using System.Windows.Interop;
using System.Diagnostics;

namespace Alarm
{
    /// <summary>
    /// Interaktionslogik für SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
     
        /// <summary>
        /// Source and sink of all keyword/value pairs read in LoadSettings and written in
        /// button3_Click.
        /// </summary>
        private MetroSidebarTile.SettingsManager _settingsManager = new MetroSidebarTile.SettingsManager();
        public MainControl mc;
        public MainControl _sender;
        /// <summary>
        /// Name of the hour or minute button now held down, kept so timer_Tick can repeat the same
        /// step.
        /// </summary>
        private string _Sender;
        /// <summary>
        /// Read from the "status" setting and written back unchanged on save; nothing in this
        /// window changes it, so it stays null if none was stored.
        /// </summary>
        private  string _Status;
        /// <summary>
        /// Measures how long a step button has been held; timer_Tick starts repeating only after
        /// 700 ms.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Current display mode, 12 or 24; it is the upper hour bound in HUp and picks the wrap
        /// rule in HDown.
        /// </summary>
        int SettingsManagerTime_Format = 24;
  
        public SettingsWindow()
        {
            InitializeComponent();


        }


        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {

         

            // The eight settings are gathered as SettingData objects and passed in one list to
            // SaveSettings.
            MetroSidebarTile.SettingsManager.SettingData statusSetting = new MetroSidebarTile.SettingsManager.SettingData();
             statusSetting.keyword = "status";
             statusSetting.value = _Status;

            MetroSidebarTile.SettingsManager.SettingData fileSetting = new MetroSidebarTile.SettingsManager.SettingData();
            fileSetting.keyword = "file";
            fileSetting.value = RingFile_txtbx.Text;


             // Each branch below assigns both timeFormat and ampm, so both are set before they are
             // stored.
             String timeFormat;
            String ampm;
            String _time = "";
              _time = HourContol_txtblck.Text;
              // In 12-hour mode the shown hour is turned into 24-hour form before saving: 12 AM
              // gives hour 24, 3 PM gives 15 and 12 PM stays 12; LoadSettings turns 24 back into
              // 12 in 12-hour mode.
              if (Format12_rdbtn.IsChecked == true)
              {
                  timeFormat = "12";

                  if (AM_rdbtn.IsChecked == true)
                  {
                      ampm = "am";

                      if (Convert.ToInt32(HourContol_txtblck.Text) == 12) //00=> 24
                      {
                          _time = (Convert.ToInt32(HourContol_txtblck.Text) + 12).ToString("00");
                      }

                  }
                  else
                  {
                      ampm = "pm";

                      if (Convert.ToInt32(HourContol_txtblck.Text) != 12)
                      {
                          _time = (Convert.ToInt32(HourContol_txtblck.Text) + 12).ToString("00");
                      }


                   
                      if (Convert.ToInt32(HourContol_txtblck.Text) == 12) //12
                      {
                          _time = "12";
                      }


                  }

              }
              else
              {
                  // In 24-hour mode the hour is stored as shown, and ampm is taken from it: hours
                  // up to and including 12 count as "am", so 12 is stored as am.
                  timeFormat = "24";
                  if (Convert.ToInt32(HourContol_txtblck.Text) <= 12)
                  {
                      ampm = "am";
                  }
                  else
                  {
                      ampm = "pm";
                  }

              }
          


            MetroSidebarTile.SettingsManager.SettingData statusTimeFormat = new MetroSidebarTile.SettingsManager.SettingData();
            statusTimeFormat.keyword = "timeFormat";
            statusTimeFormat.value = timeFormat;


            MetroSidebarTile.SettingsManager.SettingData statusTime = new MetroSidebarTile.SettingsManager.SettingData();
            statusTime.keyword = "time";
            // Stored as hour and minute joined by a colon, e.g. "15:05"; LoadSettings splits it at
            // the first colon.
            statusTime.value = _time + ":" + MinuteContol_txtblck.Text;
        


            MetroSidebarTile.SettingsManager.SettingData statusAMPM = new MetroSidebarTile.SettingsManager.SettingData();
            statusAMPM.keyword = "ampm";
            statusAMPM.value = ampm;

            MetroSidebarTile.SettingsManager.SettingData statusComment = new MetroSidebarTile.SettingsManager.SettingData();
            statusComment.keyword = "comment";
            statusComment.value = Comment_txtbx.Text;

            String isCustome;
            // Stored as "1" or "0"; LoadSettings treats only "1" as checked.
            if (isCustome_ckbx.IsChecked == true)
            {
                isCustome = "1";
            }
            else
            {
                isCustome = "0";
            }
            MetroSidebarTile.SettingsManager.SettingData statusisCustome = new MetroSidebarTile.SettingsManager.SettingData();
            statusisCustome.keyword = "isCustome";
            statusisCustome.value = isCustome;



            MetroSidebarTile.SettingsManager.SettingData statusVolume = new MetroSidebarTile.SettingsManager.SettingData();
            statusVolume.keyword = "volume";
            statusVolume.value = Volume_sldr.Value.ToString();
            
            

 



            List<MetroSidebarTile.SettingsManager.SettingData> userSettings = new List<MetroSidebarTile.SettingsManager.SettingData>();
            userSettings.Add(statusSetting);
            userSettings.Add(statusTime);
            userSettings.Add(statusTimeFormat);

            userSettings.Add(statusAMPM);
            userSettings.Add(statusComment);
            userSettings.Add(statusisCustome);

            userSettings.Add(fileSetting);
            userSettings.Add(statusVolume);



          
            // After saving, the main control held by the settings manager is refreshed and the
            // window closes, so the tile shows the new values at once.
            _settingsManager.SaveSettings(userSettings);


            ((MainControl)_settingsManager.MainControl).Refresh();
            
           Close();
        }


        /// <summary>
        /// Fills the controls from stored settings, with defaults for missing values: 24-hour mode,
        /// time 00:00, PM, custom ring off and volume 70. An exception here is swallowed by the try
        /// block in Window_Loaded_1, leaving the remaining controls unset.
        /// </summary>
        public void LoadSettings()
        {

            
            string writtenStatus = _settingsManager.GetSetting("status");
            string writtenTime = _settingsManager.GetSetting("time");

            string writtenTimeFormat = _settingsManager.GetSetting("timeFormat");
            string writtenAMPM = _settingsManager.GetSetting("ampm");
            string writtenComment = _settingsManager.GetSetting("comment");
            string writtenFile = _settingsManager.GetSetting("file");
            string writtenisCustome = _settingsManager.GetSetting("isCustome");
            string writtenVolume = _settingsManager.GetSetting("volume");

            if (!string.IsNullOrEmpty(writtenStatus))
            {
                _Status = writtenStatus;

              
            }

            if (!string.IsNullOrEmpty(writtenFile))
            {
                RingFile_txtbx.Text = writtenFile;
            }

            // Any stored value other than "12", or none, selects 24-hour mode and disables the
            // AM/PM panel.
            if (!string.IsNullOrEmpty(writtenTimeFormat) && writtenTimeFormat =="12")
            {
                Format12_rdbtn.IsChecked = true;
                
                   SettingsManagerTime_Format = 12;
                
            }
            else
            {
                Format24_rdbtn.IsChecked = true;
                Format_stkpnl.IsEnabled = false;
                
                   SettingsManagerTime_Format = 24;
                 
            }


            string _Hour = "";
            if (!string.IsNullOrEmpty(writtenTime))
            {
                // Everything before the first colon is the hour and everything after it is the
                // minute, e.g. "07:45" gives hour "07" and minute "45".
                _Hour = writtenTime.Substring(0, writtenTime.IndexOf(":"));
                MinuteContol_txtblck.Text = writtenTime.Substring(writtenTime.IndexOf(":") + 1, writtenTime.Length - writtenTime.IndexOf(":") - 1);
            }
            else
            {
                _Hour = "00";
                MinuteContol_txtblck.Text = "00";
            }


            HourContol_txtblck.Text = _Hour;


            // In 12-hour mode a stored afternoon hour is shown in 12-hour form, e.g. "15" is shown
            // as "03" and "24" as "12".
            if (Convert.ToInt32(_Hour) > 12 && Convert.ToInt32(_Hour) != 0 && SettingsManagerTime_Format == 12)
            {
                HourContol_txtblck.Text = (Convert.ToInt32(_Hour) - 12).ToString("00");
            }


            // A stored hour of 00 in 12-hour mode is shown as 12.
            if (Convert.ToInt32(_Hour) == 0 && SettingsManagerTime_Format != 24)
            {
                HourContol_txtblck.Text = "12";

            }


            // Only the exact value "am" selects AM; anything else, including no value, selects PM.
            if (!string.IsNullOrEmpty(writtenAMPM) && writtenAMPM =="am")
            {
                AM_rdbtn.IsChecked = true;
            }
            else
            {
                PM_rdbtn.IsChecked = true;
            }




            if (!string.IsNullOrEmpty(writtenComment))
            {
                Comment_txtbx.Text = writtenComment;
            }

            // The ring-file area is enabled only for a stored "1"; any other value, or none,
            // disables it and clears the checkbox.
            if (!string.IsNullOrEmpty(writtenisCustome) && writtenisCustome == "1")
            {
                Ring_grd.IsEnabled = true;
                isCustome_ckbx.IsChecked = true;  
            }
            else if (!string.IsNullOrEmpty(writtenisCustome) && writtenisCustome != "1")
            {
              
                Ring_grd.IsEnabled = false;
                isCustome_ckbx.IsChecked = false;

            }
            else
            {
                Ring_grd.IsEnabled = false;
                isCustome_ckbx.IsChecked = false;
              
            }


            

            // Without a stored value the volume starts at 70.
            if (!string.IsNullOrEmpty(writtenVolume))
            {
                Volume_sldr.Value = Convert.ToDouble(writtenVolume);
            }
            else
            {
                Volume_sldr.Value = 70;
            }



        }
       
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The settings manager is given this window before any setting is read.
            _settingsManager.ID = this;


  try
            {
            LoadSettings();
            }
  catch { }
   



            // The tick handler is attached once here but the timer only runs while a step button
            // is held; at 50 ms a held button steps about 20 times a second.
            timer.Interval = TimeSpan.FromMilliseconds(50); //50
            timer.Tick += new EventHandler(timer_Tick);
        }
        void timer_Tick(object sender, EventArgs e)
        {
            // Ticks during the first 700 ms do nothing, so a short click gives exactly the one
            // step done on press.
            if (stopwatch.ElapsedMilliseconds >= 700) //700
                Regler(_Sender);
        }

        private void btn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            
            // The button name decides the step in Regler and is kept for the repeating ticks.
            _Sender = (sender as Button).Name;
            Regler(_Sender);
            stopwatch.Start();
            timer.Start();


        }

        private void btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reset also stops the stopwatch and zeroes it, so the next press waits 700 ms again
            // before repeating.
            stopwatch.Reset();
            timer.Stop();
            
        }

        /// <summary>
        /// Raises the hour by one with wrap-around for the current mode. In 24-hour mode 23 becomes
        /// 24, which is shown as 00; in 12-hour mode 11 becomes 12 and 12 goes to the else branch
        /// and becomes 01.
        /// </summary>
        public void HUp()
        {
            if (Convert.ToInt32(HourContol_txtblck.Text) < SettingsManagerTime_Format)
            {
                int i = Convert.ToInt32(HourContol_txtblck.Text) + 1;

                //00-23
                if (i != 24)
                {
                    HourContol_txtblck.Text = i.ToString("00");
                }
                else
                {
                    HourContol_txtblck.Text = "00";

                }


            }
            else
            {
                //12-1
                HourContol_txtblck.Text = "01";


            }
        }

        /// <summary>
        /// Lowers the hour by one with wrap-around: in 24-hour mode 00 becomes 23, in 12-hour mode
        /// 01 becomes 12.
        /// </summary>
        public void HDown()
        {
            int i = Convert.ToInt32(HourContol_txtblck.Text) - 1;

            //24
            if(SettingsManagerTime_Format ==24)
            {
                if (i >= 0)
                {
                    HourContol_txtblck.Text = i.ToString("00");
                }
                else
                {
                    HourContol_txtblck.Text = "23";
                }


            }


            //12
            else
            {
                
                if (i >= 1)
                {
                    HourContol_txtblck.Text = i.ToString("00");
                }
                else
                {
                    HourContol_txtblck.Text = "12";
                }
            }


        }

        /// <summary>
        /// Raises the minute by one, wrapping 59 to 00; the result is always two digits.
        /// </summary>
        public void MUp()
        {
           int x = Convert.ToInt32(MinuteContol_txtblck.Text);
     


            if (x < 59)
            {
                int i = Convert.ToInt32(MinuteContol_txtblck.Text) + 1;


                MinuteContol_txtblck.Text = i.ToString("00");
            }
            else
            {
                int i = 00;
                MinuteContol_txtblck.Text = i.ToString("00");
                
            }

        }

        /// <summary>
        /// Lowers the minute by one, wrapping 00 to 59.
        /// </summary>
        public void MDown()
        {
          int x = Convert.ToInt32(MinuteContol_txtblck.Text);

            
            if (x > 0)
            {
                int i = Convert.ToInt32(MinuteContol_txtblck.Text) - 1;


                MinuteContol_txtblck.Text = i.ToString("00");
            }
            else
            {
                int i = 59;
                MinuteContol_txtblck.Text = i.ToString("00");

            }


        }

        /// <summary>
        /// Maps a button name to its step; a name matching none of the four buttons changes
        /// nothing.
        /// </summary>
        public void Regler(string sender)
        {
            if (sender == "HUp_btn")
            {
           
                HUp();
            }
            if (sender == "HDown_btn")
            {
                HDown();
            }

            if (sender == "MUp_btn")
            {
                MUp();
            }
            if (sender == "MDown_btn")
            {
                MDown();
            }
        }

       

        private void AM_rdbtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void PM_rdbtn_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Turns the shown 12-hour value into 24-hour form: 12 AM becomes 00, 3 PM becomes 15 and
        /// 12 PM stays 12, only when the mode changes. The AM/PM buttons are disabled but keep
        /// their state.
        /// </summary>
        private void Format24_rdbtn_Click(object sender, RoutedEventArgs e)
        {
            // The mode check makes a second click on an already selected 24-hour button do
            // nothing, so 12 is never added twice to a PM hour.
            if (Format24_rdbtn.IsChecked == true && SettingsManagerTime_Format != 24)
            {
                Format_stkpnl.IsEnabled = false;
                SettingsManagerTime_Format = 24;
                if (Convert.ToInt32(HourContol_txtblck.Text) == 12 && AM_rdbtn.IsChecked == true)
                {
                    HourContol_txtblck.Text = "00";
                }
                if (PM_rdbtn.IsChecked == true && Convert.ToInt32(HourContol_txtblck.Text) != 12)
                {
                    HourContol_txtblck.Text = (Convert.ToInt32(HourContol_txtblck.Text) + 12).ToString("00");
                }
                if (PM_rdbtn.IsChecked == true && Convert.ToInt32(HourContol_txtblck.Text) == 12)
                {
                    HourContol_txtblck.Text = "12";
                }


            }
        }

        /// <summary>
        /// Turns a 24-hour value into 12-hour form and sets AM/PM: 09 stays 09 AM, 15 becomes 03
        /// PM, 12 is PM and 00 becomes 12 AM, only when the mode changes.
        /// </summary>
        private void Format12_rdbtn_Click(object sender, RoutedEventArgs e)
        {
            // As with the 24-hour button, the mode check keeps a repeated click from subtracting
            // 12 again.
            if (Format12_rdbtn.IsChecked == true && SettingsManagerTime_Format != 12)
            {
                Format_stkpnl.IsEnabled = true;
                SettingsManagerTime_Format = 12;

                if (Convert.ToInt32(HourContol_txtblck.Text) < 12)
                {
                    AM_rdbtn.IsChecked = true;
                }
                if (Convert.ToInt32(HourContol_txtblck.Text) > 12 & Convert.ToInt32(HourContol_txtblck.Text) != 0)
                {
                    PM_rdbtn.IsChecked = true;
                    HourContol_txtblck.Text = (Convert.ToInt32(HourContol_txtblck.Text) - 12).ToString("00");
                }
                // These checks run on the value as already changed above, e.g. 15 has become 03
                // and matches neither; 00 was first marked AM and is then shown as 12.
                if (Convert.ToInt32(HourContol_txtblck.Text) == 12)
                {
                    PM_rdbtn.IsChecked = true;
                }
                if (Convert.ToInt32(HourContol_txtblck.Text) == 0)
                {
                    AM_rdbtn.IsChecked = true;
                    HourContol_txtblck.Text = "12";
                }


            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDlg();
        }
        private void OpenFileDlg()
        {



            // A Windows Forms file dialog limited to wav, mp3 and wma files; if it is cancelled
            // the current path stays in the text box.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Audio files|*.wav;*.mp3;*.wma";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                

                RingFile_txtbx.Text = ofd.FileName;

       


            }
        }

        /// <summary>
        /// Checking the custom-ring box enables the ring area and opens the file dialog at once;
        /// unchecking only disables the area and keeps the path, which is still saved.
        /// </summary>
        private void isDefault_ckbx_Click(object sender, RoutedEventArgs e)
        {
            if (isCustome_ckbx.IsChecked == false)
            {
                Ring_grd.IsEnabled = false;
            }
            else
            {
                Ring_grd.IsEnabled = true;
                OpenFileDlg();
            }
               
        
        }

        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {

           
        }

        private void Volume_sldr_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double i = Volume_sldr.Value;
            // The header shows the slider value truncated to a whole percent, e.g. 70.6 is shown
            // as "70%".
            Volume_gb.Header = "Ringtone Volume (" + ((int)i).ToString() + "%)";

        }



    }
   
}
