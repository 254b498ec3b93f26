/*
 * Integration tests for the data-access classes, run against the database reached through the
 * MySqlDb helper. Each test empties its tables with MySqlDb.Clear, then exercises inserts,
 * lookups, updates and deletes. Finally, it checks what one call returns when wrapped in
 * MySqlDb.Unreachable. Because the tests clear shared tables, they rely on the assembly-wide
 * setting that runs them one at a time.
 */
using System;
using System.Linq;
using MediInfoSysDal;
using MediInfoSysModels;
using Xunit;

namespace VAnalysisMangement.Tests
{
    public class DalTests
    {
        [Fact]
        public void LoginLookupFindsUserByNameAndTellsUnknownAndUnreachable()
        {
            MySqlDb.Clear("User");
            var dal = new UserDal();
            Assert.True(dal.InsertUser(new User { UserName = "D1001", UserPwd = "pw1", Email = "" }));

            User user = null;
            // IsUserExist returns a RetCode cast to int and fills the ref argument with the
            // matching user.
            Assert.Equal((int)RetCode.RET_USER_EXIST, dal.IsUserExist("D1001", ref user));
            Assert.Equal("pw1", user.UserPwd);
            Assert.Equal((int)RetCode.RET_USER_NOTEXIST, dal.IsUserExist("D9999", ref user));
            // Inside Unreachable, the same lookup gives RET_BD_DISCONNECTED, a code distinct from
            // RET_USER_NOTEXIST.
            Assert.Equal((int)RetCode.RET_BD_DISCONNECTED, MySqlDb.Unreachable(() => dal.IsUserExist("D1001", ref user)));
        }

        [Fact]
        public void UsersAreListedUpdatedAndDeleted()
        {
            MySqlDb.Clear("User");
            var dal = new UserDal();
            dal.InsertUser(new User { UserName = "admin", UserPwd = "a", Email = "a@x" });
            dal.InsertUser(new User { UserName = "D2", UserPwd = "b", Email = "" });
            // Single fails if the name is missing or repeated, so exactly one admin row is
            // expected after Clear.
            var admin = dal.GetAllUser().Single(u => u.UserName == "admin");

            admin.UserPwd = "changed";
            Assert.True(dal.UpdateUser(admin));
            User read = null;
            // The update is checked by reading the row back through the name lookup.
            dal.IsUserExist("admin", ref read);
            Assert.Equal("changed", read.UserPwd);

            Assert.True(dal.DeleteUser(admin));
            Assert.Equal(new[] { "D2" }, dal.GetAllUser().Select(u => u.UserName));
            // When unreachable, GetAllUser gives an empty list rather than null.
            Assert.Empty(MySqlDb.Unreachable(() => dal.GetAllUser()));
        }

