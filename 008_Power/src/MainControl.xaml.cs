/*
 * Shows four buttons that shut down, restart, suspend or log off Windows, each with an icon read
 * from the folder the settings manager gives. The icons load when the control's Loaded event fires
 * and again whenever Refresh is called. Each click runs its action on a new background thread, so
 * the UI thread never waits on it, and any exception the action throws is dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using MetroSidebarTile;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace Power
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Win32 call; a flags value of 0 asks for the current user to be logged off.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ExitWindowsEx(int uFlags, int dwReason);
        
        public static string AppPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        SettingsManager _settingsManager = new SettingsManager();
        XDocument doc = new XDocument();

        #region Constructor
        public MainControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Load
        public void Load()
        {
            //Init images
            try
            {
                // Path and file name are joined with no separator, so Path must end with one and
                // form an absolute URI; if any line here throws, the icons after it stay unset and
                // the error is ignored.
                Shutdown_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "shutdown.png", UriKind.Absolute));             
                Restart_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "restart.png", UriKind.Absolute));
                Standby_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "standby.png", UriKind.Absolute));
                Logoff_img.Source = new BitmapImage(new Uri(_settingsManager.Path + "logoff.png", UriKind.Absolute));
            }
            catch { }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands this control to the settings manager before the first icon load.
            _settingsManager.ID = this;
            Load();
        }
        #endregion

        #region Refresh
        public void Refresh()
        {
            Load();
        }
        #endregion

        #region 'Events'
        private void Shutdown_btn_Click(object sender, RoutedEventArgs e)
        {
            // A background thread does not keep the process alive if the host exits first.
            new Thread(() =>
            {
                try
                {
                    // -s shuts down and -t 00 sets a zero-second delay.
                    Process.Start("shutdown.exe", "-s -t 00");
                }
                catch {}
            }) { IsBackground = true }.Start();
        }

        private void Standby_btn_Click(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                try
                {
                    // Suspends rather than hibernates; the two true arguments force it and disable
                    // wake events.
                    System.Windows.Forms.Application.SetSuspendState(PowerState.Suspend, true, true);
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        private void Restart_btn_Click(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                try
                {
                    // -r restarts instead of shutting down.
                    Process.Start("shutdown.exe", "-r -t 00");
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        private void Logoff_btn_Click(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                try
                {
                    Power.MainControl.ExitWindowsEx(0, 0);                  
                }
                catch { }
            }) { IsBackground = true }.Start();
        }
        #endregion


       
       
    }
}
