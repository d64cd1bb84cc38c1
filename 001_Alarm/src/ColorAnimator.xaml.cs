using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Alarm
{
    /// <summary>
    /// Flashes over the tile while the alarm rings; stopped, it is transparent.
    /// </summary>
    public partial class ColorAnimator : UserControl
    {
        public ColorAnimator()
        {
            InitializeComponent();
        }

        public void StartAnimation()
        {
            ((Storyboard)Resources["FlashAnim"]).Begin(this, true);
        }

        public void StopAnimation()
        {
            ((Storyboard)Resources["FlashAnim"]).Stop(this);
        }
    }
}
