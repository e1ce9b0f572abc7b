/*
 * Checks how the diagnostic view model turns values under one current-user key into row text. The
 * test clears and recreates the key, writes named and numbered values, then reads each row through
 * the private method by reflection. A named value beats numbered parts, and numbered parts join
 * with carriage returns until an index is missing. Commas split parts for some rows only, and
 * absent values read as empty.
 */
extern alias SyraTro;

using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Win32;
using Xunit;
using ListItemName = SyraTro::SyraTro.Base.ListItemName;
using MainWindowViewModel = SyraTro::SyraTro.ViewModel.MainWindowViewModel;

namespace SuiteTests
{
    /// <summary>
    /// The rule by which the diagnostic window turns what the helper wrote under the current user
    /// into a row's text. The view model is made without its constructor, which starts the helper.
    /// </summary>
    public class DiagnosticRegistryTests
    {
        private const string REGISTRYPath = "SOFTWARE\\\\Solvimex\\\\PCDiagnostic";

        private static string Read(ListItemName item)
        {
            object viewModel = FormatterServices.GetUninitializedObject(typeof(MainWindowViewModel));
            MethodInfo method = typeof(MainWindowViewModel).GetMethod("ToGetResultFromRegistry", BindingFlags.NonPublic | BindingFlags.Instance);
            // Invoke wraps any exception thrown inside the method in a TargetInvocationException,
            // so a failure surfaces as that type.
            return (string)method.Invoke(viewModel, new object[] { item });
        }

        [Fact]
        public void NamedValueWinsElseNumberedPartsJoinUpToTheFirstGap()
        {
            try
            {
                // Passing false keeps the delete quiet when the key is absent, so leftovers from
                // an earlier run are cleared without error.
                Registry.CurrentUser.DeleteSubKeyTree(REGISTRYPath, false);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRYPath))
                {
                    Assert.Equal(string.Empty, Read(ListItemName.CPU));

                    key.SetValue("CPU", "whole");
                    key.SetValue("CPU0", "part");
                    key.SetValue("HDDCapacity0", "C: 100 GB");
                    key.SetValue("HDDCapacity1", "D: 200 GB");
                    // Index 2 is skipped, so this part is never read and HDDCapacity stops after
                    // parts 0 and 1.
                    key.SetValue("HDDCapacity3", "F: 400 GB");
                    // IDE parts have their commas turned into carriage returns, giving "a\rb\rc",
                    // while the Audio part below keeps its comma.
                    key.SetValue("IDE0", "a,b");
                    key.SetValue("IDE1", "c");
                    key.SetValue("Audio0", "x,y");
                }

                Assert.Equal("whole", Read(ListItemName.CPU));
                Assert.Equal("C: 100 GB\rD: 200 GB", Read(ListItemName.HDDCapacity));
                Assert.Equal("a\rb\rc", Read(ListItemName.IDE));
                Assert.Equal("x,y", Read(ListItemName.Audio));
                Assert.Equal(string.Empty, Read(ListItemName.Model));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(REGISTRYPath, false);
            }
        }
    }
}
