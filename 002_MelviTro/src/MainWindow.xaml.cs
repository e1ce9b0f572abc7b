/*
 * Dialog where the user chooses accept, decline or remind, plus a day count from 1 to 14. OK sends
 * a matching custom message to another window, found by class and title, then starts a viewer and
 * closes. The constructor picks a DPI-specific title icon and fills the combo box. A window hook
 * and Loaded recenter the window, using the DEVMODE pixel size scaled by dDpi. Other buttons start
 * companion executables under Program Files, and closing the window ends the process.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using GallaNia.Base;
using MelviTro.Base;

namespace MelviTro
{
  public partial class MainWindow : Window
  {
    private const string REGISTRYPath = "SOFTWARE\\\\SOLVIMEX\\\\TPHM";
    private const string TPHMViewerPath = "\\\\SOLVIMEX\\\\TPHM\\\\TPCHViewer.exe";
    private const string CoolingPerformancePath = "\\\\SOLVIMEX\\\\CoolingChk\\\\TCCMain.exe";
    private const string DiagnosticPath = "\\\\SOLVIMEX\\\\PCDiag\\\\GardavanPCDiag.exe";
    private const string AboutPath = "\\\\SOLVIMEX\\\\TPHM\\\\GallaNia.exe";
    private const string HelpPath = "\\\\SOLVIMEX\\\\TPHM\\\\Lang\\\\";
    private const string HelpFileName = "TPHMHelp.chm";
    private const string InhouseRegPath = "SYSTEM\\\\CurrentControlSet\\\\Enum\\\\ACPI\\\\GARDAVAN6208";
    private const string ODMRegPath = "SYSTEM\\\\CurrentControlSet\\\\Enum\\\\ACPI\\\\GARDAVAN1900";
    private const string TPCHClassName = "TPCHWMsg";
    private const string TPCHWindowName = "TPCHWarnMsg";
    private const string JpFontfmaily = "Meiryo";
    /// <summary>
    /// activeValue takes one of these three codes; its initial "-1" matches none, so OK sends no
    /// message until a radio button is chosen.
    /// </summary>
    private const string REG_ACTIVE_VALUE_ACCEPT = "2";
    private const string REG_ACTIVE_VALUE_DECLINE = "0";
    private const string REG_ACTIVE_VALUE_REMIND = "1";
    /// <summary>
    /// Compared with the LOGPIXELSX value from GetDeviceCaps to choose the title icon; 96 has no
    /// case of its own and uses the default icon.
    /// </summary>
    private const int DPI_100_PERCENT = 96;
    private const int DPI_125_PERCENT = 120;
    private const int DPI_150_PERCENT = 144;
    private const int DPI_200_PERCENT = 192;
    private const int DPI_225_PERCENT = 216;
    /// <summary>
    /// Message IDs sent to the other window; only MSG_ACTIVE_REMIND carries data, namely the day
    /// count in wParam.
    /// </summary>
    private const int MSG_CUSTOM = 3072;
    private const int MSG_ACTIVE_ACCEPT = 3073;
    private const int MSG_ACTIVE_DECLINE = 3074;
    private const int MSG_ACTIVE_REMIND = 3075;
    private const int ENUM_CURRENT_SETTINGS = -1;
    private const int LOGPIXELSX = 88;
    private const int LOGPIXELSY = 90;
    private HwndSource hwndSource;
    private string ProgramFilesPathX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
    private string ProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
    /// <summary>
    /// Physical pixels per WPF unit, set in Loaded. For example, a mode width of 1920 with
    /// PrimaryScreenWidth 1536 gives 1.25.
    /// </summary>
    private double dDpi = 1.0;
    private string activeValue = "-1";
    private int m_nDpiValueX;
    private int m_nDpiValueY;
    private List<ItemModel> ItemList;

    [DllImport("user32", EntryPoint = "GetDC")]
    private static extern IntPtr GetDC(IntPtr ptr);

    [DllImport("user32", EntryPoint = "ReleaseDC")]
    public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr ptr);

    [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
    internal static extern bool SetProcessDPIAware();

    [DllImport("gdi32.dll", EntryPoint = "CreateDC")]
    public static extern IntPtr CreateDC(
      string lpszDriver,
      string lpszDevice,
      string lpszOutput,
      long lpinitData);

    [DllImport("Gdi32.dll", EntryPoint = "GetDeviceCaps")]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(int hwnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    private static extern int FindWindow(string lpClassName, string lpWindowName);

    public MainWindow()
    {
      this.InitializeComponent();
      this.Topmost = true;
      // One handler receives Checked events routed from any toggle in the window;
      // AcceptRadioButton_Checked filters them by source.
      this.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(this.AcceptRadioButton_Checked));
      this.MouseLeftButtonDown += new MouseButtonEventHandler(this.MainWindow_MouseLeftButtonDown);
      this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
      // Marks touch events on the header as handled so they stop bubbling past it.
      this.borderHeader.TouchDown += (sender, e) => e.Handled = true;
      this.borderHeader.TouchEnter += (sender, e) => e.Handled = true;
      this.borderHeader.TouchMove += (sender, e) => e.Handled = true;
      // The text resource holds a literal backslash-r-backslash-n sequence; it is turned into real
      // line breaks here.
      if (this.DisclaimeViewr.Text.Contains("\\r\\n"))
        this.DisclaimeViewr.Text = this.DisclaimeViewr.Text.Replace("\\r\\n", "\r\n");
      if (App.CurrentLanguage == "ja-JP")
        this.DisclaimeViewr.FontFamily = new FontFamily(JpFontfmaily);
      // Must run before the switch, which reads m_nDpiValueX; any unmatched value, including 0
      // after a failure, falls to the default icon.
      this.GetDeviceDPI();
      ImageBrush imageBrush;
      switch (this.m_nDpiValueX)
      {
        case DPI_125_PERCENT:
          imageBrush = Application.Current.TryFindResource("icon_title_125") as ImageBrush;
          break;
        case DPI_150_PERCENT:
          imageBrush = Application.Current.TryFindResource("icon_title_150") as ImageBrush;
          break;
        case DPI_200_PERCENT:
          imageBrush = Application.Current.TryFindResource("icon_title_200") as ImageBrush;
          break;
        case DPI_225_PERCENT:
          imageBrush = Application.Current.TryFindResource("icon_title_225") as ImageBrush;
          break;
        default:
          imageBrush = Application.Current.TryFindResource("LeftPanelIcon") as ImageBrush;
          break;
      }
      if (imageBrush != null)
        this.LeftPanelPicture.Background = imageBrush;
      this.DataContext = this;
      this.LoadList();
      this.Activate();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      (PresentationSource.FromVisual(this) as HwndSource).AddHook(new HwndSourceHook(this.WndProc));
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr ptrParam, ref bool handled)
    {
      // Message 26 only recenters. Message 126 raises MaxWidth and Width by one and lowers them
      // again, leaving the size unchanged, before recentering. handled is never set, so default
      // processing still runs.
      if (msg != 26)
      {
        if (msg == 126)
        {
          this.MaxWidth += 1.0;
          this.Width += 1.0;
          this.MaxWidth -= 1.0;
          this.Width -= 1.0;
          this.UpdateWindow();
        }
      }
      else
        this.UpdateWindow();
      return IntPtr.Zero;
    }

    /// <summary>
    /// Centers the window in WPF units on the current display mode. For example, width 1920, dDpi
    /// 1.25 and Width 800: 1000 ≤ 1920, so Left = (1536 − 800) / 2 = 368. A window wider or taller
    /// than the screen is pinned at −10 on that axis.
    /// </summary>
    private void UpdateWindow()
    {
      App.DEVMODE lpDevMode = new App.DEVMODE();
      App.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref lpDevMode);
      int dmPelsWidth = lpDevMode.dmPelsWidth;
      int dmPelsHeight = lpDevMode.dmPelsHeight;
      this.Left = this.Width * this.dDpi <= dmPelsWidth ? (dmPelsWidth / this.dDpi - this.Width) / 2.0 : -10.0;
      this.Top = this.Height * this.dDpi <= dmPelsHeight ? (dmPelsHeight / this.dDpi - this.Height) / 2.0 : -10.0;
    }

    private void LoadList()
    {
      this.ItemList = new List<ItemModel>();
      // Adds entries 1 through 14; index 6 selects "7" as the default.
      for (int index = 1; index < 15; ++index)
        this.ItemList.Add(new ItemModel()
        {
          ItemName = index.ToString(),
          Result = index
        });
      this.RemindDayCombBox.ItemsSource = this.ItemList;
      this.RemindDayCombBox.SelectedIndex = 6;
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // The Topmost set in the constructor is cleared here, so the window is on top only at
      // launch.
      this.Topmost = false;
      this.Activate();
      App.DEVMODE lpDevMode = new App.DEVMODE();
      App.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref lpDevMode);
      // Must be set before UpdateWindow, which divides by it.
      this.dDpi = lpDevMode.dmPelsWidth / SystemParameters.PrimaryScreenWidth * 1.0;
      this.UpdateWindow();
      // The cooling button is shown only when the registry key exists.
      if (!this.IsInHouseMudule())
        this.CoolingDiag.Visibility = Visibility.Hidden;
    }

    private void AcceptRadioButton_Checked(object sender, RoutedEventArgs e)
    {
      // Checked events from toggles that are not radio buttons are ignored. An unknown radio name
      // leaves activeValue unchanged but still enables OK.
      if (!(e.Source is RadioButton))
        return;
      RadioButton source = e.Source as RadioButton;
      if (source.Name == "RemindRadioButton")
        this.activeValue = REG_ACTIVE_VALUE_REMIND;
      else if (source.Name == "AcceptRadioButton")
        this.activeValue = REG_ACTIVE_VALUE_ACCEPT;
      else if (source.Name == "DeclineRadioButton")
        this.activeValue = REG_ACTIVE_VALUE_DECLINE;
      this.Button_OK.IsEnabled = true;
    }

    private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      this.DragMove();
      if (this.WindowState != WindowState.Maximized)
        return;
      this.WindowState = WindowState.Normal;
    }

    private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
    {
      this.WindowState = WindowState.Minimized;
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Ends the whole process even if other windows or threads remain.
      Environment.Exit(0);
    }

    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (this.activeValue == REG_ACTIVE_VALUE_REMIND)
        {
          // The combo box's Result (1 to 14) travels as wParam.
          this.SendMessageToTPCH(TPCHClassName, TPCHWindowName, MSG_ACTIVE_REMIND, (this.RemindDayCombBox.SelectedItem as ItemModel).Result, 0);
        }
        else
        {
          if (this.activeValue == REG_ACTIVE_VALUE_ACCEPT)
            this.SendMessageToTPCH(TPCHClassName, TPCHWindowName, MSG_ACTIVE_ACCEPT, 0, 0);
          if (this.activeValue == REG_ACTIVE_VALUE_DECLINE)
            this.SendMessageToTPCH(TPCHClassName, TPCHWindowName, MSG_ACTIVE_DECLINE, 0, 0);
        }
      }
      catch (Exception ex)
      {
        // A missing target window throws in SendMessageToTPCH and lands here. The viewer still
        // starts and the dialog still closes.
        LogHelper.WriteException(ex);
      }
      // Viewer and About resolve under ProgramFiles, while the cooling and diagnostic tools
      // resolve under ProgramFilesX86.
      string path = this.ProgramFilesPath + TPHMViewerPath;
      if (File.Exists(path))
        Process.Start(path);
      this.Close();
    }

    private void ButtonCoolingPerformance_Click(object sender, RoutedEventArgs e)
    {
      string path = this.ProgramFilesPathX86 + CoolingPerformancePath;
      if (File.Exists(path))
        Process.Start(path);
      this.Close();
    }

    /// <summary>
    /// Unlike the other launch buttons, this one leaves the dialog open.
    /// </summary>
    private void ButtonDiagnostic_Click(object sender, RoutedEventArgs e)
    {
      string path = this.ProgramFilesPathX86 + DiagnosticPath;
      if (File.Exists(path))
        Process.Start(path);
    }

    private void ButtonAbout_Click(object sender, RoutedEventArgs e)
    {
      string path = this.ProgramFilesPath + AboutPath;
      if (File.Exists(path))
        Process.Start(path);
      this.Close();
    }

    private void ButtonHelp_Click(object sender, RoutedEventArgs e)
    {
      string helpPath = this.ProgramFilesPath + HelpPath;
      // The first two letters of the language choose the help folder; for example, "ja-JP" gives
      // Lang\ja\ followed by the help file name.
      if (App.CurrentLanguage.Length < 2)
        return;
      string path = helpPath + App.CurrentLanguage.Substring(0, 2) + "\\" + HelpFileName;
      if (!File.Exists(path))
        return;
      Process.Start(path);
    }

    /// <summary>
    /// Reads the base value, then key1, key2 and so on until a value is blank, joining them with
    /// "\r". For example, "x", then "y", then blank gives "x\ry". When the base is blank, the first
    /// continuation gets a trailing "\r" instead.
    /// </summary>
    private string ToGetResultFromRegistry(string key)
    {
      string result = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPath, key);
      for (int index = 1; index < int.MaxValue; ++index)
      {
        string value = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPath, key + index.ToString());
        if (string.IsNullOrWhiteSpace(value))
          break;
        result = !string.IsNullOrWhiteSpace(result) ? result + "\r" + value : result + value + "\r";
      }
      return result;
    }

    /// <summary>
    /// Checks only that the key exists; OpenSubKey returns null when it is absent.
    /// </summary>
    private bool IsInHouseMudule()
    {
      using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(InhouseRegPath, RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.ExecuteKey))
        return !(registryKey == null);
    }

    private void GetDeviceDPI()
    {
      // Makes GetDeviceCaps report the real display DPI instead of a scaled value.
      MainWindow.SetProcessDPIAware();
      try
      {
        IntPtr dc = MainWindow.GetDC(IntPtr.Zero);
        this.m_nDpiValueX = MainWindow.GetDeviceCaps(dc, LOGPIXELSX);
        this.m_nDpiValueY = MainWindow.GetDeviceCaps(dc, LOGPIXELSY);
        MainWindow.ReleaseDC(IntPtr.Zero, dc);
      }
      catch (Exception ex)
      {
        LogHelper.WriteException(ex);
      }
    }

    /// <summary>
    /// When several monitor instances exist, the last one enumerated sets both fields.
    /// </summary>
    private void GetSystemDPI()
    {
      using (ManagementClass managementClass = new ManagementClass("Win32_DesktopMonitor"))
      {
        using (ManagementObjectCollection instances = managementClass.GetInstances())
        {
          foreach (ManagementObject managementObject in instances)
          {
            this.m_nDpiValueX = int.Parse(managementObject.Properties["PixelsPerXLogicalInch"].Value.ToString());
            this.m_nDpiValueY = int.Parse(managementObject.Properties["PixelsPerYLogicalInch"].Value.ToString());
          }
        }
      }
    }

    /// <summary>
    /// Throws when no window matches. SendMessage waits until the target window has processed the
    /// message.
    /// </summary>
    public void SendMessageToTPCH(string className, string windowName, int Msg, int wParam, int lParam)
    {
      int hwnd = MainWindow.FindWindow(className, windowName);
      if (hwnd == 0)
        throw new Exception("Cold not find the window");
      MainWindow.SendMessage(hwnd, Msg, new IntPtr(wParam), new IntPtr(lParam));
    }
  }
}
