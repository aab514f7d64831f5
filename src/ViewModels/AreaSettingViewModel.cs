/*
 * Lets the user drag out a rectangle on a window stretched to cover a screen, then reports it
 * through SetResult. OnLoaded sizes and places the window and records its top-left as _origin.
 * SetupStart captures the mouse and records the start point, and MouseMove resizes the area while
 * _isInSetup holds. SetupEnd releases capture, builds Area and ScreenArea and calls
 * SetResult(true), while Cancel calls SetResult(false). SetResult must be assigned before SetupEnd
 * or Cancel runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CapCap.ViewModels
{
    public partial class AreaSettingViewModel : ObservableObject
    {
        [ObservableProperty] private double areaLeft;
        [ObservableProperty] private double areaTop;
        [ObservableProperty] private double areaWidth;
        [ObservableProperty] private double areaHeight;
        [ObservableProperty] private Rect area;
        public Rect ScreenArea { get; private set; }
        public Action<bool?>? SetResult { get; set; }
        public Func<DpiScale>? GetDpi { get; set; }

        public AreaSettingViewModel() {
            _beginPoint = new Point(AreaLeft, AreaTop);
            Area = new Rect(AreaLeft, AreaTop, AreaWidth, AreaHeight);
        }

        private static Point MouseEventArgsToPoint(MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs.Source is FrameworkElement source)
            {
                return mouseEventArgs.GetPosition(source);
            }
            throw new Exception();
        }

        private bool _isInSetup = false;
        private Point _beginPoint;
        private Point _origin;
        /// <summary>
        /// Normalizes the two corners so width and height stay non-negative whatever the drag
        /// direction, e.g. begin (100,50) and end (40,80) give left 40, top 50, width 60, height
        /// 30.
        /// </summary>
        private void SetSetupArea(Point beginPoint, Point endPoint)
        {
            AreaLeft = Math.Min(beginPoint.X, endPoint.X);
            AreaTop = Math.Min(beginPoint.Y, endPoint.Y);
            AreaWidth = Math.Abs(beginPoint.X - endPoint.X);
            AreaHeight = Math.Abs(beginPoint.Y - endPoint.Y);
        }


        [RelayCommand]
        private void OnLoaded(Window? window)
        {
            var location = window!.LocationToScreen();
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)Math.Round(location.X), (int)Math.Round(location.Y)));
            var screenTopLeft = new Point(location.X - screen.WorkingArea.Width / 2, location.Y - screen.WorkingArea.Height / 2);
            var dpi = VisualTreeHelper.GetDpi(window!);
            window!.LocationFromScreen((int)Math.Round(screenTopLeft.X), (int)Math.Round(screenTopLeft.Y));
            // Converts the screen's pixel bounds to device-independent units, e.g. 1920 pixels at
            // a 1.5 scale gives a width of 1280.
            window!.Width = screen.Bounds.Width / dpi.DpiScaleX;
            window!.Height = screen.Bounds.Height / dpi.DpiScaleY;
            _origin = new Point(window!.Left, window!.Top);
        }

        [RelayCommand]
        private void SetupStart(MouseEventArgs mouseEventArgs)
        {
            if(mouseEventArgs.Source is FrameworkElement source){
                source.CaptureMouse();
                _beginPoint = MouseEventArgsToPoint(mouseEventArgs);
                _isInSetup = true;
                // Passing the same point twice starts the selection as a zero-size rectangle at
                // the press.
                SetSetupArea(_beginPoint, MouseEventArgsToPoint(mouseEventArgs));
            }
        }

        [RelayCommand]
        private void MouseMove(MouseEventArgs mouseEventArgs)
        {
            // Moves without a prior press on a FrameworkElement are ignored.
            if (!_isInSetup) return;
            SetSetupArea(_beginPoint, MouseEventArgsToPoint(mouseEventArgs));
        }

        [RelayCommand]
        private void SetupEnd(MouseEventArgs mouseEventArgs)
        {
            if (!_isInSetup) return;
            if (mouseEventArgs.Source is FrameworkElement source)
            {
                source.ReleaseMouseCapture();
                _isInSetup = false;
                // PointToScreen returns physical pixels, so the width and height are multiplied by
                // the DPI scale to match, e.g. 200 units at 1.5 become 300 pixels.
                var screenPoint = source.PointToScreen(new Point(AreaLeft, AreaTop));
                Area = new Rect(_origin.X + AreaLeft, _origin.Y + AreaTop, AreaWidth, AreaHeight);
                var dpi = VisualTreeHelper.GetDpi(source);
                ScreenArea = new Rect(screenPoint.X, screenPoint.Y, Area.Width * dpi.DpiScaleX, Area.Height * dpi.DpiScaleY);
                SetResult!(true);
            }
            else
            {
                throw new Exception();
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            SetResult!(false);
        }
    }
}
