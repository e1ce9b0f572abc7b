/*
 * Runs the WPF application as a single instance and loads its language resources before the main
 * window appears. OnStartup first tries to create a named mutex; if another process already made
 * it, GetExistCurrentProcess finds a process with the same name and main module, that process's
 * window is brought forward, and this process exits. Otherwise LoadLanguage reads a language code
 * from a string resource in a native library. It then merges a shared dictionary and that
 * language's XAML dictionary into the application resources, and MainWindow is shown. The file
 * also declares P/Invoke signatures for INI reading, screen metrics and display settings.
 */
using System;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using GallaNia.Base;

using Timer = System.Timers.Timer;
using System.Windows.Controls;
using System.Windows.Forms;


namespace GallaNia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Win32 INI reader: copies the value of key in section of the file at filePath into
        /// retval, up to size characters, or def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        public static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retval, int size, string filePath);

        /// <summary>
        /// Returns IntPtr.Zero when the library cannot be loaded, which LoadLanguage checks before
        /// using the handle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string sLibName);

        [DllImport("kernel32.dll")]
        public static extern int FreeLibrary(IntPtr hLib);

        /// <summary>
        /// Bound to the ANSI entry point; returns the number of characters copied, or 0 when the
        /// resource ID is absent, and truncates to fit bufSize including the terminator.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadStringA", CharSet = CharSet.Ansi)]
        public static extern int LoadString(IntPtr hLib, uint resID, StringBuilder buf, int bufSize);

        /// <summary>
        /// Stays "en" unless LoadLanguage reads a code, and it is set even when no matching
        /// language file exists and the default dictionary is used.
        /// </summary>
        private static string currentLanguage = "en";

        /// <summary>
        /// Relative URI of the compiled dictionary used when no external language file loads.
        /// </summary>
        private  const string DefaultLangPath = "LangString" + "\\" + "DefaultLanuage.xaml"; //English is default
        /// <summary>
        /// Folder beside the executable holding external dictionaries named by language code plus
        /// ".xaml".
        /// </summary>
        private  const string LangPath = "LangString"; //folder 

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        internal static extern int SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Kept as a field so the mutex stays referenced, and owned, for the life of the first
        /// instance.
        /// </summary>
        private Mutex mutex;

        public App()
        {
        }

        
        /// <summary>
        ///  Process Name: 进程名称
        ///  Exception: System.NullReferenceException/SystemAccessViolationException
        /// </summary>
        /// <returns></returns>
        public static Process GetExistCurrentProcess()
        {
            try
            {
                Process cur_process = Process.GetCurrentProcess();

                // Includes the current process itself, which the loop skips by Id.
                Process[] processes = Process.GetProcessesByName(cur_process.ProcessName);

                if (processes == null || processes.Length == 0)
                {
                    return null;
                }

                foreach (Process process in processes)
                {
                    try
                    {
                        // Matching is case-insensitive because both names are upper-cased before
                        // comparing.
                        if (!process.ProcessName.ToUpper().Contains(cur_process.ProcessName.ToUpper()))
                        {
                            continue;
                        }
                        if (process.Id == cur_process.Id)//遍历进程时排除当前正在运行的进程 
                        {
                            continue;
                        }
                        // Reading MainModule of another process can throw; an access violation, a
                        // denied access, a bitness mismatch or an exited process is logged and the
                        // loop moves on to the next process.
                        if (process.MainModule.ModuleName.ToUpper() == cur_process.MainModule.ModuleName.ToUpper())
                        {
                            // The first other process whose main module name matches is returned.
                            return process;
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

            // Reached when no other instance is found or when the outer NullReferenceException is
            // caught.
            return null;
        }

        public void Dispose()
        {
            // Closing releases this process's handle so a later launch can create the mutex anew.
            if (mutex != null)
            {
                mutex.Close();
            }
        }
        
        private bool CheckMultiInstance()
        {
            bool createNew = true;
            // With initiallyOwned true, this thread owns the mutex only when createNew comes back
            // true; false means another process already created a mutex with this name.
            mutex = new Mutex(true, "_WPC_PCHM_Mutex_", out createNew);
                        
            return createNew;
        }
        
        /// <summary>
        /// This function overrides the startup action in App.xaml
        /// and called when the application is started
        /// </summary>
        /// <param name="e">Start up event</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                Process existProcess;

                if(!CheckMultiInstance())
                {
                    existProcess = GetExistCurrentProcess();

                    if(existProcess != null)
                    {
                        // The handle may be IntPtr.Zero if the other process has no main window,
                        // in which case nothing is brought forward.
                        SetForegroundWindow(existProcess.MainWindowHandle);
                    }                                        
                    // Exiting here means a second instance never loads resources or shows a
                    // window.
                    System.Environment.Exit(0);                    
                }
                
                // Runs before MainWindow is built so resource references resolved during
                // construction find the merged dictionaries.
                LoadLanguage();
                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                // Any startup failure is logged and the process ends with exit code 0.
                LogHelper.WriteException(ex, "Start Exception!");                
                System.Environment.Exit(0);
            }
        }

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
        }

        private void LoadLanguage()
        {
            ResourceDictionary langResource = null;

            // If the library fails to load, no dictionaries are merged and CurrentLanguage remains
            // "en".
            IntPtr hLib = LoadLibrary("DorviNor.dll");
            if (IntPtr.Zero != hLib)
            {
                // Capacity 10 with bufSize 10 limits the language code to 9 characters.
                StringBuilder str = new StringBuilder(10);

                if (0 != LoadString(hLib, 101, str, 10))
                {
                    // For code "fr", this yields the executable's directory followed by
                    // LangString\fr.xaml.
                    string filePath =
                    Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName
                    + Path.DirectorySeparatorChar + LangPath + Path.DirectorySeparatorChar + str.ToString() + ".xaml";
                    currentLanguage = str.ToString();
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            // The as cast leaves langResource null when the file's root is not a
                            // ResourceDictionary, so the default below is used.
                            langResource = XamlReader.Load(stream) as ResourceDictionary;
                        }
                    }                    

                    if (null == langResource)
                    {
                        langResource = System.Windows.Application.LoadComponent(new Uri(DefaultLangPath, System.UriKind.Relative)) as ResourceDictionary;
                    }

                    if(Resources.MergedDictionaries.Count > 0)
                    {
                        // Removes any dictionaries merged earlier, for example from App.xaml, so
                        // only the two added below remain.
                        Resources.MergedDictionaries.Clear();
                    }

                    Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new Uri("Resource\\ResouceDictionary.xaml", System.UriKind.Relative)) as ResourceDictionary);
                    /* the resource dictionary of language */
                    Resources.MergedDictionaries.Add(langResource);
                    
                }

                // Safe to release here because the code has already been copied into the managed
                // StringBuilder.
                FreeLibrary(hLib);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetSystemMetrics(int index);
        
        /// <summary>
        /// Callers must set lpDevMode.dmSize before the call; iModeNum -1 requests the current
        /// display mode.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        /// <summary>
        /// Field order and sizes must match the native DEVMODE display layout because
        /// LayoutKind.Sequential maps fields in declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEVMODE
        {
            /// <summary>
            /// Matches the native 32-character name buffer length, used by SizeConst below.
            /// </summary>
            private const int CCHDEVICENAME = 0x20;
            private const int CCHFORMNAME = 0x20;
            
            /// <summary>
            /// Marshalled as an inline fixed-length buffer rather than a pointer, keeping the
            /// following fields at their native offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public String dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public String dmFormName;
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
