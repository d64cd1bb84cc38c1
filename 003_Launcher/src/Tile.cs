/*
 * Supplies the sidebar with this launcher's main control, settings window, height, separator flag
 * and background colour.
 */
using System.Windows;
using System.Windows.Controls;
using MetroSidebarTile;

namespace Launcher
{
    /// <summary>
    /// Sidebar tile interface implementation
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
            // Same height as LargeHeight, so the tile does not change size.
            return 66;
        }

        public int LargeHeight()
        {
            return 66;
        }

        public bool Separator()
        {
            return true;
        }

        public string Background()
        {
            // Background given as a hex colour string.
            return "#0b0f10";
        }
    }
}
