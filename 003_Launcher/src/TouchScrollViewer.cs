using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Launcher.Extensions
{
    /// <summary>
    /// A ScrollViewer that also scrolls while its content is dragged with the mouse or a finger
    /// (touch comes in as mouse events). A press that moves less than the system drag distance
    /// stays a click on the element under it.
    /// </summary>
    public class TouchScrollViewer : ScrollViewer
    {
        private Point _startPoint;
        private double _startOffset;
        private bool _isPressed = false;
        private bool _isDragging = false;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _startPoint = e.GetPosition(this);
            _isPressed = true;
            _isDragging = false;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (!_isPressed || e.LeftButton != MouseButtonState.Pressed) return;
            Point point = e.GetPosition(this);
            if (!_isDragging && !point.IsCloseTo(_startPoint))
            {
                // Taking the capture from the pressed shortcut cancels its click. The drag starts
                // from here, after the pressed shortcut may have scrolled itself into view.
                _isDragging = true;
                CaptureMouse();
                _startPoint = point;
                _startOffset = HorizontalOffset;
            }
            if (_isDragging)
            {
                ScrollToHorizontalOffset(_startOffset - (point.X - _startPoint.X));
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            _isPressed = false;
            if (_isDragging)
            {
                _isDragging = false;
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }
    }
}
