/*
 * Plain data carriers passed between controllers, views and the named statements. Every member is
 * an auto-property, and most hold strings, even IDs, flags and times, so values keep whatever text
 * form the caller gives them. The subject-four types TikuksClass, Tikuks and TikuksClassFz derive
 * from their subject-one counterparts and add nothing, so code written against the base type takes
 * either one. TikuTree and TreeMenu nest through their children lists.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Angel.Models
{
    /// <summary>
    /// 题库分类（科目一）
    /// </summary>
    public class TikuClass
    {
        public string ID { get; set; }
        public string SortName { get; set; }
        public string ViewFlag { get; set; }
        public string ParentID { get; set; }
        public string Sequence { get; set; }
        public string show { get; set; }
    }

    /// <summary>
    /// 题库分类（科目四）
    /// </summary>
    public class TikuksClass : TikuClass
    {
    }

    /// <summary>
    /// 试题（科目一）
    /// </summary>
    public class Tiku
    {
        /// <summary>
        /// Covers the AExam_Tiku columns except jiexi, which insertTiku_one writes but no property
        /// carries. SortPath, number, anwser and isred appear in none of the SqlStatements texts
        /// for this table.
        /// </summary>
        public string ID { get; set; }
        public string TRY_SUBJECT { get; set; }
        public string TRY_KEY { get; set; }
        public string a { get; set; }
        public string b { get; set; }
        public string c { get; set; }
        public string d { get; set; }
        public string CLASS { get; set; }
        public string img { get; set; }
        public string voice { get; set; }
        public string video { get; set; }
        public string SortID { get; set; }
        public string SortPath { get; set; }
        public string AddTime { get; set; }
        public string display { get; set; }
        public string qustType { get; set; }
        public string Sequence { get; set; }
        /// <summary>
        /// 第几题
        /// </summary>
        public string number { get; set; }
        /// <summary>
        /// 答案（数字形式，如"24"）
        /// </summary>
        public string anwser { get; set; }
        public string isred { get; set; }
    }

    /// <summary>
    /// 试题（科目四）
    /// </summary>
    public class Tikuks : Tiku
    {
    }

    /// <summary>
    /// 题号列表项
    /// </summary>
    public class TikuNumber
    {
        public string number { get; set; }
        public string id { get; set; }
        public string isred { get; set; }
    }

    /// <summary>
    /// 练习成绩
    /// </summary>
    public class UserScore
    {
        public string UserID { get; set; }
        public int TotalCount { get; set; }
        public int CountOk { get; set; }
        public int CountEr { get; set; }
        public double TScore { get; set; }
    }

    /// <summary>
    /// Ajax返回结果
    /// </summary>
    public class AjaxResult
    {
        public int Success { get; set; }
        public int NoWrite { get; set; }
        public int Error { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// 上传返回结果
    /// </summary>
    public class uploadFile
    {
        public int code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// data wraps the uploaded path, so serialized output nests it as data.src.
        /// </summary>
        public UploadFileData<string> data { get; set; }
    }

    public class UploadFileData<T>
    {
        /// <summary>
        /// There is no parameterless constructor, so src must be given when the object is created,
        /// as in new UploadFileData&lt;string&gt;(path).
        /// </summary>
        public UploadFileData(T src)
        {
            this.src = src;
        }
        public T src { get; set; }
    }

    /// <summary>
    /// 下拉框分类
    /// </summary>
    public class MTikuClass
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    public class EditOjbectClass
    {
        public SelectList Myselect { get; set; }
        public TikuClass Tiku_class { get; set; }
    }

    public class EditOjbectClasstkks
    {
        public SelectList Myselect { get; set; }
        /// <summary>
        /// Unlike EditOjbectClass, which holds a class record, this pairs the SelectList with a
        /// Tikuks question rather than a TikuksClass.
        /// </summary>
        public Tikuks tikus { get; set; }
    }

    /// <summary>
    /// 会员
    /// </summary>
    public class MemberUser
    {
        /// <summary>
        /// Holds the AExam_MemberUser fields except UserFace and Province. insertMemberUser's
        /// 17-value list therefore needs those two values from outside this class, while
        /// updataMemberUser's 12 values all have a property here.
        /// </summary>
        public string ID { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string TrueName { get; set; }
        public string Sex { get; set; }
        public string Birthday { get; set; }
        public string Email { get; set; }
        public string IdCard { get; set; }
        public string Subject { get; set; }
        public string CarModel { get; set; }
        public string AddTime { get; set; }
        public string UpdateTime { get; set; }
        public string LastIP { get; set; }
        public string LastTime { get; set; }
        public string Expiration { get; set; }
        public string Remarks { get; set; }
    }

    /// <summary>
    /// 会员题库权限
    /// </summary>
    public class MemberRole
    {
        public string userid { get; set; }
        public string Subject { get; set; }
        public List<TikuTree> data { get; set; }
    }

    public class MemberUserLoginLog
    {
        /// <summary>
        /// UserID and KeMuId are ints while IsSucceed is a string. insertMemberUserLog also needs
        /// LoginIP, LoginTime and AddTime, which this class does not carry.
        /// </summary>
        public int UserID { get; set; }
        public string UserName { get; set; }
        public int KeMuId { get; set; }
        public string KeMuName { get; set; }
        public string IsSucceed { get; set; }
    }

    /// <summary>
    /// 管理员
    /// </summary>
    public class AdminUser
    {
        public string ManageID { get; set; }
        public string ManageName { get; set; }
        public string ManagePwd { get; set; }
        /// <summary>
        /// ReManagePwd has no column in any statement; insertManager and updataManager write only
        /// ManagePwd.
        /// </summary>
        public string ReManagePwd { get; set; }
        public string ManageLevel { get; set; }
        public string LastTime { get; set; }
        public string LastIP { get; set; }
    }

    /// <summary>
    /// 管理员登录参数
    /// </summary>
    public class AdminLogin
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    public class AdminLoginLog
    {
        /// <summary>
        /// Same shape as MemberUserLoginLog, with RoleID and RoleName in place of KeMuId and
        /// KeMuName, matching the third and fourth columns of insertManagerLog.
        /// </summary>
        public int UserID { get; set; }
        public string UserName { get; set; }
        public int RoleID { get; set; }
        public string RoleName { get; set; }
        public string IsSucceed { get; set; }
    }

    /// <summary>
    /// 题库分类树
    /// </summary>
    public class TikuTree
    {
        public string id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// A node holds its sub-nodes here, so the tree can nest to any depth.
        /// </summary>
        public List<TikuTree> children { get; set; }
    }

    /// <summary>
    /// 后台菜单树
    /// </summary>
    public class TreeMenu
    {
        public string title { get; set; }
        public string href { get; set; }
        public string fontFamily { get; set; }
        public string icon { get; set; }
        /// <summary>
        /// spread and isCheck are false unless set.
        /// </summary>
        public bool spread { get; set; }
        public bool isCheck { get; set; }
        public List<TreeMenu> children { get; set; }
    }

    /// <summary>
    /// 仿真考试分类抽题数量（科目一）
    /// </summary>
    public class TikuClassFz
    {
        public string SortId { get; set; }
        /// <summary>
        /// Matches the two columns read by isselectTikuClassOrFzInfo and QueryAExamFzksInfo. The
        /// value is held as a string even though selectTikuClassOrFzlistSumNumber sums the column
        /// in SQL.
        /// </summary>
        public string Fzks_percentage { get; set; }
    }

    /// <summary>
    /// 仿真考试分类抽题数量（科目四）
    /// </summary>
    public class TikuksClassFz : TikuClassFz
    {
    }
}
