// Stand-in for the sidebar program that loads the tiles: it is not the real host, only enough of
// one to create every tile beside it and give each what the tile library expects.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SidebarHost
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            // Tiles keep hidden windows of their own, so closing the sidebar ends the program.
            application.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // SettingsManager walks this layout: ScrollViewer, Grid, StackPanel, tile controls.
            StackPanel tiles = new StackPanel();
            Grid grid = new Grid();
            grid.Children.Add(tiles);
            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            scrollViewer.Content = grid;

            Window window = new Window();
            window.Title = "Sidebar " + VersionLib.Version.GetVersion;
            window.Width = 264;
            window.Height = SystemParameters.WorkArea.Height;
            window.Background = new SolidColorBrush(Color.FromRgb(0x1B, 0x1B, 0x1B));
            window.Content = scrollViewer;

            // Two tiles share the class name Pictures.Tile, so tiles are looked up per assembly.
            string folder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (string file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
            {
                Assembly assembly = Assembly.LoadFrom(file);
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsClass && !type.IsAbstract && typeof(MetroSidebarTile.Tile).IsAssignableFrom(type))
                    {
                        tiles.Children.Add(CreateTileControl((MetroSidebarTile.Tile)Activator.CreateInstance(type), assembly));
                    }
                }
            }

            application.Run(window);
        }

        private static UserControl CreateTileControl(MetroSidebarTile.Tile tile, Assembly assembly)
        {
            string id = assembly.GetName().Name;
            string path = System.IO.Path.GetDirectoryName(assembly.Location);

            Rectangle background = new Rectangle();
            background.Fill = (Brush)new BrushConverter().ConvertFromString(tile.Background());
            background.Tag = tile.Background();

            UserControl mainControl = tile.MainControl();
            UserControl tileControl = new UserControl();
            tileControl.Height = tile.Height();

            // SettingsManager.ID reads the tile's data from this Tag.
            object[] data = new object[] { id, mainControl, path, background, tileControl };
            ContentPresenter presenter = new ContentPresenter();
            presenter.Content = mainControl;
            presenter.Tag = data;

            Grid grid = new Grid();
            grid.Children.Add(background);
            grid.Children.Add(presenter);
            if (tile.Separator())
            {
                Rectangle line = new Rectangle();
                line.Height = 1;
                line.VerticalAlignment = VerticalAlignment.Bottom;
                line.Fill = new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF));
                grid.Children.Add(line);
            }
            tileControl.Content = grid;

            ContextMenu menu = new ContextMenu();
            if (tile.SettingsWindow() != null)
            {
                MenuItem settings = new MenuItem();
                settings.Header = "Settings";
                settings.Click += (sender, e) =>
                {
                    Window settingsWindow = tile.SettingsWindow();
                    settingsWindow.Tag = data;
                    settingsWindow.Show();
                };
                menu.Items.Add(settings);
            }
            if (tile.LargeHeight() != tile.Height())
            {
                MenuItem size = new MenuItem();
                size.Header = "Large/Small";
                size.Click += (sender, e) =>
                {
                    double height = tileControl.ActualHeight < tile.LargeHeight() ? tile.LargeHeight() : tile.Height();
                    // A zero-length animation, as SettingsManager.Height uses, so a held height
                    // animation of the tile's own does not mask the new height.
                    tileControl.BeginAnimation(UserControl.HeightProperty, new DoubleAnimation(tileControl.ActualHeight, height, new Duration(TimeSpan.Zero)));
                };
                menu.Items.Add(size);
            }
            if (menu.Items.Count > 0) tileControl.ContextMenu = menu;

            return tileControl;
        }
    }
}
