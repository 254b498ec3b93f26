/*
 * Builds MySQL connections for the derived data-access classes: a new one per operation through
 * CreateConnection, or one static connection shared by all, opened and closed by the _Sync
 * methods. The connection string is read again from VANALYSIS_MYSQL on each access, with a
 * built-in fallback when it is unset.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Data.Common;

namespace MediInfoSysDal
{
    /// <summary>
    /// 数据库操作的基类
    /// </summary>
    public abstract class BaseDBDal
    {
        // 环境变量 VANALYSIS_MYSQL 给出连接字符串时用它（指向本机的数据库）
        private static string mediInfoSysDBConnect => Environment.GetEnvironmentVariable("VANALYSIS_MYSQL") ?? "server=203.0.113.10;database=sample_db;uid=app_user;pwd=<password>;charset=utf8;SslMode=None;";

        #region
        /// <summary>
        /// Created once when the type initializes. Later changes to the environment variable reach
        /// it only if it is set to null and recreated.
        /// </summary>
        public static DbConnection MySQLConnection_Sync = new MySqlConnection(mediInfoSysDBConnect);
        #endregion

        #region 内部函数
        /// <summary>
        /// 创建一个数据库连接对象 异常处理在这里捕捉
        /// </summary>
        /// <returns>IDbConnection</returns>
        public DbConnection CreateConnection()
        {
            try
            {
                return new MySqlConnection(mediInfoSysDBConnect);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"BaseDBDal.CreateConnection() Error:", ex);
                // Callers use the result without a null check inside their own try block, so this
                // failure is logged a second time there.
                return null;
            }
        }

        public void OpenMySqlConn_Sync()
        {
            if (MySQLConnection_Sync == null)
            {
                MySQLConnection_Sync = new MySqlConnection(mediInfoSysDBConnect);
            }
            if (MySQLConnection_Sync.State != ConnectionState.Open)
            {
                MySQLConnection_Sync.Open();
            }
        }

        public void CloseMySqlConn_Sync()
        {
            if (MySQLConnection_Sync == null)
            {
                MySQLConnection_Sync = new MySqlConnection(mediInfoSysDBConnect);
            }
            if (MySQLConnection_Sync.State == ConnectionState.Open)
            {
                MySQLConnection_Sync.Close();
            }
        }
        #endregion
    }
}
