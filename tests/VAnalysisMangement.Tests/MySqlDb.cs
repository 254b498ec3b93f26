/*
 * Helpers for tests against a local MariaDB whose connection string comes from the VANALYSIS_MYSQL
 * environment variable. Clear deletes all rows table by table through Execute, which opens a fresh
 * connection per statement. Unreachable runs a call while the variable points at a port with no
 * server, then restores the old value.
 */
using System;
using MySql.Data.MySqlClient;

namespace VAnalysisMangement.Tests
{
    /// <summary>测试用：清空本机 MariaDB 的表，临时指向一个连不上的服务器</summary>
    static class MySqlDb
    {
        public static void Clear(params string[] tables)
        {
            foreach (string t in tables)
            {
                Execute("DELETE FROM " + t);
            }
        }

        public static void Execute(string sql)
        {
            using (var conn = new MySqlConnection(Environment.GetEnvironmentVariable("VANALYSIS_MYSQL")))
            {
                conn.Open();
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public static T Unreachable<T>(Func<T> call)
        {
            string saved = Environment.GetEnvironmentVariable("VANALYSIS_MYSQL");
            // The variable is process-wide, so anything else reading it during the call also sees
            // the unreachable server.
            Environment.SetEnvironmentVariable("VANALYSIS_MYSQL", "server=127.0.0.1;port=1;database=sample_db;uid=app_user;pwd=x;SslMode=None;");
            // finally restores the saved value even when the call throws; a previously unset
            // variable is restored as unset.
            try { return call(); }
            finally { Environment.SetEnvironmentVariable("VANALYSIS_MYSQL", saved); }
        }
    }
}
