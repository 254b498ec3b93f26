/*
 * Wraps two SQLite database files, a main one and a temporary one, kept in a Database folder
 * relative to the working directory. Their connections are static, so every instance shares them,
 * and they are built while the class's static fields initialize. When a database file is missing
 * but a same-named .sql script exists, the file is created from that script. Each execute method
 * takes a code that selects the main database (0) or the temporary one (any other value), points
 * the shared connection field at it, opens it if needed and runs under one lock. Failures are
 * logged and swallowed: writes return nothing and queries return null.
 */
using LogHelper;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;
using System.Data;

namespace VAnalysisMangement
{
    class SqlData
    {
        /// <summary>
        /// Created lazily by CreateInstance. The constructor is public too, but all connection
        /// state is static, so every instance works on the same connections.
        /// </summary>
        private static SqlData _Singleton = null;
        /// <summary>
        /// Guards only the creation of _Singleton.
        /// </summary>
        private static readonly object Singleton_Lock = new object();
        /// <summary>
        /// Held by all three execute methods while they choose, open and use a connection, since
        /// each of them reassigns the shared connection field.
        /// </summary>
        private static readonly object InsertResult_Lock = new object();

        private static readonly string LocalDbName = "VB50Analysis.db";
        private static readonly string TempDbName = "temp.db";
        /// <summary>
        /// Path.Combine with one argument returns it unchanged, so the files live in a Database
        /// folder resolved against the current working directory. This field must stay declared
        /// above connectionLocal and connectionTemp, because static initializers run in textual
        /// order and CreateDatabaseConnection reads DbPath.
        /// </summary>
        public static readonly string DbPath = Path.Combine("Database");

        /// <summary>
        /// Null if creation failed; calls through it then fail and are logged by whichever method
        /// catches them.
        /// </summary>
        public static SQLiteConnection connectionLocal = CreateDatabaseConnection(LocalDbName);
        public static SQLiteConnection connectionTemp = CreateDatabaseConnection(TempDbName);
        /// <summary>
        /// Not a third database: it always refers to one of the two connections above, whichever
        /// the last execute call selected.
        /// </summary>
        public static SQLiteConnection connection = connectionLocal;

        /// <summary>
        /// The lock keeps two threads from each building an instance. Returns null only if
        /// construction throws, after logging.
        /// </summary>
        public static SqlData CreateInstance()
        {
            try
            {
                lock (Singleton_Lock)
                {
                    if (_Singleton == null)
                    {
                        _Singleton = new SqlData();
                    } 
                }
                return _Singleton;
            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.CreateInstance() Exception：" ,ex);
                return null;
            }
        }

        public SqlData()
        {
        }
        /// <summary>
        /// The returned connection is left open only when the schema script was run; otherwise it
        /// comes back closed and Open opens it on first use. A null name falls back to the main
        /// database file.
        /// </summary>
        public static SQLiteConnection CreateDatabaseConnection(string dbName = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(DbPath) && !Directory.Exists(DbPath))
                {
                    Directory.CreateDirectory(DbPath);
                }

                dbName = dbName == null ? LocalDbName : dbName;
                string dbFile = Path.Combine(DbPath, dbName);
                // For example, Database\VB50Analysis.db pairs with Database\VB50Analysis.sql, and
                // Database\temp.db pairs with Database\temp.sql.
                string sqlFile = Path.ChangeExtension(dbFile, ".sql");

                //创建连接；库文件不存在时按旁边同名的 .sql 文本建库
                SQLiteConnection conn = new SQLiteConnection("DataSource = " + dbFile);
                // The script runs only when the .db file does not exist yet, so an existing
                // database is never rebuilt. When neither file is present, nothing is created
                // here.
                if (!File.Exists(dbFile) && File.Exists(sqlFile))
                {
                    conn.Open();
                    // The whole script text goes into one command, which runs every statement in
                    // it.
                    using (SQLiteCommand cmd = new SQLiteCommand(File.ReadAllText(sqlFile), conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                return conn;
            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.CreateDatabaseConnection() Exception：" ,ex);
                return null;
            }
        }
        /// <summary>
        /// Opens only a connection that is not already open, so repeated execute calls reuse it. An
        /// open failure is logged but not rethrown, so the caller's next step on the closed
        /// connection throws and is logged there.
        /// </summary>
        static void Open(SQLiteConnection connection)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.Open() Exception：" ,ex);
            }
        }

