/*
 * Reads and writes check results as ChkResult objects through Dapper. Each method opens its own
 * connection from CreateConnection, runs one statement, and disposes the connection when the using
 * block ends. Errors are logged and swallowed. List queries then return an empty list, except the
 * keyword search, which returns null, and writes return false. Rows are updated and deleted by the
 * pair tname and chkdatetime. The keyword search reads t_User_CheckResult; every other method uses
 * testresults.
 */
using MediInfoSysModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace MediInfoSysDal
{
    /// <summary>
    /// 检测结果
    /// </summary>
    public class CheckResultsDal : BaseDBDal
    {
        #region
        /// <summary>
        /// 得到检测结果
        /// </summary>
        /// <returns></returns>
        public List<ChkResult> GetChkResultByIDCard(string keyword)
        {
            try
            {
                string sqlWhere = string.Empty;
                // The WHERE clause is added only for a non-empty keyword. The chinesename
                // parameter is always passed and is ignored when there is no clause, so a null or
                // empty keyword returns every row.
                if (!string.IsNullOrEmpty(keyword))
                {
                    sqlWhere += "where chinesename like @chinesename";
                }
                string sql = "select * from " + " t_User_CheckResult " + sqlWhere;

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    // The keyword is wrapped for a substring match, so "ab" becomes "%ab%" and
                    // matches any chinesename that contains "ab".
                    return db.Query<ChkResult>(sql, new { chinesename = string.Format("%{0}%", keyword) }).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.GetChkResultByIDCard() Error:", ex);
            }
            // Reached only after an exception, so callers get null here instead of an empty list.
            return null;
        }

        /// <summary>
        /// 得到检测结果
        /// </summary>
        /// <returns></returns>
        public List<ChkResult> GetFindChkResults(string sql)
        {
            // Starts empty so that a failed query still returns a list, never null.
            var list = new List<ChkResult>();
            try
            {
                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    // The caller's statement runs exactly as given, with no parameters. Its
                    // columns fill ChkResult properties by name.
                    list = db.Query<ChkResult>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.GetFindChkResults() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 得到全部检测结果
        /// </summary>
        /// <returns></returns>
        public List<ChkResult> GetAllChkResults()
        {
            var list = new List<ChkResult>();
            try
            {
                // Only these columns are selected, so any other ChkResult property keeps its
                // default value.
                string sql = "SELECT chkdatetime,tname,chinesename,result,unit,srllimit,tresult,tresultVal,datetime,llimit,ulimit FROM testresults";

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    list = db.Query<ChkResult>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.GetAllChkResults() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 得到最近检测结果
        /// </summary>
        /// <returns></returns>
        public List<ChkResult> GetTestresults(int count)
        {
            var list = new List<ChkResult>();
            try
            {
                // count is written straight into the LIMIT clause. For example, 20 gives "limit
                // 0,20", which returns the 20 newest rows by chkdatetime.
                string sql = string.Format("select * from " + " testresults ORDER BY chkdatetime desc limit 0,{0}", count);

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    list = db.Query<ChkResult>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.GetTestresults() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 添加检测结果
        /// </summary>
        /// <returns></returns>
        public bool InsertTestresults(ChkResult chkResult)
        {

            try
            {
                // Dapper fills each @name from the chkResult property with that name; @orderid
                // supplies the idorder column. Execute returns the number of affected rows, so
                // true means the row was added.
                string sqlInsert = @" INSERT into testresults(chkdatetime,tname,chinesename,result,unit,srllimit,tresult,tresultVal,datetime,llimit,ulimit,idorder)
                    VALUES(@chkdatetime,@tname,@chinesename,@result,@unit,@srllimit,@tresult,@tresultVal,@datetime,@llimit,@ulimit,@orderid) ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                   return conn.Execute(sqlInsert, chkResult) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.InsertTestresults() Error:", ex);
            }

            return false;
        }
        /// <summary>
        /// 修改检测结果
        /// </summary>
        /// <returns></returns>
        public bool UpdateChkResults(ChkResult chkResult, string panelid, DateTime chkdatetime)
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

                    // The ChkResult properties fill the SET list. The old key is added under
                    // separate names, so the WHERE clause finds the stored row while SET can write
                    // a new chkdatetime. For example, a result can be moved from one time to
                    // another.
                    var param = new DynamicParameters(chkResult);
                    param.AddDynamicParams(new { panelid = panelid, keychkdatetime = chkdatetime });
                    // Returns false when no row has that tname and time, as well as on error.
                    return conn.Execute(sqlUpdate, param) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.UpdateChkResults() Error:", ex);
            }

            return false;
        }

        /// <summary>
        /// 删除检测结果
        /// </summary>
        /// <returns></returns>
        public bool DeleteTestresults(ChkResult chkResult)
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

                    // The key is taken from ResultChkDateTime and ResultName. Every row with that
                    // tname and chkdatetime is removed, so true means at least one row was
                    // removed.
                    return conn.Execute(sqlDelete, new { chkdatetime = chkResult.ResultChkDateTime, tname = chkResult.ResultName }) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"CheckResultsDal.DeleteTestresults() Error:", ex);
            }

            return false;
        }

        #endregion
    }
}
