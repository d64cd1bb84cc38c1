/*
 * Represents one launcher entry; clicking its button starts the command held in _cmd.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Launcher
{
    /// <summary>
    /// Lógica de interacción para Unit.xaml
    /// </summary>
    public partial class Unit : UserControl
    {

        public string _cmd;

        public Unit()
        {
            InitializeComponent();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure to start, such as a missing target or an unset command, is ignored,
                // so the click does nothing.
                Process p = new Process {StartInfo ={FileName = _cmd}};

                p.Start();
            }
            catch
            {

            }
        }
    }
}
