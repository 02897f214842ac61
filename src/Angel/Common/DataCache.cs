/*
 * Wraps the application-wide HttpRuntime.Cache: a missing key reads as null, and SetCache adds or
 * replaces an entry with no expiry given.
 */
using System.Web;

namespace Angel.Common
{
    /// <summary>
    /// ASP.NET缓存
    /// </summary>
    public class DataCache
    {
        public static object GetCache(string key)
        {
            return HttpRuntime.Cache[key];
        }

        public static void SetCache(string key, object value)
        {
            HttpRuntime.Cache.Insert(key, value);
        }
    }
}
