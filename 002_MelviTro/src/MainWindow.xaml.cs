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
    private const string REG_ACTIVE_VALUE_ACCEPT = "2";
    private const string REG_ACTIVE_VALUE_DECLINE = "0";
    private const string REG_ACTIVE_VALUE_REMIND = "1";
    private const int DPI_100_PERCENT = 96;
    private const int DPI_125_PERCENT = 120;
    private const int DPI_150_PERCENT = 144;
    private const int DPI_200_PERCENT = 192;
    private const int DPI_225_PERCENT = 216;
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
      this.AddHandler(ToggleButton.CheckedEvent, (Delegate) new RoutedEventHandler(this.AcceptRadioButton_Checked));
      this.MouseLeftButtonDown += new MouseButtonEventHandler(this.MainWindow_MouseLeftButtonDown);
      this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
      this.borderHeader.TouchDown += (EventHandler<TouchEventArgs>) ((sender, e) => e.Handled = true);
      this.borderHeader.TouchEnter += (EventHandler<TouchEventArgs>) ((sender, e) => e.Handled = true);
      this.borderHeader.TouchMove += (EventHandler<TouchEventArgs>) ((sender, e) => e.Handled = true);
      if (this.DisclaimeViewr.Text.Contains("\\r\\n"))
        this.DisclaimeViewr.Text = this.DisclaimeViewr.Text.Replace("\\r\\n", "\r\n");
      if (App.CurrentLanguage == "ja-JP")
        this.DisclaimeViewr.FontFamily = new FontFamily("Meiryo");
      this.GetDeviceDPI();
      ImageBrush imageBrush;
      switch (this.m_nDpiValueX)
      {
        case 120:
          imageBrush = Application.Current.TryFindResource((object) "icon_title_125") as ImageBrush;
          break;
        case 144:
          imageBrush = Application.Current.TryFindResource((object) "icon_title_150") as ImageBrush;
          break;
        case 192:
          imageBrush = Application.Current.TryFindResource((object) "icon_title_200") as ImageBrush;
          break;
        case 216:
          imageBrush = Application.Current.TryFindResource((object) "icon_title_225") as ImageBrush;
          break;
        default:
          imageBrush = Application.Current.TryFindResource((object) "LeftPanelIcon") as ImageBrush;
          break;
      }
      if (imageBrush != null)
        this.LeftPanelPicture.Background = (Brush) imageBrush;
      this.DataContext = (object) this;
      this.LoadList();
      this.Activate();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      (PresentationSource.FromVisual((Visual) this) as HwndSource).AddHook(new HwndSourceHook(this.WndProc));
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr ptrParam, ref bool handled)
    {
      int num = msg;
      if (num != 26)
      {
        if (num == 126)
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

    private void UpdateWindow()
    {
      App.DEVMODE lpDevMode = new App.DEVMODE();
      App.EnumDisplaySettings((string) null, -1, ref lpDevMode);
      int dmPelsWidth = lpDevMode.dmPelsWidth;
      int dmPelsHeight = lpDevMode.dmPelsHeight;
      this.Left = this.Width * this.dDpi <= (double) dmPelsWidth ? ((double) dmPelsWidth / this.dDpi - this.Width) / 2.0 : -10.0;
      this.Top = this.Height * this.dDpi <= (double) dmPelsHeight ? ((double) dmPelsHeight / this.dDpi - this.Height) / 2.0 : -10.0;
    }

    private void LoadList()
    {
      this.ItemList = new List<ItemModel>();
      for (int index = 1; index < 15; ++index)
        this.ItemList.Add(new ItemModel()
        {
          ItemName = index.ToString(),
          Result = index
        });
      this.RemindDayCombBox.ItemsSource = (System.Collections.IEnumerable) this.ItemList;
      this.RemindDayCombBox.SelectedIndex = 6;
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      this.Topmost = false;
      this.Activate();
      App.DEVMODE lpDevMode = new App.DEVMODE();
      App.EnumDisplaySettings((string) null, -1, ref lpDevMode);
      this.dDpi = (double) lpDevMode.dmPelsWidth / (double) SystemParameters.PrimaryScreenWidth * 1.0;
      this.UpdateWindow();
      if (!this.IsInHouseMudule())
        this.CoolingDiag.Visibility = Visibility.Hidden;
    }

    private void AcceptRadioButton_Checked(object sender, RoutedEventArgs e)
    {
      if (!(e.Source is RadioButton))
        return;
      RadioButton source = e.Source as RadioButton;
      if (source.Name == "RemindRadioButton")
        this.activeValue = "1";
      else if (source.Name == "AcceptRadioButton")
        this.activeValue = "2";
      else if (source.Name == "DeclineRadioButton")
        this.activeValue = "0";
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
        if (this.activeValue == "1")
        {
          this.SendMessageToTPCH("TPCHWMsg", "TPCHWarnMsg", 3075, (int) (this.RemindDayCombBox.SelectedItem as ItemModel).Result, 0);
        }
        else
        {
          if (this.activeValue == "2")
            this.SendMessageToTPCH("TPCHWMsg", "TPCHWarnMsg", 3073, 0, 0);
          if (this.activeValue == "0")
            this.SendMessageToTPCH("TPCHWMsg", "TPCHWarnMsg", 3074, 0, 0);
        }
      }
      catch (Exception ex)
      {
        LogHelper.WriteException(ex);
      }
      string path = this.ProgramFilesPath + "\\\\SOLVIMEX\\\\TPHM\\\\TPCHViewer.exe";
      if (File.Exists(path))
        Process.Start(path);
      this.Close();
    }

    private void ButtonCoolingPerformance_Click(object sender, RoutedEventArgs e)
    {
      string path = this.ProgramFilesPathX86 + "\\\\SOLVIMEX\\\\CoolingChk\\\\TCCMain.exe";
      if (File.Exists(path))
        Process.Start(path);
      this.Close();
    }

    private void ButtonDiagnostic_Click(object sender, RoutedEventArgs e)
    {
      string path = this.ProgramFilesPathX86 + "\\\\SOLVIMEX\\\\PCDiag\\\\GardavanPCDiag.exe";
      if (File.Exists(path))
        Process.Start(path);
    }

    private void ButtonAbout_Click(object sender, RoutedEventArgs e)
    {
      string path = this.ProgramFilesPath + "\\\\SOLVIMEX\\\\TPHM\\\\GallaNia.exe";
      if (File.Exists(path))
        Process.Start(path);
      this.Close();
    }

    private void ButtonHelp_Click(object sender, RoutedEventArgs e)
    {
      string str = this.ProgramFilesPath + "\\\\SOLVIMEX\\\\TPHM\\\\Lang\\\\";
      if (App.CurrentLanguage.Length < 2)
        return;
      string path = str + App.CurrentLanguage.Substring(0, 2) + "\\TPHMHelp.chm";
      if (!File.Exists(path))
        return;
      Process.Start(path);
    }

    private string ToGetResultFromRegistry(string key)
    {
      string str = string.Empty;
      string regByLocalMachineValue1 = RegistryHelper.GetRegByLocalMachineValue("SOFTWARE\\\\SOLVIMEX\\\\TPHM", key);
      str = regByLocalMachineValue1;
      for (int index = 1; index < int.MaxValue; ++index)
      {
        string regByLocalMachineValue2 = RegistryHelper.GetRegByLocalMachineValue("SOFTWARE\\\\SOLVIMEX\\\\TPHM", key + index.ToString());
        if (string.IsNullOrWhiteSpace(regByLocalMachineValue2))
          break;
        str = !string.IsNullOrWhiteSpace(str) ? str + "\r" + regByLocalMachineValue2 : str + regByLocalMachineValue2 + "\r";
      }
      return str;
    }

    private bool IsInHouseMudule()
    {
      using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\\\CurrentControlSet\\\\Enum\\\\ACPI\\\\GARDAVAN6208", RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.ExecuteKey))
        return !(registryKey == (RegistryKey) null);
    }

    private void GetDeviceDPI()
    {
      MainWindow.SetProcessDPIAware();
      try
      {
        IntPtr dc = MainWindow.GetDC(IntPtr.Zero);
        this.m_nDpiValueX = MainWindow.GetDeviceCaps(dc, 88);
        this.m_nDpiValueY = MainWindow.GetDeviceCaps(dc, 90);
        MainWindow.ReleaseDC(IntPtr.Zero, dc);
      }
      catch (Exception ex)
      {
        LogHelper.WriteException(ex);
      }
    }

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

    public void SendMessageToTPCH(string className, string windowName, int Msg, int wParam, int lParam)
    {
      int num = MainWindow.FindWindow(className, windowName);
      if (num == 0)
        throw new Exception("Cold not find the window");
      ((IntPtr) MainWindow.SendMessage(num, Msg, new IntPtr(wParam), new IntPtr(lParam))).ToInt64();
    }
  }
}
