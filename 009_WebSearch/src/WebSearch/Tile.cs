/*
 * Describes the web search tile to the MetroSidebarTile host: its content is a new MainControl and
 * it has no settings window. It is 135 units tall in both normal and large sizes, with no
 * separator and a fixed dark background colour.
 */
namespace WebSearch
{
    using BingSearch;
    using MetroSidebarTile;
    using System.Windows;
    using System.Windows.Controls;

    public class Tile : MetroSidebarTile.Tile
    {
        public System.Windows.Controls.UserControl MainControl()
        {
            return new MainControl();
        }

        public Window SettingsWindow()
        {
            return null;
        }

        public int Height()
        {
            return 135;
        }

        public int LargeHeight()
        {
            return 135;
        }

        public bool Separator()
        {
            return false;
        }

        public string Background()
        {
            return "#1E2223";
        }
    }
}
