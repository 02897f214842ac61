/*
 * Maps each name to a fixed T-SQL text. Get returns the text and BaseService runs it. The texts
 * come in three shapes: complete inserts, updates and deletes with @pN placeholders; selects
 * ending in "from", which become runnable only after GetDataTableToIDWhere appends a table and
 * conditions; and two inserts whose {p0} takes a whole VALUES list built by the caller. Every
 * update keeps the row key in @p0 and the new values from @p1 on, so the caller's list starts with
 * the ID.
 */
using System.Collections.Generic;

namespace Angel.DAL.BaseDAL
{
    /// <summary>
    /// 命名的T-SQL语句。值以参数@p0、@p1…按调用方给出的顺序绑定；"in (@pN)"中的逗号分隔ID列表
    /// 每个ID一个参数；{pN}处拼接调用方构造的SQL文本（VALUES列表）。以"from"结尾的语句后接调用方的SQL片段。
    /// </summary>
    public static class SqlStatements
    {
        private static readonly Dictionary<string, string> Statements = new Dictionary<string, string>
        {
            // 管理员
            { "selectManager", "select ManageID, ManageName, ManageLevel, LastTime, LastIP from" },
            { "selectcountManager", "select count(*) as total from" },
            { "selectLoginManager", "select ManageID, ManageName from AExam_Admin" },
            { "insertManager", "insert into AExam_Admin (ManageName, ManagePwd, ManageLevel, LastTime, LastIP) values (@p0, @p1, @p2, @p3, @p4)" },
            { "updataManager", "update AExam_Admin set ManageName=@p1, ManagePwd=@p2 where ManageID=@p0" },
            { "deleteManager", "delete from AExam_Admin where ManageID=@p0" },
            { "batchdeleteManager", "delete from AExam_Admin where ManageID in (@p0)" },
            { "insertManagerLog", "insert into AExam_Admin_loginlog (UserID, UserName, RoleID, RoleName, LoginIP, IsSucceed, LoginTime, AddTime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)" },
            { "selectManagerLog", "select * from" },
            { "selectcountManagerLog", "select count(*) as total from" },
            { "deleteManagerLog", "delete from AExam_Admin_loginlog where ID=@p0" },
            { "batchdeleteManagerLog", "delete from AExam_Admin_loginlog where ID in (@p0)" },
            { "selectMenuList", "select * from" },

            // 会员
            { "selectMemberUser", "select * from" },
            { "selectMemberUsertotalCount", "select count(*) as total from" },
            { "selectLoginMember", "select * from" },
            { "insertMemberUser", "insert into AExam_MemberUser (UserName, PassWord, TrueName, Sex, Birthday, Email, UserFace, IdCard, Subject, CarModel, Province, AddTime, UpdateTime, LastIP, LastTime, Expiration, Remarks) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16)" },
            { "updataMemberUser", "update AExam_MemberUser set PassWord=@p1, TrueName=@p2, Sex=@p3, Birthday=@p4, Email=@p5, IdCard=@p6, Subject=@p7, CarModel=@p8, UpdateTime=@p9, Expiration=@p10, Remarks=@p11 where ID=@p0" },
            { "deleteMemberUser", "delete from AExam_MemberUser where ID=@p0" },
            { "batchdeleteMemberUser", "delete from AExam_MemberUser where ID in (@p0)" },
            { "insertMemberUserLog", "insert into AExam_MemberUser_loginlog (UserID, UserName, KeMuId, KeMuName, LoginIP, IsSucceed, LoginTime, AddTime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)" },
            { "selectMemberUserLog", "select * from" },
            { "selectcountMemberUserLog", "select count(*) as total from" },
            { "deleteMemberUserLog_one", "delete from AExam_MemberUser_loginlog where ID=@p0" },
            { "batchdeleteMemberUserLog", "delete from AExam_MemberUser_loginlog where ID in (@p0)" },
            { "insertMemberRole", "insert into AExam_MemberRole (Userid, TikuClassid, Subject, AdminID, AddTime) values (@p0, @p1, @p2, @p3, @p4)" },
            { "batchdeleteMemberRole", "delete from AExam_MemberRole where Userid=@p0" },

            // 科目一分类
            { "selectTikuClass", "select * from" },
            { "selectcountTikuClass", "select count(*) as total from" },
            { "insertTikuClass", "insert into AExam_TikuClass (SortName, ViewFlag, ParentID, SortPath, Sequence, show) values (@p0, @p1, @p2, @p3, @p4, @p5)" },
            { "updataTikuClass", "update AExam_TikuClass set SortName=@p1, ViewFlag=@p2, ParentID=@p3, Sequence=@p4, show=@p5 where ID=@p0" },
            { "deleteTikuClass", "delete from AExam_TikuClass where ID=@p0" },
            { "batchdeleteTikuClass", "delete from AExam_TikuClass where ID in (@p0)" },
            { "selectTikuClassOrFzlist", "select a.ID, a.SortName, a.ParentID, b.Fzks_percentage from" },
            { "selectTikuClassOrFzlistCount", "select count(*) as total from" },
            { "selectTikuClassOrFzlistSumNumber", "select sum(Fzks_percentage) as total from AExam_FzksInfo" },
            { "isselectTikuClassOrFzInfo", "select SortId, Fzks_percentage from AExam_FzksInfo" },
            { "QueryAExamFzksInfo", "select SortId, Fzks_percentage from AExam_FzksInfo" },
            { "insertTikuClassOrFzlist", "insert into AExam_FzksInfo (ID, SortId, Fzks_percentage, FzksName, AddTime) values (@p0, @p1, @p2, @p3, @p4)" },
            { "updateTikuClassOrFzlist", "update AExam_FzksInfo set Fzks_percentage=@p1 where SortId=@p0" },

            // 科目四分类
            { "selectTikuFourClass", "select * from" },
            { "selectcountTikuFourClass", "select count(*) as total from" },
            { "insertTikuFourClass", "insert into AExam_TikuksClass (SortName, ViewFlag, ParentID, SortPath, Sequence, show) values (@p0, @p1, @p2, @p3, @p4, @p5)" },
            { "updataTikuFourClass", "update AExam_TikuksClass set SortName=@p1, ViewFlag=@p2, ParentID=@p3, Sequence=@p4, show=@p5 where ID=@p0" },
            { "deleteTikuFourClass", "delete from AExam_TikuksClass where ID=@p0" },
            { "batchdeleteTikuFourClass", "delete from AExam_TikuksClass where ID in (@p0)" },
            { "selectTikuksClassOrFzlist", "select a.ID, a.SortName, a.ParentID, b.Fzks_percentage from" },
            { "selectTikuksClassOrFzlistCount", "select count(*) as total from" },
            { "selectTikuksClassOrFzlistSumNumber", "select sum(Fzks_percentage) as total from AExam_FzksInfoks" },
            { "isselectTikuksClassOrFzInfo", "select SortId, Fzks_percentage from AExam_FzksInfoks" },
            { "QueryAExamFzksInfos", "select SortId, Fzks_percentage from AExam_FzksInfoks" },
            { "insertTikuksClassOrFzlist", "insert into AExam_FzksInfoks (ID, SortId, Fzks_percentage, FzksName, AddTime) values (@p0, @p1, @p2, @p3, @p4)" },
            { "updateTikuksClassOrFzlist", "update AExam_FzksInfoks set Fzks_percentage=@p1 where SortId=@p0" },

            // 科目一试题
            { "selectTiku_one", "select * from" },
            { "selectcountTiku_one", "select count(*) as total from" },
            { "insertTiku_one", "insert into AExam_Tiku (TRY_SUBJECT, TRY_KEY, a, b, c, d, CLASS, img, voice, video, SortID, jiexi, AddTime, display, qustType, Sequence) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15)" },
            { "updataTiku_one", "update AExam_Tiku set TRY_SUBJECT=@p1, TRY_KEY=@p2, a=@p3, b=@p4, c=@p5, d=@p6, CLASS=@p7, img=@p8, voice=@p9, video=@p10, SortID=@p11, display=@p12, qustType=@p13, Sequence=@p14 where ID=@p0" },
            { "deleteTiku_one", "delete from AExam_Tiku where ID=@p0" },
            { "batchdeleteTiku_one", "delete from AExam_Tiku where ID in (@p0)" },
            { "insertTikuClassOrTiku", "insert into AExam_TikuClass_Tiku (ClassId, TikuId) {p0}" },
            { "deleteTikuClassOrTiku", "delete from AExam_TikuClass_Tiku where TikuId=@p0" },
            { "batchdeleteTikuClassOrTiku", "delete from AExam_TikuClass_Tiku where TikuId in (@p0)" },

            // 科目四试题
            { "selectTikuFour", "select * from" },
            { "selectcountTikuFour", "select count(*) as total from" },
            { "insertTikuFour", "insert into AExam_Tikuks (TRY_SUBJECT, TRY_KEY, a, b, c, d, CLASS, img, voice, video, SortID, jiexi, AddTime, display, qustType, Sequence) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15)" },
            { "updataTikuFour", "update AExam_Tikuks set TRY_SUBJECT=@p1, TRY_KEY=@p2, a=@p3, b=@p4, c=@p5, d=@p6, img=@p7, voice=@p8, video=@p9, SortID=@p10, display=@p11, qustType=@p12, Sequence=@p13 where ID=@p0" },
            { "deleteTikuFour", "delete from AExam_Tikuks where ID=@p0" },
            { "batchdeleteTikuFour", "delete from AExam_Tikuks where ID in (@p0)" },
            { "insertTikuClassOrTikuks", "insert into AExam_TikuClass_Tikuks (ClassId, TikuId) {p0}" },
            { "deleteTikuClassOrTikuks", "delete from AExam_TikuClass_Tikuks where TikuId=@p0" },
            { "batchdeleteTikuClassOrTikuks", "delete from AExam_TikuClass_Tikuks where TikuId in (@p0)" },

            // 前台练习
            { "selectTikuClass_user", "select a.* from" },
            { "selectTiku_user", "select * from" },
            { "selectTikuOrder_user", "select * from" },
            { "selectTikuLearningTest_user", "select * from" },
            { "selectTiKuUserInfo", "select * from" },
            { "selectTikuAnswercount_user", "select count(*) as mycount from" },
            { "insertTikuOrder_user", "insert into AExam_Memberbank (ntype, Userid, Tiku_id, Tiku_isok, result, doAnswer, answer, times, AddTime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)" },
            { "insertTikuOrder_users", "insert into AExam_Memberbanks (ntype, Userid, Tiku_id, Tiku_isok, result, doAnswer, answer, times, AddTime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)" },
            { "updateTikuOrder_user", "update AExam_Memberbank set Tiku_isok=@p1, result=@p2, doAnswer=@p3, answer=@p4 where id=@p0" },
            { "updateTikuOrder_users", "update AExam_Memberbanks set Tiku_isok=@p1, result=@p2, doAnswer=@p3, answer=@p4 where id=@p0" },
            { "deleteTiKuUserInfo", "delete from AExam_Memberbank where Userid=@p0 and Tiku_isok=0" },
            { "deleteTiKuUserInfos", "delete from AExam_Memberbanks where Userid=@p0 and Tiku_isok=0" },
        };

        /// <summary>
        /// Returns the stored text unchanged. Callers such as BaseService then add where clauses,
        /// bind parameters or paste {p0} text into their own copy of the string.
        /// </summary>
        public static string Get(string name)
        {
            // Lookup is exact and case-sensitive, and an unknown name throws KeyNotFoundException
            // rather than returning null. Get("updateManager") throws because the key is spelt
            // "updataManager", while Get("updateTikuClassOrFzlist") succeeds.
            return Statements[name];
        }
    }
}
