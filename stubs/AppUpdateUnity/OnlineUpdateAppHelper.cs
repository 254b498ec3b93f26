// 替代品：代替外部的在线升级库 AppUpdateUnity（本仓库没有它，它的升级服务器也无法获得）。
// 只有 WinMain 和 Version 窗口调用的成员。升级服务器由一个文件夹代替，
// 文件夹路径由环境变量 VANALYSIS_UPDATE_DIR 给出，里面放服务器会发布的内容：
//   NetVersion.xml  根元素 <NetVersion>，子元素：
//                   AppVersion（最新版本）、UpdateExeVersion（升级程序版本）、
//                   MainExeVersion（需要安装的主程序版本，可省略）、
//                   UpdateContent / UpdateContent_En（中/英文升级说明）、
//                   UpdateZipMd5 / UpdateInfoZipMd5（两个压缩包的 MD5，十六进制）
//   UpdateApp.zip   升级文件压缩包
//   UpdateInfo.zip  升级说明文件压缩包
// 本地版本文件是程序目录下的 AppVersion.xml（根元素 <LocalVersion>，子元素 AppVersion、
// UpdateExeVersion、MainExeVersion、IsSaveUserData）；"下载"就是复制到程序目录下的 UpdateDownload 文件夹。
// 没有设置、没有文件夹或没有更新的版本都表示"无更新"。
// 返回值：CheckAPPNewVersion 3 有新版本 / 4 没有 / 5 无法检查；CheckUpdateExeVersion 6 / 7 / 8；
// CheckMainExeVersion 9 / 10 / 11；其余步骤 0 成功，失败时依次为 11~16（每一步一个错误码）。
// 解压升级说明成功后（只升级升级程序时的最后一步），把服务器的 AppVersion 和 UpdateExeVersion 记为本地版本。
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace AppUpdateUnity
{
    public delegate void ShowPercentDelegate(int percent);

    public class OnlineUpdateAppHelper
    {
        public const string UpdateDirVariable = "VANALYSIS_UPDATE_DIR";
        private const string NetVersionFile = "NetVersion.xml";
        private const string UpdateZipFile = "UpdateApp.zip";
        private const string UpdateInfoZipFile = "UpdateInfo.zip";

        public event ShowPercentDelegate ShowDownloadPercent;
        public event ShowPercentDelegate ShowDecompressPercent;

        private static string LocalVersionPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppVersion.xml");
        private static string DownloadDir => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateDownload");

        /// <summary>
        /// 当前版本：本地版本文件中的 AppVersion，没有时用程序集版本，不抛出异常
        /// </summary>
        public string GetCurrentVersion()
        {
            try
            {
                string strVersion = ReadValue(LocalVersionPath, "AppVersion");
                if (!string.IsNullOrEmpty(strVersion))
                {
                    return strVersion;
                }
                System.Version ver = (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(OnlineUpdateAppHelper).Assembly).GetName().Version;
                return ver == null ? string.Empty : ver.ToString(3);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 取服务器的版本文件并比较版本：3 有新版本，4 没有，5 无法检查（没有设置、文件夹或文件）
        /// </summary>
        public int CheckAPPNewVersion()
        {
            try
            {
                string strServerDir = Environment.GetEnvironmentVariable(UpdateDirVariable);
                if (string.IsNullOrEmpty(strServerDir) || !File.Exists(Path.Combine(strServerDir, NetVersionFile)))
                {
                    return 5;
                }
                Directory.CreateDirectory(DownloadDir);
                File.Copy(Path.Combine(strServerDir, NetVersionFile), Path.Combine(DownloadDir, NetVersionFile), true);
                return CompareVersion(ReadNet("AppVersion"), GetCurrentVersion(), 3);
            }
            catch (Exception)
            {
                return 5;
            }
        }

        public string GetNewAPPVersion()
        {
            return ReadNet("AppVersion");
        }

        public string GetUpdateContent()
        {
            return ReadNet("UpdateContent");
        }

        public string GetUpdateContent_En()
        {
            return ReadNet("UpdateContent_En");
        }

        /// <summary>
        /// 6 升级程序需要更新，7 不需要，8 无法检查
        /// </summary>
        public int CheckUpdateExeVersion()
        {
            string strLocal = ReadValue(LocalVersionPath, "UpdateExeVersion");
            return CompareVersion(ReadNet("UpdateExeVersion"), string.IsNullOrEmpty(strLocal) ? "0.0" : strLocal, 6);
        }

        /// <summary>
        /// 9 主程序需要安装，10 不需要（服务器没有给出 MainExeVersion 时也是 10），11 无法检查
        /// </summary>
        public int CheckMainExeVersion()
        {
            string strNet = ReadNet("MainExeVersion");
            if (string.IsNullOrEmpty(strNet))
            {
                return 10;
            }
            string strLocal = ReadValue(LocalVersionPath, "MainExeVersion");
            return CompareVersion(strNet, string.IsNullOrEmpty(strLocal) ? GetCurrentVersion() : strLocal, 9);
        }

        public int DownLoadUpdateZipFile()
        {
            return Download(UpdateZipFile) ? 0 : 11;
        }

        public int CheckUpdateExeFileMd5()
        {
            return CheckMd5(UpdateZipFile, "UpdateZipMd5") ? 0 : 12;
        }

        public int UnZipUpdateExeFile(string strDir)
        {
            return UnZip(UpdateZipFile, strDir) ? 0 : 13;
        }

        public int DownLoadUpdateInfoZipFile()
        {
            return Download(UpdateInfoZipFile) ? 0 : 14;
        }

        public int CheckUpdateInfoFileMd5()
        {
            return CheckMd5(UpdateInfoZipFile, "UpdateInfoZipMd5") ? 0 : 15;
        }

        public int UnZipUpdateInfoFile(string strDir)
        {
            if (!UnZip(UpdateInfoZipFile, strDir))
            {
                return 16;
            }
            UpdateCurrentAppVersion();
            UpdateCurrentUpdateExeVersion();
            return 0;
        }

        public void DeleteNetVersionXMlFile()
        {
            DeleteDownloaded(NetVersionFile);
        }

        public void DeleteUpdateExeZipFile()
        {
            DeleteDownloaded(UpdateZipFile);
        }

        public void DeleteUpdateInfoZipFile()
        {
            DeleteDownloaded(UpdateInfoZipFile);
        }

        public void UpdateCurrentUpdateExeVersion()
        {
            WriteLocal("UpdateExeVersion", ReadNet("UpdateExeVersion"));
        }

        public void UpdateCurrentAppVersion()
        {
            WriteLocal("AppVersion", ReadNet("AppVersion"));
        }

        public void UpdateIsSaveUserData(bool bIsSave)
        {
            WriteLocal("IsSaveUserData", bIsSave ? "true" : "false");
        }

        /// <summary>
        /// 比较版本：新版本较高返回 code，否则 code+1，版本无法解析返回 code+2
        /// </summary>
        private static int CompareVersion(string strNet, string strLocal, int code)
        {
            if (!System.Version.TryParse(strNet, out System.Version net) || !System.Version.TryParse(strLocal, out System.Version local))
            {
                return code + 2;
            }
            return net > local ? code : code + 1;
        }

        private static string ReadNet(string strName)
        {
            return ReadValue(Path.Combine(DownloadDir, NetVersionFile), strName);
        }

        private static string ReadValue(string strPath, string strName)
        {
            try
            {
                if (!File.Exists(strPath))
                {
                    return string.Empty;
                }
                XElement element = XDocument.Load(strPath).Root?.Element(strName);
                return element == null ? string.Empty : element.Value.Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static void WriteLocal(string strName, string strValue)
        {
            try
            {
                XDocument doc = File.Exists(LocalVersionPath) ? XDocument.Load(LocalVersionPath) : new XDocument(new XElement("LocalVersion"));
                doc.Root.SetElementValue(strName, strValue);
                doc.Save(LocalVersionPath);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("OnlineUpdateAppHelper.WriteLocal() Exception：" + ex.Message);
            }
        }

        /// <summary>
        /// "下载"：从升级文件夹复制到下载文件夹，按已复制的比例报告进度
        /// </summary>
        private bool Download(string strFile)
        {
            try
            {
                string strServerDir = Environment.GetEnvironmentVariable(UpdateDirVariable);
                if (string.IsNullOrEmpty(strServerDir))
                {
                    return false;
                }
                Directory.CreateDirectory(DownloadDir);
                using (FileStream src = File.OpenRead(Path.Combine(strServerDir, strFile)))
                using (FileStream dst = File.Create(Path.Combine(DownloadDir, strFile)))
                {
                    byte[] buffer = new byte[64 * 1024];
                    long nCopied = 0;
                    int nRead;
                    int nLastPercent = -1;
                    while ((nRead = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dst.Write(buffer, 0, nRead);
                        nCopied += nRead;
                        int nPercent = (int)(nCopied * 100 / src.Length);
                        if (nPercent != nLastPercent)
                        {
                            nLastPercent = nPercent;
                            ShowDownloadPercent?.Invoke(nPercent);
                        }
                    }
                    if (nLastPercent != 100)
                    {
                        ShowDownloadPercent?.Invoke(100);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CheckMd5(string strFile, string strMd5Name)
        {
            try
            {
                string strExpected = ReadNet(strMd5Name);
                using (FileStream fs = File.OpenRead(Path.Combine(DownloadDir, strFile)))
                {
                    string strActual = Convert.ToHexString(MD5.HashData(fs));
                    return strExpected.Length > 0 && string.Equals(strActual, strExpected, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 解压到指定目录（覆盖已有文件），按已解压的条目数报告进度
        /// </summary>
        private bool UnZip(string strFile, string strDir)
        {
            try
            {
                string strRoot = Path.GetFullPath(strDir);
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(DownloadDir, strFile)))
                {
                    int nCount = zip.Entries.Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        ZipArchiveEntry entry = zip.Entries[i];
                        string strTarget = Path.GetFullPath(Path.Combine(strRoot, entry.FullName));
                        if (!strTarget.StartsWith(strRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(strTarget);
                        }
                        else
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
                            entry.ExtractToFile(strTarget, true);
                        }
                        ShowDecompressPercent?.Invoke((i + 1) * 100 / nCount);
                    }
                    if (nCount == 0)
                    {
                        ShowDecompressPercent?.Invoke(100);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void DeleteDownloaded(string strFile)
        {
            try
            {
                File.Delete(Path.Combine(DownloadDir, strFile));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("OnlineUpdateAppHelper.DeleteDownloaded() Exception：" + ex.Message);
            }
        }
    }
}
