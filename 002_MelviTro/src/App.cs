/*
 * Lets only one copy of the app run, loads the UI language, then shows MainWindow. A named mutex
 * detects a second launch; that launch brings the running copy's main window to the front and
 * exits. Otherwise, string 101 from a native library names a XAML dictionary, which is merged
 * after the shared resource dictionary. CurrentLanguage and the DEVMODE/EnumDisplaySettings
 * interop are shared with MainWindow, which reads them after OnStartup has set them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using GallaNia.Base;
using MelviTro.Base;

namespace MelviTro
{
  public partial class App : Application
  {
    /// <summary>
    /// Pack-relative dictionary used when the language file is missing or does not load as a
    /// ResourceDictionary.
    /// </summary>
    private const string DefaultLangPath = "LangString\\DefaultLanuage.xaml";
    /// <summary>
    /// Remains "en" when the library cannot be loaded or string 101 is empty. LoadLanguage
    /// overwrites it otherwise.
    /// </summary>
    private static string currentLanguage = "en";
    /// <summary>
    /// Kept for the process lifetime so the named mutex stays owned and later launches see
    /// createdNew as false.
    /// </summary>
    private Mutex mutex;

    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
    public static extern long GetPrivateProfileString(
      string section,
      string key,
      string def,
      StringBuilder retval,
      int size,
      string filePath);

    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
    public static extern IntPtr LoadLibrary(string sLibName);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
    public static extern int FreeLibrary(IntPtr hLib);

    /// <summary>
    /// The Ansi entry point is used; with the 10-character buffer passed by LoadLanguage, at most
    /// nine characters of the language code are copied.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "LoadStringA", CharSet = CharSet.Ansi)]
    public static extern int LoadString(
      IntPtr hLib,
      uint resID,
      StringBuilder buf,
      int bufSize);

    [DllImport("User32.dll", CharSet = CharSet.Auto)]
    internal static extern int SetForegroundWindow(IntPtr hwnd);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern int GetSystemMetrics(int index);

    [DllImport("user32.dll")]
    public static extern bool EnumDisplaySettings(
      string lpszDeviceName,
      int iModeNum,
      ref App.DEVMODE lpDevMode);

    public static string CurrentLanguage
    {
      get
      {
        return App.currentLanguage;
      }
    }

    /// <summary>
    /// Returns the first other process with the same name (case-insensitive) and the same main
    /// module name, or null if there is none. A process whose details cannot be read is logged and
    /// skipped, so one inaccessible process does not stop the search.
    /// </summary>
    public static Process GetExistCurrentProcess()
    {
      try
      {
        Process currentProcess = Process.GetCurrentProcess();
        Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName);
        if (processesByName == null || processesByName.Length == 0)
          return null;
        foreach (Process process in processesByName)
        {
          try
          {
            if (process.ProcessName.ToUpper().Contains(currentProcess.ProcessName.ToUpper()))
            {
              if (process.Id != currentProcess.Id)
              {
                // Reading MainModule can throw for processes this one cannot inspect; the catches
                // below let the loop continue.
                if (process.MainModule.ModuleName.ToUpper() == currentProcess.MainModule.ModuleName.ToUpper())
                  return process;
              }
            }
          }
          catch (AccessViolationException ex)
          {
            LogHelper.WriteException(ex);
          }
          catch (System.ComponentModel.Win32Exception ex)
          {
            LogHelper.WriteException(ex);
          }
          catch (InvalidOperationException ex)
          {
            LogHelper.WriteException(ex);
          }
        }
      }
      catch (NullReferenceException ex)
      {
        LogHelper.WriteException(ex);
      }
      return null;
    }

    /// <summary>
    /// Closing the handle releases the mutex name. This does nothing if CheckMultiInstance never
    /// ran.
    /// </summary>
    public void Dispose()
    {
      if (this.mutex == null)
        return;
      this.mutex.Close();
    }

    private bool CheckMultiInstance()
    {
      bool createdNew;
      // With initiallyOwned true, the first process creates and owns the mutex. Any later process
      // gets createdNew false.
      this.mutex = new Mutex(true, "_MelviTro_Mutex_", out createdNew);
      return createdNew;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      try
      {
        // A second launch exits with code 0 before any language or window work happens.
        if (!this.CheckMultiInstance())
        {
          Process existCurrentProcess = App.GetExistCurrentProcess();
          if (existCurrentProcess != null)
            App.SetForegroundWindow(existCurrentProcess.MainWindowHandle);
          Environment.Exit(0);
        }
        // Must run before MainWindow is built, because its constructor reads CurrentLanguage and
        // looks up brushes through TryFindResource.
        this.LoadLanguage();
        MainWindow mainWindow = new MainWindow();
        mainWindow.Show();
        base.OnStartup(e);
      }
      catch (Exception ex)
      {
        // Any startup failure is logged and the process ends, so no half-built window remains.
        LogHelper.WriteException(ex, "Start Exception!");
        Environment.Exit(0);
      }
    }

    /// <summary>
    /// Builds the file path as the exe folder plus LangString plus the code plus ".xaml". For
    /// example, string 101 "ja-JP" gives &lt;exe dir&gt;\LangString\ja-JP.xaml.
    /// </summary>
    private void LoadLanguage()
    {
      ResourceDictionary resourceDictionary = null;
      IntPtr hLib = App.LoadLibrary("GardavanMUILang.dll");
      // Without the library, no dictionaries are merged at all and the language stays "en".
      if (IntPtr.Zero == hLib)
        return;
      StringBuilder buf = new StringBuilder(10);
      // A zero return means string 101 is absent; nothing is merged, but the library is still
      // freed.
      if (App.LoadString(hLib, 101U, buf, 10) != 0)
      {
        string filePath = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + Path.DirectorySeparatorChar.ToString() + "LangString" + Path.DirectorySeparatorChar.ToString() + buf.ToString() + ".xaml";
        App.currentLanguage = buf.ToString();
        if (File.Exists(filePath))
        {
          using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            resourceDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
        }
        if (resourceDictionary == null)
          resourceDictionary = Application.LoadComponent(new Uri(DefaultLangPath, UriKind.Relative)) as ResourceDictionary;
        // The shared dictionary is added first and the language dictionary last, so a key defined
        // in both resolves to the language one.
        if (this.Resources.MergedDictionaries.Count > 0)
          this.Resources.MergedDictionaries.Clear();
        this.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("Resource\\ResouceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
        this.Resources.MergedDictionaries.Add(resourceDictionary);
      }
      App.FreeLibrary(hLib);
    }

    /// <summary>
    /// Managed mirror of the Win32 display-mode record. Field order and the two 32-character inline
    /// strings must match the native layout, or dmPelsWidth and dmPelsHeight are read from the
    /// wrong offsets.
    /// </summary>
    public struct DEVMODE
    {
      private const int CCHDEVICENAME = 32;
      private const int CCHFORMNAME = 32;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
      public string dmDeviceName;
      public short dmSpecVersion;
      public short dmDriverVersion;
      public short dmSize;
      public short dmDriverExtra;
      public int dmFields;
      public int dmPositionX;
      public int dmPositionY;
      /// <summary>
      /// This enum takes the place of a 32-bit field in the native layout.
      /// </summary>
      public System.Windows.Forms.ScreenOrientation dmDisplayOrientation;
      public int dmDisplayFixedOutput;
      public short dmColor;
      public short dmDuplex;
      public short dmYResolution;
      public short dmTTOption;
      public short dmCollate;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
      public string dmFormName;
      public short dmLogPixels;
      public int dmBitsPerPel;
      public int dmPelsWidth;
      public int dmPelsHeight;
      public int dmDisplayFlags;
      public int dmDisplayFrequency;
      public int dmICMMethod;
      public int dmICMIntent;
      public int dmMediaType;
      public int dmDitherType;
      public int dmReserved1;
      public int dmReserved2;
      public int dmPanningWidth;
      public int dmPanningHeight;
    }
  }
}