        [Fact]
        public void PanelCheckResultWithItemsIsStoredFoundByRangeAndDeviceAndDuplicatesTolerated()
        {
            MySqlDb.Clear("t_checkresult", "t_checkitems");
            var dal = new PanelChkResultDal();
            // rec and items are literal SQL value tuples passed straight to the inserts. The check
            // time 20260101103000 and the device 1001 are repeated as separate arguments, and
            // these two values tie the item rows to the record.
            string rec = "('20260101103000','Canine','1.0','P1','Lucky','Tom','0','3','h1','h2','20260101102500','Serum','1001','','Panel1','L1','1')";
            string items = "('20260101103000','ALB','30.1','g/L',1,0,'','','30.1','25','40','1001'),"
                         + "('20260101103000','GLU','5.2','mmol/L',2,0,'','','5.2','3.9','6.1','1001')";
            Assert.True(dal.InsertPanelChkResult_DZ(rec, "20260101103000", "1001"));
            Assert.True(dal.InsertPanelChkItems_DZ(items, "20260101103000", "1001"));
            // 同一记录再次插入（唯一键 1062）被容忍
            Assert.True(dal.InsertPanelChkResult_DZ(rec, "20260101103000", "1001"));
            Assert.True(dal.InsertPanelChkItems_DZ(items, "20260101103000", "1001"));

            // The arguments are a start time, an end time and a user name. D1001 finds the record
            // and D1002 does not, while admin finds it in either letter case, so that name is
            // matched without the user filter.
            var found = dal.FindAllPanelChkResult_DZ("20260101000000", "20260101235959", "D1001");
            Assert.Equal("Lucky", Assert.Single(found).Name);
            Assert.Empty(dal.FindAllPanelChkResult_DZ("20260101000000", "20260101235959", "D1002"));
            Assert.Single(dal.FindAllPanelChkResult_DZ("20260101000000", "20260101235959", "admin"));
            Assert.Single(dal.FindAllPanelChkResult_DZ("20260101000000", "20260101235959", "Admin"));
            // The next day's range returns nothing even for admin, so the time filter still
            // applies to it.
            Assert.Empty(dal.FindAllPanelChkResult_DZ("20260102000000", "20260102235959", "admin"));
            // Names are sorted before comparing, so no row order is asserted.
            Assert.Equal(new[] { "ALB", "GLU" }, dal.FindPanelChkItem_DZ("20260101103000", "1001").Select(i => i.tname).OrderBy(n => n));
            // When unreachable, the insert returns false instead of throwing.
            Assert.False(MySqlDb.Unreachable(() => dal.InsertPanelChkResult_DZ(rec, "20260101103000", "1001")));
        }

        [Fact]
        public void TestResultsAreInsertedFoundUpdatedAndDeleted()
        {
            MySqlDb.Clear("testresults", "t_checkitems");
            var dal = new TestresultsDal();
            var t0 = new DateTime(2026, 1, 1, 10, 0, 0);
            // This inserts three rows whose chkdatetime is 0, 5 and 10 minutes after t0, with each
            // orderid equal to those minutes.
            foreach (var (name, min) in new[] { ("ALB", 0), ("GLU", 5), ("BUN", 10) })
            {
                Assert.True(dal.InsertTestresults(new Testresults { chkdatetime = t0.AddMinutes(min), tname = name, chinesename = name == "ALB" ? "白蛋白" : "其他", result = "1", unit = "u", srllimit = "", tresult = "", tresultVal = "1", datetime = t0, llimit = "0", ulimit = "2", orderid = min }));
            }
            // The lookup matches part of chinesename: 白蛋 finds only the ALB row, whose name is
            // 白蛋白.
            Assert.Equal("ALB", Assert.Single(dal.GetTestresultsBytName("白蛋")).tname);
            Assert.Equal(3, dal.GetAllTestresults().Count);
            // GetTestresults(2) gives the two rows with the latest times and highest orderids, in
            // descending order: BUN at 10 minutes, then GLU at 5 minutes.
            Assert.Equal(new[] { "BUN", "GLU" }, dal.GetTestresults(2).Select(r => r.tname));
            // GetFindTestresults takes a whole SQL query text.
            Assert.Single(dal.GetFindTestresults("select * from testresults where tname='GLU'"));

            var glu = dal.GetTestresultsBytName("其他").Single(r => r.tname == "GLU");
            Assert.Equal(5, glu.orderid);
            // 以原项目名与原检测时间为键，检测时间也随之修改
            glu.result = "9.9";
            glu.chkdatetime = t0.AddMinutes(30);
            Assert.True(dal.UpdateTestresults(glu, "GLU", t0.AddMinutes(5)));
            var updated = dal.GetFindTestresults("select * from testresults where tname='GLU'").Single();
            Assert.Equal(("9.9", t0.AddMinutes(30)), (updated.result, updated.chkdatetime));
            Assert.True(dal.DeleteTestresults(glu));
            Assert.Equal(2, dal.GetAllTestresults().Count);

            // This overload takes only the values text, and it has no device ID in the tuple. The
            // row is still found below under device 1001.
            Assert.True(dal.InsertPanelChkItems_DZ("('20260101100000','ALB','30','g/L',1,0,'','','30','25','40')"));
            Assert.Single(new PanelChkResultDal().FindPanelChkItem_DZ("20260101100000", "1001"));
            // When unreachable, GetAllTestresults gives an empty list.
            Assert.Empty(MySqlDb.Unreachable(() => dal.GetAllTestresults()));
        }

