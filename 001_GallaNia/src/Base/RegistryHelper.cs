/*
 * Reads and writes single registry values under HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE. The two
 * readers open the key for reading and turn whatever value they find into a string. A missing key
 * or missing value gives string.Empty. The two writers open the key for writing, create it when it
 * is absent, set the value, then flush and close it. Each method catches only
 * NullReferenceException, which it logs and turns into string.Empty or false. Any other exception
 * reaches the caller.
 */
#region using

using System;
using Microsoft.Win32;
using System.Security.AccessControl;

#endregion

namespace GallaNia.Base
{
    /// <summary>
    /// RegistryHelper class.
    /// </summary>
    public static class RegistryHelper
    {
        #region method

        #region public

        /// <summary>
        /// 取得現有的 Key 內容。
        /// </summary>
        /// <param name="regPath"> 註冊表路徑。</param>
        /// <param name="key"> 鍵值。</param>
        /// <returns> 若操則成功則為鍵值內容，否則為 string.Empty。</returns>
        public static string GetRegByCurrentUserValue(string regPath, string key)
        {
            string result = string.Empty;

            try
            {
                // ExecuteKey grants read access only. If the key path does not exist, OpenSubKey
                // returns null and the method returns an empty string without throwing.
                var rKey = Registry.CurrentUser.OpenSubKey(regPath, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
                if (rKey != null)
                {
                    object v = rKey.GetValue(key);
                    // Values that are not strings come back boxed and are turned into text here; a
                    // DWORD holding 2 becomes "2". A missing value name gives null, which maps to
                    // string.Empty.
                    result = (v == null) ? string.Empty : v.ToString();

                    rKey.Flush();
                    rKey.Close();
                }
            }
            catch (NullReferenceException ex)
            {
                LogHelper.WriteException(ex);

                // Callers cannot tell a failure from a missing key, a missing value or a stored
                // empty string, because each one ends as string.Empty.
                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// 取得現有的 Key 內容。
        /// </summary>
        /// <param name="regPath"> 註冊表路徑。</param>
        /// <param name="key"> 鍵值。</param>
        /// <returns> 若操則成功則為鍵值內容，否則為 string.Empty。</returns>
        public static string GetRegByLocalMachineValue(string regPath, string key)
        {
            string result = string.Empty;

            try
            {
                // Same read path as GetRegByCurrentUserValue, but rooted at HKEY_LOCAL_MACHINE.
                var rKey = Registry.LocalMachine.OpenSubKey(regPath, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
                if (rKey != null)
                {
                    object v = rKey.GetValue(key);
                    result = (v == null) ? string.Empty : v.ToString();

                    rKey.Flush();
                    rKey.Close();
                }
            }
            catch (NullReferenceException ex)
            {
                LogHelper.WriteException(ex);

                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// 加入或修改現有的 Key 內容。
        /// </summary>
        /// <param name="regPath">註冊表路徑。</param>
        /// <param name="key">鍵值。</param>
        /// <param name="setValue">取值。</param>
        /// <returns> 若操則成功則為 true，否則為 false。</returns>
        public static bool ToInsertOrUpdateKey(string regPath, string key, string setValue)
        {
            bool result = false;

            try
            {
                // With writable set to true, a missing key gives null rather than an exception.
                // CreateSubKey then builds every missing level of regPath.
                var rKey = Registry.CurrentUser.OpenSubKey(regPath, true);
                if (rKey == null)
                {
                    rKey = Registry.CurrentUser.CreateSubKey(regPath);
                }
                if (rKey != null)
                {
                    // A string argument with no explicit kind is stored as a string value
                    // (REG_SZ).
                    rKey.SetValue(key, setValue);
                    result = true;
                    rKey.Flush();
                    rKey.Close();
                }
            }
            catch (NullReferenceException ex)
            {
                LogHelper.WriteException(ex);

                return false;
            }

            return result;
        }

        /// <summary>
        /// 加入或修改現有的 Key 內容。
        /// </summary>
        /// <param name="regPath">註冊表路徑。</param>
        /// <param name="key">鍵值。</param>
        /// <param name="setValue">取值。</param>
        /// <returns> 若操則成功則為 true，否則為 false。</returns>
        public static bool ToInsertOrUpdateLocalMachineKey(string regPath, string key, string setValue)
        {
            bool result = false;

            try
            {
                var rKey = Registry.LocalMachine.OpenSubKey(regPath, true);
                if (rKey == null)
                {
                    rKey = Registry.LocalMachine.CreateSubKey(regPath);
                }
                if (rKey != null)
                {
                    // Writing with RegistryValueKind.DWord means setValue must be numeric text
                    // that fits 32 bits, such as "2". Other text makes SetValue throw, and that
                    // exception is not caught here.
                    rKey.SetValue(key, setValue, RegistryValueKind.DWord);
                    result = true;
                    rKey.Flush();
                    rKey.Close();
                }
            }
            catch (NullReferenceException ex)
            {
                LogHelper.WriteException(ex);

                return false;
            }

            return result;
        }

        #endregion

        #endregion
    }
}
