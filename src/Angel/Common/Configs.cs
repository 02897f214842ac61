/*
 * Stores site settings as key/value pairs. GetValue reads App_Data/Configs.xml again on every call
 * and falls back to the appSettings entry when the key is not in the file. SetValue loads the
 * file, adds or overwrites one key, and rewrites the whole file. Both methods take the same lock,
 * so reads and writes made through this class never interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Xml.Linq;

namespace Angel.Common
{
    /// <summary>
    /// 系统设置：默认值在Web.config的appSettings中，修改后的值保存在App_Data/Configs.xml，
    /// 读回立即生效，重启后仍保留，且不会引起网站重启。
    /// </summary>
    public class Configs
    {
        private static readonly object Sync = new object();

        public static string SiteRoot
        {
            get { return HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory; }
        }

        private static string FilePath
        {
            get { return Path.Combine(SiteRoot, "App_Data", "Configs.xml"); }
        }

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, string>();
            }
            // Each add element becomes one entry. A repeated key or a missing key attribute makes
            // ToDictionary throw.
            return XDocument.Load(FilePath).Root.Elements("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
        }

        public static string GetValue(string key)
        {
            lock (Sync)
            {
                string value;
                return Load().TryGetValue(key, out value) ? value : ConfigurationManager.AppSettings[key];
            }
        }

        public static void SetValue(string key, string value)
        {
            lock (Sync)
            {
                Dictionary<string, string> settings = Load();
                // A null value is saved as an empty string, so GetValue then returns "" for that
                // key and no longer falls back to appSettings.
                settings[key] = value ?? string.Empty;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                new XElement("appSettings", settings.Select(s => new XElement("add", new XAttribute("key", s.Key), new XAttribute("value", s.Value)))).Save(FilePath);
            }
        }
    }
}
