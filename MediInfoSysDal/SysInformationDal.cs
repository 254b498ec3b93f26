/*
 * Keeps the rows of t_Sys_Information, each with a Type, an ItemName and a ProjectDesc. The
 * SysInformation model names these SysType, SysItemName and SysProjectDesc. Reads therefore alias
 * the columns, and writes map each property to a parameter by hand. Each call opens its own
 * connection and logs and swallows errors. On error the query returns null and the writes return
 * false. The class has no access modifier, so it is internal to this assembly.
 */
using MediInfoSysModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Dapper;

namespace MediInfoSysDal
{
    /// <summary>
    ///  系统信息
    /// </summary>
    class SysInformationDal : BaseDBDal
    {
        #region
        /// <summary>
        /// 获取记录
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public List<SysInformation> GetSysInformation(int Type)
        {
            try
            {
                // The aliases let Dapper fill SysType, SysItemName and SysProjectDesc, whose names
                // differ from the columns. The backticks quote the column names for MySQL.
                string sql = "select `Id`,`Type` as SysType,`ItemName` as SysItemName,`ProjectDesc` as SysProjectDesc from " + " t_Sys_Information where Type=@Type";

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    return db.Query<SysInformation>(sql, new { Type = Type }).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"SysInformationDal.GetSysInformation() Error:", ex);
            }
            // Reached only after an exception, so callers get null rather than an empty list.
            return null;
        }

        /// <summary>
        /// 添加一条记录
        /// </summary>
        /// <returns></returns>
        public bool InsertSysInformation(SysInformation sysInformation)
        {

            try
            {
                string sqlInsert = @" INSERT into t_Sys_Information(Type,ItemName, ProjectDesc)
                    VALUES(@Type,@ItemName,@ProjectDesc) ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // The mapping is explicit because Dapper would otherwise look for properties
                    // named Type, ItemName and ProjectDesc.
                    return conn.Execute(sqlInsert, new { Type = sysInformation.SysType, ItemName = sysInformation.SysItemName, ProjectDesc = sysInformation.SysProjectDesc }) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"SysInformationDal.InsertSysInformation() Error:", ex);

            }

            return false;
        }

        /// <summary>
        /// 修改记录
        /// </summary>
        /// <returns></returns>
        public bool UpdateSysInformation(SysInformation sysInformation, int Type)
        {

            try
            {
                // Every row whose Type equals KeyType is rewritten. If three items share that
                // type, all three end up with the same ItemName and ProjectDesc. A new Type that
                // differs from KeyType moves those rows to the new type.
                string sqlUpdate = @" update t_Sys_Information set Type=@Type,ItemName=@ItemName,ProjectDesc=@ProjectDesc "
                + " where Type= @KeyType";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    return conn.Execute(sqlUpdate, new { Type = sysInformation.SysType, ItemName = sysInformation.SysItemName, ProjectDesc = sysInformation.SysProjectDesc, KeyType = Type }) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"SysInformationDal.UpdateSysInformation() Error:", ex);
            }

            return false;
        }

        /// <summary>
        /// 根据类型和名称删除一条记录
        /// </summary>
        /// <returns></returns>
        public bool DeleteSysInformation(SysInformation sysInformation)
        {
            try
            {
                string sqlDelete = @"delete from "
                    + " t_Sys_Information where  Type=@Type and ItemName=@ItemName ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // Removes every row that matches both Type and ItemName. Returns false when
                    // none matched.
                    return conn.Execute(sqlDelete, new { Type = sysInformation.SysType, ItemName = sysInformation.SysItemName }) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"SysInformationDal.DeleteSysInformation() Error:", ex);
            }

            return false;
        }
        #endregion
    }
}
