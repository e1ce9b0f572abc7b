#region using

using System;
using System.IO;

#endregion

namespace GallaNia.Base
{
    /// <summary>
    /// Appends timestamped lines to a log file under the user's local application data, since the
    /// program's own folder under Program Files is not writable.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Write.
        /// </summary>
        public static void Write(string message)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SOLVIMEX");
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, AppDomain.CurrentDomain.FriendlyName + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }

        /// <summary>
        /// WriteException.
        /// </summary>
        public static void WriteException(Exception ex)
        {
            Write(ex.ToString());
        }

        /// <summary>
        /// WriteException.
        /// </summary>
        public static void WriteException(Exception ex, string message)
        {
            Write(message + " " + ex);
        }
    }
}
