using MediInfoSysDal;
using MediInfoSysModels;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using LogHelper;
using RalviVex;

namespace VAnalysisMangement
{
    /// <summary>
    /// Holds no connection of its own: every call goes through SqlData.CreateInstance(), so
    /// creating an instance costs only the four field objects. Several methods create a second
    /// DBAccess just to call GetSysInfo. The instance fields are overwritten by each
    /// NetMySql_NewRecord call, so one instance must not run that method on two threads at the same
    /// time.
    /// </summary>
    class DBAccess
    {
        /// <summary>
        /// Static language switch read only by NetMySql_NewRecord. A value of 1 selects English sex
        /// labels and English error-code text, and any other value selects Chinese. It is
        /// independent of the Language arguments the other methods take and of the Type 11 language
        /// row in t_Sys_Information, so callers must keep the two in step themselves.
        /// </summary>
        public static int Lang = 0;
        /// <summary>
        /// Data-layer helpers. The sync path reads source records and their items through
        /// _panelChkResultDal, and the new-record path writes its value tuples through it.
        /// </summary>
        private PanelChkResultDal _panelChkResultDal = new PanelChkResultDal();
        private TestresultsDal _testresultsDal = new TestresultsDal();
        /// <summary>
        /// Scratch objects. NetMySql_NewRecord overwrites them field by field, for each item and
        /// then for the header, and their values only travel into the SQL text built there. They
        /// keep the last record's values between calls.
        /// </summary>
        private PanelChkResult _PanelChkResult = new PanelChkResult();
        private Testresults _Testresults = new Testresults();
        #region 获取物种名称
        /// <summary>
        /// Returns species names from t_pettype in table order: the English column when Language is
        /// 1, the Chinese column for any other value. A NULL name makes GetString throw, so the
        /// list then holds only the rows before it and the error is logged. NetMySql_NewRecord
        /// calls this with 1 to normalise the case of species names.
        /// </summary>
        public List<string> GetPetList(int Language)
        {
            List<string> res = new List<string>();
            try
            {
                string strSql = string.Empty;
                // Only the value 1 means English. Any other value, including 2 or a negative
                // number, falls through to the Chinese column.
                if (Language == 1)
                {
                    strSql = "SELECT pettypename_En FROM  t_pettype;";
                }
                else
                {
                    strSql = "SELECT pettypename FROM  t_pettype;";
                }
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strPetName = rdm.GetString(0);
                    res.Add(strPetName);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetPetList() Exception：", ex);
            }
            return res; ///返回执行结果
        }
        #endregion

        #region 报告单显示类型
        /// <summary>
        /// Reads the report item-marker style, which is the row of t_RptItemTipsType with
        /// IsSelected = 1. The loop breaks after the first row, so if several rows are marked,
        /// whichever SQLite returns first wins. With no marked row, or on error, the default
        /// TypeIcon is returned.
        /// </summary>
        public ResultShowType GetRptItemTipsTypeSelect()
        {
            ResultShowType type = ResultShowType.TypeIcon;
            try
            {
                string strSql = "select TypeID from t_RptItemTipsType where IsSelected = 1;";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    Int32 num = rdm.GetInt32(0);
                    // Enum.ToObject accepts any integer, so a TypeID with no matching member comes
                    // back as an undefined enum value rather than raising an error. Callers that
                    // switch on the result need a default branch.
                    type = (ResultShowType)Enum.ToObject(typeof(ResultShowType), num);
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetRptItemTipsTypeSelect() Exception：", ex);
            }
            return type; ///返回执行结果
        }

        /// <summary>
        /// Keeps a single selection. The first statement clears IsSelected on every row, and the
        /// second sets it on the row whose TypeID equals the enum's integer value. If no row has
        /// that id, all rows end up cleared and the getter falls back to TypeIcon. The result is
        /// true whenever no exception was thrown, even if no row changed.
        /// </summary>
        public bool SetRptItemTipsTypeSelect(ResultShowType type)
        {
            bool bRet = false;
            try
            {
                string strSql = "update t_RptItemTipsType set IsSelected = 0; \n ";
                // The enum goes in as its integer value without quotes, matching the INTEGER
                // TypeID column created by UpdateSoftData_1_4_36_1.
                strSql += "update t_RptItemTipsType set IsSelected =1 where TypeID=" + (Int32)type + ";";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                bRet = true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SetRptItemTipsTypeSelect() Exception：", ex);
            }
            return bRet; ///返回执行结果
        }
        #endregion

        #region 报告单打印纸张
        /// <summary>
        /// Reads the paper-type choice with the same single-selection pattern, over t_RptPaperType,
        /// defaulting to TypeA4_CS. UpdateSoftData_1_4_36_1 seeds TypeIDs 0 to 3, so any enum value
        /// outside that range finds no row.
        /// </summary>
        public ResultPrintPaperType GetReportPapreTypeSelect()
        {
            ResultPrintPaperType type = ResultPrintPaperType.TypeA4_CS;
            try
            {
                string strSql = "select TypeID from t_RptPaperType where IsSelected = 1;";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    Int32 num = rdm.GetInt32(0);
                    type = (ResultPrintPaperType)Enum.ToObject(typeof(ResultPrintPaperType), num);
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetReportPapreTypeSelect() Exception：", ex);
            }
            return type; ///返回执行结果
        }

        /// <summary>
        /// Clears then sets IsSelected in t_RptPaperType as one batch. It returns true unless the
        /// batch threw, regardless of whether a row matched.
        /// </summary>
        public bool SetReportPapreTypeSelect(ResultPrintPaperType type)
        {
            bool bRet = false;
            try
            {
                string strSql = "update t_RptPaperType set IsSelected = 0; \n ";
                strSql += "update t_RptPaperType set IsSelected = 1 where TypeID=" + (Int32)type + ";";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                bRet = true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SetReportPapreTypeSelect() Exception：", ex);
            }
            return bRet; ///返回执行结果
        }
        #endregion

        #region 报告单临床意义显示
        /// <summary>
        /// Reads the clinical-meaning display choice from t_RptClinicalShowType, defaulting to
        /// TypeAbnormal. UpdateSoftData_1_4_36_1 seeds ids 1 and 2 with 2 selected, so an untouched
        /// database returns the enum value for 2.
        /// </summary>
        public ResulttClinicalShowType GetReportClinicalShowTypeSelect()
        {
            ResulttClinicalShowType type = ResulttClinicalShowType.TypeAbnormal;
            try
            {
                string strSql = "select TypeID from t_RptClinicalShowType where IsSelected = 1;";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    Int32 num = rdm.GetInt32(0);
                    type = (ResulttClinicalShowType)Enum.ToObject(typeof(ResulttClinicalShowType), num);
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetReportClinicalShowTypeSelect() Exception：", ex);
            }
            return type; ///返回执行结果
        }

        /// <summary>
        /// Uses the same clear-all-then-set-one update as the other report settings. Passing a
        /// value whose id is not 1 or 2 leaves nothing selected, and reads then fall back to
        /// TypeAbnormal.
        /// </summary>
        public bool SetReportClinicalShowTypeSelect(ResulttClinicalShowType type)
        {
            bool bRet = false;
            try
            {
                string strSql = "update t_RptClinicalShowType set IsSelected = 0; \n ";
                strSql += "update t_RptClinicalShowType set IsSelected = 1 where TypeID=" + (Int32)type + ";";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                bRet = true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SetReportClinicalShowTypeSelect() Exception：", ex);
            }
            return bRet; ///返回执行结果
        }
        #endregion

        #region 系统信息从数据库获取
        /// <summary>
        /// Returns the ItemName values of one Type group of the settings table. IsSelected filters
        /// the rows, except that the value 2 removes the filter and returns every row of the Type.
        /// Language 1 reads t_Sys_Information_En, but Type 11 is always read from the Chinese
        /// table. Example: GetSysInfo(9, 0, 1) runs SELECT ItemName FROM t_Sys_Information_En where
        /// Type=9 and IsSelected = 0.
        /// </summary>
        public List<string> GetSysInfo(int Type, int IsSelected, int Language)
        {
            List<string> res = new List<string>();
            try
            {
                string strSql = string.Empty;
                if (Language == 1)
                {
                    string strTable = "t_Sys_Information_En";
                    // Type 11 holds the language choice, which ChangeSysLanguage only ever writes
                    // into t_Sys_Information. Reading it from the Chinese table keeps the read and
                    // the write on the same rows.
                    if (Type == 11)
                    {
                        strTable = "t_Sys_Information";
                    }
                    if (IsSelected == 2)
                    {
                        strSql = "SELECT ItemName FROM " + strTable + " where Type=" + Type.ToString();
                    }
                    else
                    {
                        strSql = "SELECT ItemName FROM " + strTable + " where Type=" + Type.ToString() + " and IsSelected = " + IsSelected.ToString();
                    }
                }
                else
                {
                    if (IsSelected == 2)
                    {
                        // The Chinese-table branch puts Type in quotes while the English branch
                        // does not. Both branches build their text from the integer argument.
                        strSql = "SELECT ItemName FROM t_Sys_Information where Type='" + Type.ToString() + "'";
                    }
                    else
                    {
                        strSql = "SELECT ItemName FROM t_Sys_Information where Type='" + Type.ToString() + "' and IsSelected = " + IsSelected.ToString();
                    }
                }

                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strPetName = rdm.GetString(0);
                    res.Add(strPetName);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetSysInfo() Exception：", ex);
            }

            return res; ///返回执行结果
        }
        /// <summary>
        /// Looks items up by their ProjectDesc label instead of by Type number. SaveSysInfoItem
        /// stores the label exactly as its caller passed it, so a lookup must use the same language
        /// of label that was used when saving.
        /// </summary>
        public List<string> GetSysInfoFromProjectDesc(string ProjectDesc, int Language)
        {
            List<string> res = new List<string>();
            try
            {
                string strSql = "SELECT ItemName FROM t_Sys_Information where ProjectDesc='" + ProjectDesc + "'";
                if (Language == 1)
                {
                    strSql = "SELECT ItemName FROM t_Sys_Information_En where ProjectDesc='" + ProjectDesc + "'";
                }
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strPetName = rdm.GetString(0);
                    res.Add(strPetName);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetSysInfoFromProjectDesc() Exception：", ex);
            }
            return res; ///返回执行结果
        }

        /// <summary>
        /// Reads the hospital header details. UpdateSoftData_1_4_24 creates the table with one row.
        /// If there are several rows, each overwrites the previous and the last one read wins. With
        /// no rows, the defaults of a new HospitalSetting are returned. A NULL column throws in
        /// GetString, leaving the fields already set.
        /// </summary>
        public HospitalSetting GetHospitalSetting()
        {
            HospitalSetting res = new HospitalSetting();
            try
            {
                string strSql = "SELECT HospitalName,HospitalAddress,HospitalTelephone,HospitalNameLogoFIlePath FROM t_HospitalSetting;";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    res.HospitalName = rdm.GetString(0);
                    res.HospitalAddress = rdm.GetString(1);
                    res.HospitalTelephone = rdm.GetString(2);
                    res.HospitalNameLogoFIlePath = rdm.GetString(3);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetHospitalSetting() Exception：", ex);
            }

            return res; ///返回执行结果
        }

        /// <summary>
        /// Writes all four fields with named parameters and no WHERE clause, so every row of
        /// t_HospitalSetting receives the same values. If the table has no rows, nothing is stored
        /// and no error is raised.
        /// </summary>
        public void UpdateHospatialInfo(HospitalSetting hospitalSetting)
        {
            try
            {
                string strSql = "update t_HospitalSetting set HospitalName=@HospitalName,HospitalAddress=@HospitalAddress,HospitalTelephone=@HospitalTelephone,HospitalNameLogoFIlePath=@HospitalNameLogoFIlePath;";
                SqlData.CreateInstance().ExecuteNonQuery(strSql, 0, new Dictionary<string, object> {
                    { "@HospitalName", hospitalSetting.HospitalName }, { "@HospitalAddress", hospitalSetting.HospitalAddress },
                    { "@HospitalTelephone", hospitalSetting.HospitalTelephone }, { "@HospitalNameLogoFIlePath", hospitalSetting.HospitalNameLogoFIlePath } });
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetHospitalSetting() Exception：", ex);
            }
        }
        #endregion

        #region 保存系统参数

