/*
 * Plugs the slideshow into the MetroSidebarTile host, which gets its main control and settings
 * window from here, along with heights of 120 and 240, no separator and a dark background colour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pictures
{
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
            return 240;
        }

        public bool Separator()
        {
            return false;
        }

        public string Background()
        {
            return "#0E0E0C";
        }
    }
}