        [Fact]
        public void CheckResultsAreReadAndDeletedOverTheChkResultModel()
        {
            MySqlDb.Clear("testresults", "t_User_CheckResult");
            var tdal = new TestresultsDal();
            var t0 = new DateTime(2026, 2, 1, 9, 0, 0);
            tdal.InsertTestresults(new Testresults { chkdatetime = t0, tname = "ALB", chinesename = "白蛋白", result = "1", unit = "", srllimit = "", tresult = "", tresultVal = "", datetime = t0, llimit = "", ulimit = "" });
            tdal.InsertTestresults(new Testresults { chkdatetime = t0.AddMinutes(1), tname = "GLU", chinesename = "葡萄糖", result = "1", unit = "", srllimit = "", tresult = "", tresultVal = "", datetime = t0, llimit = "", ulimit = "" });
            // Each t_User_CheckResult row links a chinesename to a ResultName, and is written with
            // raw SQL.
            MySqlDb.Execute("INSERT INTO t_User_CheckResult(id,chinesename,ResultName) VALUES ('1','白蛋白','Lucky'),('2','葡萄糖','Max')");

            var dal = new CheckResultsDal();
            // Here GetChkResultByIDCard matches part of chinesename, not an ID card value.
            Assert.Equal("Lucky", Assert.Single(dal.GetChkResultByIDCard("白蛋")).ResultName);
            Assert.Equal(2, dal.GetAllChkResults().Count);
            Assert.Single(dal.GetTestresults(1));
            Assert.Equal(2, dal.GetFindChkResults("select * from t_User_CheckResult").Count);
            // 删除以 ResultChkDateTime 为检测时间、ResultName 为项目名
            Assert.True(dal.DeleteTestresults(new ChkResult { id = "2", ResultChkDateTime = t0, ResultName = "ALB" }));
            Assert.Single(dal.GetAllChkResults());
            // Unlike the TestresultsDal lists, this lookup gives null when unreachable.
            Assert.Null(MySqlDb.Unreachable(() => dal.GetChkResultByIDCard("白蛋")));
        }

        [Fact]
        public void SysInformationIsInsertedReadUpdatedByItsTypeAndDeleted()
        {
            MySqlDb.Clear("t_Sys_Information");
            var dal = new SysInformationDal();
            Assert.True(dal.InsertSysInformation(new SysInformation { SysType = "3", SysItemName = "全血", SysProjectDesc = "样本类型" }));
            Assert.True(dal.InsertSysInformation(new SysInformation { SysType = "4", SysItemName = "张三", SysProjectDesc = "送检者" }));
            // The type is passed as an int, while the model stores SysType as a string.
            Assert.Equal(("3", "全血", "样本类型"), dal.GetSysInformation(3).Select(s => (s.SysType, s.SysItemName, s.SysProjectDesc)).Single());

            // Rows are chosen by the old type 4 and receive every new field, so 张三 becomes 李四
            // under type 5, and the type 3 row is left untouched.
            Assert.True(dal.UpdateSysInformation(new SysInformation { SysType = "5", SysItemName = "李四", SysProjectDesc = "检验者" }, 4));
            Assert.Empty(dal.GetSysInformation(4));
            Assert.Equal("李四", dal.GetSysInformation(5).Single().SysItemName);
            Assert.Equal("全血", dal.GetSysInformation(3).Single().SysItemName);

            // Only SysType and SysItemName are given for the delete.
            Assert.True(dal.DeleteSysInformation(new SysInformation { SysType = "3", SysItemName = "全血" }));
            Assert.Empty(dal.GetSysInformation(3));
            // When unreachable, GetSysInformation gives null rather than an empty list.
            Assert.Null(MySqlDb.Unreachable(() => dal.GetSysInformation(5)));
        }
    }
}
