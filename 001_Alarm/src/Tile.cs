/*
 * Describes the alarm tile to the MetroSidebarTile host: each call creates a new main control or
 * settings window, and the rest return fixed layout values, heights 120 and 240, a separator flag
 * and a hex background color.
 */
using System;
using System.Windows;

namespace Alarm
{
    public class Tile : MetroSidebarTile.Tile
    {

        public System.Windows.Controls.UserControl MainControl()
        {
            return new MainControl();
        }

        public Window SettingsWindow()
        {
            return new SettingsWindow();
        }


        public Int32 Height()
        {
            return 120;
        }

        public Int32 LargeHeight()
        {
            return 240;
        }

        public Boolean Separator()
        {
            return true;
        }
        public string Background()
        {
            return "#d34500";
        }
    }
}
