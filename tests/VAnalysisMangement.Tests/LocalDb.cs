/*
 * Sets up the local SQLite databases once per process. Ensure works under a lock. It creates a
 * GUID-named temp folder, copies the shipped .sql files into its Database subfolder, makes that
 * folder the process-wide current directory and runs the startup patches. The results are cached,
 * so later calls return at once. ClearRecords empties only the check result and check item tables
 * between record tests.
 */
using System;
using System.IO;

namespace VAnalysisMangement.Tests
{
    /// <summary>
    /// 本地 SQLite 的测试夹具：每个进程一次，把工作目录设为新的临时目录，其中 Database\ 放程序随附的
    /// .sql 文本，SqlData 首次使用时据此建 VB50Analysis.db 与 temp.db；再按 App.OnStartup 的顺序打补丁。
    /// </summary>
    internal static class LocalDb
    {
        private static readonly object Lock = new object();
        /// <summary>
        /// Also acts as the "already done" flag: null means Ensure has not yet completed. A failed
        /// patch is still recorded as false, not retried.
        /// </summary>
        private static bool[] patchResults;

        /// <summary>各补丁的返回值，顺序同 App.OnStartup</summary>
        public static bool[] PatchResults => patchResults;

        public static void Ensure()
        {
            lock (Lock)
            {
                if (patchResults != null)
                {
                    return;
                }
                // The GUID name gives each run its own database, so leftovers from earlier runs
                // never affect the seeded counts.
                string dir = Path.Combine(Path.GetTempPath(), "vam-localdb-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(dir, "Database"));
                foreach (string sql in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Database"), "*.sql"))
                {
                    File.Copy(sql, Path.Combine(dir, "Database", Path.GetFileName(sql)));
                }
                // This must come after the copy and before any DBAccess call, because the
                // databases are created relative to the current directory. In the fourth array
                // entry `&&` short-circuits, so 1.4.38_3 is not run there when 1.4.38_1 returns
                // false.
                Directory.SetCurrentDirectory(dir);

                // App 的顺序: 1.4.18, 1.4.24, 1.4.36_1, 1.4.38_1 && 1.4.38_3, 1.4.39_1, 1.4.40_1(即 1.4.38_3)
                patchResults = new[]
                {
                    DBAccess.UpdateSoftData_1_4_18(),
                    DBAccess.UpdateSoftData_1_4_24(),
                    DBAccess.UpdateSoftData_1_4_36_1(),
                    DBAccess.UpdateSoftData_1_4_38_1() && DBAccess.UpdateSoftData_1_4_38_3(),
                    DBAccess.UpdateSoftData_1_4_39_1(),
                    DBAccess.UpdateSoftData_1_4_38_3(),
                };
            }
        }

        /// <summary>清空本地的检测记录与项目</summary>
        public static void ClearRecords()
        {
            // Both deletes are sent in one call. Species, project and settings tables keep their
            // patched contents.
            SqlData.CreateInstance().ExecuteNonQuery("delete from t_CheckResult; delete from t_CheckItems;");
        }
    }
}
