// Stand-in for the product's diagnostic helper program, which is not in this repository. SyraTro
// runs it beside its own exe: with no argument it writes what it measures to the registry key that
// SyraTro reads; with an argument, the path that SyraTro passes quoted, it writes the same items to
// that file, a line each. It measures only what .NET Framework gives without
// Windows-only calls, so it runs under Mono too; the items it cannot measure are left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SyraTro.Base;

namespace PCDiagInfo
{
    internal static class Program
    {
        private const string REGISTRYPath = @"SOFTWARE\Solvimex\PCDiagnostic";

        private static int Main(string[] args)
        {
            List<KeyValuePair<string, string>> items = Measure();
            if (args.Length > 0)
            {
                File.WriteAllLines(args[0], items.Select(item => item.Key + ": " + item.Value));
                return 0;
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRYPath))
            {
                foreach (string name in key.GetValueNames())
                {
                    key.DeleteValue(name, false);
                }
                foreach (KeyValuePair<string, string> item in items)
                {
                    key.SetValue(item.Key, item.Value);
                }
            }
            return 0;
        }

        /// <summary>
        /// Each value is named after a ListItemName member; an item with several parts gets one
        /// numbered value per part (HDDCapacity0, HDDCapacity1, ...).
        /// </summary>
        private static List<KeyValuePair<string, string>> Measure()
        {
            var items = new List<KeyValuePair<string, string>>();
            items.Add(Item(ListItemName.OSVersion, Environment.OSVersion.VersionString));

            string processor = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            string processors = Environment.ProcessorCount + " logical processors";
            items.Add(Item(ListItemName.CPU, string.IsNullOrEmpty(processor) ? processors : processor + " (" + processors + ")"));

            DriveInfo[] drives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToArray();
            for (int i = 0; i < drives.Length; i++)
            {
                items.Add(Item(ListItemName.HDDCapacity, drives[i].Name + " " + ToGigabytes(drives[i].TotalSize), i));
            }
            for (int i = 0; i < drives.Length; i++)
            {
                items.Add(Item(ListItemName.HDDFreeCapacity, drives[i].Name + " " + ToGigabytes(drives[i].TotalFreeSpace), i));
            }
            return items;
        }

        private static KeyValuePair<string, string> Item(ListItemName name, string value, int? part = null)
        {
            return new KeyValuePair<string, string>(name.ToString() + part, value);
        }

        private static string ToGigabytes(long bytes)
        {
            return (bytes / 1073741824.0).ToString("0.0") + " GB";
        }
    }
}
