/*
 * Describes the power tile to the sidebar host: a fresh control on each request, no settings
 * window, the same 66-unit height at both sizes, a separator and a dark background.
 */
using System.Windows;
using System.Windows.Controls;
using MetroSidebarTile;
using System.Windows.Threading;

namespace Power
{
    public class Tile : MetroSidebarTile.Tile
    {
        public System.Windows.Controls.UserControl MainControl()
        {
            return new MainControl();
        }

        public Window SettingsWindow()
        {
            // Returning null means the tile offers no settings window.
            return null;
        }

        public int Height()
        {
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
            return "#1E2223";
        }
    }
}
