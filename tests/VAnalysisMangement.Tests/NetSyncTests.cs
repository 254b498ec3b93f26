/*
 * Follows a device result from its MQTT text through DBAccess into MySQL, then into the local
 * SQLite, and checks time-range sync. Parse turns the message into a NetRecord_DZ the same way the
 * main window does. Each test ensures the local database, empties the MySQL result and item tables
 * and the local record tables, and sets SysStaticObject.UseDevId to the user id its later queries
 * pass. A reachable MariaDB is required.
 */
using System.Linq;
using MediInfoSysDal;
using Newtonsoft.Json;
using RalviVex;
using Xunit;

namespace VAnalysisMangement.Tests
{
    /// <summary>网络结果：MQTT 消息 → MySQL → 本地 SQLite，以及按时间段同步</summary>
    public class NetSyncTests
    {
        // 2026-01-01 10:30:00（程序按东八区换算，runsettings 设 TZ）
        const string Payload = "CMD_CHKRESULT|1001|{\"chkdatetime\":\"1767263400\",\"errcode\":\"0\",\"hardware1version\":\"h1\",\"hardware2version\":\"h2\","
            + "\"machineid\":\"1001\",\"panelid\":\"P1\",\"panelindex\":\"1\",\"panellot\":\"L1\",\"sampletype\":\"Serum\",\"softversion\":\"1.0\","
            + "\"patientinfo\":{\"age\":\"365\",\"id\":\"C1\",\"mastername\":\"Tom\",\"petname\":\"Lucky\",\"sex\":\"male\",\"species\":\"Canine\"},"
            + "\"testresults\":{\"ALB\":[\"1\",\"30.5\",\"25\",\"40\",\"25\",\"40\",\"g/L\"],\"GLOB\":[\"2\",\"30.0\",\"25\",\"45\",\"25\",\"45\",\"g/L\"],"
            + "\"ALB/GLOB\":[\"3\",\"1.02\",\"0.6\",\"1.5\",\"0.6\",\"1.5\",\"\"],\"α-HBDH\":[\"4\",\"250\",\"50\",\"200\",\"50\",\"200\",\"U/L\"]}}";

        /// <summary>与 WinMain.DoHandNewMQMsgWork 相同：取第三段，把设备的项目名换成属性名</summary>
        static NetRecord_DZ Parse(string msg)
        {
            // The JSON is the third '|' field, so the JSON itself must contain no '|'. The
            // replacements rewrite keys, for example "ALB/GLOB" becomes "ALB_GLOB" and "α-HBDH"
            // becomes "αHBDH". They apply to the whole JSON text, values included.
            string json = msg.Split('|')[2].Replace("/GLOB", "_GLOB").Replace("/ALT", "_ALT").Replace("/CRE", "_CRE")
                .Replace("/K", "_K").Replace("α-", "α").Replace("*PHOS", "_multiply_PHOS");
            return JsonConvert.DeserializeObject<NetRecord_DZ>(json);
        }

