/*
 * Drives the reference-value item settings, item deletion, case record save and edit, and the
 * conditional query through DBAccess on the shared local SQLite. Record builds a RecordAllInfo
 * with fixed patient and panel fields, plus one OBX per triple of item name, result and unit.
 * Tests that create records clear the record tables first and set SysStaticObject.UseDevId; item
 * tests restore what they change.
 */
using System;
using System.Linq;
using RalviVex;
using Xunit;

namespace VAnalysisMangement.Tests
{
    /// <summary>参考值窗口的项目设置(ProjectAdd)、病例资料保存(WinMain.btnUpdateRecord_Click)与条件查询(QueryResults)，按窗口的调用方式</summary>
    public class RecordAndItemTests
    {
        readonly DBAccess db = new DBAccess();

        public RecordAndItemTests()
        {
            LocalDb.Ensure();
        }

        /// <summary>与 HL7msg.Unpack 交给 DBAccess.NewRecord 的记录相同的字段</summary>
        static RecordAllInfo Record(string chktime, string name, string sex, string machineId, params string[] items)
        {
            var r = new RecordAllInfo();
            r.msh.machineid = machineId;
            r.msh.mnchip_version_3 = "1.0";
            r.msh.versionid = "2.3";
            r.pid.id = "C1";
            r.pid.species = "狗";
            r.pid.petname = name;
            r.pid.mastername = "Tom";
            r.pid.birthym = "20250101000000";
            r.pid.sex = sex;
            r.obr.chktime = chktime;
            r.obr.SpecimenReceivedTime = chktime;
            r.obr.swatchtype = "血清";
            r.obr.PanelErrcode = "0";
            r.obr.PanelID = "P1";
            r.obr.PanelLot = "L1";
            r.obr.PanelIndex = "1";
            // items: 项目名, 结果, 单位, ...
            for (int i = 0; i < items.Length; i += 3)
            {
                // Items are read in threes, so a count not divisible by three throws. Each OBX
                // gets tresult "N" and empty limits.
                r.obxs.Add(new OBXInfo { tname = items[i], result = items[i + 1], unit = items[i + 2], srllimit = "", tresult = "N", tresultVal = items[i + 1], datetime = chktime, llimit = "", ulimit = "" });
            }
            return r;
        }

        [Fact]
        public void ItemSettingsShowAndSaveChineseNameClinicalTextAndRatioAndKeepTheRanges()
        {
            // ProjectAdd 构造：该项目首行的中文名与比例，临床意义按语言
            const string item = "ProjectName='TBA' order by ProjectName";
            // This is the first TBA row in ProjectName order; index 2 is ChineseName and index 4
            // is G2En.
            var shown = db.GetListListString("ProjectName,ChineseName,unit,G2En", "t_Project", item)[0];
            Assert.Equal(new[] { "总胆汁酸", "1" }, new[] { shown[2], shown[4] });
            string clinicalCh = db.GetClinicalMap(0)["TBA"], clinicalEn = db.GetClinicalMap(1)["TBA"];
            Assert.StartsWith("升高提示肝功能不全", clinicalCh);
            const string rangeCols = "species,sex,AgeType,UnitType,llimit,ulimit,unit,llimitLine,ulimitLine";
            var ranges = db.GetListListString(rangeCols, "t_Project", "ProjectName='TBA' order by rowid");
            var rangesEn = db.GetListListString(rangeCols, "t_Project_En", "ProjectName='TBA' order by rowid");
            // TBA has 12 rows for each of the 19 species.
            Assert.Equal(19 * 12, ranges.Count);

            // BtnSave_Clicked：中文窗口存中文临床意义
            db.SaveProject_DZ("TBA", "胆汁酸 O'Neil\r\n第二行", "2.5", "胆汁酸", "t_Project");
            shown = db.GetListListString("ProjectName,ChineseName,unit,G2En", "t_Project", item)[0];
            Assert.Equal(new[] { "胆汁酸", "2.5" }, new[] { shown[2], shown[4] });
            // Every TBA row, not just the first, gets the new Chinese name and ratio.
            Assert.All(db.GetListListString("ChineseName,G2En", "t_Project", "ProjectName='TBA'"), r => Assert.Equal(new[] { "胆汁酸", "2.5" }, r.Skip(1)));
            // The limits and their rowid order are untouched by the save.
            Assert.Equal(ranges, db.GetListListString(rangeCols, "t_Project", "ProjectName='TBA' order by rowid"));
            // A quote and a CRLF inside the clinical text are stored intact.
            Assert.Equal("胆汁酸 O'Neil\r\n第二行", db.GetClinicalMap(0)["TBA"]);
            Assert.Equal(clinicalEn, db.GetClinicalMap(1)["TBA"]);

            // 英文窗口存英文临床意义，中文的不变
            db.SaveProject_DZ("TBA", "Bile acids", "2.5", "", "t_Project_En");
            Assert.Equal("Bile acids", db.GetClinicalMap(1)["TBA"]);
            Assert.Equal("胆汁酸 O'Neil\r\n第二行", db.GetClinicalMap(0)["TBA"]);
            Assert.Equal(rangesEn, db.GetListListString(rangeCols, "t_Project_En", "ProjectName='TBA' order by rowid"));

            // These two saves restore the original texts, name and ratio for other tests.
            db.SaveProject_DZ("TBA", clinicalCh, "1", "总胆汁酸", "t_Project");
            db.SaveProject_DZ("TBA", clinicalEn, "1", "", "t_Project_En");
        }