        /// <summary>
        /// 关闭本地数据库连接
        /// </summary>
        public void ExitDbConn()
        {
            // connection aliases one of the other two, so closing all three closes both databases.
            // If a Close throws, the remaining ones are skipped and the error is logged.
            try
            {
                connection.Close();
                connectionLocal.Close();
                connectionTemp.Close();
            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.ExitDbConn() Exception：" ,ex);
            }
        }

        ////默认操作本地数据库
        public void ExecuteNonQuery(string sql, int code = 0, Dictionary<string, object> args = null)
        {
            try
            {
                lock (InsertResult_Lock)
                {
                    // 0 picks the main database; every other value, negative ones included, picks
                    // the temporary one.
                    if (code == 0)
                    {
                        connection = connectionLocal;      //选择操作数据库地址
                    }
                    else
                    {
                        connection = connectionTemp;   //操作临时数据库地址
                    }
                        
                    Open(connection);
                    // If the command throws, Commit is skipped, and disposing the uncommitted
                    // transaction rolls the statement back before the outer catch logs the error.
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = connection.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            //带参数的语句按名绑定值（如 @ProjectName）
                            if (args != null)
                            {
                                foreach (KeyValuePair<string, object> arg in args)
                                {
                                    // Each value is bound under its key, so keys must match the
                                    // placeholder names used in sql.
                                    cmd.Parameters.AddWithValue(arg.Key, arg.Value);
                                }
                            }

                            //执行sql语句
                            cmd.ExecuteNonQuery();                     
                        }
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.ExecuteNonQuery() Exception：" ,ex);
            }
        }

        /// <summary>
        /// Runs every statement of the list in one transaction on the selected database; an empty
        /// list commits an empty transaction.
        /// </summary>
        public void ExecuteNonQuery_List(List<string> lsSql, int code = 0)
        {
            try
            {
                ////默认操作本地数据库
                lock (InsertResult_Lock)
                {
                    if (code == 0)
                    {
                        connection = connectionLocal;      //选择操作数据库地址
                    }
                    else
                    {
                        connection = connectionTemp;   //操作临时数据库地址
                    }

                    Open(connection);

                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (string sql in lsSql)
                        {
                            try
                            {
                                using (SQLiteCommand cmd = connection.CreateCommand())
                                {
                                    cmd.CommandText = sql;
                                    //执行sql语句
                                    cmd.ExecuteNonQuery();

                                }
                            }
                            catch (SQLiteException ex)
                            {
                                // A statement that breaks a constraint, such as a duplicate key,
                                // is skipped and the batch goes on. For example, of three inserts
                                // where the second repeats an existing key, the first and third
                                // are committed.
                                if (ex.ResultCode == SQLiteErrorCode.Constraint)
                                {
                                    continue;
                                }
                                // Any other error leaves the loop before Commit, so the
                                // transaction is rolled back and no statement of the batch is
                                // kept; the outer catch logs it.
                                throw;
                            }
                        }
                        transaction.Commit();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.ExecuteNonQuery_List() Exception：" ,ex);
            }
        }

        ///  操作本地数据库
        public SQLiteDataReader ExecuteQuery(string sql, int code = 0)
        {
            // Returns the reader from the selected database, or null after a logged failure, so
            // callers need a null check before reading.
            try
            {
                lock (InsertResult_Lock)
                {
                    if (code == 0)
                    {
                        connection = connectionLocal;      //选择操作数据库地址
                    }
                    else
                    {
                        connection = connectionTemp;   //操作临时数据库地址
                    }

                    Open(connection);
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = connection.CreateCommand())
                        {
                            cmd.CommandText = sql;

                            //查询sql语句
                            return cmd.ExecuteReader();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("SqlData.ExecuteQuery() Exception：" ,ex);
                return null;
            }
        }
    }
}
