/*
 * Code-behind for the main window that shows the view model's result list. The constructor lets
 * the header drag the window, filters touch input, keeps a minimum column width and re-raises
 * wheel input on the list. On Loaded it clears rectangle fills in the list's visual tree and
 * measures the ratio of physical pixels to WPF units. UpdateWindow uses that ratio to center the
 * window on the screen, and a window hook runs it again when display or system settings change.
 * The system DPI is read through GDI and only written to the log.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using GallaNia.Base;
using SyraTro.Base;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using SyraTro.ViewModel;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Shapes;
using BorderBrush=System.Windows.Media.Brush;

namespace SyraTro
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int MINWIDTH = 160;   //Min width of listview
        /// <summary>
        /// Index passed to GetDeviceCaps for horizontal pixels per logical inch.
        /// </summary>
        private const int LOGPIXELSX = 88;
        private const int ENUM_CURRENT_SETTINGS = -1;
        private HwndSource hwndSource;
        /// <summary>
        /// Physical screen width divided by WPF screen width. UpdateWindow uses it to turn
        /// pixels into device-independent units.
        /// </summary>
        private double dDpi = 1;     //when less 100 larger 1 and equal 100 equal 1;


        public MainWindow()
        {
            InitializeComponent();
            // The shared view model is created on first access here, and creating it starts the
            // helper program that later fills Items.
            DataContext = MainWindowViewModel.Instance;

            // Dragging from the header moves the whole window. Marking the event handled keeps it
            // from reaching elements below.
            borderHeader.MouseLeftButtonDown += (sender, e) =>
            {
                DragMove();
                e.Handled = true;
            };
            // All three touch events go to one handler. That handler swallows them unless they
            // come from a border with a visible background inside the list view.
            this.AddHandler(TouchDownEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            this.AddHandler(TouchEnterEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            this.AddHandler(TouchMoveEvent, new EventHandler<TouchEventArgs>(MainWindow_TouchDown));
            // handledEventsToo is true, so the width clamp still sees drags that the column header
            // thumbs have already marked handled.
            listView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            // Each preview wheel event is copied into a new MouseWheel event with the list as its
            // source and raised on the list view. The preview event itself is left unhandled.
            listView.PreviewMouseWheel += (sender, e) =>
            {
                var targeted = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                targeted.RoutedEvent = MouseWheelEvent;
                targeted.Source = sender;
                listView.RaiseEvent(targeted);
            };
            SetImageByDPI();

            // The wait cursor stays until the view model's dispatcher callback fills the list and
            // sets the arrow cursor.
            Cursor = Cursors.Wait;
            this.Loaded += (sender, e) =>
            {
                // Runs inside Loaded because the visual tree must exist before its rectangles can
                // be found.
                EnumVisual(listView);
                var defaultDevMode = new App.DEVMODE();
                // ENUM_CURRENT_SETTINGS (-1) asks for the mode now in use, and a null device name
                // means the current display.
                App.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref defaultDevMode);
                // For example, 1920 physical pixels over a 1536-unit screen gives 1.25.
                dDpi = defaultDevMode.dmPelsWidth / SystemParameters.PrimaryScreenWidth * (1d);//When DPI 100% is 1
                UpdateWindow();
            };
        }
        /// <summary>
        /// Change listview width lock
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                // The thumb inside a GridViewColumnHeader template is the column resize gripper,
                // so only drags from such thumbs are checked.
                if (!(e.OriginalSource is Thumb))
                {
                    return;
                }

                var thumb = e.OriginalSource as Thumb;
                if (thumb == null)
                {
                    return;
                }
                var columnHeader = thumb.TemplatedParent as GridViewColumnHeader;
                if (columnHeader == null)
                {
                    return;
                }

                // Checked after every delta, so a column dragged down to 150 snaps back to 160.
                if (columnHeader.Column.ActualWidth < MINWIDTH)
                {
                    columnHeader.Column.Width = MINWIDTH;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        /// <summary>
        /// Change brush to Transparent
        /// </summary>
        /// <param name="visual"></param>
        private void EnumVisual(Visual visual)
        {
            try
            {
                // Depth-first: each child's subtree is visited before the child itself, so every
                // Rectangle at any depth gets a transparent fill.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
                {
                    Visual childVisual = VisualTreeHelper.GetChild(visual, i) as Visual;

                    EnumVisual(childVisual);
                    if (childVisual is Rectangle)
                    {
                        var rect = childVisual as Rectangle;
                        rect.Fill = Brushes.Transparent;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        void MainWindow_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch is swallowed by default. It keeps routing only when the original source is a
            // Border whose background is set and is not the shared Transparent brush, and the
            // event comes through the ListView.
            e.Handled = true;
            if (((e.OriginalSource is Border) && (e.Source is ListView)))
            {
                var border = e.OriginalSource as Border;
                if (!(border.Background == null))
                {
                    if (border.Background != Brushes.Transparent)
                    {
                        e.Handled = false;
                    }
                }
            }
        }

        private void SetImageByDPI()
        {
            var iWidth = 0;
            try
            {
                // Called before GetDeviceCaps so the process reads the real pixels per inch rather
                // than a scaled value.
                SetProcessDPIAware();
                var desktop = GetDC(IntPtr.Zero);
                iWidth = GetDeviceCaps(desktop, LOGPIXELSX);
                ReleaseDC(IntPtr.Zero, desktop);
                // Turns pixels per inch into a percentage: 144 becomes 150, logged as "Current
                // DPI:150%". The value is only logged.
                iWidth = (int)(iWidth / 96f * 100f);
                LogHelper.Write(String.Format("Current DPI:{0}%", iWidth));
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }


        [DllImport("user32", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("user32", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
        internal static extern bool SetProcessDPIAware();

        [DllImport("Gdi32.dll", EntryPoint = "GetDeviceCaps")]

        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook needs the window handle, which exists from OnSourceInitialized on.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }
        /// <summary>
        /// Window resloution change
        /// </summary>
        private void UpdateWindow()
        {
            var defaultDevMode = new App.DEVMODE();
            App.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref defaultDevMode);
            int realResolutionWidth = defaultDevMode.dmPelsWidth;
            int realResolutionHeight = defaultDevMode.dmPelsHeight;
            // Width and Height are in WPF units. Multiplying by dDpi gives pixels that can be
            // compared with the display mode.
            bool isWidth = this.Width * dDpi > realResolutionWidth;
            bool isHeight = this.Height * dDpi > realResolutionHeight;
            // Example: 1920 px, dDpi 1.25 and Width 1000 give 1920 / 1.25 = 1536, then (1536 -
            // 1000) / 2 = 268 units from the left. A window wider than the screen goes to -10
            // instead.
            this.Left = isWidth ? -10 : (realResolutionWidth / dDpi - this.Width) / 2;
            this.Top = isHeight ? -10 : (realResolutionHeight / dDpi - this.Height) / 2;
        }
        /// <summary>
        /// ResoluteniChanged Event
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="winParam"></param>
        /// <param name="ptrParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr ptrParam, ref bool handled)
        {
            // Both messages only re-center the window. Returning zero with handled left false lets
            // WPF process them as well.
            switch (msg)
            {
                case 0x1A:   //WM_SETTINGCHANGE
                case 0x7E:   //WM_DISPLAYCHANGE
                    UpdateWindow();
                    break;
            }
            return IntPtr.Zero;
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
        ///Override close button event
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Both close handlers only call Close. No other cleanup runs here or in OnClosed.
            Close();
        }
        /// <summary>
        /// close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Get System DPI
        /// </summary>
        /// <returns></returns>
        private int GetDeviceDPI()
        {
            // Returns raw pixels per inch (120 at 125%), or 0 when the calls throw.
            SetProcessDPIAware();
            try
            {
                IntPtr desktop = GetDC(IntPtr.Zero);
                return GetDeviceCaps(desktop, LOGPIXELSX);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
                return 0;
            }
        }
    }
}