        [Fact]
        public void ItemDeleteInTheEnglishWindowRemovesThatSpeciesItemOnly()
        {
            // ReferenceRange.itemDel_Click：英文窗口的物种名只在 t_Project_En
            db.DelProjectItem_DZ("Falcon", "AMY", "t_Project_En");
            // Only Falcon's AMY rows go. Another English species and the matching Chinese species
            // keep their 12 rows each.
            Assert.Empty(db.GetListListString("llimit", "t_Project_En", "species='Falcon' and ProjectName='AMY'"));
            Assert.Equal(12, db.GetListListString("llimit", "t_Project_En", "species='Panda' and ProjectName='AMY'").Count);
            Assert.Equal(12, db.GetListListString("llimit", "t_Project", "species='老鹰' and ProjectName='AMY'").Count);
        }

        [Fact]
        public void CaseInformationIsSavedAndReadBack()
        {
            // Clearing first makes the Single lookup below reliable.
            LocalDb.ClearRecords();
            SysStaticObject.UseDevId = "admin";
            // 名字中的 _ / ( ) % 原样存入
            db.NewRecord(Record("20260201093000", "Lucky_2/(B) 5%", "雄性", "1001", "GLU", "5.2", "mmol/L", "ZZZ", "7", "u", "ALT", "42", "U/L"), null);
            var rec = Assert.Single(db.FindRecord("20260201093000", null, null));
            Assert.Equal("Lucky_2/(B) 5%", rec.pid.petname);

            // WinMain.GetCaseInfos 与 btnUpdateRecord_Click：编辑后的资料；结果按英制单位显示(GLU×G2En)
            double g2en = double.Parse(db.GetListListString("G2En", "t_Project", "ProjectName='GLU'")[0][1]);
            var ci = new CaseInfo
            {
                chktime = rec.obr.chktime, species = "猫", CaseNum = "C9", petname = "Mimi", mastername = "O'Brien", sex = "雌性", AgeDays = 720,
                swatchtype = "血浆", OrderingProvider = "张医生", SpecimenReceivedTime = "20260201090000", Tester = "李", Checker = "王", Diagnosis = "正常", Remark = "复查",
                obxsinfo = rec.obxs,
            };
            // GLU is shown in the converted unit. With a ratio of 18 it shows 93.6, and
            // UpdateRecord is expected to store 93.6/18 = 5.2. The one-decimal rounding is why the
            // check below uses precision 2.
            ci.obxs.Add(new OBXShow { tname = "GLU", result = (5.2 * g2en).ToString("f1") });
            // With no ratio, 7 is expected back as 7.
            ci.obxs.Add(new OBXShow { tname = "ZZZ", result = "7" });   // 无换算比例的项目
            ci.obxs.Add(new OBXShow { tname = "ALT", result = "45" });
            // UpdateRecord must write back every edited field and convert the results.
            db.UpdateRecord(ci, 1, 0);

            var back = Assert.Single(db.FindRecord("20260201093000", null, null));
            Assert.Equal(new[] { "猫", "C9", "Mimi", "O'Brien", "雌性", "血浆", "张医生", "20260201090000", "李", "王", "正常", "复查" },
                new[] { back.pid.species, back.pid.id, back.pid.petname, back.pid.mastername, back.pid.sex, back.obr.swatchtype, back.obr.OrderingProvider,
                    back.obr.SpecimenReceivedTime, back.obr.Tester, back.obr.Checker, back.obr.Diagnosis, back.obr.Remark });
            // The birth time is derived as the check time minus AgeDays (720 days).
            Assert.Equal(new DateTime(2026, 2, 1, 9, 30, 0).AddDays(-720).ToString("yyyyMMddHHmmss"), back.pid.birthym);
            // 存回记录自身的国际单位
            Assert.Equal(5.2, double.Parse(back.obxs.Single(o => o.tname == "GLU").result), 2);
            Assert.Equal(45, double.Parse(back.obxs.Single(o => o.tname == "ALT").result));
            Assert.Equal(7, double.Parse(back.obxs.Single(o => o.tname == "ZZZ").result));
        }

