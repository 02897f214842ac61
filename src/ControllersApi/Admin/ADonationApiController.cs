/*
 * Answers Get1 with a fixed two-item list inside the JSON envelope used by the admin API: code 0,
 * a message, the items under data, and a count.
 */
using Angel.DAL;
using Angel.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace MiroRio.ControllersApi.Admin
{
    public class ADonationApiController : BaseApiController
    {
        // GET api/<controller>
        public HttpResponseMessage Get1()
        {

            try
            {

                List<TestOject> list = new List<TestOject>();
                TestOject testOject = new TestOject();
                testOject.Id = "1";
                testOject.Name = "11";
                testOject.Price = "20";
                testOject.Source = "22";
                testOject.Detail = "22";
                testOject.substr = "22";
                testOject.CreateTime = "2020-03-06 12:50:20";

                TestOject testOject1 = new TestOject();
                testOject1.Id = "2";
                testOject1.Name = "22";
                testOject1.Price = "20";
                testOject1.Source = "22";
                testOject1.Detail = "22";
                testOject1.substr = "22";
                testOject1.CreateTime = "2020-03-06 12:50:20";


                list.Add(testOject);
                list.Add(testOject1);

                // The envelope is joined by hand around the ToJson output. count is the literal 2,
                // matching the two items added above, so it has to change whenever the list does.
                string Records = "{\"code\":0,\"msg\":\"查询成功\",\"data\":" + ToJson(list) + ", \"count\": 2}";

                return GetJSONMessage(Records);




            }
            catch (Exception ex)
            {

                // Any exception yields an empty body, and the exception itself is dropped.
                return GetJSONMessage("");
            }

        }

        // POST api/<controller>
        public void Post([FromBody]string value)
        {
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
    /// Every property is a string. ToJson camel-cases the names, so Id becomes id and CreateTime
    /// becomes createTime, while substr stays as it is.
    /// </summary>
    public class TestOject
    {

        public string Id { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }
        public string Source { get; set; }
        public string Detail { get; set; }
        public string substr { get; set; }
        public string CreateTime { get; set; }
    }
}
