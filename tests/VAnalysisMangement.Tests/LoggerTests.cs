/*
 * Loads the shipped log4net configuration once in the static constructor. It writes an info
 * message, an error message and an error with an exception through Logger, then reads every file
 * under Log/LogInfo and Log/LogError. Each message must appear only in its own folder. GUID
 * suffixes keep the messages unique, so log files left from earlier runs can neither satisfy nor
 * break the asserts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using LogHelper;
using Xunit;

namespace VAnalysisMangement.Tests
{
    /// <summary>
    /// 用程序随附的 log4net.config（链接到测试输出目录），经 Logger 写日志，检查写进各自的文件
    /// </summary>
    public class LoggerTests
    {
        static LoggerTests()
        {
            // 每个仓库只能配置一次：先清掉已有配置再加载，重复加载也不会叠加输出器
            log4net.LogManager.ResetConfiguration();
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));
        }

        private static string ReadLogs(string folder)
        {
            // Paths are built from the output directory, not the current directory, which
            // LocalDb.Ensure may have moved to a temp folder.
            string dir = Path.Combine(AppContext.BaseDirectory, "Log", folder);
            if (!Directory.Exists(dir))
            {
                // A missing folder yields empty text, so the Contains asserts fail with a clear
                // message instead of throwing.
                return string.Empty;
            }
            var sb = new StringBuilder();
            // All files in the folder are concatenated, so a rolled-over file is searched too.
            foreach (string file in Directory.GetFiles(dir))
            {
                // 日志文件由输出器占用，须共享读取
                using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                using var reader = new StreamReader(fs, Encoding.UTF8);
                sb.Append(reader.ReadToEnd());
            }
            return sb.ToString();
        }

        [Fact]
        public void InfoAndErrorLandInTheirOwnFiles()
        {
            string info = "信息 " + Guid.NewGuid();
            string error = "错误 " + Guid.NewGuid();
            var ex = new InvalidOperationException("连接失败 " + Guid.NewGuid());

            Logger.WriteInfo(info);
            Logger.WriteError(error);
            // The exception is passed as its own argument; its message and type name are checked
            // in the error log below.
            Logger.WriteError("WinLogin.WinLogin() Exception：", ex);

            string infoLog = ReadLogs("LogInfo");
            string errorLog = ReadLogs("LogError");
            Assert.Contains(info, infoLog);
            Assert.DoesNotContain(error, infoLog);
            Assert.Contains(error, errorLog);
            Assert.DoesNotContain(info, errorLog);
            // 异常的类型与消息随错误一起写入
            Assert.Contains("WinLogin.WinLogin() Exception：", errorLog);
            Assert.Contains(ex.Message, errorLog);
            Assert.Contains(nameof(InvalidOperationException), errorLog);
        }
    }
}
