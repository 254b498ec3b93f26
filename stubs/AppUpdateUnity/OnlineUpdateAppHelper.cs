// 替代品：代替外部的在线升级库 AppUpdateUnity（骨架，真正的实现随后补上）。
namespace AppUpdateUnity
{
    public delegate void ShowPercentDelegate(int percent);

    public class OnlineUpdateAppHelper
    {
        public event ShowPercentDelegate ShowDownloadPercent;
        public event ShowPercentDelegate ShowDecompressPercent;

        public string GetCurrentVersion() { return string.Empty; }
        public int CheckAPPNewVersion() { return 4; }
        public string GetNewAPPVersion() { return string.Empty; }
        public string GetUpdateContent() { return string.Empty; }
        public string GetUpdateContent_En() { return string.Empty; }
        public int CheckUpdateExeVersion() { return 7; }
        public int CheckMainExeVersion() { return 10; }
        public int DownLoadUpdateZipFile() { ShowDownloadPercent?.Invoke(0); return 11; }
        public int CheckUpdateExeFileMd5() { return 12; }
        public int UnZipUpdateExeFile(string strDir) { ShowDecompressPercent?.Invoke(0); return 13; }
        public int DownLoadUpdateInfoZipFile() { return 14; }
        public int CheckUpdateInfoFileMd5() { return 15; }
        public int UnZipUpdateInfoFile(string strDir) { return 16; }
        public void DeleteNetVersionXMlFile() { }
        public void DeleteUpdateExeZipFile() { }
        public void DeleteUpdateInfoZipFile() { }
        public void UpdateCurrentUpdateExeVersion() { }
        public void UpdateCurrentAppVersion() { }
        public void UpdateIsSaveUserData(bool bIsSave) { }
    }
}
