/*
 * Request helpers for the current HTTP context: the client address, and cookies whose values are
 * URL-encoded on write and decoded on read.
 */
using System;
using System.Web;

namespace Angel.Common
{
    public class UtilFunction
    {
        /// <summary>
        /// 获取客户端IP
        /// </summary>
        public static string GetIPAddress()
        {
            // Outside a request there is no HttpContext, so an empty string is returned instead of
            // throwing.
            return HttpContext.Current == null ? string.Empty : HttpContext.Current.Request.UserHostAddress;
        }

        /// <summary>
        /// 写Cookie，expires为分钟数
        /// </summary>
        public static void WriteCookie(string name, string value, int expires)
        {
            HttpCookie cookie = new HttpCookie(name, HttpUtility.UrlEncode(value));
            // A zero or negative expires gives a past date, which makes the browser drop the
            // cookie.
            cookie.Expires = DateTime.Now.AddMinutes(expires);
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        /// <summary>
        /// 读Cookie
        /// </summary>
        public static string GetCookie(string name)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
            return cookie == null ? string.Empty : HttpUtility.UrlDecode(cookie.Value);
        }
    }
}