        [Fact]
        public void DeviceResultIsWrittenToMySqlAndCopiedToLocalOnce()
        {
            LocalDb.Ensure();
            MySqlDb.Clear("t_checkresult", "t_checkitems");
            LocalDb.ClearRecords();
            SysStaticObject.UseDevId = "admin";
            var db = new DBAccess();

            // Delivering the same message twice checks that both the remote insert and the sync
            // leave a single record.
            for (int i = 0; i < 2; i++) // 同一消息送达两次
            {
                Assert.True(db.NetMySql_NewRecord(Parse(Payload), "添加新纪录"));
                // Equal start and end select exactly this record by its local time key. "1001" is
                // the machine id from the payload.
                Assert.True(db.NetMySql_SyncChkTime("20260101103000", "20260101103000", "1001"));
            }

            var remote = new PanelChkResultDal();
            Assert.Single(remote.FindAllPanelChkResult_DZ("20260101000000", "20260101235959", "admin"));
            // Item names come back in the device's form (ALB/GLOB, α-HBDH), so the property names
            // are mapped back when stored. Ordinal ordering sorts α after the ASCII names.
            Assert.Equal(new[] { "ALB", "ALB/GLOB", "GLOB", "α-HBDH" },
                remote.FindPanelChkItem_DZ("20260101103000", "1001").Select(t => t.tname).OrderBy(n => n, System.StringComparer.Ordinal));

            var rec = Assert.Single(db.FindRecord("20260101103000", null, null));
            Assert.Equal("Lucky", rec.pid.petname);
            Assert.Equal("1001", rec.msh.machineid);
            Assert.Equal(4, rec.obxs.Count);
            // 250 exceeds the upper limit of 200, so the stored flag is "H".
            Assert.Equal("H", rec.obxs.Single(o => o.tname == "α-HBDH").tresult);

            // 英文界面：设备送 female，MySQL 存为 Female，同步到本地后读回
            DBAccess.Lang = 1;
            try
            {
                // Shifting chkdatetime by 60 seconds gives a new record whose time key is one
                // minute later.
                string female = Payload.Replace("1767263400", "1767263460").Replace("\"sex\":\"male\"", "\"sex\":\"female\"");
                Assert.True(db.NetMySql_NewRecord(Parse(female), "添加新纪录"));
                Assert.True(db.NetMySql_SyncChkTime("20260101103100", "20260101103100", "1001"));
            }
            finally
            {
                DBAccess.Lang = 0;
            }
            // The device's lowercase female is stored and read back capitalised.
            Assert.Equal("Female", Assert.Single(db.FindRecord("20260101103100", null, null)).pid.sex);
        }

        [Fact]
        public void DeviceUserSyncCopiesOnlyMissingRecordsAndOneWithoutItems()
        {
            LocalDb.Ensure();
            MySqlDb.Clear("t_checkresult", "t_checkitems");
            LocalDb.ClearRecords();
            SysStaticObject.UseDevId = "D1001";
            var remote = new PanelChkResultDal();
            foreach (string t in new[] { "20260105080000", "20260105090000", "20260105093000", "20260105100000" })
            {
                // The pet name is built from the hour digits, for example "Pet08" for the 08:00
                // record.
                remote.InsertPanelChkResult_DZ("('" + t + "','Canine','1.0','C','Pet" + t.Substring(8, 2) + "','Tom','雄性','3','h1','h2','" + t + "','Serum','1001','','P','L','1')", t, "1001");
            }
            // 09:00 的记录没有项目；09:30 的是英制单位，其后 10:00 的仍是国际单位
            remote.InsertPanelChkItems_DZ("('20260105080000','ALB','30','g/L',1,0,'','N','30','25','40','1001'),('20260105100000','ALB','31','g/L',1,0,'','N','31','25','40','1001'),"
                + "('20260105093000','ALB','3.1','g/dL',1,0,'','N','3.1','2.5','4','1001')", "", "1001");
            var db = new DBAccess();
            // Syncing one time by machine id copies only the 08:00 record.
            Assert.True(db.NetMySql_SyncChkTime("20260105080000", "20260105080000", "1001"));

            // WinMain.ThreadMethod 用本地已有的记录筛掉远程记录
            var local = db.GetCheckresults("20260105000000", "20260106000000", "D1001");
            // Before the range sync, local holds just that record.
            Assert.Equal("20260105080000", Assert.Single(local).strChkTIme);
            Assert.Equal("1001", local[0].strDeviceID);

            // The range sync by user id copies the three missing records without duplicating
            // 08:00.
            Assert.True(db.NetMySql_SyncChkTime("20260105000000", "20260106000000", "D1001"));
            var recs = db.FindRecord("20260105000000", "20260106000000", "");
            // FindRecord returns the newest record first.
            Assert.Equal(new[] { "20260105100000", "20260105093000", "20260105090000", "20260105080000" }, recs.Select(r => r.obr.chktime));
            // The 10:00 item is UnitType 0 and the 09:30 item UnitType 1, so one record's unit
            // does not carry over to the next.
            Assert.Equal((0, 1), (Assert.Single(recs[0].obxs).unittype, Assert.Single(recs[1].obxs).unittype));
            // A result with no items is still copied, with an empty item list.
            Assert.Empty(recs[2].obxs);
            Assert.Single(recs[3].obxs);
        }
    }
}
