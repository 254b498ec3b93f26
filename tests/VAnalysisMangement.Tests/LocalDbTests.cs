/*
 * Drives the local SQLite database through DBAccess the way the settings windows do. Every
 * instance calls LocalDb.Ensure, so all tests share one patched database in the temp working
 * directory. Several tests change shared settings (language, unit, age unit, report types,
 * species, passwords, send time) and put them back, because other tests assert the seeded values.
 * Tests that call GetListListString read requested column k at index k+1.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace VAnalysisMangement.Tests
{
    /// <summary>本地 SQLite：首次启动建库与补丁，以及设置窗口的各项作业（按窗口的调用方式）</summary>
    public class LocalDbTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test gets its own DBAccess over the
        /// same files.
        /// </summary>
        readonly DBAccess db = new DBAccess();

        public LocalDbTests()
        {
            // Only the first test to run pays for creating and patching the databases.
            LocalDb.Ensure();
        }

        /// <summary>
        /// Because of the k+1 offset, r[1] is ProjectName, r[2] llimit, r[3] ulimit and r[4] unit.
        /// </summary>
        const string RangeCols = "ProjectName,llimit,ulimit,unit,llimitLine,ulimitLine";

        [Fact]
        public void StartupCreatesBothDatabasesAndPatchesFillReportTypesHospitalAndRanges()
        {
            // The relative path resolves inside the temp directory that Ensure made current.
            Assert.True(File.Exists(Path.Combine("Database", "VB50Analysis.db")));
            Assert.True(File.Exists(Path.Combine("Database", "temp.db")));
            // Every patch, including the repeated 1.4.38_3, must report success.
            Assert.All(LocalDb.PatchResults, Assert.True);

            // These counts are the rows the patches seed. Adding a seeded type row changes them.
            Assert.Equal(2, db.GetListString("TypeDes", "t_RptItemTipsType").Count);
            Assert.Equal(4, db.GetListString("TypeDes", "t_RptPaperType").Count);
            Assert.Equal(2, db.GetListString("TypeDes", "t_RptClinicalShowType").Count);
            Assert.Single(db.GetListString("HospitalName", "t_HospitalSetting"));

            // Argument 1 is compared as a set against DicSpecies values, since both sides are
            // sorted before comparing. SpeciesAddAndDelete relies on the same count of 19.
            Assert.Equal(19, db.GetPetList(0).Count);
            Assert.Equal(DBAccess.DicSpecies.Values.OrderBy(v => v), db.GetPetList(1).OrderBy(v => v));
            // 结果页按物种/年龄/性别/单位取限值（WinMain.GetCaseInfoObxs），中英文两表
            var dog = db.GetListListString(RangeCols, "t_Project", "species='狗' and AgeType ='1' and Sex ='0' and UnitType = '0'");
            // Each list holds one row per item.
            Assert.Equal(47, dog.Count);
            // The English table needs different AgeType, Sex and UnitType codes to reach the same
            // 47 rows.
            Assert.Equal(47, db.GetListListString(RangeCols, "t_Project_En", "species='Dog' and AgeType ='0' and Sex ='2' and UnitType = '1'").Count);
            // Skip(1) drops index 0, leaving ProjectName, llimit, ulimit and unit.
            Assert.Equal(new[] { "GLU", "4.1", "7.9", "mmol/L" }, dog.Single(r => r[1] == "GLU").Skip(1).Take(4));
            var gluCommon = db.GetListListString(RangeCols, "t_Project", "species='狗' and AgeType ='1' and Sex ='0' and UnitType = '1' and ProjectName='GLU'");
            // Skip(2) starts at llimit. Both limits are 18 times the UnitType 0 pair: 4.1×18=73.8
            // and 7.9×18=142.2.
            Assert.Equal(new[] { "73.8", "142.2", "mg/dL" }, gluCommon[0].Skip(2).Take(3));
            // 山羊的 LDH 同 1.4.39_1（1.4.40_1 在其后重拷 temp.db）
            Assert.Equal("600", db.GetListListString("ulimit", "t_Project_En", "species='Goat' and ProjectName='LDH'")[0][1]);
            // 临床意义与中文名
            Assert.Equal(47, db.GetClinicalMap(1).Count);
            // The map is keyed by ProjectName.
            Assert.Equal("葡萄糖", db.GetProjectChineseMap()["GLU"]);
        }

        [Fact]
        public void LanguageUnitAndAgeUnitSettings()
        {
            // 语言切换：传入当前语言，切到另一种；语言只存在中文表
            Assert.Equal(new[] { "中文" }, db.GetSysInfo(11, 1, 0));
            // ChangeSysLanguage(0) flips the value to English.
            db.ChangeSysLanguage(0);
            Assert.Equal(new[] { "英文" }, db.GetSysInfo(11, 1, 0));
            // Both reads return the same row, showing there is only one stored language value.
            Assert.Equal(new[] { "英文" }, db.GetSysInfo(11, 1, 1));
            // Passing the now-current language flips it back, restoring the start state for other
            // tests.
            db.ChangeSysLanguage(1);
            Assert.Equal(new[] { "中文" }, db.GetSysInfo(11, 1, 0));

            // 单位：中英文两表各自切换
            db.ChangeSysUnit(1, 0);
            // The second argument chose the Chinese table. The next line shows the English table
            // unchanged.
            Assert.Equal(new[] { "英制单位" }, db.GetSysInfo(13, 1, 0));
            Assert.Equal(new[] { "国际单位" }, db.GetSysInfo(13, 1, 1));
            db.ChangeSysUnit(1, 1);
            Assert.Equal(new[] { "英制单位" }, db.GetSysInfo(13, 1, 1));
            // Both tables are put back to 国际单位.
            db.ChangeSysUnit(0, 0);
            db.ChangeSysUnit(0, 1);
            Assert.Equal(new[] { "国际单位" }, db.GetSysInfo(13, 1, 0));
            Assert.Equal(new[] { "国际单位" }, db.GetSysInfo(13, 1, 1));

            // 年龄单位（AgeTypeSet）；Type 14–16 以外不改
            db.UpdateSysItem(0, 14, 2);
            // UpdateSysItem with first argument 0 wrote only the table read with last argument 0.
            // The other table still reads 0.
            Assert.Equal(new[] { "2" }, db.GetSysInfo(14, 0, 0));
            Assert.Equal(new[] { "0" }, db.GetSysInfo(14, 0, 1));
            db.UpdateSysItem(0, 9, 7);
            // Type 9 falls outside 14–16, so the request is ignored and the value stays 0. That 0
            // depends on SelectionListsAreSavedAndReadByTheirKey resetting the send time.
            Assert.Equal(new[] { "0" }, db.GetSysInfo(9, 0, 0));
            // Restores the age unit.
            db.UpdateSysItem(0, 14, 0);
        }

        [Fact]
        public void SelectionListsAreSavedAndReadByTheirKey()
        {
            // SysInformationWin 按按钮文字存取；主窗口按 Type 读
            Assert.Equal(new[] { "雄性", "雌性", "中性" }, db.GetSysInfoFromProjectDesc("宠物性别", 0));
            // The same list is reachable both by button text and by Type 1.
            Assert.Equal(new[] { "Male", "Female", "Neuter" }, db.GetSysInfo(1, 2, 1));

            // One value contains a single quote, so this checks that quoted text round-trips.
            db.SaveSysInfoItem(new List<string> { "张医生", "O'Neil" }, "送检者", 0);
            Assert.Equal(new[] { "张医生", "O'Neil" }, db.GetSysInfoFromProjectDesc("送检者", 0));
            // The button text 送检者 and Type 4 address the same list.
            Assert.Equal(new[] { "张医生", "O'Neil" }, db.GetSysInfo(4, 2, 0));
            db.SaveSysInfoItem(new List<string> { "Urine" }, "SampleType", 1);
            Assert.Equal(new[] { "Urine" }, db.GetSysInfo(3, 2, 1));
            // Saving the English SampleType list left the Chinese Type 3 list as seeded.
            Assert.Equal(new[] { "全血", "血清", "血浆" }, db.GetSysInfo(3, 2, 0));

            // 送检时间（TimeSet）
            db.SaveSysInfoItem(new List<string> { "30" }, "送检时间", 0);
            Assert.Equal(new[] { "30" }, db.GetSysInfo(9, 0, 0));
            // Reset to 0, the value LanguageUnitAndAgeUnitSettings expects for Type 9.
            db.SaveSysInfoItem(new List<string> { "0" }, "送检时间", 0);
            Assert.Equal(new[] { "0" }, db.GetSysInfo(9, 0, 0));
        }

        [Fact]
        public void ReportTypesAndHospitalInformation()
        {
            // Only this setter's return value is asserted.
            Assert.True(db.SetRptItemTipsTypeSelect(ResultShowType.TypeArrow));
            Assert.Equal(ResultShowType.TypeArrow, db.GetRptItemTipsTypeSelect());
            db.SetRptItemTipsTypeSelect(ResultShowType.TypeIcon);
            Assert.Equal(ResultShowType.TypeIcon, db.GetRptItemTipsTypeSelect());
            db.SetReportPapreTypeSelect(ResultPrintPaperType.TypeA5_V);
            Assert.Equal(ResultPrintPaperType.TypeA5_V, db.GetReportPapreTypeSelect());
            db.SetReportClinicalShowTypeSelect(ResulttClinicalShowType.TypeAll);
            Assert.Equal(ResulttClinicalShowType.TypeAll, db.GetReportClinicalShowTypeSelect());
            // The paper and clinical display types are put back. The hospital information is not.
            db.SetReportPapreTypeSelect(ResultPrintPaperType.TypeA4_CS);
            db.SetReportClinicalShowTypeSelect(ResulttClinicalShowType.TypeAbnormal);

            // The name mixes a quote with CJK text to check both survive the update.
            db.UpdateHospatialInfo(new HospitalSetting { HospitalName = "St. Mary's 动物医院", HospitalAddress = "1 Road", HospitalTelephone = "010-1234", HospitalNameLogoFIlePath = "logo.png" });
            HospitalSetting h = db.GetHospitalSetting();
            Assert.Equal(new[] { "St. Mary's 动物医院", "1 Road", "010-1234", "logo.png" },
                new[] { h.HospitalName, h.HospitalAddress, h.HospitalTelephone, h.HospitalNameLogoFIlePath });
        }

        [Fact]
        public void SpeciesAddAndDelete()
        {
            // PetType 窗口把同一文字作中英文名传入；重复添加不重复
            db.AddSpecial_DZ("Hamster", "Hamster");
            // The second identical add changes nothing; the two Single asserts prove no duplicate
            // in either list.
            db.AddSpecial_DZ("Hamster", "Hamster");
            Assert.Single(db.GetPetList(0), "Hamster");
            Assert.Single(db.GetPetList(1), "Hamster");
            // With argument 0 the English name is mapped to its Chinese name.
            Assert.Equal("猫", db.GetSpecieasString("Cat", 0));
            db.DelSpecial_DZ("Hamster", "Hamster");
            Assert.DoesNotContain("Hamster", db.GetPetList(0));
            // After deletion the list is back to the startup count of 19.
            Assert.Equal(19, db.GetPetList(1).Count);
        }

        [Fact]
        public void ReferenceRangeForOneSpeciesSexAndAgeIsChosenEditedAndSaved()
        {
            // ReferenceRange：雪貂、国际单位；ALT 改为雌性幼年（Sex_SelectionChanged），再改限值保存（SaveData）
            const string cols = "ProjectName,ChineseName,llimit,ulimit,unit,sex,AgeType,llimitLine,ulimitLine";
            // This filter both selects the rows to read and defines the rows SetListListString
            // replaces.
            const string selected = "species='雪貂' and UnitType = '0' and IsSelected = 1";
            // Clears every ALT ferret selection so exactly one combination can be reselected next.
            db.ExecuteNonQuery("UPDATE t_Project SET IsSelected = 0  WHERE ProjectName='ALT' and UnitType = '0' and species = '雪貂'");
            Assert.Equal(1, db.DZ_GetRowNum("t_Project", "ALT", "1", "0", "雪貂", "0"));
            db.ExecuteNonQuery("UPDATE t_Project SET IsSelected = 1  WHERE ProjectName='ALT' and sex='1' and AgeType='0' and UnitType = '0' and species = '雪貂'");

            var rows = db.GetListListString(cols, "t_Project", selected + " order by ProjectName");
            Assert.Equal(47, rows.Count);
            // Skip(6).Take(2) yields sex and AgeType of the selected ALT row: female "1", young
            // "0".
            Assert.Equal(new[] { "1", "0" }, rows.Single(r => r[1] == "ALT").Skip(6).Take(2));

            // Each row is rebuilt as a quoted value list in the order of the column list passed
            // next. r[1]..r[7] are name, Chinese name, limits, unit, sex and AgeType; UnitType is
            // forced to '0' and species to 雪貂, then r[8] and r[9] are the line limits, and
            // IsSelected 1 is appended unquoted. Only ALT gets the new limits 20 and 120.
            var addList = rows.Select(r => string.Join(",", new[] { r[1], r[2], r[1] == "ALT" ? "20" : r[3], r[1] == "ALT" ? "120" : r[4], r[5], r[6], r[7], "0", "雪貂", r[8], r[9] }
                .Select(v => "'" + v + "'")) + ",1").ToList();
            db.SetListListString(addList, "ProjectName,ChineseName,llimit,ulimit,unit,Sex,AgeType,UnitType,species,llimitLine,ulimitLine,IsSelected", "t_Project", selected);

            // 结果页按雌性幼年读到新限值，其它性别年龄不变，行数不变
            var shown = db.GetListListString(RangeCols, "t_Project", "species='雪貂' and AgeType ='0' and Sex ='1' and UnitType = '0' and ProjectName='ALT'");
            // The result-page query for that sex and age now reads the edited limits.
            Assert.Equal(new[] { "20", "120" }, shown.Single().Skip(2).Take(2));
            // The other ALT combination keeps its ulimit of 100.
            Assert.Equal("100", db.GetListListString("ulimit", "t_Project", "species='雪貂' and AgeType ='1' and Sex ='0' and UnitType = '0' and ProjectName='ALT'").Single()[1]);
            // Six rows per item remain, so the save replaced the selected rows without adding or
            // dropping any.
            Assert.Equal(47 * 6, db.GetListListString("ProjectName", "t_Project", "species='雪貂' and UnitType = '0'").Count);
        }

        [Fact]
        public void RememberedPasswords()
        {
            db.UpdateUserPwd("tester", "t_User", "pw1");
            Assert.Equal("pw1", db.GetUserPwd("tester", "t_User"));
            // The second call replaces the password, and a quote inside it round-trips.
            db.UpdateUserPwd("tester", "t_User", "pw'2");
            Assert.Equal("pw'2", db.GetUserPwd("tester", "t_User"));
            // Only one row exists for the user after two updates.
            Assert.Single(db.GetListString("UserName", "t_User"), "tester");
            db.DelUserPwd("tester");
            // A deleted user reads back as an empty string, not null.
            Assert.Equal(string.Empty, db.GetUserPwd("tester", "t_User"));
        }

        [Fact]
        public void UnitConvertAgreesWithTheShippedRatiosAndErrcodeNamesSampleTraits()
        {
            // 国际单位 → 英制单位的换算与参考数据的 G2En 一致（误差 1% 内），反向还原
            var items = db.GetListListString("ProjectName,unit,G2En", "t_Project", "species='狗' and AgeType ='1' and Sex ='0' and UnitType = '1'");
            foreach (var name in new[] { "ALB", "Ca", "CHOL", "CRE", "GLOB", "GLU", "Mg", "PHOS", "TBIL", "TP", "UA", "DBIL", "IBIL" })
            {
                var r = items.Single(i => i[1] == name);
                double ratio = double.Parse(r[3]);
                // Direction 1 turns a value of 1 into roughly the ratio.
                Assert.InRange(db.UnitConvert(name, r[2], 1, "1") / ratio, 0.99, 1.01);
                string si = db.GetListListString("unit", "t_Project", $"species='狗' and AgeType ='1' and Sex ='0' and UnitType = '0' and ProjectName='{name}'")[0][1];
                // Direction 0 with the SI unit turns the ratio back into about 1.
                Assert.InRange(db.UnitConvert(name, si, 0, ratio.ToString()), 0.99, 1.01);
            }
            // The value comes back unchanged here: 5 stays 5 and 42 stays 42.
            Assert.Equal(5, db.UnitConvert("GLU", "mmol/L", 1, "5"));
            Assert.Equal(42, db.UnitConvert("ALT", "U/L", 0, "42"));

            // Code "0" and the non-numeric "x" both give an empty string. The other codes give
            // space-separated names in the requested language.
            Assert.Equal("", db.ConvertErrcode("0", 0));
            Assert.Equal("Icterus Lipemia", db.ConvertErrcode("5", 1));
            Assert.Equal("溶血 脂血", db.ConvertErrcode("6", 0));
            Assert.Equal("黄疸", db.ConvertErrcode("9", 0));
            Assert.Equal("", db.ConvertErrcode("x", 1));
        }
    }
}