        /// <summary>
        /// Replaces the whole item list of one settings group. ProjectDesc is mapped to a Type by
        /// matching either its Chinese or its English label, for example 'Gender' or '宠物性别' gives 1
        /// and 'PaperSize' gives 16. Any unmatched label becomes 200. Each item is then inserted
        /// with that Type and with the label text, so both GetSysInfo and GetSysInfoFromProjectDesc
        /// can find it.
        /// </summary>
        public void SaveSysInfoItem(List<string> lsItems, string ProjectDesc, int Language)
        {
            try
            {
                int nType = 200;
                if ((ProjectDesc.Equals("种类")) || ProjectDesc.Equals("Species"))
                {
                    nType = 0;
                }
                else if ((ProjectDesc.Equals("宠物性别")) || ProjectDesc.Equals("Gender"))
                {
                    nType = 1;
                }
                else if ((ProjectDesc.Equals("样本类型")) || ProjectDesc.Equals("SampleType"))
                {
                    nType = 3;
                }
                else if ((ProjectDesc.Equals("送检者")) || ProjectDesc.Equals("Submitter"))
                {
                    nType = 4;
                }
                else if ((ProjectDesc.Equals("检验者")) || ProjectDesc.Equals("Operator"))
                {
                    nType = 5;
                }
                else if ((ProjectDesc.Equals("审核者")) || ProjectDesc.Equals("Reviewer"))
                {
                    nType = 6;
                }
                else if ((ProjectDesc.Equals("诊断提示")) || ProjectDesc.Equals("Diagnosis"))
                {
                    nType = 7;
                }
                else if ((ProjectDesc.Equals("检验备注")) || ProjectDesc.Equals("Remarks"))
                {
                    nType = 8;
                }
                else if ((ProjectDesc.Equals("送检时间")) || ProjectDesc.Equals("Submittime"))
                {
                    nType = 9;
                }
                else if ((ProjectDesc.Equals("医院名称") || ProjectDesc.Equals("医院名称")))
                {
                    nType = 10;
                }
                else if (ProjectDesc.Equals("AgeUnit"))
                {
                    nType = 14;
                }
                else if (ProjectDesc.Equals("ResultShowType"))
                {
                    nType = 15;
                }
                else if (ProjectDesc.Equals("PaperSize"))
                {
                    nType = 16;
                }
                else
                {
                    nType = 200;
                }
                // The delete removes the chosen Type and also every Type 200 row. Items saved
                // under an unrecognised label therefore survive only until the next save of any
                // group.
                string strSql = string.Empty;
                if (Language == 1)
                {
                    strSql = "delete from  t_Sys_Information_En  where Type = " + nType.ToString() + " Or Type = 200";
                }
                else
                {
                    strSql = "delete from  t_Sys_Information where Type = " + nType.ToString() + " Or Type = 200";
                }

                // The delete and each insert are separate calls. If an insert fails partway, the
                // group keeps only the items inserted before it, and the error is logged.
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                foreach (string Item in lsItems)
                {
                    if (Language == 1)
                    {
                        strSql = "insert into t_Sys_Information_En(Type,ItemName,ProjectDesc) " +
                           " values(" + nType.ToString() + ",@ItemName,@ProjectDesc);";
                    }
                    else
                    {
                        strSql = "insert into t_Sys_Information(Type,ItemName,ProjectDesc) " +
                           " values(" + nType.ToString() + ",@ItemName,@ProjectDesc);";
                    }

                    // The Type number is joined into the text, while the item and label go in as
                    // parameters, so quotes inside them need no escaping. IsSelected is not given
                    // and takes whatever the table defines.
                    SqlData.CreateInstance().ExecuteNonQuery(strSql, 0, new Dictionary<string, object> { { "@ItemName", Item }, { "@ProjectDesc", ProjectDesc } });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SaveSysInfoItem() Exception：", ex);
            }
        }
        #endregion

        #region 默认选项切换
        /// <summary>
        /// Switches the two language rows of Type 11 in t_Sys_Information. Language 1 runs the pair
        /// that sets '中文' to 1 and '英文' to 0. Any other value sets '英文' to 1 and '中文' to 0. The
        /// NetMySql methods and UpdateSoftData_1_4_36_1 read this back by comparing the selected
        /// row with '英文'.
        /// </summary>
        public void ChangeSysLanguage(int Language)
        {
            try
            {
                //输入语言类型
                int nType = 11;
                string strSql = "update t_Sys_Information set IsSelected = 0 where Type = " + nType.ToString() + " and  ItemName = '中文'";
                string strSql1 = "update t_Sys_Information set IsSelected = 1 where Type = " + nType.ToString() + " and  ItemName = '英文'";
                string strSql2 = "update t_Sys_Information set IsSelected = 1 where Type = " + nType.ToString() + " and  ItemName = '中文'";
                string strSql3 = "update t_Sys_Information set IsSelected = 0 where Type = " + nType.ToString() + " and  ItemName = '英文'";
                // Each pair is two separate statements. Between them, both rows can briefly be
                // selected or both cleared, and if the second statement throws, that state
                // remains.
                if (Language == 1)
                {
                    SqlData.CreateInstance().ExecuteNonQuery(strSql2);
                    SqlData.CreateInstance().ExecuteNonQuery(strSql3);
                }
                else
                {
                    SqlData.CreateInstance().ExecuteNonQuery(strSql);
                    SqlData.CreateInstance().ExecuteNonQuery(strSql1);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.ChangeSysLanguage() Exception：", ex);
            }
        }

        /// <summary>
        /// Writes the number's text into ItemName for every row of the given Type in the table
        /// chosen by Language. Only Types 14 to 16 are accepted, the groups SaveSysInfoItem maps
        /// from AgeUnit, ResultShowType and PaperSize, and any other Type returns without changes.
        /// Example: UpdateSysItem(0, 16, 2) sets ItemName '2' on all Type 16 rows of
        /// t_Sys_Information.
        /// </summary>
        public void UpdateSysItem(int Language, int Type, int nItemName)
        {
            try
            {
                string strSql = string.Empty;
                string strSql1 = string.Empty;
                // The bounds are inclusive: 14, 15 and 16 pass, while 13 and 17 return at once.
                if (Type < 14 || Type > 16)
                {
                    return;
                }
                strSql = "update t_Sys_Information set ItemName = '" + nItemName.ToString() + "' where Type = " + Type.ToString();
                strSql1 = "update t_Sys_Information_En set ItemName = '" + nItemName.ToString() + "' where Type = " + Type.ToString();

                if (Language == 1)
                {
                    SqlData.CreateInstance().ExecuteNonQuery(strSql1);
                }
                else
                {
                    SqlData.CreateInstance().ExecuteNonQuery(strSql);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSysItem() Exception：", ex);
            }
        }

        /// <summary>
        /// Switches the two unit rows of Type 13 in the table chosen by Language. Unit 1 clears
        /// '国际单位' and selects '英制单位', and any other value does the reverse. The English table is
        /// matched on the same Chinese ItemName text, so both tables must hold the unit rows under
        /// those Chinese names.
        /// </summary>
        public void ChangeSysUnit(int Unit, int Language)
        {
            try
            {
                //输入单位
                int nType = 13;
                string strSql = "update t_Sys_Information set IsSelected = 0 where Type = " + nType.ToString() + " and  ItemName = '国际单位'";
                string strSql1 = "update t_Sys_Information set IsSelected = 1 where Type = " + nType.ToString() + " and  ItemName = '英制单位'";
                string strSql2 = "update t_Sys_Information set IsSelected = 1 where Type = " + nType.ToString() + " and  ItemName = '国际单位'";
                string strSql3 = "update t_Sys_Information set IsSelected = 0 where Type = " + nType.ToString() + " and  ItemName = '英制单位'";
                if (Language == 1)
                {
                    strSql = "update t_Sys_Information_En set IsSelected = 0 where Type = " + nType.ToString() + " and  ItemName = '国际单位'";
                    strSql1 = "update t_Sys_Information_En set IsSelected = 1 where Type = " + nType.ToString() + " and  ItemName = '英制单位'";
                    strSql2 = "update t_Sys_Information_En set IsSelected = 1 where Type = " + nType.ToString() + " and  ItemName = '国际单位'";
                    strSql3 = "update t_Sys_Information_En set IsSelected = 0 where Type = " + nType.ToString() + " and  ItemName = '英制单位'";
                }

                // Unit 1 corresponds to the g/dL and mg/dL unit family, the one the result paths
                // mark with unit type 1.
                if (Unit == 1)
                {
                    SqlData.CreateInstance().ExecuteNonQuery(strSql);
                    SqlData.CreateInstance().ExecuteNonQuery(strSql1);
                }
                else
                {
                    SqlData.CreateInstance().ExecuteNonQuery(strSql2);
                    SqlData.CreateInstance().ExecuteNonQuery(strSql3);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.ChangeSysUnit() Exception：", ex);
            }
        }
        #endregion

        /// <summary>
        /// 新增或者更新ITEM
        /// </summary>
        /// <param name="strStartTime"></param>
        /// <param name="strEndTime"></param>
        /// <returns></returns>
        public bool NetMySql_SyncChkTime(string strStartTime, string strEndTime, string UserDeviceID)
        {
            try
            {
                // Copies every PanelChkResult_DZ in the time window for the device into
                // t_CheckResult and t_CheckItems, oldest first. Records whose CheckDateTime and
                // MachineId are already stored are skipped. Each new record's header insert and
                // its single multi-row item insert go together to ExecuteNonQuery_List. An
                // exception stops the loop and returns false, while records copied before it stay
                // stored.
                int nUnitType = 0;
                List<PanelChkResult_DZ> panelChkResultList = _panelChkResultDal.FindAllPanelChkResult_DZ(strStartTime, strEndTime, UserDeviceID).OrderBy(a => a.CheckDateTime).ToList();
                List<string> lsItems = new List<string>();
                foreach (PanelChkResult_DZ item in panelChkResultList)
                {
                    int nNum = 0;
                    // Checks existence on the same pair of columns as the checkresult_unique
                    // index, so the header insert below does not hit that index. A count that
                    // cannot be read leaves nNum at 0 and the record is copied.
                    string strSql = "SELECT count(*) as Num FROM t_CheckResult where CheckDateTime = '" + SqlText(item.CheckDateTime) + "' and MachineId = '" + SqlText(item.MachineId) + "'";
                    SQLiteDataReader reader = SqlData.CreateInstance().ExecuteQuery(strSql);
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        nNum = reader.GetInt32(0);
                    }
                    if (nNum <= 0)
                    {
                        // The received time is the check time minus a delay in minutes from
                        // settings Type 9. Type 11 decides which language table that delay is read
                        // from. If no delay row exists, int.Parse(null) throws and the whole sync
                        // stops with false.
                        DBAccess DBMysqlMan = new DBAccess();
                        int langIndex = 0;
                        if ("英文".Equals(DBMysqlMan.GetSysInfo(11, 1, 0).FirstOrDefault()))
                        {
                            langIndex = 1;
                        }
                        else
                        {
                            langIndex = 0;
                        }
                        string strDelayTime = DBMysqlMan.GetSysInfo(9, 0, langIndex).FirstOrDefault();
                        DateTime tim = DateTime.Parse(Setdatastring(item.CheckDateTime));
                        TimeSpan ts = TimeSpan.FromMinutes(int.Parse(strDelayTime));
                        // Worked example: a check time of 10:30:00 and a delay of '15' give
                        // 10:15:00, stored as yyyyMMddHHmmss in SubmitterTime.
                        DateTime dt_send = tim.Subtract(ts);
                        item.SubmitterTime = dt_send.ToString("yyyyMMddHHmmss");
                        // lsItems is cleared for each record, so each ExecuteNonQuery_List call
                        // carries only this record's statements.
                        lsItems.Clear();
                        // Name and MasterName go through SQLEscape and every other value through
                        // SqlText. Both double single quotes, so apostrophes survive. Since
                        // SubmitterTime was set just above, the fallback to the current time only
                        // applies if that formatting produced an empty string.
                        string InsertSql = "insert into t_CheckResult(CheckDateTime,PanelId,panellot,PanelIndex,Errcode,VersionSoft,DescID,Species,Name,MasterName,Sex,Age,SampleType," +
                                   "Hardware1Version,Hardware2Version, MachineId, Submitter, SubmitterTime, Operator, Reviewer,Diagnosis, Remark) values('" + SqlText(item.CheckDateTime) + "','" +
                                   SqlText(item.PanelId) + "','" + SqlText(item.panellot) + "','" + SqlText(item.PanelIndex) + "','" + SqlText(item.Errcode) + "','" + SqlText(item.VersionSoft) + "','" +
                                   SqlText(item.DescID) + "','" + SqlText(item.Species) + "','" + SQLEscape(item.Name) + "','" + SQLEscape(item.MasterName) + "','" + SqlText(item.Sex) + "','" + SqlText(item.Age) + "','" + SqlText(item.SampleType) + "','" +
                                  SqlText(item.hardware1version) + "','" + SqlText(item.hardware2version) + "','" + SqlText(item.MachineId) + "','" + SqlText(item.Submitter) + "','" +
                                  SqlText(!string.IsNullOrEmpty(item.SubmitterTime) ? item.SubmitterTime : DateTime.Now.ToString("yyyyMMddHHmmss")) + "','" + SqlText(item.Operator) + "','" + SqlText(item.Reviewer) + "','" + SqlText(item.Diagnosis) + "','" + SqlText(item.Remark) + "');";
                        lsItems.Add(InsertSql);
                        // Item rows are fetched by the record's CheckDateTime text and machine id,
                        // the same key the header carries.
                        List<Testresults_DZ> testresultsList = _panelChkResultDal.FindPanelChkItem_DZ(item.CheckDateTime.ToString(), item.MachineId);
                        string InsertSql1 = string.Empty;
                        string InsertSql2 = "insert into t_CheckItems(Resultid,TName,Result,Unit,Srllimit,TResult,TResultVal,Datetime,LLimit,ULimit,UnitType,OrderID,MachineID) values";
                        // The unit type is decided once per record: 1 if any item's unit is
                        // exactly 'g/dL' or 'mg/dL' (case-sensitive), else 0. The same value is
                        // then stored on every item of the record.
                        nUnitType = 0;
                        foreach (Testresults_DZ test in testresultsList)
                        {
                            if (test.unit.Equals("g/dL") || test.unit.Equals("mg/dL"))
                            {
                                nUnitType = 1;
                                break;
                            }
                        }
                        foreach (Testresults_DZ test in testresultsList)
                        {

                            int nNum1 = 0;
                            // An item already stored with the same Resultid, MachineID and TName
                            // is left out. These are the columns of the checkitems_unique index,
                            // so one repeated item cannot make the whole multi-row insert fail.
                            string strSql1 = "SELECT count(*) as Num FROM t_checkitems where Resultid = '" + SqlText(test.Resultid) + "' and MachineID = '" + SqlText(test.MachineID) + "' and TName='" + SqlText(test.tname) + "'";
                            SQLiteDataReader reader1 = SqlData.CreateInstance().ExecuteQuery(strSql1);
                            if (reader1.Read() && !reader1.IsDBNull(0))
                            {
                                nNum1 = reader1.GetInt32(0);
                            }
                            if (nNum1 <= 0)
                            {
                                // Each new item adds one tuple followed by a comma. Datetime is
                                // the time of this copy, not of the test. nUnitType and orderid
                                // are joined as bare numbers.
                                InsertSql1 = InsertSql1 + "('" + SqlText(test.Resultid) + "','" + SqlText(test.tname) + "','" + SqlText(test.result) + "','" + SqlText(test.unit) + "','" +
                                SqlText(test.srllimit) + "','" + SqlText(test.tresult) + "','" + SqlText(test.tresultVal) + "','" +
                                DateTime.Now.ToString("yyyyMMddHHmmss") + "','" + SqlText(test.llimit) + "','" + SqlText(test.ulimit) + "'," + nUnitType + "," + test.orderid + ",'" + SqlText(test.MachineID) + "'),";
                            }
                        }
                        InsertSql2 = InsertSql2 + InsertSql1;
                        // Removes the final comma and closes the statement. With two new items the
                        // text ends in '(...),(...);'.
                        InsertSql2 = InsertSql2.TrimEnd(new char[] { ',' }) + ";";
                        // If every item already existed, InsertSql1 stays empty and only the
                        // header insert is sent, because a VALUES clause with no tuples would not
                        // run.
                        if (InsertSql1 != string.Empty)
                        {
                            lsItems.Add(InsertSql2);
                        }
                        SqlData.CreateInstance().ExecuteNonQuery_List(lsItems);
                    }
                }
                return true; ///返回执行结果
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.NetMySql_SyncChkTime() Exception：", ex);
                return false; ///返回执行结果
            }
        }
        #region Find record
        /// <summary>
        /// Maps ProjectName to ChineseName over all of t_Project, and a NULL ChineseName becomes a
        /// single space. The table holds one row per species, sex, unit and age combination, so
        /// repeated project names overwrite each other and the last row read wins.
        /// </summary>
        public Dictionary<string, string> GetProjectChineseMap()
        {
            Dictionary<string, string> projectMap = new Dictionary<string, string>();
            try
            {
                string strSql = "SELECT ProjectName,ChineseName FROM t_Project;";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strProjectName = rdm.GetString(0);
                    string chineseName = " ";
                    if (!rdm.IsDBNull(1))
                    {
                        chineseName = rdm.GetString(1);
                    }
                    projectMap[strProjectName] = chineseName;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetProjectChineseMap() Exception：", ex);
            }

            return projectMap;
        }

        /// <summary>
        /// Maps ProjectName to the clinical text of the chosen language from t_ProjectClinical.
        /// SaveProject_DZ seeds missing texts as '', but a NULL still makes GetString throw,
        /// leaving the map with the rows read before it.
        /// </summary>
        public Dictionary<string, string> GetClinicalMap(int Language)
        {
            Dictionary<string, string> clinicalMap = new Dictionary<string, string>();
            try
            {
                string strSql = "SELECT ProjectName,Clinical_ch FROM t_ProjectClinical";
                if (Language == 1)
                {
                    strSql = "SELECT ProjectName,Clinical_en FROM t_ProjectClinical";
                }
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strProjectName = rdm.GetString(0);
                    string Clinical = rdm.GetString(1);
                    clinicalMap[strProjectName] = Clinical;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetClinicalMap() Exception：", ex);
            }

            return clinicalMap;
        }

        /// <summary>
        /// Turns the low three bits of the numeric error code into sample-quality flags: 1 Icterus,
        /// 2 Hemolysis, 4 Lipemia, joined with spaces in that order. Example: '13' gives 13 &amp; 7
        /// = 5, which is 'Icterus Lipemia' or '黄疸 脂血'. Higher bits are ignored. Null converts to 0
        /// and gives ''. Non-numeric text throws in Convert.ToInt32 and returns '' after logging.
        /// </summary>
        public string ConvertErrcode(string strPanelErrcode, int Language)
        {
            string strPanelContrl = String.Empty;
            try
            {
                // Masking with 7 keeps the value in 0 to 7, even for negative codes, since -1 & 7
                // is 7. The default branch is therefore never taken.
                switch (Convert.ToInt32(strPanelErrcode) & 7)
                {
                    case 0: strPanelContrl = string.Empty;
                        break;
                    case 1:
                        if (Language == 1)
                        {
                            strPanelContrl = "Icterus";
                        }
                        else
                        {
                            strPanelContrl = "黄疸";
                        }
                        break;
                    case 2:
                        if (Language == 1)
                        {
                            strPanelContrl = "Hemolysis";
                        }
                        else
                        {
                            strPanelContrl = "溶血";
                        }
                        break;
                    case 3:
                        if (Language == 1)
                        {
                            strPanelContrl = "Icterus Hemolysis";
                        }
                        else
                        {
                            strPanelContrl = "黄疸 溶血";
                        }
                        break;
                    case 4:
                        if (Language == 1)
                        {
                            strPanelContrl = "Lipemia";
                        }
                        else
                        {
                            strPanelContrl = "脂血";
                        }
                        break;
                    case 5:
                        if (Language == 1)
                        {
                            strPanelContrl = "Icterus Lipemia";
                        }
                        else
                        {
                            strPanelContrl = "黄疸 脂血";
                        }
                        break;
                    case 6:
                        if (Language == 1)
                        {
                            strPanelContrl = "Hemolysis Lipemia";
                        }
                        else
                        {
                            strPanelContrl = "溶血 脂血";
                        }
                        break;
                    case 7:
                        if (Language == 1)
                        {
                            strPanelContrl = "Icterus Hemolysis Lipemia";
                        }
                        else
                        {
                            strPanelContrl = "黄疸 溶血 脂血";
                        }
                        break;
                    default: strPanelContrl = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.ConvertErrcode() Exception：", ex);
            }
            return strPanelContrl;
        }

        /// <summary>
        /// Stores one result pushed as a NetRecord_DZ in sender; e is not read. It builds a
        /// RecordAllInfo from the record's header, patient and per-item lists, formats each result
        /// for the unit system, then writes all item tuples and the header tuple through
        /// PanelChkResultDal. Data-layer insert failures are only logged and the method still
        /// returns true. Only an escaping exception gives false. PanelInfo is changed in place:
        /// chkdatetime is reformatted and species may be renamed.
        /// </summary>
        public bool NetMySql_NewRecord(object sender, string e)
        {
            try
            {
                NetRecord_DZ PanelInfo = (NetRecord_DZ)sender;
                RecordAllInfo xJson = new RecordAllInfo();
                int unittype = 0;
                xJson.msh.company = "CompanyName";
                xJson.msh.equipment = PanelInfo.machineid;
                xJson.msh.systime = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
                xJson.msh.mnchip_version_3 = PanelInfo.softversion; 
                xJson.msh.ORUR01 = "";
                xJson.msh.controlid = "";
                xJson.msh.versionid = "";
                xJson.msh.machineid = PanelInfo.machineid;
                xJson.msh.resoulttype = "";
                xJson.msh.charactor = "";
                // chkdatetime arrives as seconds since 1970. The epoch is shifted by the machine's
                // local offset, the seconds are added, then 8 hours are subtracted. Example on a
                // machine at UTC+8: 3600 seconds gives 08:00 + 1 h − 8 h = 01:00. A non-numeric
                // value throws and the method returns false.
                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                DateTime tt = dtStart.AddSeconds(double.Parse(PanelInfo.chkdatetime));
                tt = tt.AddHours(-8); //将时间转为self时区的时间
                DateTime dtChk = tt;
                // From here on, PanelInfo.chkdatetime is the yyyyMMddHHmmss text, which
                // Setdatastring below and obr.chktime rely on.
                PanelInfo.chkdatetime = string.Format("{0:yyyyMMddHHmmss}", tt);

                xJson.pid.id = PanelInfo.patientinfo.id;
                xJson.pid.species = PanelInfo.patientinfo.species;
                xJson.pid.petname = PanelInfo.patientinfo.petname;
                xJson.pid.mastername = PanelInfo.patientinfo.mastername;
                // The age is taken as days, and the birth stamp is the check time minus that many
                // days. An unparsable age gives 0, so the birth stamp equals the check time. The
                // header row later stores (int)dAge, which drops any fractional day.
                double dAge;
                double.TryParse(PanelInfo.patientinfo.age, out dAge);
                xJson.pid.birthym = string.Format("{0:yyyyMMddHHmmss}", tt.AddDays(-1 * dAge));
                // The sex label follows the static Lang, not the database language setting. Any
                // value other than 'male', 'female' or 'neuter', null included, is stored as the
                // male label.
                if (Lang == 1)
                {
                    if (PanelInfo.patientinfo.sex == "male")
                    {
                        xJson.pid.sex = "Male";
                    }
                    else if (PanelInfo.patientinfo.sex == "female")
                    {
                        xJson.pid.sex = "Female";
                    }
                    else if (PanelInfo.patientinfo.sex == "neuter")
                    {
                        xJson.pid.sex = "Neuter";
                    }
                    else
                    {
                        xJson.pid.sex = "Male";
                    }
                }
                else
                {
                    if (PanelInfo.patientinfo.sex == "male")
                    {
                        xJson.pid.sex = "雄性";
                    }
                    else if (PanelInfo.patientinfo.sex == "female")
                    {
                        xJson.pid.sex = "雌性";
                    }
                    else if (PanelInfo.patientinfo.sex == "neuter")
                    {
                        xJson.pid.sex = "中性";
                    }
                    else
                    {
                        xJson.pid.sex = "雄性";
                    }
                }
                // Uses the same delay lookup as the sync path: the language comes from Type 11,
                // then the Type 9 delay in minutes from that language's table. A missing delay
                // throws in int.Parse and the record is not stored.
                DBAccess DBMysqlMan = new DBAccess();
                int langIndex = 0;
                if ("英文".Equals(DBMysqlMan.GetSysInfo(11, 1, 0).FirstOrDefault()))
                {
                    langIndex = 1;
                }
                else
                {
                    langIndex = 0;
                }
                string strDelayTime = DBMysqlMan.GetSysInfo(9, 0, langIndex).FirstOrDefault();
                DateTime tim = DateTime.Parse(Setdatastring(PanelInfo.chkdatetime));
                TimeSpan ts = TimeSpan.FromMinutes(int.Parse(strDelayTime));
                DateTime dt_send = tim.Subtract(ts);
                // The sample type fills both sampleBarcode and swatchtype. The other order fields
                // start empty and are only filled later through UpdateRecord.
                xJson.obr.sampleBarcode = PanelInfo.sampletype;
                xJson.obr.id = "";
                xJson.obr.HL7_USI = "";
                xJson.obr.chktime = PanelInfo.chkdatetime;
                xJson.obr.SpecimenReceivedTime = dt_send.ToString("yyyyMMddHHmmss");
                xJson.obr.swatchtype = PanelInfo.sampletype;
                xJson.obr.PanelErrcode = ConvertErrcode(PanelInfo.errcode, Lang);
                xJson.obr.PanelID = PanelInfo.panelid;
                xJson.obr.PanelLot = PanelInfo.panellot;
                xJson.obr.PanelIndex = PanelInfo.panelindex;
                xJson.obr.OrderingProvider = "";
                xJson.obr.Tester = "";
                xJson.obr.Checker = "";
                xJson.obr.Diagnosis = "";
                xJson.obr.Remark = "";
                // Set when any item is in g/dL or mg/dL; it only decides whether the project
                // lookup in the second loop runs.
                bool bUnitType = false; // g/dl mg/dl
                // Each public property of testresults is one test item whose value is a
                // List<string> laid out as [0] order id, [1] result, [2] low range, [3] high
                // range, [4] llimit, [5] ulimit, [6] unit. Properties holding null are skipped. A
                // property of any other type fails the cast and aborts the record.
                foreach (var property in PanelInfo.testresults.GetType().GetProperties())
                {
                    OBXInfo xJson_obx = new OBXInfo();
                    string strPropertyName = property.Name;
                    var strResultList = (List<string>)property.GetValue(PanelInfo.testresults);
                    if (strResultList != null)
                    {
                        // Property names encode item names. '_multiply_' becomes '*', so
                        // Ca_multiply_PHOS becomes Ca*PHOS. Otherwise 'α' becomes 'α-' and every
                        // '_' becomes '/', so ALB_GLOB becomes ALB/GLOB.
                        if (strPropertyName.Contains("_multiply_"))
                        {
                            xJson_obx.tname = strPropertyName.Replace("_multiply_", "*");
                        }
                        else
                        {
                            xJson_obx.tname = strPropertyName.Replace("α", "α-");
                            xJson_obx.tname = xJson_obx.tname.Replace("_", "/");
                        }
                        xJson_obx.result = strResultList[1];
                        double dResult;
                        double.TryParse(xJson_obx.result, out dResult);
                        double dLimitMin;
                        double.TryParse(strResultList[2].ToString(), out dLimitMin);
                        double dLimitMax;
                        double.TryParse(strResultList[3].ToString(), out dLimitMax);
                        // The flag is assigned in order and later assignments win. A negative
                        // result is marked N. The five ratio items are always N. For other items,
                        // inside [min, max] gives N, below min but not negative gives L, and above
                        // max gives H. Example: result 5 with range 10–20 gives L, and −1 gives N
                        // because L needs a result of at least 0.
                        if (dResult < 0) //如果结果值小于0，直接判断为N
                        {
                            xJson_obx.tresult = "N";
                        }
                        if ((property.Name == "ALB_GLOB") || (property.Name == "AST_ALT") || (property.Name == "BUN_CRE") || (property.Name == "Na_K") || (property.Name == "Ca_multiply_PHOS"))
                        {
                            xJson_obx.tresult = "N";
                        }
                        else
                        {
                            // Unparsable limits count as 0 after TryParse, so with both limits
                            // missing, any positive result is flagged H.
                            if ((dResult >= dLimitMin) && (dResult <= dLimitMax))
                            {
                                xJson_obx.tresult = "N";
                            }
                            if ((dResult < dLimitMin) && (dResult >= 0))
                            {
                                xJson_obx.tresult = "L";
                            }
                            if (dResult > dLimitMax)
                            {
                                xJson_obx.tresult = "H";
                            }
                        }

                        xJson_obx.tresultVal = strResultList[1];

                        xJson_obx.datetime = string.Format("{0:yyyyMMddHHmmss}", dtChk);
                        string LowLimit = string.Empty;
                        // A low limit of exactly '0.0' is shown as '0', giving range text such as
                        // '0-5.5'. Other texts, such as '0.00', are kept as written.
                        if (strResultList[2].ToString() == "0.0")
                        {
                            LowLimit = "0";
                        }
                        else
                        {
                            LowLimit = strResultList[2].ToString();
                        }
                        xJson_obx.srllimit = LowLimit + "-" + strResultList[3].ToString();

                        xJson_obx.llimit = strResultList[4];
                        xJson_obx.ulimit = strResultList[5];
                        // Spaces are removed from the unit, so 'mg / dL' becomes 'mg/dL' and still
                        // counts toward unit type 1.
                        xJson_obx.unit = strResultList[6].Replace(" ", "");
                        // unittype is never reset in this loop. Once one item in g/dL or mg/dL is
                        // seen, that item and every later one carry 1 in the OBX. The rows written
                        // below all use the final value of unittype.
                        if (xJson_obx.unit.Equals("g/dL") || xJson_obx.unit.Equals("mg/dL"))
                        {
                            unittype = 1;
                            bUnitType = true;
                        }
                        // An order id that does not parse leaves orderid at 0, so such items sort
                        // together at the front when records are read back.
                        int.TryParse(strResultList[0], out xJson_obx.orderid);
                        xJson_obx.unittype = unittype;
                        xJson.obxs.Add(xJson_obx);
                    }
                }

                string InsertSql1 = string.Empty;
                foreach (OBXInfo npc in xJson.obxs)
                {
                    if (bUnitType)
                    {
                        string condition = "species='" + SqlText(PanelInfo.patientinfo.species) + "'";
                        List<List<string>> lsProjectRows = GetListListString("ProjectName,llimit,ulimit,unit,ChineseName", "t_Project", condition);
                        if (lsProjectRows.Count == 0)
                        {
                            lsProjectRows = GetListListString("ProjectName,llimit,ulimit,unit,ChineseName", "t_Project", "");
                        }
                    }
                    // Each OBX is copied into the shared _Testresults object, with null fields
                    // replaced by '', and appended as one value tuple to InsertSql1.
                    _Testresults.chkdatetime = dtChk;
                    if (npc.tname == null)
                    {
                        _Testresults.tname = "";
                    }
                    else
                    {
                        _Testresults.tname = npc.tname;
                    }
                    // The test is on tresult: an item whose flag was never set is stored with an
                    // empty result string.
                    if (npc.tresult == null)
                    {
                        _Testresults.result = "";
                    }
                    else
                    {
                        double dresult;
                        double.TryParse(npc.result, out dresult);
                        // Decimal rules for unit type 0. In the first list, values below 10 get
                        // one decimal and larger values none, except UA, whose threshold is 100,
                        // and PT, APTT and TT, which always get none. BUN gets two decimals below
                        // 10, otherwise one, and the second list always two. Everything else gets
                        // one. Examples: ALT 8.46 gives '8.5', ALT 123.4 gives '123', UA 95.26
                        // gives '95.3'.
                        if (unittype == 0)
                        {
                            if ((npc.tname == "ALKP") || (npc.tname == "ALT") || (npc.tname == "AMY") || (npc.tname == "AST") || (npc.tname == "CK")
                                || (npc.tname == "Cl") || (npc.tname == "CRE") || (npc.tname == "LDH") || (npc.tname == "Na") || (npc.tname == "CO2")
                                || (npc.tname == "HCO3") || (npc.tname == "UA") || (npc.tname == "LPS") || (npc.tname == "CHE") || (npc.tname == "BUN/CRE")
                                || (npc.tname == "Na/K") || (npc.tname == "AG") || (npc.tname == "PT") || (npc.tname == "APTT") || (npc.tname == "TT"))
                            {
                                if (npc.tname == "UA")
                                {
                                    if (dresult < 100)
                                    {
                                        npc.result = dresult.ToString("f1");
                                    }
                                    else
                                    {
                                        npc.result = dresult.ToString("f0");
                                    }
                                }
                                else if ((npc.tname == "PT") || (npc.tname == "APTT") || (npc.tname == "TT"))
                                {
                                    npc.result = dresult.ToString("f0");
                                }
                                else
                                {
                                    if (dresult < 10)
                                    {
                                        npc.result = dresult.ToString("f1");
                                    }
                                    else
                                    {
                                        npc.result = dresult.ToString("f0");
                                    }
                                }
                            }
                            else if ((npc.tname == "BUN") || (npc.tname == "Ca") || (npc.tname == "CHOL") || (npc.tname == "DBIL") || (npc.tname == "GLU") || (npc.tname == "IBIL") || (npc.tname == "K") || (npc.tname == "Mg")
                                || (npc.tname == "PHOS") || (npc.tname == "TBIL") || (npc.tname == "pH") || (npc.tname == "TRIG") || (npc.tname == "ALB/GLOB") || (npc.tname == "AST/ALT") || (npc.tname == "Ca*PHOS") || (npc.tname == "LAC"))
                            {
                                if (npc.tname == "BUN")
                                {
                                    if (dresult < 10)
                                    {
                                        npc.result = dresult.ToString("f2");
                                    }
                                    else
                                    {
                                        npc.result = dresult.ToString("f1");
                                    }
                                }
                                else
                                {
                                    npc.result = dresult.ToString("f2");
                                }
                            }
                            else
                            {
                                npc.result = dresult.ToString("f1");
                            }
                        }
                        else
                        {
                            if ((npc.tname == "ALKP") || (npc.tname == "ALT") || (npc.tname == "AMY") || (npc.tname == "AST")
                               || (npc.tname == "CHOL") || (npc.tname == "CK") || (npc.tname == "Cl") || (npc.tname == "GLU") || (npc.tname == "LDH") || (npc.tname == "Na") || (npc.tname == "CO2") || (npc.tname == "HCO3")
                               || (npc.tname == "CHE") || (npc.tname == "a-HBDH") || (npc.tname == "LPS") || (npc.tname == "TRIG") || (npc.tname == "BUN/CRE") || (npc.tname == "Na/K") || (npc.tname == "AG") || (npc.tname == "PT") || (npc.tname == "APTT") || (npc.tname == "TT"))
                            {
                                npc.result = dresult.ToString("f0");
                            }
                            else if ((npc.tname == "CRE") || (npc.tname == "DBIL") || (npc.tname == "IBIL") || (npc.tname == "K") || (npc.tname == "Mg")
                                || (npc.tname == "PHOS") || (npc.tname == "TBIL") || (npc.tname == "pH") || (npc.tname == "CRP") || (npc.tname == "SAA")
                                || (npc.tname == "ALB/GLOB") || (npc.tname == "AST/ALT") || (npc.tname == "Ca*PHOS") || (npc.tname == "LAC"))
                            {
                                npc.result = dresult.ToString("f2");
                            }
                            else if ((npc.tname == "UA"))
                            {
                                if (dresult < 10)
                                {
                                    npc.result = dresult.ToString("f2");
                                }
                                else
                                {
                                    npc.result = dresult.ToString("f1");
                                }
                            }
                            else if ((npc.tname == "BUN"))
                            {
                                if (dresult < 10)
                                {
                                    npc.result = dresult.ToString("f2");
                                }
                                else
                                {
                                    npc.result = dresult.ToString("f1");
                                }
                            }
                            else
                            {
                                npc.result = dresult.ToString("f1");
                            }
                        }
                        // npc.result is overwritten in place, so xJson.obxs also holds the rounded
                        // text afterwards.
                        _Testresults.result = npc.result;
                    }


                    if (npc.srllimit == null)
                    {
                        _Testresults.srllimit = "";
                    }
                    else
                    {
                        _Testresults.srllimit = npc.srllimit;
                    }

                    if (npc.tresult == null)
                    {
                        _Testresults.tresult = "";
                    }
                    else
                    {
                        _Testresults.tresult = npc.tresult;
                    }

                    _Testresults.datetime = dtChk;
                    if (npc.llimit == null)
                    {
                        _Testresults.llimit = "";
                    }
                    else
                    {
                        _Testresults.llimit = npc.llimit;
                    }

                    if (npc.ulimit == null)
                    {
                        _Testresults.ulimit = "";
                    }
                    else
                    {
                        _Testresults.ulimit = npc.ulimit;
                    }
                    if (npc.unit == null)
                    {
                        _Testresults.unit = "";
                    }
                    else
                    {
                        _Testresults.unit = npc.unit;
                    }
                    _Testresults.orderid = npc.orderid;
                    _Testresults.chinesename = "";
                    // tresultVal is stored as the rounded result, not the raw value kept in the
                    // OBX.
                    _Testresults.tresultVal = _Testresults.result;
                    _Testresults.UnitType = unittype;
                    // Only value tuples are built here, in this column order: time, name, result,
                    // unit, order id, unit type, range text, flag, value, llimit, ulimit, machine.
                    // The column list that InsertPanelChkItems_DZ puts in front of them has to
                    // follow the same order.
                    InsertSql1 = InsertSql1 + "('" + _Testresults.chkdatetime.ToString("yyyyMMddHHmmss") + "','" +
                        SqlText(_Testresults.tname) + "','" + SqlText(_Testresults.result) + "','" +
                        SqlText(_Testresults.unit) + "'," + _Testresults.orderid + "," + _Testresults.UnitType + ",'" +
                        SqlText(_Testresults.srllimit) + "','" + SqlText(_Testresults.tresult) + "','" + SqlText(_Testresults.tresultVal) + "','" +
                        SqlText(_Testresults.llimit) + "','" + SqlText(_Testresults.ulimit) + "','" + SqlText(PanelInfo.machineid) + "'),";
                }
                // Removes the final comma and closes the statement. With no items, InsertSql1 is
                // empty, Remove(-1, 1) throws, and the method returns false before anything is
                // stored.
                InsertSql1 = InsertSql1.Remove(InsertSql1.Length - 1, 1) + ";";
                // The formatted check time and machine id go along as the record key. A false
                // return is only logged, and processing continues to the header insert.
                if (!_panelChkResultDal.InsertPanelChkItems_DZ(InsertSql1, _Testresults.chkdatetime.ToString("yyyyMMddHHmmss"), PanelInfo.machineid))
                {
                    Logger.WriteInfo("DBAccess.NetMySql_NewRecord().InsertPanelChkItems_DZ Error occurred");
                }

                // The species is replaced by its English spelling from t_pettype when the two
                // match ignoring case, so 'dog' becomes 'Dog' if that row exists. Otherwise the
                // received text stays. The items were written before this step; only the header
                // carries the normalised name.
                foreach (string strspecies in GetPetList(1))
                {
                    if (strspecies.ToUpper().Equals(PanelInfo.patientinfo.species.ToUpper()))
                    {
                        PanelInfo.patientinfo.species = strspecies;
                        break;
                    }
                }

                // The delay is read again and applied to obr.chktime, which holds the same
                // formatted check time. Unless the setting changed in between,
                // SpecimenReceivedTime equals the value computed for obr earlier.
                string strDelayTime1 = DBMysqlMan.GetSysInfo(9, 0, langIndex).FirstOrDefault();
                DateTime tim1 = DateTime.Parse(Setdatastring(xJson.obr.chktime));
                TimeSpan ts1 = TimeSpan.FromMinutes(int.Parse(strDelayTime1));
                DateTime dt_send1 = tim1.Subtract(ts1);
                _PanelChkResult.panelid = PanelInfo.panelid;
                _PanelChkResult.panellot = PanelInfo.panellot;
                _PanelChkResult.panelindex = PanelInfo.panelindex;
                _PanelChkResult.chkdatetime = dtChk;
                _PanelChkResult.SpecimenReceivedTime = dt_send1;
                _PanelChkResult.versionsoft = PanelInfo.softversion;
                _PanelChkResult.errcode = ConvertErrcode(PanelInfo.errcode, Lang);
                _PanelChkResult.species = PanelInfo.patientinfo.species;
                _PanelChkResult.name = PanelInfo.patientinfo.petname;
                _PanelChkResult.mastername = PanelInfo.patientinfo.mastername;
                _PanelChkResult.id = PanelInfo.patientinfo.id;
                _PanelChkResult.age = (int)dAge;
                _PanelChkResult.sex = xJson.pid.sex;
                _PanelChkResult.sampletype = PanelInfo.sampletype;
                _PanelChkResult.result = "";
                _PanelChkResult.hardware1version = PanelInfo.hardware1version;
                _PanelChkResult.hardware2version = PanelInfo.hardware2version;
                _PanelChkResult.machineid = PanelInfo.machineid;
                _PanelChkResult.OrderingProvider = "";
                _PanelChkResult.Tester = "";
                _PanelChkResult.Checker = "";
                _PanelChkResult.Diagnosis = "";
                _PanelChkResult.Remark = "";
                // This is a value tuple only, in the order InsertPanelChkResult_DZ expects. The
                // age slot carries whole days, the errcode slot the converted flag text rather
                // than the number, and the name fields pass through MySqlEscape.
                string InsertSql = "('" + _PanelChkResult.chkdatetime.ToString("yyyyMMddHHmmss") + "','" +
                                    SqlText(_PanelChkResult.species) + "','" + SqlText(_PanelChkResult.versionsoft) + "','" + SqlText(_PanelChkResult.id) + "','" +
                                    MySqlEscape(_PanelChkResult.name) + "','" + MySqlEscape(_PanelChkResult.mastername) + "','" + SqlText(_PanelChkResult.sex) + "','" + _PanelChkResult.age + "','" +
                                    SqlText(_PanelChkResult.hardware1version) + "','" + SqlText(_PanelChkResult.hardware2version) + "','" + _PanelChkResult.SpecimenReceivedTime.ToString("yyyyMMddHHmmss") + "','" + SqlText(PanelInfo.sampletype) + "','" +
                                    SqlText(PanelInfo.machineid) + "','" + SqlText(_PanelChkResult.errcode) + "','" + SqlText(PanelInfo.panelid) + "','" + SqlText(PanelInfo.panellot) + "','" +
                                    SqlText(PanelInfo.panelindex) + "')";
                if (!_panelChkResultDal.InsertPanelChkResult_DZ(InsertSql, _PanelChkResult.chkdatetime.ToString("yyyyMMddHHmmss"), PanelInfo.machineid))
                {
                    Logger.WriteInfo("DBAccess.NetMySql_NewRecord().InsertPanelChkResult_DZ Error occurred");
                }

                return true; ///返回执行结果
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.NetMySql_NewRecord() Exception：", ex);
                return false; ///返回执行结果
            }
        }

        /// <summary>
        /// Converts Unix seconds to local time. Appending seven zeros multiplies by 10,000,000,
        /// turning seconds into 100-nanosecond ticks. Example: '60' gives 600000000 ticks, which is
        /// one minute after the local epoch. A non-numeric string, or one whose tick count
        /// overflows a long, is logged and the local epoch is returned.
        /// </summary>
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            try
            {
                long lTime = long.Parse(timeStamp + "0000000");
                TimeSpan toNow = new TimeSpan(lTime);
                return dtStart.Add(toNow);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetTime() Exception：", ex);
                return dtStart;
            }

        }
        /// <summary>
        /// Rescales a value only when the stored unit equals the unit named in its case; otherwise
        /// the parsed value comes back unchanged. UnitType 0 handles items held in g/L, mmol/L or
        /// umol/L, and any other UnitType applies the inverse factor to items in g/dL or mg/dL.
        /// Examples: GLU 5.5 in mmol/L with UnitType 0 gives 5.5 / 18 ≈ 0.306, and GLU 99 in mg/dL
        /// with UnitType 1 gives 1782.
        /// </summary>
        public double UnitConvert(string ItemName, string Unit, int UnitType, string tresultVal)
        {
            double ItemVal = 0;
            try
            {
                // Unparsable text gives 0, and that 0 passes through every case unchanged. A null
                // Unit throws inside a matching case, and the catch returns the value parsed so
                // far.
                double.TryParse(tresultVal, out ItemVal);
                if (UnitType == 0)
                {
                    switch (ItemName)
                    {
                        case "ALB":
                            if (Unit.Equals("g/L"))
                            {
                                ItemVal = ItemVal * 10;
                            }
                            break;
                        case "UREA":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 6.006;
                            }
                            break;
                        case "Ca":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 4;
                            }
                            break;
                        case "CHOL":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 38.7;
                            }
                            break;
                        case "CRE":
                            if (Unit.Equals("umol/L"))
                            {
                                ItemVal = ItemVal * 88.402;
                            }
                            break;
                        case "GLOB":
                            if (Unit.Equals("g/L"))
                            {
                                ItemVal = ItemVal * 10;
                            }
                            break;
                        case "GLU":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 18;
                            }
                            break;
                        case "Mg":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 2.431;
                            }
                            break;
                        case "PHOS":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 3.1;
                            }
                            break;
                        case "TBIL":
                            if (Unit.Equals("umol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 0.0585;
                            }
                            break;
                        case "TP":
                            if (Unit.Equals("g/L"))
                            {
                                ItemVal = ItemVal * 10;
                            }
                            break;
                        case "UA":
                            if (Unit.Equals("umol/L"))
                            {
                                ItemVal = ItemVal * 59.48;
                            }
                            break;
                        case "DBIL":
                            if (Unit.Equals("umol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 0.0585;
                            }
                            break;
                        case "IBIL":
                            if (Unit.Equals("umol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 0.0585;
                            }
                            break;
                        case "TG":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 88.5;
                            }
                            break;
                        case "HDLC":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 38.46;
                            }
                            break;
                        case "LDLC":
                            if (Unit.Equals("mmol/L"))
                            {
                                ItemVal = ItemVal * 1.0 / 38.46;
                            }
                            break;
                        default:
                            // Items without a case, and cases whose unit does not match, keep the
                            // parsed value.
                            ItemVal = ItemVal;
                            break;
                    }
                }
                else
                {
                    // Each factor here is the reciprocal of the factor for the same item in the
                    // UnitType 0 branch. Converting one way and then back therefore returns the
                    // original value, apart from floating-point rounding.
                    switch (ItemName)
                    {
                        case "ALB":
                            if (Unit.Equals("g/dL"))
                            {
                                ItemVal = ItemVal * 1.0 / 10;
                            }
                            break;
                        case "UREA":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 6.006;
                            }
                            break;
                        case "Ca":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 4;
                            }
                            break;
                        case "CHOL":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 38.7;
                            }
                            break;
                        case "CRE":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 1.0 / 88.402;
                            }
                            break;
                        case "GLOB":
                            if (Unit.Equals("g/dL"))
                            {
                                ItemVal = ItemVal * 1.0 / 10;
                            }
                            break;
                        case "GLU":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 18.0;
                            }
                            break;
                        case "Mg":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 2.431;
                            }
                            break;
                        case "PHOS":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 3.1;
                            }
                            break;
                        case "TBIL":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 0.0585;
                            }
                            break;
                        case "TP":
                            if (Unit.Equals("g/dL"))
                            {
                                ItemVal = ItemVal * 1.0 / 10;
                            }
                            break;
                        case "UA":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 1.0 / 59.48;
                            }
                            break;
                        case "DBIL":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 0.0585;
                            }
                            break;
                        case "IBIL":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 0.0585;
                            }
                            break;
                        case "TG":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 88.5;
                            }
                            break;
                        case "HDLC":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 38.46;
                            }
                            break;
                        case "LDLC":
                            if (Unit.Equals("mg/dL"))
                            {
                                ItemVal = ItemVal * 38.46;
                            }
                            break;
                        default:
                            ItemVal = ItemVal;
                            break;
                    }
                }
                return ItemVal;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UnitConvert() Exception：", ex);
                return ItemVal;
            }
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a '...' SQL literal, turning O'Neil
        /// into O''Neil. Null is returned as null, and joining it into a string then adds nothing.
        /// </summary>
        public static string SQLEscape(string keyWord)
        {
            try
            {
                if (null != keyWord)
                {
                    keyWord = keyWord.Replace("'", "''");
                }

                return keyWord;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SQLEscape() Exception：", ex);
                return string.Empty;
            }

        }
        /// <summary>
        /// Performs the same quote doubling as SQLEscape. The insert builders use the two
        /// interchangeably for name fields.
        /// </summary>
        public static string MySqlEscape(string keyWord)
        {
            try
            {
                if (null != keyWord)
                {
                    keyWord = keyWord.Replace("'", "''");
                }
                return keyWord;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SQLEscape() Exception：", ex);
                return string.Empty;
            }

        }

        /// <summary>
        /// Turns any value into literal text for the SQL builders. Convert.ToString makes null into
        /// '' and numbers into their string form, then quotes are doubled. Every quoted value in
        /// the record inserts and updates passes through here or through one of the two escape
        /// methods.
        /// </summary>
        private static string SqlText(object value)
        {
            return MySqlEscape(Convert.ToString(value));
        }

        /// <summary>
        /// Reformats compact yyyyMMddHHmmss text into 'yyyy-MM-dd HH:mm:ss' so DateTime.Parse can
        /// read it, and null or empty text uses the current time. Text shorter than 14 characters
        /// throws in Substring and returns ''. The caller's DateTime.Parse then fails, and the
        /// calling method logs and gives up.
        /// </summary>
        public string Setdatastring(string str)
        {
            try
            {
                if (string.IsNullOrEmpty(str))
                {
                    str = DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                return str.Substring(0, 4) + "-" + str.Substring(4, 2) + "-" + str.Substring(6, 2) + " " + str.Substring(8, 2) + ":" +
                       str.Substring(10, 2) + ":" + str.Substring(12, 2);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.Setdatastring() Exception：", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores a RecordAllInfo passed in sender unless t_CheckResult already has its check time
        /// and machine id. Items are inserted one statement at a time, with OrderID numbered 0, 1,
        /// 2… in obxs order, and then the header row. These are separate calls, so a failure after
        /// some items leaves those items without a header, and the inner catch logs it.
        /// </summary>
        public void NewRecord(object sender, string e)
        {
            try
            {
                RecordAllInfo xJson = (RecordAllInfo)sender;
                string strSql = "SELECT CheckDateTime FROM t_CheckResult where CheckDateTime='" + SqlText(xJson.obr.chktime) + "' and MachineId='" + SqlText(xJson.msh.machineid) + "'";
                SQLiteDataReader reader = SqlData.CreateInstance().ExecuteQuery(strSql);
                int nUnitType = 0;
                // nUnitType becomes 1 if any item is in g/dL or mg/dL and is then stamped on every
                // item. This scan runs before the existence check, so a null unit throws even for
                // a record that is already stored.
                foreach (OBXInfo npc in xJson.obxs)
                {
                    string strUnit = npc.unit;
                    if (strUnit.Equals("g/dL") || strUnit.Equals("mg/dL"))
                    {
                        nUnitType = 1;
                        break;
                    }
                }
                // Any returned row means the record is already stored, so nothing is written and
                // no error is logged.
                if (reader.HasRows)
                {
                    return;
                }

                try
                {
                    int ncount = 0;
                    foreach (OBXInfo npc in xJson.obxs)
                    {
                        npc.unittype = nUnitType;
                        string InsertSql = "insert into t_CheckItems(Resultid,TName,Result,Unit,Srllimit,TResult,TResultVal,Datetime,LLimit,ULimit,UnitType,OrderID,MachineID) values('" + SqlText(xJson.obr.chktime) + "','" + SqlText(npc.tname) + "','" +
                             SqlText(npc.result) + "','" + SqlText(npc.unit) + "','" + SqlText(npc.srllimit) + "','" + SqlText(npc.tresult) + "','" +
                             SqlText(npc.tresultVal) + "','" + SqlText(npc.datetime) + "','" + SqlText(npc.llimit) + "','" + SqlText(npc.ulimit) + "'," + npc.unittype + "," + ncount + ",'" + SqlText(xJson.msh.machineid) + "')";
                        SqlData.CreateInstance().ExecuteNonQuery(InsertSql);
                        // OrderID comes from this counter, not from the OBX's orderid. FindRecord
                        // sorts on it, so items read back keep their obxs order.
                        ncount = ncount + 1;
                    }

                    // Age in days is recomputed from birthym, which undoes how NetMySql_NewRecord
                    // built birthym from an age. Example: a birth stamp 3.5 days before the check
                    // time gives Days = 3. A birthym of any other length stores 0.
                    int nDays = 0;
                    if (xJson.pid.birthym.Length == 14)
                    {
                        DateTime dt1 = StringToDateTime(xJson.obr.chktime);
                        DateTime dt2 = StringToDateTime(xJson.pid.birthym);
                        nDays = dt1.Subtract(dt2).Days;
                    }
                    DBAccess DBMysqlMan = new DBAccess();
                    int langIndex = 0;
                    if ("英文".Equals(DBMysqlMan.GetSysInfo(11, 1, 0).FirstOrDefault()))
                    {
                        langIndex = 1;
                    }
                    else
                    {
                        langIndex = 0;
                    }
                    string strDelayTime = DBMysqlMan.GetSysInfo(9, 0, langIndex).FirstOrDefault();
                    DateTime tim = DateTime.Parse(Setdatastring(xJson.obr.chktime));
                    TimeSpan ts = TimeSpan.FromMinutes(int.Parse(strDelayTime));
                    DateTime dt_send = tim.Subtract(ts);
                    xJson.obr.SpecimenReceivedTime = dt_send.ToString("yyyyMMddHHmmss");
                    // Hardware1Version receives msh.mnchip_version_3 and Hardware2Version receives
                    // msh.versionid, and DescID holds pid.id. SubmitterTime is the delayed time
                    // just computed, overriding any value already in the object.
                    string InsertSql1 = "insert into t_CheckResult(CheckDateTime,Species,DescID,Name,MasterName,Sex,Age,Hardware1Version,Hardware2Version,SampleType,Submitter,SubmitterTime,Operator,Reviewer,Diagnosis,Remark,MachineId,Errcode,PanelId,Panellot,PanelIndex) values('" +
                        SqlText(xJson.obr.chktime) + "','" + SqlText(xJson.pid.species) + "','" + SqlText(xJson.pid.id) + "','" + SQLEscape(xJson.pid.petname) + "','" +
                        SQLEscape(xJson.pid.mastername) + "','" + SqlText(xJson.pid.sex) + "','" + nDays.ToString() + "','" +
                         SqlText(xJson.msh.mnchip_version_3) + "','" + SqlText(xJson.msh.versionid) + "','" +
                        SqlText(xJson.obr.swatchtype) + "','" + SQLEscape(xJson.obr.OrderingProvider) + "','" + SqlText(xJson.obr.SpecimenReceivedTime) + "','" + SQLEscape(xJson.obr.Tester) + "','" + SQLEscape(xJson.obr.Checker) + "','" + SQLEscape(xJson.obr.Diagnosis) + "','" + SQLEscape(xJson.obr.Remark) + "','" + SqlText(xJson.msh.machineid) + "','" + SqlText(xJson.obr.PanelErrcode) + "','" + SqlText(xJson.obr.PanelID) + "','" + SqlText(xJson.obr.PanelLot) + "','" + SqlText(xJson.obr.PanelIndex) + "');";
                    SqlData.CreateInstance().ExecuteNonQuery(InsertSql1);
                }
                catch (Exception ex)
                {
                    Logger.WriteError("DBAccess.NewRecord() Line save data Exception：", ex);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.NewRecord() Exception：", ex);
            }
        }

        /// <summary>
        /// Loads records with their items, newest first. When TimeEnd is null, TimeStart is a
        /// prefix matched with LIKE and condition is ignored. Otherwise both bounds are exclusive
        /// on the yyyyMMddHHmmss text, and condition is appended raw, so it must be empty or start
        /// with ' and'. Rows read before an error are still returned.
        /// </summary>
        public List<RecordAllInfo> FindRecord(string TimeStart, string TimeEnd, string condition)
        {
            List<RecordAllInfo> res = new List<RecordAllInfo>();
            try
            {
                string strSql = "SELECT CheckDateTime,PanelId,Panellot,PanelIndex,CheckDateTime,Species,DescID,Name,MasterName,Sex,Age,SampleType,Submitter,SubmitterTime,Operator,Reviewer,Diagnosis,Remark,MachineId,Errcode FROM t_CheckResult ";
                if (TimeEnd == null)
                {
                    strSql += "where CheckDateTime like '" + TimeStart + "%'";
                }
                else
                {
                    strSql += "where CheckDateTime>'" + TimeStart + "' and CheckDateTime<'" + TimeEnd + "'" + condition;
                }
                // Unless the device id is 'admin' or 'Line', records are limited to the MachineId
                // equal to the id without its first character, so 'X123' filters on '123'. An
                // empty id throws in Substring and returns an empty list.
                if(SysStaticObject.UseDevId != "admin" && SysStaticObject.UseDevId != "Line")
                {
                    strSql += " and MachineId='" + SysStaticObject.UseDevId.Substring(1) + "'";
                }
                strSql += " order by CheckDateTime Desc";
                SQLiteDataReader reader = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (reader.Read())
                {

                    RecordAllInfo RecordInfo = new RecordAllInfo();
                    RecordInfo.obr.PanelID = reader["PanelId"].ToString();
                    RecordInfo.obr.PanelLot = reader["Panellot"].ToString();
                    RecordInfo.obr.PanelIndex = reader["PanelIndex"].ToString();
                    RecordInfo.obr.chktime = reader["CheckDateTime"].ToString();
                    RecordInfo.pid.species = reader["Species"].ToString();
                    RecordInfo.pid.id = reader["DescID"].ToString();
                    RecordInfo.pid.petname = reader["Name"].ToString();
                    RecordInfo.pid.mastername = reader["MasterName"].ToString();
                    // The birth stamp is rebuilt as the check time minus the stored age in days.
                    // After a round trip through NewRecord, only whole days remain.
                    DateTime birthday = StringToDateTime(RecordInfo.obr.chktime);
                    int.TryParse(reader["Age"].ToString(), out int ndays);
                    RecordInfo.pid.birthym = string.Format("{0:yyyyMMddHHmmss}", birthday.AddDays(-1 * ndays));
                    RecordInfo.pid.sex = reader["Sex"].ToString();
                    RecordInfo.obr.swatchtype = reader["SampleType"].ToString();
                    RecordInfo.obr.OrderingProvider = reader["Submitter"].ToString();
                    RecordInfo.obr.SpecimenReceivedTime = reader["SubmitterTime"].ToString();
                    RecordInfo.obr.Tester = reader["Operator"].ToString();
                    RecordInfo.obr.Checker = reader["Reviewer"].ToString();
                    RecordInfo.obr.Diagnosis = reader["Diagnosis"].ToString();
                    RecordInfo.obr.Remark = reader["Remark"].ToString();
                    RecordInfo.msh.machineid = reader["MachineId"].ToString();
                    RecordInfo.obr.PanelErrcode = reader["Errcode"].ToString();
                    string strChkTime = reader["CheckDateTime"].ToString();
                    // Items match on the check time and on either the record's machine id or a
                    // blank MachineID. Rows stored without a machine id therefore appear under
                    // every machine's record at that time.
                    string strSql2 = "select tname,result,unit,srllimit,tresult,tresultVal,datetime,llimit,ulimit,unittype,OrderID from t_CheckItems where resultid ='"
                       + strChkTime + "' and (MachineID = '" + RecordInfo.msh.machineid + "' or trim(MachineID) = '')";
                    SQLiteDataReader reader2 = SqlData.CreateInstance().ExecuteQuery(strSql2);
                    while (reader2.Read())
                    {
                        OBXInfo obx = new OBXInfo();
                        obx.tname = reader2["tname"].ToString();
                        obx.result = reader2["result"].ToString();
                        obx.unit = reader2["unit"].ToString();
                        obx.srllimit = reader2["srllimit"].ToString();
                        obx.tresult = reader2["tresult"].ToString();
                        obx.tresultVal = reader2["tresultVal"].ToString();
                        obx.datetime = reader2["datetime"].ToString();
                        obx.llimit = reader2["llimit"].ToString();
                        obx.ulimit = reader2["ulimit"].ToString();
                        int.TryParse(reader2["OrderID"].ToString(), out obx.orderid);
                        int.TryParse(reader2["unittype"].ToString(), out obx.unittype);
                        RecordInfo.obxs.Add(obx);
                    }
                    // The item query has no ORDER BY, so the items are sorted here by OrderID.
                    // Rows with an unreadable OrderID parse to 0 and come first.
                    RecordInfo.obxs = RecordInfo.obxs.OrderBy(a => a.orderid).ToList();
                    res.Add(RecordInfo);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.FindRecord() Exception：", ex);
            }
            return res;
        }

        /// <summary>
        /// Checks ASCII bytes. It returns true as soon as it meets '.', false at the first other
        /// byte that is not a digit, and true if every byte is a digit. So '12.x' and '.' are true,
        /// while '-5' and '' are false. Non-ASCII characters encode as '?' and give false.
        /// </summary>
        public bool IsNumeric(string str)
        {
            try
            {
                if (str == null || str.Length == 0)    //验证这个参数是否为空
                {
                    return false;                           //是，就返回False
                }
                byte[] bytestr = new ASCIIEncoding().GetBytes(str);         //把string类型的参数保存到数组里

                foreach (byte c in bytestr)                  //遍历这个数组里的内容
                {
                    if (c == 46)                                //判断是否为"."
                    {
                        return true;                           //是，就返回True
                    }
                    else if (c < 48 || c > 57)                   //判断是否为数字
                    {
                        return false;                           //不是，就返回False
                    }
                }

                return true;///返回执行结果
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.IsNumeric() Exception：", ex);
                return false;   ///返回执行结果
            }
        }

        /// <summary>
        /// Writes edits from a CaseInfo back to the tables: one update per numeric item result,
        /// then one header update, all sent in a single ExecuteNonQuery_List. Results that fail
        /// IsNumeric are not written. When rescaling is needed, each numeric result is converted
        /// with its project's G2En ratio before it is written.
        /// </summary>
        public void UpdateRecord(CaseInfo ci, int UnitType = 0, int m_Language = 0)
        {
            try
            {
                string strSql = string.Empty;
                List<string> UpdateArray = new List<string>();
                bool bRecalc = false;
                // Only obxsinfo[0] decides whether rescaling happens, by comparing its stored unit
                // type with the target UnitType. The loop itself walks ci.obxs.
                if (ci.obxsinfo.Count > 0 && ci.obxsinfo[0].unittype != UnitType)
                {
                    bRecalc = true;
                }
                double dTempRatio = 1.0;
                double dTempResult = 0;
                foreach (OBXShow obx in ci.obxs)
                {
                    if (IsNumeric(obx.result))
                    {
                        double.TryParse(obx.result, out dTempResult);
                        if (bRecalc)
                        {
                            dTempRatio = 1.0;
                            string strCondition = "ProjectName='" + SqlText(obx.tname.Replace("*", "")) + "' order by ProjectName";
                            string strTabName = "t_Project";
                            if (m_Language == 1)
                            {
                                strTabName = "t_Project_En";
                            }
                            // Rows from GetListListString start with the 1-based row number, so
                            // index 4 is G2En (row number, ProjectName, ChineseName, unit, G2En).
                            // With no matching project the ratio stays 1.0. With a G2En that does
                            // not parse, TryParse sets it to 0.
                            List<List<string>> getlistV = GetListListString("ProjectName,ChineseName,unit,G2En", strTabName, strCondition);
                            if (getlistV.Count > 0)
                            {
                                if (getlistV[0].Count > 4)
                                {
                                    double.TryParse(getlistV[0][4], out dTempRatio);
                                }
                            }
                            // A target of UnitType 1 divides by the ratio, and any other target
                            // multiplies by it. Example with G2En '18': 5.5 converted to UnitType
                            // 0 gives 99.000, and 99 converted to UnitType 1 gives 5.500. Rescaled
                            // values are written with three decimals.
                            if (UnitType == 1)
                            {
                                dTempRatio = 1.0 / dTempRatio;
                            }
                            // Item rows are matched by Resultid and TName, with '*' removed from
                            // the name. The machine id is not part of the match.
                            strSql = "update t_CheckItems set TResultVal='" + (dTempRatio * dTempResult).ToString("f3")
                                + "',Result='" + (dTempRatio * dTempResult).ToString("f3")
                                + "' where Resultid='" + SqlText(ci.chktime) + "'"
                                + " and TName = '" + SqlText(obx.tname.Replace("*", "")) + "';";
                        }
                        else
                        {
                            strSql = "update t_CheckItems set TResultVal='" + SqlText(obx.result)
                                + "',Result ='" + SqlText(obx.result)
                                + "' where Resultid='" + SqlText(ci.chktime) + "'"
                                + " and TName = '" + SqlText(obx.tname.Replace("*", "")) + "';";
                        }

                        UpdateArray.Add(strSql);
                    }
                }
                // The header is matched by CheckDateTime alone, and every listed field is
                // overwritten, empty values included. AgeDays goes into the age column, the same
                // days value NewRecord stores.
                strSql = "update t_CheckResult set Species='" + SqlText(ci.species)
                             + "',DescID='" + SqlText(ci.CaseNum)
                             + "',Name='" + SqlText(ci.petname)
                              + "',MasterName='" + SqlText(ci.mastername)
                              + "',Sex='" + SqlText(ci.sex)
                              + "',age='" + SqlText(ci.AgeDays)
                              + "',sampletype='" + SqlText(ci.swatchtype)
                              + "',Submitter='" + SqlText(ci.OrderingProvider)
                              + "',SubmitterTime='" + SqlText(ci.SpecimenReceivedTime)
                              + "',Operator='" + SqlText(ci.Tester)
                              + "',Reviewer='" + SqlText(ci.Checker)
                              + "',Diagnosis='" + SqlText(ci.Diagnosis)
                              + "',Remark='" + SqlText(ci.Remark)
                              + "' where CheckDateTime='" + SqlText(ci.chktime)
                              + "';";

                UpdateArray.Add(strSql);
                SqlData.CreateInstance().ExecuteNonQuery_List(UpdateArray);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateRecord() Exception：", ex);
            }

        }
        #endregion

        #region Add petinfo&pannelresult
        /// <summary>
        /// Counts t_CheckResult rows for the record's check time and machine id. The result is 0
        /// both when the record is not stored and when the query fails.
        /// </summary>
        public int GetResultNum(PanelChkResult_DZ item)
        {
            int num = 0;
            try
            {
                string strSql = "SELECT count(*) as Num FROM t_CheckResult where CheckDateTime = '" + SqlText(item.CheckDateTime) + "' and MachineId = '" + SqlText(item.MachineId) + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                if (rdm.Read() && !rdm.IsDBNull(0))
                {
                    num = rdm.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetResultNum() Exception：", ex);
            }
            return num; ///返回执行结果
        }

        /// <summary>
        /// Passes prepared statements straight to ExecuteNonQuery_List. A failure is only logged,
        /// so the caller cannot tell whether anything was written.
        /// </summary>
        public void InsertCheckItemResult_DZ(List<string> InsertSqlList)
        {
            try
            {
                SqlData.CreateInstance().ExecuteNonQuery_List(InsertSqlList);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.InsertCheckItemResult_DZ() Exception：", ex);
            }
        }

        #endregion

        #region user
        /// <summary>
        /// Returns Passpwd from the first row whose UserName matches, or '' when none matches or on
        /// error. tableName is joined in without quotes, so it has to be a plain table name.
        /// </summary>
        public string GetUserPwd(string Element, string tableName)
        {
            try
            {
                string strSql = "SELECT Passpwd FROM " + tableName + " Where UserName = '" + MySqlEscape(Element) + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                if (rdm.Read())
                {
                    return rdm.GetString(0);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetUserPwd() Exception：", ex);
                return string.Empty;   ///返回执行结果
            }

        }
        /// <summary>
        /// Updates the password when the user exists and inserts a new row otherwise. The existence
        /// check and the write are separate calls.
        /// </summary>
        public void UpdateUserPwd(string strUserName, string tableName, string strPwd)
        {
            try
            {
                string strSql = "SELECT Passpwd FROM " + tableName + " Where UserName = '" + MySqlEscape(strUserName) + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                if (rdm.Read())
                {
                    string str = rdm.GetString(0);
                    strSql = "Update " + tableName + " Set Passpwd = '" + MySqlEscape(strPwd) + "'  Where UserName='" + MySqlEscape(strUserName) + "'";
                }
                else
                {
                    strSql = "insert into " + tableName + "(UserName,Passpwd) values ('" +
                                MySqlEscape(strUserName) + "','" + MySqlEscape(strPwd) + "');";
                }

                SqlData.CreateInstance().ExecuteNonQuery(strSql);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateUserPwd() Exception：", ex);
            }

        }

        /// <summary>
        /// Removes every t_User row with that UserName. The table is fixed here, whereas the read
        /// and update methods take it as an argument.
        /// </summary>
        public void DelUserPwd(string Element)
        {
            try
            {
                string strSql = "DELETE FROM t_User WHERE  UserName = '" + MySqlEscape(Element) + "';";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.DelUserPwd() Exception：", ex);
            }
        }

        /// <summary>
        /// Runs the same lookup as GetUserPwd and returns Passpwd or ''.
        /// </summary>
        public string GetResult(string Element, string tableName)
        {
            try
            {
                string strSql = "SELECT Passpwd FROM " + tableName + " Where UserName = '" + MySqlEscape(Element) + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                if (rdm.Read())
                {
                    return rdm.GetString(0);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetResult() Exception：", ex);
                return string.Empty;   ///返回执行结果
            }
        }
        #endregion

        #region 项目描述
        /// <summary>
        /// Counts reference-range rows that match all five keys exactly. UnitType is compared as
        /// quoted text, matching the TEXT column in the t_project schema. The result is 0 on error.
        /// </summary>
        public int DZ_GetRowNum(string tableName, string projectName, string strSex, string AgeType, string PetType, string UnitType)
        {
            int nteam = 0;
            try
            {
                string strSql = "SELECT count(*) as Num FROM " + tableName + " where ProjectName = '" + projectName + "' and species = '" +
                                PetType + "' and  sex = '" + strSex + "' and AgeType = '" + AgeType + "' and UnitType = '" + UnitType + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                if (rdm.Read())
                {
                    nteam = rdm.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.DZ_GetRowNum() Exception：", ex);
            }
            return nteam;
        }

        /// <summary>
        /// Finds one reference-range row for a project, widening the match in steps: exact sex and
        /// age type; exact sex with age '全部' or 'All'; sex '全部' or 'All' with exact age; both
        /// wildcards. A step is used only when exactly one row matches, so zero or several rows
        /// fall through. The result is '1' followed by the selected columns, or an empty list.
        /// </summary>
        public List<string> DZ_GetListString(string Element, string tableName, string projectName, string sex, string AgeType)
        {
            List<string> ret = new List<string>();
            try
            {
                int nteam = 0;
                string strSql = "SELECT count(*) as Num FROM " + tableName + " where ProjectName = '" + projectName + "' and sex = '" +
                               sex + "' and AgeType = '" + AgeType + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                if (rdm.Read())
                {
                    nteam = rdm.GetInt32(0);
                }
                if (nteam == 1)
                {
                    // UpLine and LowLine appear twice in this select list. With the leading '1',
                    // indices 5 and 9 both hold LowLine and indices 6 and 8 both hold UpLine, and
                    // callers read the values by position. A NULL column becomes ''.
                    strSql = "SELECT ChineseName,llimit,ulimit,unit,LowLine,UpLine,EnUnit,UpLine,LowLine,EnSex,EnAgeType,EnLowLine,EnUpLine,Enllimit,Enulimit " +
                        "FROM " + tableName + " where ProjectName = '" + projectName + "' and sex = '" +
                               sex + "' and AgeType = '" + AgeType + "'";
                    rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                    if (rdm.Read())
                    {
                        int nIndex = 1;
                        ret.Add(nIndex.ToString());
                        for (int i = 0; i < rdm.FieldCount; i++)
                        {
                            string strTemp = rdm.IsDBNull(i) ? "" : rdm.GetString(i);
                            ret.Add(strTemp);
                        }
                    }
                }
                else
                {
                    // Second step: same sex, and an age type of '全部' or 'All'.
                    strSql = "SELECT count(*) as Num FROM " + tableName + " where ProjectName = '" + projectName + "' and sex = '" +
                              sex + "' and (AgeType = '全部' OR AgeType = 'All')";
                    rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                    if (rdm.Read())
                    {
                        nteam = rdm.GetInt32(0);
                    }
                    if (nteam == 1)
                    {
                        strSql = "SELECT ChineseName,llimit,ulimit,unit,LowLine,UpLine,EnUnit,UpLine,LowLine,EnSex,EnAgeType,EnLowLine,EnUpLine,Enllimit,Enulimit " +
                            "FROM " + tableName + " where ProjectName = '" + projectName + "' and sex = '" +
                                  sex + "'and (AgeType = '全部' OR AgeType = 'All')";
                        rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                        if (rdm.Read())
                        {
                            int nIndex = 1;
                            ret.Add(nIndex.ToString());
                            for (int i = 0; i < rdm.FieldCount; i++)
                            {
                                string strTemp = rdm.IsDBNull(i) ? "" : rdm.GetString(i);
                                ret.Add(strTemp);
                            }
                        }
                    }
                    else
                    {
                        // Third step: sex of '全部' or 'All', with the exact age type.
                        strSql = "SELECT count(*) as Num FROM " + tableName + " where ProjectName = '" + projectName + "' and (sex =  '全部' or sex = 'All') and AgeType = '" + AgeType + "'";
                        rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                        if (rdm.Read())
                        {
                            nteam = rdm.GetInt32(0);
                        }

                        if (nteam == 1)
                        {
                            strSql = "SELECT ChineseName,llimit,ulimit,unit,LowLine,UpLine,EnUnit,UpLine,LowLine,EnSex,EnAgeType,EnLowLine,EnUpLine,Enllimit,Enulimit " +
                                "FROM " + tableName + " where ProjectName = '" + projectName + "' and (sex =  '全部' or sex = 'All') and AgeType = '" + AgeType + "'";
                            rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                            if (rdm.Read())
                            {
                                int nIndex = 1;
                                ret.Add(nIndex.ToString());
                                for (int i = 0; i < rdm.FieldCount; i++)
                                {
                                    string strTemp = rdm.IsDBNull(i) ? "" : rdm.GetString(i);
                                    ret.Add(strTemp);
                                }
                            }
                        }
                        else
                        {
                            // Last step: both sex and age type are wildcards. If this also does
                            // not match exactly one row, the method returns an empty list.
                            strSql = "SELECT count(*) as Num FROM " + tableName + " where ProjectName = '" + projectName + "' and (sex =  '全部' OR sex = 'All') and (AgeType = '全部' OR AgeType = 'All') ";
                            rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                            if (rdm.Read())
                            {
                                nteam = rdm.GetInt32(0);
                            }

                            if (nteam == 1)
                            {
                                strSql = "SELECT ChineseName,llimit,ulimit,unit,LowLine,UpLine,EnUnit,UpLine,LowLine,EnSex,EnAgeType,EnLowLine,EnUpLine,Enllimit,Enulimit " +
                                    "FROM " + tableName + " where ProjectName = '" + projectName + "' and (sex =  '全部' OR sex = 'All') and (AgeType = '全部' OR AgeType = 'All') ";
                                rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                                if (rdm.Read())
                                {
                                    int nIndex = 1;
                                    ret.Add(nIndex.ToString());
                                    for (int i = 0; i < rdm.FieldCount; i++)
                                    {
                                        string strTemp = rdm.IsDBNull(i) ? "" : rdm.GetString(i);
                                        ret.Add(strTemp);
                                    }
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.DZ_GetListString() Exception：", ex);
            }
            return ret;
        }

        /// <summary>
        /// 从数据库读取数据,返回List<string>
        /// </summary>
        /// <returns></returns>
        public List<string> GetListString(string Element, string tableName)
        {
            // Keeps only the first selected column of each row, even when Element names several. A
            // NULL value throws and ends the list at the rows before it.
            List<string> ret = new List<string>();
            try
            {
                string strSql = "SELECT " + Element + " FROM " + tableName;
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string str = rdm.GetString(0);
                    ret.Add(str);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetListString() Exception：", ex);
            }

            return ret; ///返回执行结果
        }

        /// <summary>
        /// Translates a species name between the two columns of t_pettype. With Language 0 and no
        /// Chinese match, the English name is looked up and its Chinese name returned. With
        /// Language 1 and exactly one Chinese match, its English name is returned. Every other case
        /// returns the input, and errors return ''. Examples: ('Dog', 0) gives '狗' and ('狗', 1)
        /// gives 'Dog'.
        /// </summary>
        public string GetSpecieasString(string specieas, int Language)
        {
            try
            {
                int nCount = 0;
                string strRet = specieas;
                string strSql = "SELECT Count(*) FROM t_pettype where pettypename = '" + specieas + "'";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    nCount = rdm.GetInt32(0);
                }
                if (nCount == 0 && Language == 0)
                {
                    strSql = "SELECT pettypename, pettypename_En FROM t_pettype where pettypename_En = '" + specieas + "'";
                    rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                    while (rdm.Read())
                    {
                        // Language is already fixed by the enclosing branch, so only one arm of
                        // this if runs: column 0 in the first branch and column 1 in the second. A
                        // NULL keeps the input text.
                        if (Language == 1)
                        {
                            strRet = rdm.IsDBNull(1) ? specieas : rdm.GetString(1);
                        }
                        else
                        {
                            strRet = rdm.IsDBNull(0) ? specieas : rdm.GetString(0);
                        }
                    }
                }
                else if (nCount == 1 && Language == 1)
                {
                    strSql = "SELECT pettypename, pettypename_En FROM t_pettype where pettypename = '" + specieas + "'";
                    rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                    while (rdm.Read())
                    {
                        if (Language == 1)
                        {
                            strRet = rdm.IsDBNull(1) ? specieas : rdm.GetString(1);
                        }
                        else
                        {
                            strRet = rdm.IsDBNull(0) ? specieas : rdm.GetString(0);
                        }
                    }
                }

                return strRet;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetSpecieasString() Exception：", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds a Chinese and English species pair. Any row that has either name is deleted first,
        /// so the pair replaces older entries instead of creating a duplicate.
        /// </summary>
        public void AddSpecial_DZ(string str_Cn, string str_En)
        {
            try
            {
                string strSql = "delete from t_pettype where pettypename = '" + str_Cn + "' or pettypename_En = '" + str_En + "'";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                strSql = "insert into t_pettype(pettypename, pettypename_En) values('" +
                          str_Cn + "','" + str_En + "');";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.AddSpecial_DZ() Exception：", ex);
            }
        }

        /// <summary>
        /// Deletes by LIKE, so '%' and '_' in the names act as wildcards. Without them it acts as
        /// an equality test that ignores ASCII letter case.
        /// </summary>
        public void DelSpecial_DZ(string str_Cn, string str_En)
        {
            try
            {
                string strSql = "delete from t_pettype where pettypename like '" + str_Cn + "' or pettypename_En like '" + str_En + "'";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.DelSpecial_DZ() Exception：", ex);
            }
        }

        /// <summary>
        /// 保存List<string>到数据库
        /// </summary>
        /// <param name="lsItems"></param>
        /// <returns></returns>
        public void SetListString(List<string> lsItems, string Element, string tableName)
        {
            try
            {
                // Replaces the whole table: every row is deleted, then each item is inserted as
                // one quoted value in column Element. Each statement is its own call, so a failure
                // partway leaves the table partly filled, and an empty list leaves it empty.
                string strSql = "delete from " + tableName;
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                foreach (string Item in lsItems)
                {
                    strSql = "insert into " + tableName + " (" + Element + ")values('" + Item + "');";
                    SqlData.CreateInstance().ExecuteNonQuery(strSql);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SetListString() Exception：", ex);
            }
        }

        /// <summary>
        /// Deletes every reference-range row of one project for one species, across all sex, unit
        /// and age combinations. Element1 is the species and Element2 the project name.
        /// </summary>
        public void DelProjectItem_DZ(string Element1, string Element2, string tableName = "t_Project")
        {
            try
            {
                string strSql = "delete from " + tableName + " where species = '" + Element1 + "' and ProjectName = '" + Element2
                    + "'";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.DelProjectItem_DZ() Exception：", ex);
            }
        }
        #endregion

        #region mange上用
        /// <summary>
        /// 从数据库读取数据,返回List<List<string>>
        /// </summary>
        /// <returns></returns>
        public List<List<string>> GetListListString(string Element, string tableName, string con)
        {
            // Returns each row as strings with a 1-based row number in front, so query column i
            // sits at index i + 1, and NULLs become ''. con is a raw WHERE body, may also carry
            // ORDER BY as UpdateRecord's does, and an empty string means no WHERE. Example:
            // selecting 'ProjectName,G2En' gives rows such as ['1','ALB','10'].
            List<List<string>> ret = new List<List<string>>();
            try
            {
                string strSql = string.Empty;
                if (con == string.Empty)
                {
                    strSql = "SELECT " + Element + " FROM " + tableName;
                }
                else
                {
                    strSql = "SELECT " + Element + " FROM " + tableName + " where " + con;
                }
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                int nIndex = 1;
                while (rdm.Read())
                {
                    List<string> ret1 = new List<string>();
                    ret1.Add(nIndex.ToString());
                    for (int i = 0; i < rdm.FieldCount; i++)
                    {
                        string strTemp = rdm.IsDBNull(i) ? "" : rdm.GetString(i);
                        ret1.Add(strTemp);
                    }

                    ret.Add(ret1);
                    nIndex++;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetListListString() Exception：", ex);
            }
            return ret; ///返回执行结果
        }

        /// <summary>
        /// 从数据库读取数据,返回List<List<string>>
        /// </summary>
        /// <returns></returns>
        public List<List<string>> GetListListString_DZ(string Element, string tableName, string con)
        {
            // Uses the same row layout as GetListListString, except that the last slot of each row
            // is the integer ID column read by name. The value of the last selected column is not
            // read, so callers place ID, or any column, last. con must not be empty, because '
            // where ' is always appended.
            List<List<string>> ret = new List<List<string>>();
            try
            {
                string strSql = "SELECT " + Element + " FROM " + tableName + " where " + con;
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                int nIndex = 1;
                while (rdm.Read())
                {
                    List<string> ret1 = new List<string>();
                    ret1.Add(nIndex.ToString());
                    for (int i = 0; i < rdm.FieldCount; i++)
                    {
                        if (i == (rdm.FieldCount - 1))
                        {
                            // GetOrdinal throws if the query has no ID column. The rows read
                            // before that stay in the result.
                            int nId = rdm.GetInt32(rdm.GetOrdinal("ID"));
                            ret1.Add(nId.ToString());
                        }
                        else
                        {
                            string strTemp = rdm.IsDBNull(i) ? "" : rdm.GetString(i);
                            ret1.Add(strTemp);
                        }
                    }

                    ret.Add(ret1);
                    nIndex++;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetListListString_DZ() Exception：", ex);
            }
            return ret; ///返回执行结果
        }

        /// <summary>
        /// 保存List<string>到数据库
        /// </summary>
        /// <param name="lsItems"></param>
        /// <returns></returns>
        public void SetListListString(List<string> lsItems, string Element, string tableName, string con)
        {
            try
            {
                // Deletes the rows matching con, then inserts each item. An item is a ready-made
                // values list, complete with its own quotes, placed inside values(...) unchanged.
                // The delete and all inserts go in one ExecuteNonQuery_List call.
                List<string> InsertSqlList = new List<string>();
                string strSql = "delete from " + tableName + " where " + con;
                InsertSqlList.Add(strSql);

                foreach (string Item in lsItems)
                {
                    strSql = "insert into " + tableName + " (" + Element + ")values(" + Item + ");";
                    InsertSqlList.Add(strSql);
                }

                SqlData.CreateInstance().ExecuteNonQuery_List(InsertSqlList);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SetListListString() Exception：", ex);
            }
        }

        /// <summary>
        /// Inserts only items that are not already present. For an item of exactly six
        /// comma-separated fields, the first field is taken as ProjectName and the rows matching
        /// con and that name are counted. con is joined directly to 'and', so it must end with a
        /// space.
        /// </summary>
        public void SetListListString_DZ(List<string> lsItems, string Element, string tableName, string con)
        {
            try
            {
                int nResult = 0;
                foreach (string Item in lsItems)
                {
                    string[] tempArr = Item.Split(',');
                    if (tempArr.Length == 6)
                    {
                        string strSql = "SELECT count(*) as Num FROM " + tableName + " where " + con + "and ProjectName = '" + tempArr[0] + "'";
                        SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                        while (rdm.Read())
                        {
                            nResult = rdm.GetInt32(0);
                        }
                    }

                    // nResult is not reset for each item, so an item with other than six fields
                    // uses the count from the previous item, or 0 if it is the first.
                    if (nResult <= 0)
                    {
                        string strSql = "insert into " + tableName + " (" + Element + ")values(" + Item + ");";
                        SqlData.CreateInstance().ExecuteNonQuery(strSql);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SetListListString_DZ() Exception：", ex);
            }
        }

        public void SaveProject_DZ(string strItemBox, string strClinical, string strRatioBox, string strChineseName, string tableName)
        {
            try
            {
                //只改该项目各行的中文名与换算比例(参考值保留)，临床意义按当前语言存入 t_ProjectClinical
                string strClinicalCol = tableName == "t_Project_En" ? "Clinical_en" : "Clinical_ch";
                // The three statements run as one parameterised batch. 'insert or ignore' creates
                // an empty t_ProjectClinical row only when ProjectName, its primary key, is
                // missing. The following update can then always find a row, and the other
                // language's text is left untouched.
                string strSql = "update " + tableName + " set ChineseName=@ChineseName,G2En=@G2En where ProjectName=@ProjectName;" +
                    "insert or ignore into t_ProjectClinical(ProjectName,Clinical_ch,Clinical_en) values(@ProjectName,'','');" +
                    "update t_ProjectClinical set " + strClinicalCol + "=@Clinical where ProjectName=@ProjectName;";
                SqlData.CreateInstance().ExecuteNonQuery(strSql, 0, new Dictionary<string, object> {
                    { "@ProjectName", strItemBox }, { "@ChineseName", strChineseName }, { "@G2En", strRatioBox }, { "@Clinical", strClinical } });
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.SaveProject_DZ() Exception：", ex);
            }
        }

        /// <summary>
        /// Runs any statement through SqlData. A failure is only logged, so the caller gets no sign
        /// that it failed.
        /// </summary>
        public void ExecuteNonQuery(string sql)
        {
            try
            {
                SqlData.CreateInstance().ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.ExecuteNonQuery() Exception：", ex);
            }
        }

        /// <summary>
        /// Returns the distinct machine ids in the order SQLite returns them. The loop stops at the
        /// first NULL id, so any ids after it are not returned.
        /// </summary>
        public List<string> GetAllMachineID()
        {
            List<string> res = new List<string>();
            try
            {
                string strSql = "SELECT distinct MachineId FROM t_CheckResult";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read() && !rdm.IsDBNull(0))
                {
                    string strMachineId = rdm.GetString(0);
                    res.Add(strMachineId);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetAllMachineID() Exception：", ex);
            }

            return res;
        }
        #endregion

        #region tool
        /// <summary>
        /// Parses compact or punctuated date-time text. '-', ' ' and ':' are removed, the text is
        /// padded with '0' to 14 characters, and fixed slices give year, month, day, hour, minute
        /// and second. A yyyyMMdd string therefore becomes midnight of that day. Characters beyond
        /// the 14th are ignored.
        /// </summary>
        public DateTime StringToDateTime(string str)
        {
            try
            {
                str = Replacestring(str);
                while (str.Length < 14)
                {
                    str += "0";
                }
                // A slice that does not parse becomes 0. Day values outside 1 to 31 are forced to
                // 1. A month of 0, or a day too large for its month, still makes the constructor
                // throw, and DateTime.MinValue is returned.
                int.TryParse(str.Substring(0, 4), out int year);
                int.TryParse(str.Substring(4, 2), out int month);
                int.TryParse(str.Substring(6, 2), out int day);
                int.TryParse(str.Substring(8, 2), out int hour);
                int.TryParse(str.Substring(10, 2), out int minute);
                int.TryParse(str.Substring(12, 2), out int second);
                if (day <= 0 || day > 31)
                {
                    day = 1;
                }
                return new DateTime(year, month, day, hour, minute, second);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.StringToDateTime() Exception：", ex);
                return new DateTime();
            }
        }

        /// <summary>
        /// Strips date and time punctuation, so 'yyyy-MM-dd HH:mm:ss' becomes 'yyyyMMddHHmmss'.
        /// Null throws inside Replace and '' is returned.
        /// </summary>
        public string Replacestring(string str)
        {
            try
            {
                str = str.Replace("-", "");
                str = str.Replace(" ", "");
                str = str.Replace(":", "");
                return str;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.Replacestring() Exception：", ex);
                return string.Empty;
            }
        }
        #endregion

        #region other
        /// <summary>
        /// Delegates to SqlData's ExitDbConn. A failure is only logged.
        /// </summary>
        public void close()
        {
            try
            {
                SqlData.CreateInstance().ExitDbConn();
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.close() Exception：", ex);
            }
        }

        /// <summary>
        /// Replaces the static SqlData.connection with a new connection from
        /// CreateDatabaseConnection(null). What null selects is decided there.
        /// </summary>
        public void DbChangeConn()
        {
            try
            {
                SqlData.connection = SqlData.CreateDatabaseConnection(null);
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.DbChangeConn() Exception：", ex);
            }
        }


        /// <summary>
        /// Rebuilds the two unique indexes that key stored results: items by (Resultid, TName,
        /// MachineID) and records by (CheckDateTime, MachineId). Each CREATE follows a DROP, so the
        /// step can run again. If duplicate rows already exist, creating the index fails, and the
        /// method logs the error and returns false.
        /// </summary>
        public static bool UpdateSoftData_1_4_18()
        {
            try
            {
                string strSql = "DROP INDEX IF EXISTS checkitems_unique; \n";
                strSql += "CREATE UNIQUE INDEX IF NOT EXISTS checkitems_unique ON t_checkitems(Resultid, TName, MachineID);";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                strSql = "DROP INDEX IF EXISTS checkresult_unique; \n";
                strSql += "CREATE UNIQUE INDEX checkresult_unique ON t_checkresult (CheckDateTime,MachineId);";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_18() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// Drops and recreates t_HospitalSetting with one row of empty strings, so any saved
        /// hospital details are lost each time this runs. The explicit '' for the logo path
        /// replaces the column's DEFAULT in that row.
        /// </summary>
        public static bool UpdateSoftData_1_4_24()
        {
            try
            {
                string strSql = "DROP TABLE IF EXISTS t_HospitalSetting; \n";
                strSql += "CREATE TABLE IF NOT EXISTS t_HospitalSetting(HospitalName TEXT, HospitalAddress TEXT, HospitalTelephone TEXT, HospitalNameLogoFIlePath TEXT DEFAULT ('C:\\ProgramData\\Animal_CDMS\\Logo\\logo.png')); \n";
                strSql += "INSERT INTO t_HospitalSetting(HospitalName, HospitalAddress, HospitalTelephone, HospitalNameLogoFIlePath) VALUES('', '', '', '');";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_24() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// Moves the report display choices from the generic settings table into three dedicated
        /// tables. The language comes from the selected Type 11 row. The first Type 15 and Type 16
        /// ItemName with IsSelected = 0 is read from that language's table as an integer, 0 when
        /// missing or non-numeric. The row with that TypeID is then selected in the new table.
        /// </summary>
        public static bool UpdateSoftData_1_4_36_1()
        {
            try
            {
                // 设置报告显示开始
                string strSql = string.Empty;
                List<string> lslnglist = new List<string>();         
                strSql = "SELECT ItemName FROM t_Sys_Information where Type=11 and IsSelected = 1;";
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strProjectName = rdm.GetString(0);
                    lslnglist.Add(strProjectName);
                }
                string strLng = lslnglist.FirstOrDefault();
                int nLanguage = 0;
                if ("英文".Equals(strLng))
                {
                    nLanguage = 1;
                }
                else
                {
                    nLanguage = 0;
                }
                lslnglist.Clear();

                //需要符合类型的
                strSql = string.Empty;
                if (nLanguage == 1)
                {
                    strSql = "SELECT ItemName FROM t_Sys_Information_En where Type=15 and IsSelected = 0;";
                }
                else
                {
                    strSql = "SELECT ItemName FROM t_Sys_Information where Type=15 and IsSelected = 0;";
                }
                rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strProjectName = rdm.GetString(0);
                    lslnglist.Add(strProjectName);
                }
                // Example: a Type 15 item of '1' selects TypeID 1 in t_RptItemTipsType, while an
                // item of 'x' parses to 0 and selects TypeID 0.
                int.TryParse(lslnglist.FirstOrDefault(), out int nItemShowType); ///结果显示类型
                lslnglist.Clear();

                strSql = string.Empty;
                if (nLanguage == 1)
                {
                    strSql = "SELECT ItemName FROM t_Sys_Information_En where Type = 16 and IsSelected = 0;";
                }
                else
                {
                    strSql = "SELECT ItemName FROM t_Sys_Information where Type = 16 and IsSelected = 0 ;";
                }
                rdm = SqlData.CreateInstance().ExecuteQuery(strSql);
                while (rdm.Read())
                {
                    string strProjectName = rdm.GetString(0);
                    lslnglist.Add(strProjectName);
                }
                int.TryParse(lslnglist.FirstOrDefault(), out int nPaperType); ///报告单纸张类型


                strSql = "CREATE TABLE IF NOT EXISTS t_RptItemTipsType (TypeID INTEGER   PRIMARY KEY,TypeDes    TEXT(20),IsSelected INTEGER); ";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                // The TypeIDs are primary keys, so running this step a second time fails at the
                // first insert, logs the error and returns false. The clinical-display table then
                // keeps its earlier contents.
                strSql = "INSERT INTO t_RptItemTipsType (TypeID,TypeDes,IsSelected) VALUES (0,'图标',0); \n";
                strSql += "INSERT INTO t_RptItemTipsType (TypeID,TypeDes,IsSelected) VALUES (1,'箭头',0); ";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                strSql = "update t_RptItemTipsType set IsSelected=1 where TypeID=" + nItemShowType + ";";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                strSql = "CREATE TABLE IF NOT EXISTS t_RptPaperType (TypeID INTEGER   PRIMARY KEY,TypeDes    TEXT(20),IsSelected INTEGER); ";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                strSql = "INSERT INTO t_RptPaperType (TypeID,TypeDes,IsSelected) VALUES (0,'A5横向',0); \n";
                strSql += "INSERT INTO t_RptPaperType (TypeID,TypeDes,IsSelected) VALUES (1,'A5横向',0); \n";
                strSql += "INSERT INTO t_RptPaperType (TypeID,TypeDes,IsSelected) VALUES (2,'A4（不含临床意义）',0); \n";
                strSql += "INSERT INTO t_RptPaperType (TypeID,TypeDes,IsSelected) VALUES (3,'A4（含临床意义）',0); ";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                strSql = "update t_RptPaperType set IsSelected=1 where TypeID=" + nPaperType + ";";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                strSql = "CREATE TABLE IF NOT EXISTS t_RptClinicalShowType (TypeID INTEGER   PRIMARY KEY,TypeDes    TEXT(20),IsSelected INTEGER); ";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);
                strSql = "INSERT INTO t_RptClinicalShowType (TypeID,TypeDes,IsSelected) VALUES (1,'显示全部项目临床意义',0); \n";
                // Only the clinical-display table is seeded with a fixed choice (id 2 selected),
                // because the old settings table has no value for it.
                strSql += "INSERT INTO t_RptClinicalShowType (TypeID,TypeDes,IsSelected) VALUES (2,'显示异常项目临床意义',1); ";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_36_1() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// Reloads t_pettype from DicSpecies, creates t_ProjectClinical and copies rows into it,
        /// then drops t_project and t_project_En and recreates them empty with a unique index on
        /// (ProjectName, species, sex, UnitType, AgeType). The CREATE TABLE for t_ProjectClinical
        /// has no IF NOT EXISTS, so if that table exists the step throws and returns false. The
        /// project tables are then left as they were.
        /// </summary>
        public static bool UpdateSoftData_1_4_38_1()
        {
            try
            {
                // 更新物种选项
                string strSql = string.Empty;
                strSql = strSql + "delete from t_pettype; \n";
                foreach (var speicas in DicSpecies)
                {
                    // The species names are inserted without escaping, which works because every
                    // name in DicSpecies is free of quotes.
                    strSql = strSql + "insert into t_pettype(pettypename,pettypename_En) values ('" + speicas.Key + "','" + speicas.Value + "'); \n";
                }
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                // 更新临床意义，新建表，原有数据拷贝进来
                strSql = string.Empty;
                strSql = "CREATE TABLE t_ProjectClinical (ProjectName TEXT PRIMARY KEY,Clinical_ch TEXT,Clinical_en TEXT);";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                strSql = "select ProjectName,Clinical_ch,Clinical_en from t_ProjectClinical;";
                // ExecuteQuery is called with a second argument of 1, whose meaning is decided in
                // SqlData. A null reader skips the copy. The clinical texts are re-escaped for
                // quotes, while ProjectName is inserted as read.
                SQLiteDataReader rdo = SqlData.CreateInstance().ExecuteQuery(strSql, 1);
                if (rdo != null)
                {
                    List<string> lsTemp = new List<string>();
                    while (rdo.Read())
                    {
                        string strProjectName = rdo.GetString(0);
                        string strProjectDesc_ch = rdo.GetString(1).Replace("'", "''");
                        string strProjectDesc_en = rdo.GetString(2).Replace("'", "''");
                        strSql = "insert into t_ProjectClinical (ProjectName,Clinical_ch,Clinical_en) values ('" + strProjectName + "','" +
                        strProjectDesc_ch + "','" +
                        strProjectDesc_en + "');";
                        lsTemp.Add(strSql);
                    }
                    SqlData.CreateInstance().ExecuteNonQuery_List(lsTemp);
                }

                // 删除t_project,t_project_En，新建之
                strSql = string.Empty;
                strSql = strSql + "drop table t_project; \n";
                strSql = strSql + "drop table t_project_En; \n";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                strSql = string.Empty;
                strSql = strSql + "CREATE TABLE t_project (ProjectName TEXT(20) DEFAULT NULL,ChineseName TEXT(20) DEFAULT NULL,llimit      TEXT(20) DEFAULT NULL,ulimit      TEXT(20) DEFAULT NULL,unit        TEXT(20) DEFAULT NULL,species     TEXT(20) DEFAULT NULL,sex         TEXT(20) DEFAULT NULL,UnitType    TEXT(20),AgeType     TEXT(20),IsSelected  INTEGER   DEFAULT 0,G2En        TEXT(20) DEFAULT 1,llimitLine  TEXT(20),ulimitLine  TEXT(20)); \n";
                // The new project tables declare G2En with DEFAULT 1 and keep UnitType and AgeType
                // as TEXT. That is why the other methods compare them as quoted strings.
                strSql = strSql + "CREATE UNIQUE INDEX project_unique ON t_project (ProjectName,species,sex,UnitType,AgeType); \n";
                strSql = strSql + "CREATE TABLE t_project_En  (ProjectName TEXT(20) DEFAULT NULL,ChineseName TEXT(20) DEFAULT NULL,llimit      TEXT(20) DEFAULT NULL,ulimit      TEXT(20) DEFAULT NULL,unit        TEXT(20) DEFAULT NULL,species     TEXT(20) DEFAULT NULL,sex         TEXT(20) DEFAULT NULL,UnitType    TEXT(20),AgeType     TEXT(20),IsSelected  INTEGER   DEFAULT 0,G2En        TEXT(20) DEFAULT 1,llimitLine  TEXT(20),ulimitLine  TEXT(20)); \n";
                strSql = strSql + "CREATE UNIQUE INDEX project_En_unique ON t_project_En (ProjectName,species,sex,UnitType,AgeType); \n";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_38_1() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// Empties both project tables and refills them from Database\projects.xlsx next to the
        /// executable. Each worksheet becomes one species' list, and insertProInfos expands every
        /// item into all table, sex, unit and age combinations. If Excel cannot open the file, the
        /// list comes back empty and the tables stay empty, yet the method returns true.
        /// </summary>
        public static bool UpdateSoftData_1_4_38_2()
        {
            try
            {
                // 清空t_project,t_project_En的数据
                string strSql = string.Empty;
                strSql = strSql + "delete from t_project; \n";
                strSql = strSql + "delete from t_project_En;";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                // 读取COM,SCIL编程数据xlsx依次读取，添加到数据库
                List<List<ProjectInfo>> infos = getProInfoByExcelFile(AppDomain.CurrentDomain.BaseDirectory + "Database\\projects.xlsx");
                for (int i = 0; i < infos.Count; i++)
                {
                    insertProInfos(infos[i]);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_38_2() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// Empties t_Project and t_Project_En, then copies rows read through ExecuteQuery(sql, 1)
        /// into the tables of the same names. Columns 0–8 and 10–12 are read as strings and column
        /// 9 as an integer. A NULL in a string column throws and returns false, after the delete
        /// has already run.
        /// </summary>
        public static bool UpdateSoftData_1_4_38_3()
        {
            try
            {
                // 清空t_project,t_project_En的数据
                string strSql = string.Empty;
                strSql = strSql + "delete from t_project; \n";
                strSql = strSql + "delete from t_project_En;";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                // 拷贝项目数据
                strSql = string.Empty;

                List<string> strTables = new List<string>();
                strTables.Add("t_Project");
                strTables.Add("t_Project_En");

                for (int i = 0; i < strTables.Count; i++)
                {
                    //先拷贝项目信息
                    strSql = "select ProjectName,ChineseName,llimit,ulimit,unit,species,sex,UnitType,AgeType,IsSelected,G2En,llimitLine,ulimitLine from " + strTables[i] + ";";
                    SQLiteDataReader rdo = SqlData.CreateInstance().ExecuteQuery(strSql, 1);
                    if (rdo != null)
                    {
                        List<string> lsTemp = new List<string>();
                        while (rdo.Read())
                        {
                            strSql = "insert into " + strTables[i] + " (ProjectName,ChineseName,llimit,ulimit,unit,species,sex,UnitType,AgeType,IsSelected,G2En,llimitLine,ulimitLine) values " +
                                "('" + rdo.GetString(0) + "','"
                                + rdo.GetString(1) + "','"
                                + rdo.GetString(2) + "','"
                                + rdo.GetString(3) + "','"
                                + rdo.GetString(4) + "','"
                                + rdo.GetString(5) + "','"
                                + rdo.GetString(6) + "','"
                                + rdo.GetString(7) + "','"
                                + rdo.GetString(8) + "',"
                                + rdo.GetInt32(9) + ",'"
                                + rdo.GetString(10) + "','"
                                + rdo.GetString(11) + "','"
                                + rdo.GetString(12) + "');";
                            lsTemp.Add(strSql);
                        }
                        SqlData.CreateInstance().ExecuteNonQuery_List(lsTemp);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_38_3() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads every worksheet through Excel automation. Cell (1, 1) holds the species name. From
        /// row 3 on, each row is one item with columns 1–9 as ProjectName, ChineseName, llimit,
        /// ulimit, llimitLine, ulimitLine, SI unit, BS unit and G2En. Cells reading 'NONE' become
        /// ''. On an exception, the sheets finished so far are returned.
        /// </summary>
        private static List<List<ProjectInfo>> getProInfoByExcelFile(string strPath)
        {
            ///读取Excel内容
            List<List<ProjectInfo>> infos = new List<List<ProjectInfo>>();
            try
            {
                Microsoft.Office.Interop.Excel.Application excelApp
                   = new Microsoft.Office.Interop.Excel.Application();
                if (excelApp == null)
                {
                    return infos;
                }
                Microsoft.Office.Interop.Excel.Workbook workBook
                   = excelApp.Workbooks.Open(strPath, Type.Missing, Type.Missing, Type.Missing,
                   Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                   Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                   Type.Missing, Type.Missing, Type.Missing);

                //遍历excel表中的每一张表
                for (int j = 1; j <= workBook.Sheets.Count; j++)
                {
                    List<ProjectInfo> proInfos = new List<ProjectInfo>();
                    Microsoft.Office.Interop.Excel.Worksheet sheet
                       = workBook.Sheets[j];
                    Microsoft.Office.Interop.Excel.Range range = sheet.UsedRange;

                    string strSpecies = string.Empty;
                    // Row and column indexes are 1-based, as Excel interop expects. Cells of row 1
                    // other than (1, 1) are read into a ProjectInfo that is thrown away, because
                    // only rows above 2 are kept.
                    for (int i = 1; i <= range.Rows.Count; i++)
                    {
                        if (i == 2) //第2行是换行内容參考值，第1行是换行内容測定法
                        {
                            continue;
                        }
                        ProjectInfo proInfo = new ProjectInfo();
                        for (int k = 1; k <= range.Columns.Count; k++)
                        {
                            // Empty cells are skipped, so their fields keep the '' default from
                            // ProjectInfo.
                            if (range.Cells[i, k] != null && range.Cells[i, k].Value2 != null)
                            {
                                string strData = (range.Cells[i, k].Value2).ToString();
                                if (strData == "NONE")
                                {
                                    strData = string.Empty;
                                }
                                if ((i == 1) && (k == 1))
                                {
                                    strSpecies = strData;
                                    continue;
                                }
                                if (k == 1)
                                {
                                    proInfo.ProjectName = strData;
                                }
                                else if (k == 2)
                                {
                                    proInfo.ChineseName = strData;
                                }
                                else if (k == 3)
                                {
                                    proInfo.llimit = strData;
                                }
                                else if (k == 4)
                                {
                                    proInfo.ulimit = strData;
                                }
                                else if (k == 5)
                                {
                                    proInfo.llimitLine = strData;
                                }
                                else if (k == 6)
                                {
                                    proInfo.ulimitLine = strData;
                                }
                                else if (k == 7)
                                {
                                    proInfo.unit_SI = strData;
                                }
                                else if (k == 8)
                                {
                                    proInfo.unit_BS = strData;
                                }
                                else if (k == 9)
                                {
                                    proInfo.G2En = strData;
                                }
                            }
                        }

                        // Every row of a sheet gets the species read from that sheet's cell (1,
                        // 1). A sheet with an empty first cell gives items with an empty species.
                        proInfo.species = strSpecies;
                        if (i > 2)
                        {
                            proInfos.Add(proInfo);
                        }
                    }
                    infos.Add(proInfos);
                }
                workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                excelApp.Quit();
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.getProInfoByExcelFile() Exception：", ex);
            }

            return infos;
        }

        /// <summary>
        /// Builds one insert per item for a single (table, sex, unit, age) combination and runs
        /// them as one batch. A limit written as 'a\b' is split: a is used for age type 1 and b for
        /// age type 0. For unit type 1, the BS unit is used and all four limits are multiplied by
        /// G2En, then rounded by getValurStr. Example: GLU llimit '3.9' with G2En '18' gives 70.2,
        /// stored as '70'.
        /// </summary>
        private static void addProjectInfo(string strTableName, string strSexType, string strUnitType, string strAgeType, int nIsSelected, List<ProjectInfo> infos)
        {
            try
            {
                string strSql = string.Empty;
                for (int i = 0; i < infos.Count; i++)
                {
                    string strSpecies = infos[i].species;
                    string strChineseName = infos[i].ChineseName;
                    // For the English table, the Chinese name is blanked and the species is
                    // translated through DicSpecies. A species missing from DicSpecies throws
                    // KeyNotFoundException, and no row of this combination is stored.
                    if (strTableName == "t_project_En")
                    {
                        strChineseName = "";
                        strSpecies = DicSpecies[strSpecies];
                    }
                    else
                    {
                        // Any table name other than exactly 't_project_En' is replaced by
                        // t_project, so case matters in the names insertProInfos passes.
                        strTableName = "t_project";
                    }
                    string strllimit = infos[i].llimit;
                    string strulimit = infos[i].ulimit;
                    string strllimitLine = infos[i].llimitLine;
                    string strulimitLine = infos[i].ulimitLine;

                    string strllimit_male = infos[i].llimit;//雄性 童年
                    string strllimit_female = infos[i].llimit;//雌性 童年
                    string strulimit_male = infos[i].ulimit;//雄性 童年
                    string strulimit_female = infos[i].ulimit;//雌性 童年

                    if (infos[i].llimit.Contains("\\"))
                    {
                        strllimit_male = infos[i].llimit.Split('\\')[0];
                        strllimit_female = infos[i].llimit.Split('\\')[1];
                    }
                    else
                    {
                        strllimit_male = infos[i].llimit;
                        strllimit_female = infos[i].llimit;
                    }

                    if (infos[i].ulimit.Contains("\\"))
                    {
                        strulimit_male = infos[i].ulimit.Split('\\')[0];
                        strulimit_female = infos[i].ulimit.Split('\\')[1];
                    }
                    else
                    {
                        strulimit_male = infos[i].ulimit;
                        strulimit_female = infos[i].ulimit;
                    }

                    if (strAgeType == "0")//成年
                    {
                        strllimit = strllimit_female;
                        strulimit = strulimit_female;
                    }
                    else if (strAgeType == "1")//儿童
                    {
                        strllimit = strllimit_male;
                        strulimit = strulimit_male;
                    }

                    string strUnit = infos[i].unit_SI;
                    if (strUnitType == "0") //国际单位
                    {
                        strUnit = infos[i].unit_SI;
                    }
                    else //英制单位
                    {
                        strUnit = infos[i].unit_BS;
                        // Every limit and G2En must parse as a number here. An empty or
                        // non-numeric value throws, and no row of this combination is stored; unit
                        // type 0 rows do not go through this parsing.
                        double dRatio1 = double.Parse(infos[i].G2En);
                        double dTempllimit = double.Parse(strllimit);
                        dTempllimit *= dRatio1;
                        double dTempulimit = double.Parse(strulimit);
                        dTempulimit *= dRatio1;
                        double dTemplimitLine = double.Parse(strllimitLine);
                        dTemplimitLine *= dRatio1;
                        double dTempulimitLine = double.Parse(strulimitLine);
                        dTempulimitLine *= dRatio1;
                        strllimit = getValurStr(infos[i].ProjectName, dTempllimit);
                        strulimit = getValurStr(infos[i].ProjectName, dTempulimit);
                        strllimitLine = getValurStr(infos[i].ProjectName, dTemplimitLine);
                        strulimitLine = getValurStr(infos[i].ProjectName, dTempulimitLine);
                    }

                    // All rows of the combination build up in strSql and run as a single
                    // ExecuteNonQuery. The sex, unit type and age type come from the arguments,
                    // not from the sheet.
                    strSql += "insert into " + strTableName + " (ProjectName,ChineseName,llimit,ulimit,unit,species,sex,UnitType,AgeType,IsSelected,G2En,llimitLine,ulimitLine) values " +
                     "('" + infos[i].ProjectName + "','"
                     + strChineseName + "','"
                     + strllimit + "','"
                     + strulimit + "','"
                     + strUnit + "','"
                     + strSpecies + "','"
                     + strSexType + "','"
                     + strUnitType + "','"
                     + strAgeType + "',"
                     + nIsSelected + ",'"
                     + infos[i].G2En + "','"
                     + strllimitLine + "','"
                     + strulimitLine + "'); \n";

                }
                SqlData.CreateInstance().ExecuteNonQuery(strSql);//返回执行结果
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.addProjectInfo() Exception：", ex);
            }
        }

        /// <summary>
        /// Calls addProjectInfo for 2 tables × 3 sex types × 2 unit types × 2 age types, which is
        /// 24 combinations, so each spreadsheet item becomes 24 rows. IsSelected is 1 only for sex
        /// type '0' with age type '1', which is 4 of the 24 combinations.
        /// </summary>
        private static void insertProInfos(List<ProjectInfo> infos)
        {
            List<string> Tables = new List<string>();
            Tables.Add("t_project");
            Tables.Add("t_project_En");
            List<string> SexTypes = new List<string>();
            SexTypes.Add("0");
            SexTypes.Add("1");
            SexTypes.Add("2");
            List<string> UnitTypes = new List<string>();
            UnitTypes.Add("0");
            UnitTypes.Add("1");
            List<string> AgeTypes = new List<string>();
            AgeTypes.Add("0");
            AgeTypes.Add("1");

            for (int i = 0; i < Tables.Count; i++)
            {
                for (int j = 0; j < SexTypes.Count; j++)
                {
                    for (int k = 0; k < UnitTypes.Count; k++)
                    {
                        for (int m = 0; m < AgeTypes.Count; m++)
                        {
                            int nIsSelected = 0;
                            if (SexTypes[j] == "0" && AgeTypes[m] == "1")
                            {
                                nIsSelected = 1;
                            }
                            addProjectInfo(Tables[i], SexTypes[j], UnitTypes[k], AgeTypes[m], nIsSelected, infos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses decimal places by item name. The first list gets none and the second list two.
        /// UA and BUN get two below 10, otherwise one, and everything else one. Examples: ('CRE',
        /// 1.2345) gives '1.23' and ('BUN', 12.34) gives '12.3'. The lists match
        /// NetMySql_NewRecord's rules for unit type 1.
        /// </summary>
        private static string getValurStr(string istrIemName, double dRes)
        {
            string strResult = string.Empty;
            try
            {
                if ((istrIemName == "ALKP") || (istrIemName == "ALT") || (istrIemName == "AMY") || (istrIemName == "AST")
                    || (istrIemName == "CHOL") || (istrIemName == "CK") || (istrIemName == "Cl") || (istrIemName == "GLU") || (istrIemName == "LDH") || (istrIemName == "Na") || (istrIemName == "CO2")
                    || (istrIemName == "HCO3") || (istrIemName == "CHE") || (istrIemName == "a-HBDH") || (istrIemName == "LPS") || (istrIemName == "TRIG") || (istrIemName == "BUN/CRE") || (istrIemName == "Na/K") || (istrIemName == "AG") || (istrIemName == "PT") || (istrIemName == "APTT") || (istrIemName == "TT"))
                {
                    strResult = dRes.ToString("f0");
                }
                else if ((istrIemName == "CRE") || (istrIemName == "DBIL") || (istrIemName == "IBIL") || (istrIemName == "K") || (istrIemName == "Mg")
                    || (istrIemName == "PHOS") || (istrIemName == "TBIL") || (istrIemName == "pH") || (istrIemName == "CRP") || (istrIemName == "SAA")
                    || (istrIemName == "ALB/GLOB") || (istrIemName == "AST/ALT") || (istrIemName == "Ca*PHOS") || (istrIemName == "LAC"))
                {
                    strResult = dRes.ToString("f2");
                }
                else if ((istrIemName == "UA"))
                {
                    if (dRes < 10)
                    {
                        strResult = dRes.ToString("f2");
                    }
                    else
                    {
                        strResult = dRes.ToString("f1");
                    }
                }
                else if ((istrIemName == "BUN"))
                {
                    if (dRes < 10)
                    {
                        strResult = dRes.ToString("f2");
                    }
                    else
                    {
                        strResult = dRes.ToString("f1");
                    }
                }
                else
                {
                    strResult = dRes.ToString("f1");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.addProjectInfo() Exception：", ex);
            }

            return strResult;
        }

        /// <summary>
        /// Returns (check time, machine id) pairs with both time bounds inclusive. The bounds are
        /// joined in without quotes. For any device other than 'admin', the machine filter is the
        /// id in upper case with every 'D' removed, so 'd12' becomes '12'.
        /// </summary>
        public List<Checkresult> GetCheckresults(string strStartTime, string strEndTime, string strDeviceID)
        {
            List<Checkresult> checkresults_DZList = new List<Checkresult>();
            try
            {
                string strSql = string.Empty;

                if (strDeviceID == "admin")
                {
                    strSql = "select CheckDateTime,MachineId from  t_checkresult where CheckDateTime >= " + strStartTime + " and CheckDateTime <= " + strEndTime;
                }
                else
                {
                    strSql = "select CheckDateTime,MachineId from  t_checkresult where CheckDateTime >= " +
                             strStartTime + " and CheckDateTime <= " +
                             strEndTime + " and MachineId = '" + strDeviceID.ToUpper().Replace("D", "") + "'";
                }
                SQLiteDataReader rdm = SqlData.CreateInstance().ExecuteQuery(strSql);

                while (rdm.Read())
                {
                    // Checkresult is a struct, so reul needs no new. Both fields are assigned
                    // before the value is copied into the list.
                    Checkresult reul;
                    reul.strChkTIme = rdm[0].ToString();
                    reul.strDeviceID = rdm[1].ToString();
                    checkresults_DZList.Add(reul);
                }

                return checkresults_DZList;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.GetCheckresults() Exception：", ex);
                return checkresults_DZList;
            }

        }

        /// <summary>
        /// Overwrites the LDH and CHE limits and limit lines for goat rows in both tables: '山羊' in
        /// the Chinese table and 'Goat' in the English one. Every sex, unit and age row of that
        /// species gets the same numbers, including unit type 1 rows, which addProjectInfo had
        /// scaled by G2En.
        /// </summary>
        public static bool UpdateSoftData_1_4_39_1()
        {
            try
            {
                string strSql = string.Empty;
                strSql += "update t_project set llimit='200',ulimit='600',llimitLine='200',ulimitLine='600' where species='山羊' and ProjectName='LDH'; \n";
                strSql += "update t_project set llimit='100',ulimit='800',llimitLine='100',ulimitLine='800' where species='山羊' and ProjectName='CHE'; \n";
                strSql += "update t_project_En set llimit='200',ulimit='600',llimitLine='200',ulimitLine='600' where species='Goat' and ProjectName='LDH'; \n";
                strSql += "update t_project_En set llimit='100',ulimit='800',llimitLine='100',ulimitLine='800' where species='Goat' and ProjectName='CHE';";
                SqlData.CreateInstance().ExecuteNonQuery(strSql);

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("DBAccess.UpdateSoftData_1_4_39() Exception：", ex);
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Chinese-to-English species pairs. UpdateSoftData_1_4_38_1 loads them into t_pettype, and
        /// addProjectInfo uses them to translate spreadsheet species for t_project_En, so a
        /// spreadsheet species must appear here to reach the English table.
        /// </summary>
        public static Dictionary<string, string> DicSpecies = new Dictionary<string, string>()
        {
             {"狗","Dog"},
             {"猫","Cat"},
             {"兔子","Rabbit"},
            {"老鼠","Mouse"},
            {"猴子","Monkey"},
            {"牛","Ox"},
            {"绵羊","Sheep"},
            {"山羊","Goat"},
            {"奶牛","Cow"},
            {"马","Horse"},
            {"猪","Pig"},
            {"大象","Elephant"},
            {"骆驼","Camel"},
            {"爱琴鸟","Lovebird"},
            {"松鼠","Squirrel"},
            {"短吻鳄","Alligator"},
            {"雪貂","Ferret"},
            {"大熊猫","Panda"},
            {"老鹰","Falcon"}
        };


        /// <summary>
        /// Holds one spreadsheet row as read by getProInfoByExcelFile. Fields start as '' so that
        /// empty cells stay empty. sex, UnitType, AgeType and IsSelected are never filled from the
        /// sheet, because addProjectInfo takes those from its arguments.
        /// </summary>
        private class ProjectInfo
        {
            public string ProjectName = string.Empty;
            public string ChineseName = string.Empty;
            public string llimit = string.Empty;
            public string ulimit = string.Empty;
            /// <summary>
            /// unit_SI is the unit used for unit type 0 rows and unit_BS the one for unit type 1
            /// rows. G2En is the factor that scales the limits into unit type 1.
            /// </summary>
            public string unit_SI = string.Empty;
            public string unit_BS = string.Empty;
            public string species = string.Empty;
            public string sex = string.Empty;
            public string UnitType = string.Empty;
            public string AgeType = string.Empty;
            public int IsSelected = 0;
            public string G2En = string.Empty;
            /// <summary>
            /// llimitLine and ulimitLine are a second pair of limits. They are scaled and rounded
            /// exactly like llimit and ulimit, but they are never split on '\'.
            /// </summary>
            public string llimitLine = string.Empty;
            public string ulimitLine = string.Empty;
        }
    }
}
