/*
 * A WPF user control with no logic beyond loading its XAML markup.
 */
namespace Weather {
    
    
    /// <summary>
    /// WeeklyWeatherControl
    /// </summary>
    public partial class WeeklyWeatherControl : System.Windows.Controls.UserControl {
        
        public WeeklyWeatherControl() {
            // Builds the elements declared in XAML, so named children exist only after this call.
            InitializeComponent();
        }
    }
}