        [Fact]
        public void QueryByNameSexItemAndResultRangeFindsOnlyTheMatchingRecordsOfTheUsersDevice()
        {
            // Each record below fails exactly one condition, except the two expected matches.
            LocalDb.ClearRecords();
            foreach (var r in new[]
            {
                Record("20260301100000", "Lucky", "雄性", "1001", "ALB", "12.5", "g/L"),
                Record("20260301110000", "Lucky Boy", "雄性", "1001", "GLU", "50", "mmol/L", "ALB", "39", "g/L"),
                Record("20260301120000", "Lucky", "雌性", "1001", "ALB", "12.5", "g/L"),   // 性别不符
                Record("20260301130000", "Max", "雄性", "1001", "ALB", "12.5", "g/L"),     // 名字不符
                Record("20260301140000", "Lucky", "雄性", "1001", "ALB", "45", "g/L"),     // 结果超上限
                Record("20260301150000", "Lucky", "雄性", "1001", "ALB", "4.5", "g/L"),    // 结果低于下限
                Record("20260301160000", "Lucky", "雄性", "1001", "GLU", "12.5", "mmol/L", "ALB", "50", "g/L"), // 另一项目在范围内
                Record("20260301170000", "Lucky", "雄性", "1002", "ALB", "12.5", "g/L"),   // 别的设备
                Record("20260301180000", "Lucky", "雄性", "1001", "ALB", "---", "g/L"),    // 无结果
                Record("20260302100000", "Lucky", "雄性", "1001", "ALB", "12.5", "g/L"),   // 日期之外
            })
            {
                // Records are saved with machine ids 1001 and 1002.
                db.NewRecord(r, null);
            }
            // The query must exclude the 1002 record, so this user id is expected to limit results
            // to machine 1001.
            SysStaticObject.UseDevId = "D1001";

            // 与 QueryResults.BtnFindRecord_Clicked 拼的条件相同：名字 Luck，性别 雄性，项目 ALB，结果 5 到 40
            var start = new DateTime(2026, 3, 1);
            var Condition = "";
            // '%Luck%' also matches "Lucky Boy".
            Condition += " and Name like '%" + "Luck" + "%'";
            Condition += " and Sex ='" + "雄性" + "'";
            // Each item row must satisfy name and range together. So the 16:00 record fails: its
            // GLU 12.5 is in range, but its ALB 50 is not.
            Condition += " and CheckDateTime in (select distinct resultid from t_CheckItems where resultid like '%'";
            Condition += " and TName ='" + "ALB" + "'";
            // SQLite casts "---" to 0, so the no-result record fails the lower bound.
            Condition += " and cast(result as real)>'" + "5" + "'";
            Condition += " and cast(result as real)<'" + "40" + "'";
            Condition += ")";
            // The one-day window leaves out the next day's record.
            var found = db.FindRecord(start.ToString("yyyyMMddHHmmss"), start.AddDays(1).ToString("yyyyMMddHHmmss"), Condition);

            // The matches come newest first: 11:00, then 10:00.
            Assert.Equal(new[] { "20260301110000", "20260301100000" }, found.Select(r => r.obr.chktime));
        }
    }
}
