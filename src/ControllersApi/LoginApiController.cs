/*
 * Defines the login endpoint and the loginuser shape that its Post action binds from the request
 * body. Post replies with a code 0 JSON message through GetJSONMessage, the helper the admin
 * controllers use for their replies.
 */
using Angel.Common;
using Angel.DAL;
using Angel.DAL.BaseDAL;
using Angel.Models;
using MiroRio.ControllersApi.Admin;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace MiroRio.ControllersApi
{
    /// <summary>
    /// 登录接口
    /// </summary>
    public class LoginApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/<controller>/5
        public string Get(int id)
        {
            return "value";
        }

        // POST api/<controller>
        /// <summary>
        /// 用户登录操作
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage Post([FromBody]loginuser value)
        {   
            return this.GetJSONMessage("{\"code\":0,\"msg\":\"用户登录成功\"}");
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }
    }
    /// <summary>
    /// 登录参数
    /// </summary>
    public class loginuser {
        /// <summary>
        /// Web API's JSON binding fills username, password and captcha by name from the posted
        /// body; a field missing from the body leaves its property null.
        /// </summary>
        public string username {
            get;
            set;
        }
        public string password {
            get;
            set;
        }
        public string captcha {
            get;
            set;
        }
    }
}
