/*
 * Maintains question categories, the rows whose ParentID is not 0, and each category's
 * simulation-exam draw count. list, getClassList and fzlist read categories. Postadd, PostEdit and
 * the deletes write them through positional parameter lists keyed by statement name. Postaddfz
 * keeps draw counts in a second table joined by SortId and caps their sum at 50. It reads the
 * current total, then updates or inserts the category's count only if the new total fits.
 */
using Angel.Common;
using Angel.DAL;
using Angel.DAL.BaseDAL;
using Angel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Security;

namespace MiroRio.ControllersApi.Admin
{
    /// <summary>
    /// 仿真考试类型设置参数接口控制器
    /// </summary>
    public class ATikuksClass1ApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        /// <summary>
        /// 获取题库分类信息列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage list()
        {
            Dictionary<string, object> keyValuePairs = this.GetUrlParams();
            // A missing page or limit key, or non-numeric text, throws out of the action; the
            // Convert.ToInt32 round-trip lets only integer text into the SQL.
            string page = Convert.ToInt32(keyValuePairs["page"]).ToString();//页码
            string limit = Convert.ToInt32(keyValuePairs["limit"]).ToString();
            string sortName = SqlEscape(this.GetisParamvalue("sortName"));
            string show = SqlEscape(this.GetisParamvalue("show"));
            string sqlBuilder = " ";
            // ParentID <> 0 appears in the count tail and at both levels of the paging query, so
            // rows with ParentID 0 never show in this list or its count.
            string sqlCount = " AExam_TikuksClass where ParentID <> 0  and 1=1 ";
            //类型不为空
            if (sortName != "")
            {
                sqlBuilder += " and SortName like'%" + sortName + "%'";
                sqlCount += " and SortName like'%" + sortName + "%'";
            }
            //状态不为空
            if (show != "")
            {
                // show is matched with LIKE, so a value of 1 also matches any stored value
                // containing 1, such as 10.
                sqlBuilder += " and show like'%" + show + "%'";
                sqlCount += " and show like'%" + show + "%'";
            }   
            // On page 1 the inner TOP is 0, so nothing is skipped and the first limit rows come
            // back, newest first.
            string sql = " (select top " + limit + " * from AExam_TikuksClass where ParentID <> 0 and ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_TikuksClass where ParentID <> 0 " + sqlBuilder + " order by ID desc) " + sqlBuilder + " order by ID desc) as b order by ID desc";

            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFourClass", sql);

            // The total is read from column total of the first row of the count result.
            string count = MyBll.GetDataTableToIDWhere("selectcountTikuFourClass", sqlCount).Rows[0]["total"].ToString();
            return this.GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + count + "}");
        }
        /// <summary>
        /// 获取kemuone或kemutwo抽取题库种类信息设置数量接口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage fzlist()
        {
            try
            {
                // One fragment feeds both queries. The left join keeps categories that have no
                // draw-count row, whose joined columns come back null, and the same tail gives the
                // count.
                string sqlBuilder = " AExam_TikuksClass a left join dbo.AExam_FzksInfoks b on a.ID=b.SortId where ParentID <> 0 " ;
                DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuksClassOrFzlist", sqlBuilder);
                string count = MyBll.GetDataTableToIDWhere("selectTikuksClassOrFzlistCount", sqlBuilder).Rows[0]["total"].ToString();
                return this.GetJSONMessage("{\"code\":0,\"msg\": \"查询仿真分类数量设置信息成功\",\"data\":" + ToJson(dt) + ",\"count\": " + count + "}");
            }
            catch (Exception)
            {
                // Errors here return code 1 without writing to the log.
                return this.GetJSONMessage("{\"code\":1,\"msg\":\"查询分类错误！！\"}");
            }
        }
        /// <summary>
        /// 获取试题分类分类接口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage getClassList()
        {
            // Returns every category whose ParentID is not 0, unpaged.
            string sqlall = " AExam_TikuksClass WHERE ParentID<>0 ";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass", sqlall);
            return this.GetJSONMessage("{\"code\":0,\"msg\": \"试题分类\",\"data\":" + ToJson(dt) + "}");
        }
        /// <summary>
        /// 添加题库分类
        /// </summary>
        /// <param name="param">题库分类数据</param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]TikuClass param)
        {
            string msg = string.Empty;
            try
            {

                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
                paralistsys.Add(param.SortName);
                paralistsys.Add(param.ViewFlag);
                paralistsys.Add(param.ParentID);
                // The fourth value is the fixed text "0,", which PostEdit does not resend; this
                // six-value order must match insertTikuFourClass.
                paralistsys.Add("0,");
                paralistsys.Add(param.Sequence);
                paralistsys.Add(param.show);
                hashSetsys.Add("insertTikuFourClass", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    msg = "{\"code\":0,\"msg\":\"添加分类成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"添加分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"添加分类错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClass1ApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        /// <summary>
        /// 修改题库分类
        /// </summary>
        /// <param name="param">题库分类数据</param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]TikuClass param)
        {
            string msg = string.Empty;
            try
            {

                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
                // Update parameters are ID followed by the add fields, minus the "0," text.
                paralistsys.Add(param.ID);
                paralistsys.Add(param.SortName);
                paralistsys.Add(param.ViewFlag);
                paralistsys.Add(param.ParentID);
                paralistsys.Add(param.Sequence);
                paralistsys.Add(param.show);
                hashSetsys.Add("updataTikuFourClass", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    msg = "{\"code\":0,\"msg\":\"修改分类成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"修改分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"修改分类错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClass1ApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        /// <summary>
        /// 删除分类信息
        /// </summary>
        /// <param name="id">分类ID</param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage Delete(int id)
        {
            string msg = string.Empty;
            try
            {
                Dictionary<string, object> keyValuePairs = this.GetUrlParams();
                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();

                // The ID comes as text from the URL parameters under "id".
                string deleteid = keyValuePairs["id"].ToString();

                paralistsys.Add(deleteid);
                hashSetsys.Add("deleteTikuFourClass", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                // Only the statement keyed deleteTikuFourClass runs; nothing else in this action
                // touches question links or draw counts.
                if (execline > 0)
                {
                    msg = "{\"code\":0,\"msg\":\"删除分类成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClass1ApiController/Delete(int id)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }

        /// <summary>
        /// 批量删除分类信息
        /// </summary>
        /// <param name="idsStr"></param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage batchDelete(string idsStr)
        {
            string msg = string.Empty;
            try
            {

                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();

                // The trailing separator is dropped, so "2,6," becomes "2,6". Empty input makes
                // Substring throw, which the catch reports as code 1.
                string ids = idsStr.Substring(0, idsStr.Length - 1).ToString();
                paralistsys.Add(ids);
                hashSetsys.Add("batchdeleteTikuFourClass", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    msg = "{\"code\":0,\"msg\":\"删除分类成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClass1ApiController/Delete(int id)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }

        /// <summary>
        /// 设置分类仿真抽题数量
        /// </summary>
        /// <param name="param">分类仿真数量数据</param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage Postaddfz([FromBody]TikuksClassFz param)
        {
            string msg = string.Empty;
            try
            {

                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
                int execline = 0;
                //判断最大数量
                DataTable fzlistdt = MyBll.GetDataTableToID("selectTikuksClassOrFzlistSumNumber");
                int TikuksClassOrFzlistSumNumber;
                if (fzlistdt == null || fzlistdt.Rows[0]["total"].ToString() == "")
                {
                    TikuksClassOrFzlistSumNumber = 0;
                }
                else {
                    TikuksClassOrFzlistSumNumber = Convert.ToInt32(fzlistdt.Rows[0]["total"]);
                }
                // Under 51 means the stored total is at most 50. A larger stored total rejects
                // every request here, even one that lowers a count.
                if (TikuksClassOrFzlistSumNumber<51)
                {
                    // Concatenating with "" turns SortId into text, with null becoming "". Quotes
                    // are doubled before it is spliced into the WHERE literal.
                    DataTable isselectTikuksClassOrFzInfo = MyBll.GetDataTableToIDWhere("isselectTikuksClassOrFzInfo", " where SortId='" + SqlEscape(param.SortId + "") + "'");
                    if (isselectTikuksClassOrFzInfo!=null&&isselectTikuksClassOrFzInfo.Rows.Count>0)
                    {
                        //判断是否可以抽取足够的题库
                        if (Convert.ToInt32(param.Fzks_percentage)>(50-(TikuksClassOrFzlistSumNumber- Convert.ToInt32(isselectTikuksClassOrFzInfo.Rows[0][1]))))
                        {
                            msg = "{\"code\":1,\"msg\":\"修改分类仿真数量错误！！抽题数量需要控制到50.\"}";
                        }
                        else {
                            // Parameters are SortId then the new count, the order
                            // updateTikuksClassOrFzlist expects.
                            paralistsys.Add(param.SortId);
                            paralistsys.Add(param.Fzks_percentage);
                            hashSetsys.Add("updateTikuksClassOrFzlist", paralistsys);
                            execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                            if (execline > 0)
                            {
                                msg = "{\"code\":0,\"msg\":\"修改分类仿真数量成功！！\"}";
                            }
                            else
                            {
                                msg = "{\"code\":1,\"msg\":\"修改分类仿真数量错误！！\"}";
                            }
                        }
                    
                    }
                    else
                    {
                        //判断是否可以抽取足够的题库
                        if (Convert.ToInt32(param.Fzks_percentage) > (50 - (TikuksClassOrFzlistSumNumber)))
                        {
                            // A category with no row yet may use only what the full total leaves:
                            // with a total of 40, up to 10 is accepted and 12 is refused.
                            msg = "{\"code\":1,\"msg\":\"新增分类仿真数量错误！！抽题数量需要控制到50.\"}";
                        }
                        else
                        {
                            // Each new draw-count row is keyed by a fresh GUID, followed by
                            // SortId, the count, a fixed description and the creation time.
                            string FzksInfoksid = Guid.NewGuid().ToString();
                            paralistsys.Add(FzksInfoksid);
                            paralistsys.Add(param.SortId);
                            paralistsys.Add(param.Fzks_percentage);
                            paralistsys.Add("仿真题设置数量");
                            paralistsys.Add(DateTime.Now.ToString());
                            hashSetsys.Add("insertTikuksClassOrFzlist", paralistsys);
                            execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                            if (execline > 0)
                            {
                                msg = "{\"code\":0,\"msg\":\"新增分类仿真数量成功！！\"}";
                            }
                            else
                            {
                                msg = "{\"code\":1,\"msg\":\"新增分类仿真数量错误！！\"}";
                            }
                        }
                      

                    }


                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"添加分类仿真数量失败！请输入抽取数量小于等于50的数据。\"}";
                }
            }
            catch (Exception ex)
            {
                // Conversion failures such as a non-numeric Fzks_percentage land here, and they
                // get the insert-failure message even on the update path.
                msg = "{\"code\":1,\"msg\":\"新增分类仿真数量错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClass1ApiController/Postaddfz([FromBody]TikuClassFz param)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Null passes through; otherwise each ' becomes '', keeping the value inside a SQL
            // string literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
