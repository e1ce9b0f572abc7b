/*
 * View model for the result list. The constructor starts the helper program from the running
 * executable's folder on a worker thread and waits for it to exit. It then queues InitItemList on
 * the UI dispatcher, which builds one ItemModel per ListItemName from values under a key in the
 * current user hive and restores the arrow cursor. Commands open a saved report, save a new one by
 * running the helper again with the chosen path, and open Device Manager. One shared instance
 * serves as the window's DataContext.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading;
using System.Security.AccessControl;
using GallaNia.Base;
using SyraTro.Base;
using System.Windows;
using System.Windows.Threading;
using SyraTro.Properties;
using System.Windows.Input;

namespace SyraTro.ViewModel
{
    public class MainWindowViewModel : ModelBase
    {
        /// <summary>
        /// Holds the handle that ToGetResultFromRegistry opened most recently. It is shared by
        /// every call and by ToReadRegistry's cleanup.
        /// </summary>
        private static RegistryKey registryKey = null;
        private const string REGISTRYPath = "SOFTWARE\\\\Solvimex\\\\PCDiagnostic";
        /// <summary>
        /// singleton
        /// </summary>
        private static MainWindowViewModel _instance;
        /// <summary>
        /// Created on first access. The window constructor makes that access, so the helper starts
        /// while the window is being built.
        /// </summary>
        public static MainWindowViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MainWindowViewModel();
                }
                return _instance;
            }
        }

        public ObservableCollection<ItemModel> Items { get; set; }

        private RelayCommand _viewSaveCommand;
        /// <summary>
        /// HTML View
        /// </summary>
        public RelayCommand ViewSaveCommand
        {
            get
            {
                if (_viewSaveCommand == null)
                {
                    // Each command is built on first read and reused. The lambda ignores its
                    // parameter.
                    _viewSaveCommand = new RelayCommand((p) => ViewSave());
                }
                return _viewSaveCommand;
            }
        }
        private RelayCommand _saveResultCommand;
        /// <summary>
        /// HTML Save
        /// </summary>
        public RelayCommand SaveResultCommand
        {
            get
            {
                if (_saveResultCommand == null)
                {
                    _saveResultCommand = new RelayCommand((p) => SaveResult());
                }
                return _saveResultCommand;
            }
        }
        private RelayCommand _deviceCommand;
        /// <summary>
        /// Enter Device Manager
        /// </summary>
        public RelayCommand DeviceCommand
        {
            get
            {
                if (_deviceCommand == null)
                {
                    _deviceCommand = new RelayCommand((p) => OpenDeviceManager());
                }
                return _deviceCommand;
            }
        }
        private RelayCommand _aboutCommand;

        public RelayCommand AboutCommand
        {
            get 
            {
                if (_aboutCommand == null)
                {
                    // AboutCommand does nothing when run.
                    _aboutCommand = new RelayCommand((e) => { });
                }
                return _aboutCommand; 
            }
        }

        public MainWindowViewModel()
        {
            try
            {
                Items = new ObservableCollection<ItemModel>();
                // A worker thread keeps WaitForExit off the UI thread. New threads default to
                // foreground, so the process stays alive until the helper exits and the list is
                // queued.
                Thread thread = new Thread(ToStartExe);
                thread.Start();
            }

            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        /// <summary>
        /// Read Registry
        /// </summary>
        private void ToReadRegistry()
        {
            try
            {
                // Items is bound to the view and the cursor belongs to the window, so both are
                // changed on the dispatcher thread. BeginInvoke queues the work and returns at
                // once.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
               {
                   InitItemList();
                   Application.Current.MainWindow.Cursor = Cursors.Arrow;
               }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            finally
            {
                // This finally runs as soon as the work is queued, not after InitItemList has run.
                if (registryKey != null)
                {
                    registryKey.Flush();
                    registryKey.Close();
                }
            }
        }
        /// <summary>
        /// Save Result to file
        /// </summary>
        private void ViewSave()
        {
            try
            {
                // The report is opened in FileOk: the chosen existing file is started with the
                // program associated with its type.
                OpenFileDialog file = new OpenFileDialog();
                file.Filter = Application.Current.TryFindResource("Common_FlieType").ToString();
                file.FilterIndex = 1;
                file.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                file.Multiselect = false;

                file.RestoreDirectory = false;
                file.CheckFileExists = true;
                file.CheckPathExists = true;

                file.FileOk += (sender, e) =>
                {
                    if (e.Cancel) return;
                    // Starts the file through the shell, so a missing association throws inside
                    // the dialog callback instead of in this try block.
                    Process.Start(file.FileName);
                };

                file.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        /// <summary>
        /// Directory DeviceManager
        /// </summary>
        private void OpenDeviceManager()
        {
            // cmd.exe starts devmgmt.msc through its file association with no console window
            // shown. The trailing "exit" ends the hidden shell, and its exit releases the process
            // and its pipes.
            Process process = new Process();
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) => process.Dispose();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;

            process.Start();
            process.StandardInput.WriteLine("devmgmt.msc");
            process.StandardInput.WriteLine("exit");
        }
        /// <summary>
        /// Save Result in File
        /// </summary>
        private void SaveResult()
        {
            try
            {
                SaveFileDialog file = new SaveFileDialog();

                file.Filter = Application.Current.TryFindResource("Common_FlieType").ToString();

                file.FilterIndex = 0; 

                // The default name is the current time to the minute: year, month, day, hour and
                // minute as twelve digits.
                file.FileName = DateTime.Now.ToString("yyyyMMddHHmm");    

                // RestoreDirectory is true here and false in ViewSave, so only this dialog puts
                // the working folder back after it closes.
                file.RestoreDirectory = true;                        
                file.CreatePrompt = false;

                var strTitleResult = Application.Current.TryFindResource("Common_SaveResult");
                file.Title = strTitleResult == null ? string.Empty : strTitleResult.ToString();       

                file.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                file.CheckFileExists = false;                  
                file.CheckPathExists = false;                 

                file.OverwritePrompt = true;                

                file.FileOk += (sender, e) =>
                {
                    if (e.Cancel)
                    {
                        return;
                    }
                    // The check ignores case. A name without ".txt" loses the dots of its file name,
                    // not of its folders, and gets ".txt" added: "report.log" becomes "reportlog.txt".
                    if (!file.FileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                    {
                        file.FileName = Path.Combine(Path.GetDirectoryName(file.FileName), Path.GetFileName(file.FileName).Replace(".", string.Empty) + ".txt");
                    }
                    // The helper program writes the file. It is run again with the chosen path,
                    // quoted so that a space keeps it one argument, and this handler does not wait
                    // for it.
                    string toExeFullPath = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName+Path.DirectorySeparatorChar + App.EXENAME;
                    Process.Start(toExeFullPath, "\"" + file.FileName + "\"");
                };
                file.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        /// <summary>
        /// Star to cmd
        /// </summary>
        private void ToStartExe()
        {
            // TickCount is in milliseconds. The logged time covers the helper run and the queuing
            // of the list, but not the building of the list itself.
            var before = Environment.TickCount;
            try
            {
                // Resolves the helper beside the running executable, as SaveResult does, but runs
                // it with no argument.
                var exeFileFullName = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + @"\" + App.EXENAME;
                Process process = Process.Start(exeFileFullName);
                // Blocks only this worker thread, so the registry is read after the helper has
                // finished.
                process.WaitForExit();
                ToReadRegistry();
                LogHelper.Write(String.Format("Read Registry cost time:{0}", Environment.TickCount - before));
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
                // A helper that cannot start still ends the wait: the list is built from what the
                // registry holds.
                ToReadRegistry();
            }
        }

        private void InitItemList()
        {
            try
            {
                // Covers all 17 ListItemName values, 0 to IDE. A new enum member after IDE needs
                // this bound moved to it and a matching "ListItemName_" resource.
                for (int i = 0; i <= (int)ListItemName.IDE; i++)
                {
                    ItemModel item = new ItemModel();
                    // The display name comes from the resource "ListItemName_" plus the enum name,
                    // for example "ListItemName_CPU".
                    item.ItemName = Application.Current.TryFindResource("ListItemName_" + (ListItemName)i).ToString();
                    item.Result = ToGetResultFromRegistry((ListItemName)i);
                    // Rows are matched by display name, so a second call adds nothing, and two
                    // enum values sharing one resource text give a single row.
                    if (!Items.ToList().Exists(p => p.ItemName == item.ItemName))
                    {
                        Items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        /// <summary>
        /// Delete Data
        /// </summary>
        private void ToDeleteToRegistry()
        {
            // Opens the key writable and deletes every value under it, keeping the key itself. The
            // false argument means a value that is already gone does not throw.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(REGISTRYPath, true);
            try
            {
                string[] listValueName = reg.GetValueNames();
                for (int i = 0; i < listValueName.Count();i++ )
                {
                    reg.DeleteValue(listValueName[i],false);
                }
            }
            catch (Exception ex)
            {
                 LogHelper.WriteException(ex);
            }
            finally
            {
                reg.Flush();
                reg.Close();
            }
        }

        /// <summary>
        /// Get Info in Registry
        /// </summary>
        /// <param name="itemType">ItemTypt</param>
        /// <returns></returns>
        private string ToGetResultFromRegistry(ListItemName itemType)
        {
            string strResult = string.Empty;
            try
            {
                // Opened with ExecuteKey, which has the same rights as read access. If the key is
                // absent, the null handle makes the next access throw, and the catch leaves the
                // result empty.
                registryKey = Registry.CurrentUser.OpenSubKey(REGISTRYPath, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
                // A key with no values gives an empty result for every item. The finally block
                // still closes the handle.
                if (registryKey.ValueCount == 0) return string.Empty;
                // The whole value is looked up first under the plain enum name, for example "CPU".
                var value = registryKey.GetValue(itemType.ToString());
                strResult = value == null ? string.Empty : value.ToString();
                if (string.IsNullOrWhiteSpace(strResult))
                {
                    // If that value is missing or blank, parts named "Audio0", "Audio1" and so on
                    // are joined with "\r" up to the first missing or blank one. Audio0 = "A",
                    // Audio1 = "B" and no Audio2 give "A\rB".
                    for (int i = 0; i < int.MaxValue;i++)
                    {
                        var partValue = registryKey.GetValue(itemType + i.ToString());
                        var part = partValue == null ? string.Empty : partValue.ToString();
                        if (string.IsNullOrWhiteSpace(part)) break;
                        // For IDE, commas inside a part also become line breaks: "X,Y" turns into
                        // "X\rY".
                        if (itemType == ListItemName.IDE) part = part.Replace(",", "\r");
                        strResult += part + "\r";
                    }
                    // Removes the separator added after the last part, along with any "\r" that
                    // part itself ended with.
                    strResult = strResult.TrimEnd("\r".ToCharArray());
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            finally
            {
                // Each call opens its own handle, so each call closes it.
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }
            return strResult;
        }
    }
}
