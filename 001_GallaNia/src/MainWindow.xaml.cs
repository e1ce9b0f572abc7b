/*
 * Runs a borderless WPF disclaimer window that can be dragged by the mouse. It shows the accept
 * date and version read from HKEY_LOCAL_MACHINE and tracks which radio button is checked. Its
 * buttons start other executables under Program Files, and any close exits the whole process. The
 * constructor reads the system DPI through GDI to choose a title icon resource key. Loaded then
 * works out dDpi, the ratio of physical primary-screen width to WPF screen width. UpdateWindow
 * uses dDpi to center the window. A WndProc hook runs UpdateWindow again on setting and display
 * changes. Until Loaded runs, dDpi keeps its starting value of 1.
 */
#region using

using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GallaNia.Base;
using System.Runtime.InteropServices;
using System.Windows.Interop;

#endregion

namespace GallaNia
{
    /// <summary>
    /// MainWindow class.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region constant

        #region private
        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE where ActiveDate and CurrentVersion are read.
        /// </summary>
        private const string REGISTRYPath = @"SOFTWARE\\SOLVIMEX\\TPHM";
        /// <summary>
        /// The launch paths are appended directly to a Program Files folder path. Each one
        /// therefore begins with a separator.
        /// </summary>
        private const string TPHMViewerPath = @"\\SOLVIMEX\\TPHM\\TPCHViewer.exe";
        private const string CoolingPerformancePath = @"\\SOLVIMEX\\CoolingChk\\TCCMain.exe";
        private const string DiagnosticPath = @"\\SOLVIMEX\\PCDiag\\LorveRen.exe";
        private const string AboutPath = @"\\SOLVIMEX\\TPHM\\GallaNia.exe";
        /// <summary>
        /// Registry codes for the three disclaimer choices. AcceptRadioButton_Checked maps each
        /// radio button to one of these codes.
        /// </summary>
        private const string REG_ACTIVE_VALUE_ACCEPT = "2";
        private const string REG_ACTIVE_VALUE_DECLINE = "0";
        private const string REG_ACTIVE_VALUE_REMIND = "1";

        /// <summary>
        /// Values as reported by GetDeviceCaps for each scaling level; 96 is the baseline for 100%.
        /// </summary>
        private const int DPI_100_PERCENT = 96;
        private const int DPI_125_PERCENT = 120;
        private const int DPI_150_PERCENT = 144;
        private const int DPI_200_PERCENT = 192;
        private const int DPI_225_PERCENT = 216;
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        private string ProgramFilesPathX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        private string ProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        /// <summary>
        /// Ratio of physical pixels to WPF units. It stays 1 until MainWindow_Loaded measures the
        /// primary screen.
        /// </summary>
        private double dDpi = 1;
        #endregion

        #endregion

        #region variable

        #region private

        /// <summary>
        /// Holds Decline until a radio button's Checked event changes it.
        /// </summary>
        private string activeValue = REG_ACTIVE_VALUE_DECLINE;
        // DPI記録
        private int m_nDpiValueX = 0;
        /// <summary>
        /// Filled by GetDeviceDPI, or by GetSystemDPI. They stay 0 if the GDI call fails.
        /// </summary>
        private int m_nDpiValueY = 0;

        // DPI取得
        #region import

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public extern static IntPtr ReleaseDC(IntPtr hWnd, IntPtr ptr);
        /// <summary>
        /// Marks the process as DPI-aware so GetDeviceCaps reports the real system DPI rather than
        /// a virtualized 96.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool SetProcessDPIAware();

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDC(
             string lpszDriver,
             string lpszDevice,
             string lpszOutput,
             long lpinitData);

        /// <summary>
        /// Used with LOGPIXELSX or LOGPIXELSY to read the logical pixels per inch of a device
        /// context.
        /// </summary>
        [DllImportAttribute("Gdi32.dll")]
        public static extern int GetDeviceCaps(
            IntPtr hdc, // handle to DC
            int nIndex // index of capability
            );
        #endregion
        #endregion

        #endregion

        #region method

        #region public

