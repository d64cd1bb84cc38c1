/*
 * Gives a tile control its host-supplied context and lets it resize itself within the sidebar.
 * Setting ID reads a five-element object array from a Tag and fills the id, main control, folder
 * path, background and tile control fields. Maximize and NormalSize animate the tile's height and
 * the parent ScrollViewer's scroll position, using an attached property because
 * ScrollViewer.VerticalOffset is read-only. Per-tile settings are read from and written to an INI
 * file named from the ID in the private settings folder.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using MetroSidebarTile;
using MetroSidebarData.Ini;

namespace MetroSidebarTile
{
    public class SettingsManager
    {
        public class ScrollViewerBehavior
        {
            /// <summary>
            /// This attached property exists so a storyboard can drive scrolling: each change is
            /// forwarded to ScrollToVerticalOffset. Its default value is 0.0.
            /// </summary>
            public static DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(ScrollViewerBehavior),
            new UIPropertyMetadata(0.0, OnVerticalOffsetChanged));

            public static void SetVerticalOffset(FrameworkElement target, double value)
            {
                target.SetValue(VerticalOffsetProperty, value);
            }
            public static double GetVerticalOffset(FrameworkElement target)
            {
                return (double)target.GetValue(VerticalOffsetProperty);
            }

            private static void OnVerticalOffsetChanged(
            DependencyObject target, DependencyPropertyChangedEventArgs e)
            {
                ScrollViewer scrollViewer = target as ScrollViewer;
                // Targets that are not a ScrollViewer are ignored.
                if (scrollViewer != null)
                    scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        public class SettingData
        {
            public string keyword {get;set;}
            public string value { get; set; }
        }

        public enum State
        {
            Maximized,
            Normal
        }

        private String id;

        /// <summary>
        /// The setter first treats value as the tile's UserControl, whose visual parent is a
        /// ContentPresenter holding the array in its Tag. If any cast or index fails, it retries
        /// with value as a Window holding the same array in its own Tag. Array layout: [0] id, [1]
        /// main control, [2] folder path, [3] a Rectangle whose Tag gives the background and whose
        /// Opacity gives the opacity, [4] the tile UserControl. Errors from both attempts are
        /// swallowed, so fields assigned before a failure keep their new values.
        /// </summary>
        public object ID
        {
            get { return id; }
            set
            {
                try
                {
                    DependencyObject obj = VisualTreeHelper.GetParent((UserControl)value);
                    Object[] data = (Object[])((ContentPresenter)obj).Tag;
                    id = (String)data[0];
                    mainControl = data[1];
                    path = (String)data[2];
                    background = ((Rectangle)data[3]).Tag.ToString();
                    backgroundOpacity = ((Rectangle)data[3]).Opacity;
                    tileCtrl = (UserControl)data[4];
                }
                catch
                {
                    try
                    {
                        Object[] data = (Object[])((Window)value).Tag;
                        id = (String)data[0];
                        mainControl = data[1];
                        path = (String)data[2];
                        background = ((Rectangle)data[3]).Tag.ToString();
                        backgroundOpacity = ((Rectangle)data[3]).Opacity;
                        tileCtrl = (UserControl)data[4];
                    }
                    catch
                    {

                    }
                }
            }
        }
        private Object mainControl;
        private String path;
        private String background;
        private State tilestate;
        /// <summary>
        /// The setter runs the resize animation even when the state does not change. Height and
        /// AnimateHeight reset the stored state to Normal without animating.
        /// </summary>
        public State TileState { 
            get { return tilestate; }
            set
            {
                SetTileState(value);
            }
        }
        private UserControl tileCtrl;

        /// <summary>
        /// Maximize captures these values and NormalSize restores them. If NormalSize runs before
        /// any Maximize, it animates to height 0 and scroll offset 0.
        /// </summary>
        private double _lastHeight = 0;
        private double _lastScrollOffset = 0;

        private double backgroundOpacity = 1.0;

        private void SetTileState(State state)
        {
            tilestate = state;
            switch (state)
            {
                case State.Maximized:
                    Maximize();
                    break;
                case State.Normal:
                    NormalSize();
                    break;
            }
        }

        public StackPanel GetParentStackPanel()
        {
            // The cast throws unless the tile's direct visual parent is a StackPanel.
            DependencyObject visual = VisualTreeHelper.GetParent(tileCtrl);
            return (StackPanel)visual;
        }

        public ScrollViewer GetParentScrollViewer()
        {
            // Walks up a fixed chain of parents: StackPanel, then Grid, ScrollContentPresenter,
            // Grid and finally ScrollViewer. Any other layout makes one of the casts throw.
            DependencyObject visual = VisualTreeHelper.GetParent(
                                      (Grid)VisualTreeHelper.GetParent(
                                      (ScrollContentPresenter)VisualTreeHelper.GetParent(
                                      (Grid)VisualTreeHelper.GetParent(GetParentStackPanel()))));
            return (ScrollViewer)visual;
        }

        private void Maximize()
        {
            _lastHeight = tileCtrl.ActualHeight;

            double offset = 0;

            DoubleAnimation offsetAnimation = new DoubleAnimation();
            Storyboard sb = new Storyboard();

            ExponentialEase ee = new ExponentialEase();
            ee.EasingMode = EasingMode.EaseOut;
            ee.Exponent = 4;
            offsetAnimation.EasingFunction = ee;

            offsetAnimation.Duration = TimeSpan.FromSeconds(0.4);
            sb.Children.Add(offsetAnimation);
            Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath(ScrollViewerBehavior.VerticalOffsetProperty));
            
            // The height grows to the viewport height in 200 ms, while the scroll animation runs
            // for 400 ms.
            DoubleAnimation h = new DoubleAnimation(tileCtrl.ActualHeight, GetParentScrollViewer().ActualHeight, new Duration(TimeSpan.FromMilliseconds(200)));
            tileCtrl.BeginAnimation(StackPanel.HeightProperty, h);

            // Adds up the heights of the tiles above this one to find its top edge. For example,
            // tiles of 100 and 150 above it give 250, which scrolls this tile to the top of the
            // viewport.
            foreach(UserControl ctrl in GetParentStackPanel().Children)
            {
                if (GetParentStackPanel().Children.IndexOf(ctrl) >= GetParentStackPanel().Children.IndexOf(tileCtrl)) continue;
                offset += ctrl.ActualHeight;
            }
            // Saved before the scroll starts so NormalSize can return to this position.
            _lastScrollOffset = GetParentScrollViewer().VerticalOffset;
            offsetAnimation.From = GetParentScrollViewer().VerticalOffset;
            offsetAnimation.To = offset;

            Storyboard.SetTarget(offsetAnimation, GetParentScrollViewer());

            sb.Begin();
        }
        private void NormalSize()
        {
            DoubleAnimation offsetAnimation = new DoubleAnimation();
            Storyboard sb = new Storyboard();

            ExponentialEase ee = new ExponentialEase();
            ee.EasingMode = EasingMode.EaseOut;
            ee.Exponent = 4;
            offsetAnimation.EasingFunction = ee;

            offsetAnimation.Duration = TimeSpan.FromSeconds(0.4);
            sb.Children.Add(offsetAnimation);
            Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath(ScrollViewerBehavior.VerticalOffsetProperty));

            // Reverses Maximize: the height animates back to _lastHeight and the scroll offset
            // back to _lastScrollOffset.
            DoubleAnimation h = new DoubleAnimation(tileCtrl.ActualHeight, _lastHeight, new Duration(TimeSpan.FromMilliseconds(200)));
            tileCtrl.BeginAnimation(StackPanel.HeightProperty, h);

            offsetAnimation.From = GetParentScrollViewer().VerticalOffset;
            offsetAnimation.To = _lastScrollOffset;
            Storyboard.SetTarget(offsetAnimation, GetParentScrollViewer());

            sb.Begin();
        }

        public double Height
        {
            get
            {
                // Reports the main control's height, which is not the tile control that the setter
                // resizes.
                return ((UserControl)MainControl).ActualHeight;
            }
            set
            {
                // A zero-length animation replaces any running or held height animation, which a
                // plain Height assignment could not override. The state is marked Normal without
                // running NormalSize.
                tilestate = State.Normal;
                DoubleAnimation a = new DoubleAnimation(tileCtrl.ActualHeight, value, new Duration(TimeSpan.FromMilliseconds(0)));
                tileCtrl.BeginAnimation(UserControl.HeightProperty, a);
            }
        }

        public void AnimateHeight(double value, TimeSpan timeSpan)
        {
            tilestate = State.Normal;
            DoubleAnimation a = new DoubleAnimation(tileCtrl.ActualHeight, value, new Duration(timeSpan));
            tileCtrl.BeginAnimation(UserControl.HeightProperty, a);
        }

        public String Path
        {
            get
            {
                // Adds a trailing backslash so file names can be appended directly.
                return path + "\\";
            }
        }

        public Object MainControl
        {
            get
            {
                // The cast throws if the stored object is not a UserControl.
                return (UserControl)mainControl;
            }
        }

        public String Background
        {
            get
            {
                return background;
            }
        }

        public double BackgroundOpacity
        {
            get
            {
                return backgroundOpacity;
            }
        }

        public String SettingsFolder
        {
             get
             {
                 return MetroSidebarTile.Helper.AppData_PrivateTileSettingsFolder;
             }
        }

        /// <summary>
        /// Reads a keyword from the [MetroSidebar] section of tile&lt;ID&gt;.ini. Any exception
        /// makes the method return null.
        /// </summary>
        public String GetSetting(String keyword)
        {
            try
            {
                IniFileReader file = new IniFileReader(MetroSidebarTile.Helper.AppData_PrivateTileSettingsFolder + "tile"+ ID +".ini");
                file.GotoSection("MetroSidebar");
                // This is a static setting, and it is set before the key lookup below.
                IniFileSettings.CaseSensitive = false;
                IniFileValue value = file.GotoValue(keyword);
                file.Close();

                return value.Value.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh IniFile that holds only the given list, then writes it to
        /// tile&lt;ID&gt;.ini. Save errors are swallowed.
        /// </summary>
        public void SaveSettings(List<SettingData> settingsCollection)
        {
            IniFile file = new IniFile();

            foreach (SettingData info in settingsCollection)
            {
                file["MetroSidebar"][info.keyword] = info.value;
            }
            
            try
            {
                file.Save(MetroSidebarTile.Helper.AppData_PrivateTileSettingsFolder + "tile" + ID + ".ini");
            }
            catch
            {

            }
        }
    }
}
