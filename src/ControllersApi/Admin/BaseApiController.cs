/*
 * Base class for the admin API controllers. Each controller instance gets its own BaseService as
 * MyBll for data access. It also provides helpers that wrap text or objects as UTF-8 JSON
 * responses, serialize with camel-case names, and read the query string either raw or as an SQL
 * filter fragment.
 */
using Angel.Common;
using Angel.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;

namespace MiroRio.ControllersApi.Admin
{
    public class BaseApiController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 全局数据接口
        /// </summary>
        public BaseService MyBll = new BaseService();

        /// <summary>
        /// The text is sent unchanged, so callers must pass ready-made JSON. A string argument
        /// binds to this overload rather than the Object one, so it is never re-quoted.
        /// </summary>
        public HttpResponseMessage GetJSONMessage(string msg)
        {
            return new HttpResponseMessage
            {
                Content = new StringContent(msg, Encoding.UTF8, "application/json")
            };
        }
        /// <summary>
        /// Serializes with default settings, so names keep their original case, unlike ToJson.
        /// </summary>
        public HttpResponseMessage GetJSONMessage(Object msg)
        {
            return new HttpResponseMessage
            {
                Content = new StringContent(JsonConvert.SerializeObject(msg), Encoding.UTF8, "application/json")
            };
        }

        /// <summary>
        /// 获取JSON
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public string ToJson(object o)
        {
            string jsonStr = string.Empty;

            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.ContractResolver = new CamelCasePropertyNamesContractResolver();
            setting.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat;
            // When DateFormatString is set, Json.NET writes DateTime values with it, as yyyy-MM-dd
            // HH:mm:ss text.
            setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
            jsonStr = JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.None, setting);
            return jsonStr;
        }
        /// <summary>
        /// 获取URL传的Fomat参数
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetUrlParam()
        {
            string pnametemp = "";
            Dictionary<string, object> Pairs = new Dictionary<string, object>();

            System.Collections.Specialized.NameValueCollection col = System.Web.HttpContext.Current.Request.QueryString;
            int i = 1;
            if (col.Count > 0)
            {
                foreach (string key in col.Keys)
                {
                    if (i == 1)
                    {
                        Pairs.Add(key, col[key]);
                    }
                    else
                    {
                        pnametemp += QuoteColumnName(key) + "='" + (col[key] ?? string.Empty).Replace("'", "''") + "' and ";
                    }
                    i++;
                }

                int andIndex = pnametemp.LastIndexOf("and");
                if (andIndex >= 0)
                {
                    pnametemp = pnametemp.Substring(0, andIndex);
                }
                Pairs.Add("paramname", pnametemp);
            }
            return Pairs;
        }

        /// <summary>
        /// Brackets each dot-separated part and doubles any ], so dbo.Na]me becomes [dbo].[Na]]me].
        /// </summary>
        private static string QuoteColumnName(string name)
        {
            string[] parts = (name ?? string.Empty).Split('.');
            for (int j = 0; j < parts.Length; j++)
            {
                parts[j] = "[" + parts[j].Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }


        /// <summary>
        /// 获取URL传的Format参数
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetUrlParams()
        {
            Dictionary<string, object> Pairs = new Dictionary<string, object>();
            System.Collections.Specialized.NameValueCollection col = System.Web.HttpContext.Current.Request.QueryString;
            if (col.Count > 0)
            {
                foreach (string key in col.Keys)
                {
                    Pairs.Add(key, col[key]);
                }
            }
            return Pairs;
        }


        /// <summary>
        /// 根据名称获取URL参数
        /// </summary>
        /// <param name="pname"></param>
        /// <returns></returns>
        public string GetisParamvalue(string pname)
        {
            string value = "";
            if (System.Web.HttpContext.Current.Request.QueryString[pname] == null)
            {
                return value;
            }
            return System.Web.HttpContext.Current.Request.QueryString[pname].ToString();

        }
    }
}
