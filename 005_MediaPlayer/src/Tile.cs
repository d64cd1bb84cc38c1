using System.Windows;
using System.Windows.Controls;

namespace MediaPlayer
{
    public class Tile : MetroSidebarTile.Tile
    {
        public UserControl MainControl()
        {
            return new MainControl();
        }

        public Window SettingsWindow()
        {
            // The tile keeps its own settings, so it offers no settings window.
            return null;
        }

        public int Height()
        {
            return 120;
        }

        public int LargeHeight()
        {
            // Large_grd shows above 125; at 200 the volume overlay, moved 200 down, is fully hidden.
            return 200;
        }

        public bool Separator()
        {
            return true;
        }

        public string Background()
        {
            return "#000000";
        }
    }
}
