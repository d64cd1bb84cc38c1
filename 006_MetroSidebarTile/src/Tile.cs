/*
 * Contract a tile implements to supply its control, settings window, heights, separator flag and
 * background.
 */
using System.Windows;
using System.Windows.Controls;

namespace MetroSidebarTile
{
    public interface Tile
    {
        UserControl MainControl();
        Window SettingsWindow();
        int Height();
        int LargeHeight();
        bool Separator();
        string Background();
    }
}
