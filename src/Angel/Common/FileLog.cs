/*
 * Appends one timestamped line per call to a daily file under App_Data/Log, named yyyyMMdd from
 * the local date. The lock stops writers in this process from overlapping.
 */
using System;
using System.IO;

namespace Angel.Common
{
    /// <summary>
    /// 网站日志：App_Data/Log/yyyyMMdd.log
    /// </summary>
    public class FileLog
    {
        private static readonly object Sync = new object();

        public static void WriteLog(string message)
        {
            string folder = Path.Combine(Configs.SiteRoot, "App_Data", "Log");
            lock (Sync)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
