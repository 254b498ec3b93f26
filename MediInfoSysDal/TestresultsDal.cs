/*
 * Reads and writes rows of the testresults table as Testresults objects through Dapper. It also
 * bulk-inserts item rows into t_checkitems from a caller-built VALUES list. Each method gets a new
 * connection from CreateConnection and disposes it when done. Errors are logged and swallowed.
 * List queries then return an empty list, except the name search, which returns null, and writes
 * return false. Rows are updated and deleted by the pair tname and chkdatetime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using MediInfoSysModels;

namespace MediInfoSysDal
{
    /// <summary>
    /// 检测结果
    /// </summary>
    public class TestresultsDal : BaseDBDal
    {
        #region
        /// <summary>
        /// 得到检测结果
        /// </summary>
        /// <returns></returns>
        public List<Testresults> GetTestresultsBytName(string keyword)
        {
            try
            {
                string sqlWhere = string.Empty;
                // The filter is added only for a non-empty keyword. The chinesename parameter is
                // still passed when there is no clause and is then ignored, so an empty keyword
                // returns every row.
                if (!string.IsNullOrEmpty(keyword))
                {
                    sqlWhere += "where chinesename like @chinesename";
                }
                string sql = "select * from " + " testresults " + sqlWhere;

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    // Substring match: a keyword of "ab" becomes the pattern "%ab%".
                    return db.Query<Testresults>(sql, new { chinesename = string.Format("%{0}%", keyword) }).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.GetTestresultsBytName() Error:", ex);
            }
            // Reached only after an exception, so the result is null here instead of an empty
            // list.
            return null;
        }

        /// <summary>
        /// 得到检测结果
        /// </summary>
        /// <returns></returns>
        public List<Testresults> GetFindTestresults(string sql)
        {
            // Starts empty so that a failed query returns an empty list, not null.
            var list = new List<Testresults>();
            try
            {
                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    // The caller's statement runs unchanged with no parameters. Result columns
                    // fill Testresults properties by matching names.
                    list = db.Query<Testresults>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.GetFindTestresults() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 得到全部检测结果
        /// </summary>
        /// <returns></returns>
        public List<Testresults> GetAllTestresults()
        {
            var list = new List<Testresults>();
            try
            {
                // Only these columns are read, so Testresults properties outside this list keep
                // their defaults.
                string sql = "SELECT chkdatetime,tname,chinesename,result,unit,srllimit,tresult,tresultVal,datetime,llimit,ulimit FROM testresults";

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    list = db.Query<Testresults>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.GetAllTestresults() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 得到最近检测结果
        /// </summary>
        /// <returns></returns>
        public List<Testresults> GetTestresults(int count)
        {
            var list = new List<Testresults>();
            try
            {
                // count goes straight into LIMIT. For example, 50 returns the 50 rows with the
                // latest chkdatetime.
                string sql = string.Format("select * from " + " testresults ORDER BY chkdatetime desc limit 0,{0}", count);

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    list = db.Query<Testresults>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.GetTestresults() Error:", ex);
            }
            return list;
        }


        /// <summary>
        /// 添加检测结果
        /// </summary>
        /// <returns></returns>
        public bool InsertTestresults(Testresults testresults)
        {

            try
            {
                // Dapper takes each @name from the Testresults property with that name; @orderid
                // fills the idorder column. True means Execute reported at least one inserted row.
                string sqlInsert = @" INSERT into testresults(chkdatetime,tname,chinesename,result,unit,srllimit,tresult,tresultVal,datetime,llimit,ulimit,idorder)
                    VALUES(@chkdatetime,@tname,@chinesename,@result,@unit,@srllimit,@tresult,@tresultVal,@datetime,@llimit,@ulimit,@orderid) ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                   return conn.Execute(sqlInsert, testresults) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.InsertTestresults() Error:", ex);
            }

            return false;
        }

        /// <summary>
        /// 添加检测结果
        /// </summary>
        /// <returns></returns>
        public bool InsertPanelChkItems_DZ(string sqlValues)
        {
            try
            {
                // sqlValues is appended as raw SQL and must be comma-separated tuples for these 11
                // columns in order. Unlike the PanelChkResultDal version, this list has no
                // MachineID and gets no special handling for duplicate keys.
                string sqlInsert = "insert into t_checkitems(Resultid,TName,Result,Unit,OrderID, UnitType, Srllimit,TResult,TResultVal,LLimit,ULimit) values " + sqlValues;

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // True if the statement inserted any row. Any error, a duplicate key included,
                    // is logged and gives false.
                    return conn.Execute(sqlInsert) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.InsertPanelChkItems_DZ() Error:", ex);
            }

            return false;
        }
        /// <summary>
        /// 修改检测结果
        /// </summary>
        /// <returns></returns>
        public bool UpdateTestresults(Testresults testresults, string panelid, DateTime chkdatetime)
        {

            try
            {
                string sqlUpdate = @" update testresults set chkdatetime=@chkdatetime,tname=@tname,chinesename=@chinesename,result=@result,unit=@unit,srllimit=@srllimit,tresult=@tresult,tresultVal=@tresultVal,datetime=@datetime,llimit=@llimit,ulimit=@ulimit "
                + " where tname= @panelid and chkdatetime= @keychkdatetime ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // The SET values come from testresults. The old key is added under the names
                    // panelid and keychkdatetime, so the row can be found by its stored tname and
                    // time even while chkdatetime is changed.
                    var param = new DynamicParameters(testresults);
                    param.AddDynamicParams(new { panelid = panelid, keychkdatetime = chkdatetime });
                    // False when no row matched the old key, as well as on error.
                    return conn.Execute(sqlUpdate, param) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.UpdateTestresults() Error:", ex);
            }

            return false;
        }

        /// <summary>
        /// 删除检测结果
        /// </summary>
        /// <returns></returns>
        public bool DeleteTestresults(Testresults testresults)
        {
            try
            {
                string sqlDelete = @"delete from "
                    + " testresults where  tname=@tname and chkdatetime=@chkdatetime ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // Every row with this tname and chkdatetime is removed. True means at least
                    // one row was removed.
                    return conn.Execute(sqlDelete, new { chkdatetime = testresults.chkdatetime, tname = testresults.tname }) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"TestresultsDal.DeleteTestresults() Error:", ex);
            }

            return false;
        }

        #endregion
    }
}
