/*
 * Draws the ring arc into Arc_path and redraws whenever Angle changes or the control is resized,
 * so the geometry always matches the current size and angle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Alarm
{
    /// <summary>
    /// A ring arc from 12 o'clock clockwise through Angle degrees (360 is a full ring).
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(CircularProgressBar),
            new PropertyMetadata(0.0, (d, e) => ((CircularProgressBar)d).Draw()));

        public CircularProgressBar()
        {
            InitializeComponent();
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        private void me_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Draw();
        }

        private void Draw()
        {
            // Half the smaller side less the stroke thickness keeps the centred stroke inside the
            // control; 100 by 80 with a stroke of 10 gives a radius of 35.
            double radius = (Math.Min(ActualWidth, ActualHeight) - Arc_path.StrokeThickness) / 2;
            // A control too small for its stroke shows nothing at all.
            if (radius <= 0)
            {
                Arc_path.Data = null;
                return;
            }
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            // An arc cannot end where it starts, so a full turn is drawn as a circle.
            if (Angle >= 360)
            {
                Arc_path.Data = new EllipseGeometry(center, radius, radius);
                return;
            }
            double radians = Angle * Math.PI / 180;
            // Sine for x and minus cosine for y measure clockwise from the top, so Angle 90 gives
            // radians π/2 and puts the end one radius right of centre, at 3 o'clock.
            Point end = new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
            PathFigure figure = new PathFigure { StartPoint = new Point(center.X, center.Y - radius) };
            // The large-arc flag picks the longer of the two possible arcs once Angle passes 180,
            // so 270 sweeps three quarters of the ring and not one.
            figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, Angle > 180, SweepDirection.Clockwise, true));
            Arc_path.Data = new PathGeometry(new[] { figure });
        }
    }
}