        /// <summary>
        /// MainWindow.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // One window-level handler receives the Checked event as it bubbles up from every
            // toggle button. The handler itself filters out anything that is not a RadioButton.
            this.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(this.AcceptRadioButton_Checked));

            // A left press anywhere in the window that reaches this handler starts a drag.
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(MainWindow_MouseLeftButtonDown);

            Loaded += MainWindow_Loaded;

            // Marking header touch events as handled stops them from routing further up to the
            // window.
            this.borderHeader.TouchDown += (sender, e) =>
            {
                e.Handled = true;
            };

            this.borderHeader.TouchEnter += (sender, e) =>
            {
                e.Handled = true;
            };

            this.borderHeader.TouchMove += (sender, e) =>
            {
                e.Handled = true;
            };

            // The XAML text holds the four literal characters backslash, r, backslash, n. This
            // turns each such sequence into a real line break.
            this.DisclaimeViewr.Text = this.DisclaimeViewr.Text.Replace(@"\r\n", "\r\n");

            //承諾日
            {
                // If the value is missing, the label gets only two trailing spaces.
                string sActiveDate = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPath, "ActiveDate");
                this.DisclaimeAcceptDate.Text += "  " + sActiveDate;
            }

            //バージョン
            {
                string sVersion = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPath, "CurrentVersion");
                this.DisclaimeVersion.Text += "  " + sVersion;//バージョン
            }

            // Must run before the switch, which reads m_nDpiValueX.
            GetDeviceDPI();

            object DotRatioIcon = null;
            // Example: a reading of 144 selects "icon_title_150". Any reading not listed, such as
            // 168 or a failed 0, falls to the default icon.
            switch (m_nDpiValueX)
            {
                // 125%
                case DPI_125_PERCENT:
                    DotRatioIcon = "icon_title_125";//120%
                    break;
                // 150%
                case DPI_150_PERCENT:
                    DotRatioIcon = "icon_title_150";//144%
                    break;
                // 200%
                case DPI_200_PERCENT:
                    DotRatioIcon = "icon_title_200";//192%
                    break;
                // 225%
                case DPI_225_PERCENT:
                    DotRatioIcon = "icon_title_225";//216%
                    break;
                // 100%
                default:
                    DotRatioIcon = "LeftPanelIcon";//100%
                    break;
            }

            Application.Current.TryFindResource(DotRatioIcon);
        }

        /// <summary>
        /// MainWindow_Loaded.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DisclaimeCopyright.ActualHeight > this.DisclaimeTitle.ActualHeight)
            {
                this.contentScrollViewer.Height -= (this.DisclaimeCopyright.ActualHeight - this.DisclaimeTitle.ActualHeight);
            }

            //プライマリモニタ
            {
                // The scale is physical width over WPF screen width. For example, 1920 / 1536 =
                // 1.25.
                App.DEVMODE devmode = new App.DEVMODE();
                // A null device name with ENUM_CURRENT_SETTINGS returns the current mode of the
                // display the window's device context uses, including its physical pixel width.
                App.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref devmode);
                //スケーリング値
                dDpi = ((devmode.dmPelsWidth / SystemParameters.PrimaryScreenWidth) * 1D);
            }

            // First centering, done only once dDpi reflects the real scaling.
            UpdateWindow();
        }

        /// <summary>
        /// OnSourceInitialized.
        /// </summary>
        /// <seealso cref="Window.OnSourceInitialized"/>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The HwndSource exists only once the window handle has been created, so the hook is
            // attached here rather than in the constructor.
            HwndSource HwndSource = PresentationSource.FromVisual(this) as HwndSource;

            // WndProcのフック
            HwndSource.AddHook(WndProc);
        }

        /// <summary>
        /// WndProc.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr ptrParam, ref bool handled)
        {
            switch (msg)
            {
                case 26: // WM_SETTINGCHANGE
                    // A system setting has changed, which may include scaling, so the window is
                    // centered again.
                    UpdateWindow();
                    break;
                case 126: // WM_DISPLAYCHANGE
                    // MaxWidth is raised before Width so the wider width is not capped. Both then
                    // return to their starting values before the window is centered again.
                    base.MaxWidth += 1;
                    base.Width += 1;
                    base.MaxWidth -= 1;
                    base.Width -= 1;
                    UpdateWindow();
                    break;
            }

            // handled is left false, so WPF still does its own processing of both messages.
            return IntPtr.Zero;
        }

        /// <summary>
        /// UpdateWindow.
        /// </summary>
        private void UpdateWindow()
        {
            App.DEVMODE devmode = new App.DEVMODE();
            App.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref devmode);
            // These are the physical pixel sizes of the primary display's current mode.
            int pm_PrimaryWidth = devmode.dmPelsWidth;
            int pm_PrimaryHeight = devmode.dmPelsHeight;

            // Window size in WPF units times dDpi gives physical pixels. Example: Width 800 with
            // dDpi 1.25 is 1000 px, which fits in 1920. Left is then (1920 / 1.25 - 800) / 2 =
            // 368. A window too large for the screen is pinned at 0 instead.
            bool isSizeWidth = (this.Width * dDpi > pm_PrimaryWidth);
            bool isSizeHeight = (this.Height * dDpi > pm_PrimaryHeight);

            base.Left = isSizeWidth ? 0 : (pm_PrimaryWidth / dDpi - base.Width) / 2;
            base.Top = isSizeHeight ? 0 : (pm_PrimaryHeight / dDpi - base.Height) / 2;
        }

        /// <summary>
        /// AcceptRadioButton_Checked.
        /// </summary>
        private void AcceptRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked also bubbles from check boxes and other toggle buttons. Those are ignored
            // here.
            if (!(e.Source is System.Windows.Controls.RadioButton))
            {
                return;
            }

            System.Windows.Controls.RadioButton rb = e.Source as System.Windows.Controls.RadioButton;
            // Buttons are matched by their XAML name. A RadioButton with any other name leaves
            // activeValue unchanged.
            if (rb.Name == "RemindRadioButton")
            {
                this.activeValue = REG_ACTIVE_VALUE_REMIND;
            }
            else if (rb.Name == "AcceptRadioButton")
            {
                this.activeValue = REG_ACTIVE_VALUE_ACCEPT;
            }
            else if (rb.Name == "DeclineRadioButton")
            {
                this.activeValue = REG_ACTIVE_VALUE_DECLINE;
            }
        }

        /// <summary>
        /// MainWindow_MouseLeftButtonDown.
        /// </summary>
        private void MainWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove returns only after the button is released. A window that is still maximized
            // after that is then restored to normal.
            this.DragMove();

            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// ButtonMinimize_Click.
        /// </summary>
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// OnClosed.
        /// </summary>
        /// <seealso cref="Window.OnClosed"/>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Ends the whole process with exit code 0. This happens whichever button or path
            // closed the window.
            Environment.Exit(0);
        }

        /// <summary>
        /// ButtonClose_Click.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ButtonOK_Click.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ButtonCoolingPerformance_Click.
        /// </summary>
        private void ButtonCoolingPerformance_Click(object sender, RoutedEventArgs e)
        {
            // Starts the tool only if the file exists; the window closes either way, which also
            // exits the process.
            string CoolingPerformanceWPFPath = ProgramFilesPathX86 + CoolingPerformancePath;
            if (File.Exists(CoolingPerformanceWPFPath))
            {
                System.Diagnostics.Process.Start(CoolingPerformanceWPFPath);
            }
            this.Close();
        }

        /// <summary>
        /// ButtonDiagnostic_Click.
        /// </summary>
        private void ButtonDiagnostic_Click(object sender, RoutedEventArgs e)
        {
            string DiagnosticWPFPath = ProgramFilesPathX86 + DiagnosticPath;
            if (File.Exists(DiagnosticWPFPath))
            {
                System.Diagnostics.Process.Start(DiagnosticWPFPath);
            }

            this.Close();
        }

        /// <summary>
        /// ButtonAbout_Click.
        /// </summary>
        private void ButtonAbout_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other two launchers, this path is built on the ProgramFiles folder, not
            // ProgramFilesX86.
            string AboutWPFPath = ProgramFilesPath + AboutPath;
            if (File.Exists(AboutWPFPath))
            {
                System.Diagnostics.Process.Start(AboutWPFPath);
            }

            this.Close();
        }

        #endregion

        #region private

        /// <summary>
        /// ToGetResultFromRegistry.
        /// </summary>
        private string ToGetResultFromRegistry(string key)
        {
            string result = string.Empty;

            // Reads the base value first, then numbered values key1, key2 and so on, until a value
            // is missing or blank. Example: X, A and B give "X\rA\rB". When the base value is
            // blank, the first piece gets a trailing "\r" instead of a leading one.
            result = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPath, key);

            for (int index = 1; index < Int32.MaxValue; index++)
            {
                string tmp = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPath, key + index.ToString());
                if (string.IsNullOrWhiteSpace(tmp))
                {
                    break;
                }

                if (string.IsNullOrWhiteSpace(result))
                {
                    result += tmp + "\r";
                }
                else
                {
                    result += "\r" + tmp;
                }
            }

            return result;
        }

        /// <summary>
        /// GetDeviceDPI.
        /// </summary>
        private void GetDeviceDPI()
        {
            // Has to come before GetDC so the DPI read below is not virtualized.
            SetProcessDPIAware();
            try
            {
                // デバイスコンテキストを取得
                IntPtr hdc = GetDC(IntPtr.Zero);

                // dpi値をキャプチャー
                m_nDpiValueX = GetDeviceCaps(hdc, LOGPIXELSX);
                m_nDpiValueY = GetDeviceCaps(hdc, LOGPIXELSY);
                // Releases the screen device context taken by GetDC(IntPtr.Zero), using the same
                // null window handle.
                ReleaseDC(IntPtr.Zero, hdc);
            }
            catch (Exception ex)
            {
                // After a failure both DPI fields keep their previous values, which start at 0.
                // The constructor then selects the default icon.
                LogHelper.WriteException(ex);
            }
        }

        /// <summary>
        /// GetSystemDPI.
        /// </summary>
        private void GetSystemDPI()
        {
            using (var mc = new System.Management.ManagementClass("Win32_DesktopMonitor"))
            {
                using (var moc = mc.GetInstances())
                {
                    foreach (System.Management.ManagementObject mic in moc)
                    {
                        // Each monitor overwrites the fields in turn, so the last instance WMI
                        // returns decides the values.
                        m_nDpiValueX = int.Parse(mic.Properties["PixelsPerXLogicalInch"].Value.ToString());
                        m_nDpiValueY = int.Parse(mic.Properties["PixelsPerYLogicalInch"].Value.ToString());
                    }
                }
            }
        }

        #endregion
        #endregion
    }
}
