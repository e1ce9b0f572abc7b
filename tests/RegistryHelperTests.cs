/*
 * Exercises the registry helper's write and read calls under the current user and the local
 * machine, each against a random key that the test deletes afterwards. Reads of a key or value
 * that does not exist return an empty string instead of throwing.
 */
using System;
using GallaNia.Base;
using Microsoft.Win32;
using Xunit;

namespace SuiteTests
{
    /// <summary>
    /// RegistryHelper carries the About dialog's version and accept-date lines; each test uses a
    /// key of its own and removes it.
    /// </summary>
    public class RegistryHelperTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for each test, so each test gets its own 32-hex-digit key
        /// name and cannot see another test's values.
        /// </summary>
        private readonly string path = @"SOFTWARE\SOLVIMEX\SuiteTests\" + Guid.NewGuid().ToString("N");

        [Fact]
        public void ValueSetUnderCurrentUserReadsBack()
        {
            try
            {
                Assert.True(RegistryHelper.ToInsertOrUpdateKey(path, "Language", "de"));
                Assert.Equal("de", RegistryHelper.GetRegByCurrentUserValue(path, "Language"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void MissingKeyAndMissingValueReadAsEmpty()
        {
            // Runs before anything is written, so the key itself does not yet exist.
            Assert.Equal(string.Empty, RegistryHelper.GetRegByCurrentUserValue(path, "Language"));
            try
            {
                RegistryHelper.ToInsertOrUpdateKey(path, "Language", "de");
                Assert.Equal(string.Empty, RegistryHelper.GetRegByCurrentUserValue(path, "Missing"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void LocalMachineDwordReadsBackAsDigitsAndRejectsText()
        {
            try
            {
                // Writing under LocalMachine usually needs an elevated process, and the value is
                // stored as a DWORD that reads back as its decimal text.
                Assert.True(RegistryHelper.ToInsertOrUpdateLocalMachineKey(path, "Active", "2"));
                Assert.Equal("2", RegistryHelper.GetRegByLocalMachineValue(path, "Active"));
                // ThrowsAny accepts any exception derived from SystemException, because
                // non-numeric text cannot become a DWORD.
                Assert.ThrowsAny<SystemException>(() => RegistryHelper.ToInsertOrUpdateLocalMachineKey(path, "Active", "accept"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
        }
    }
}
