/*
 * Stores and reads panel check records in t_checkresult, and their item results in t_checkitems.
 * Records are filtered by an inclusive time range and, for users other than admin, by a machine id
 * derived from the device id. Items are fetched by Resultid and machine. The insert methods take a
 * ready-made VALUES list from the caller. They treat MySQL duplicate-key error 1062 as success, so
 * sending the same data again still returns true. One item query uses the static connection from
 * BaseDBDal instead of a new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using MediInfoSysModels;
using MySql.Data.MySqlClient;
using LogHelper;

namespace MediInfoSysDal
{
    /// <summary>
    /// 面板检测
    /// </summary>
    public class PanelChkResultDal : BaseDBDal
    {
        #region
        /// <summary>
        /// 查询检测记录
        /// </summary>
        /// <returns></returns>
        public List<PanelChkResult_DZ> FindAllPanelChkResult_DZ(string strStartCheckTime, string strEndCheckTime, string UserDeviceID)
        {
            var list = new List<PanelChkResult_DZ>();

            // A device id other than admin, in any letter case, is upper-cased and has every "D"
            // removed. For example, "d1024" becomes "1024", which is then compared with MachineId.
            // This runs outside the try block, so a null UserDeviceID throws to the caller.
            if (!UserDeviceID.ToLower().Equals("admin"))
            {
                UserDeviceID = UserDeviceID.ToUpper();
                UserDeviceID = UserDeviceID.Replace("D", "");
            }

            try
            {
                string sql = string.Empty;
                // An id that is empty after stripping, such as "dd", also gets the unfiltered
                // query.
                if (string.IsNullOrEmpty(UserDeviceID) || UserDeviceID.ToLower().Equals("admin"))
                {
                    sql = "select * from " + " t_checkresult where CheckDateTime >= @StartCheckTime and CheckDateTime <= @EndCheckTime";
                }
                else
                {
                    sql = "select * from " + " t_checkresult where CheckDateTime >= @StartCheckTime and CheckDateTime <= @EndCheckTime and MachineId = @MachineId";
                }

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    // Both time bounds are strings that MySQL compares with CheckDateTime, and
                    // both are inclusive. MachineId is passed every time and is ignored by the
                    // query that has no such parameter.
                    list = db.Query<PanelChkResult_DZ>(sql, new { StartCheckTime = strStartCheckTime, EndCheckTime = strEndCheckTime, MachineId = UserDeviceID }).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"PanelChkResultDal.FindAllPanelChkResult_DZ() Error:", ex);
            }
            return list;
        }
        #endregion

        #region
        /// <summary>
        /// 查询检测记录
        /// </summary>
        /// <returns></returns>
        public List<Testresults_DZ> FindPanelChkItem_DZ(string strCheckTime, string strMachineID)
        {
            var list = new List<Testresults_DZ>();
            try
            {
                // Items whose MachineID is NULL match any machine, in addition to the items stored
                // for this machine.
                string sql = "select * from " + " t_checkitems where Resultid = @Resultid and (MachineID = @MachineID or MachineID IS NULL);";

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    // A null argument becomes an empty string. Resultid is matched against the
                    // check-time string.
                    list = db.Query<Testresults_DZ>(sql, new { Resultid = strCheckTime ?? string.Empty, MachineID = strMachineID ?? string.Empty }).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"PanelChkResultDal.FindPanelChkItem_DZ() Error:", ex);
            }
            return list;
        }


        /// <summary>
        /// 查询检测记录
        /// </summary>
        /// <returns></returns>
        public List<Testresults_DZ> FindPanelChkItem_DZ_Sync(string strCheckTime, string strMachineID)
        {
            var list = new List<Testresults_DZ>();
            try
            {
                string sql = "select * from " + " t_checkitems where Resultid = @Resultid and (MachineID = @MachineID or MachineID IS NULL);";

                // This is the single static connection shared by every caller. It stays open after
                // the query until CloseMySqlConn_Sync closes it.
                if (BaseDBDal.MySQLConnection_Sync.State != ConnectionState.Open)
                {
                    BaseDBDal.MySQLConnection_Sync.Open();
                }

                list = BaseDBDal.MySQLConnection_Sync.Query<Testresults_DZ>(sql, new { Resultid = strCheckTime ?? string.Empty, MachineID = strMachineID ?? string.Empty }).ToList();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"PanelChkResultDal.FindPanelChkItem_DZ() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 添加检测结果
        /// </summary>
        /// <returns></returns>
        public bool InsertPanelChkItems_DZ(string sqlValues, string strCheckDateTime, string strMachineId)
        {
            // sqlValues is appended as raw SQL. It must hold one or more complete parenthesized
            // tuples whose values follow these 12 columns in order, separated by commas.
            string sqlInsert = "insert into t_checkitems(Resultid,TName,Result,Unit,OrderID,UnitType,Srllimit,TResult,TResultVal,LLimit,ULimit,MachineID) values " + sqlValues;

            try
            {
                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // A single statement can insert many rows. The result is true if any row was
                    // inserted.
                    return conn.Execute(sqlInsert) > 0;
                }
            }
            catch (Exception ex)
            {
                if (ex is MySqlException mySqlException)
                {
                    // 1062 is the MySQL error number for a duplicate unique key. It is logged as
                    // information and reported as success.
                    if (mySqlException.Number == 1062)
                    {
                        LogHelper.Logger.WriteInfo("An index constraint violation exception occurred,This exception can be ignored");
                        return true;
                    }
                    // Any other failure logs the exception and the full statement, then returns
                    // false.
                    LogHelper.Logger.WriteError($"PanelChkResultDal.InsertPanelChkItems_DZ() Error:", ex);
                    LogHelper.Logger.WriteError("InsertSql is: " + sqlInsert);
                }
                else
                {
                    LogHelper.Logger.WriteError($"PanelChkResultDal.InsertPanelChkItems_DZ() Error:", ex);
                    LogHelper.Logger.WriteError("InsertSql is: " + sqlInsert);
                }
            }
            return false;
        }

        /// <summary>
        /// 添加检测结果
        /// </summary>
        /// <returns></returns>
        public bool InsertPanelChkResult_DZ(string sqlValues, string strCheckDateTime, string strMachineId)
        {
            // Same pattern as the item insert. Each tuple in sqlValues must supply these 17
            // columns in order.
            string sqlInsert = "insert into t_CheckResult(CheckDateTime,Species,VersionSoft,DescID,Name,MasterName,Sex,Age,Hardware1Version,Hardware2Version,SubmitterTime,SampleType,MachineId,Errcode,PanelId,panellot,PanelIndex) values" + sqlValues;

            try
            {
                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    return conn.Execute(sqlInsert) > 0;
                }
            }
            catch (Exception ex)
            {
                if (ex is MySqlException mySqlException)
                {
                    // A duplicate record counts as already stored and returns true, as in the item
                    // insert.
                    if (mySqlException.Number == 1062)
                    {
                        LogHelper.Logger.WriteInfo("An index constraint violation exception occurred,This exception can be ignored");
                        return true;
                    }
                    LogHelper.Logger.WriteError($"PanelChkResultDal.InsertPanelChkItems_DZ() Error:", ex);
                    LogHelper.Logger.WriteError("InsertSql is: " + sqlInsert);
                }
                else
                {
                    LogHelper.Logger.WriteError($"PanelChkResultDal.InsertPanelChkItems_DZ() Error:", ex);
                    LogHelper.Logger.WriteError("InsertSql is: " + sqlInsert);
                }
            }
            return false;
        }
        #endregion
    }
}
