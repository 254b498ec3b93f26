/*
 * Runs the in-app update window. On construction, a background thread asks the update helper which
 * parts have a newer version and records the answer in m_nUpdateType. The update button then
 * starts a second background thread that carries out the matching update path. Both worker threads
 * touch controls only through Dispatcher.BeginInvoke, while the fields m_nUpdateType,
 * m_nUpdatePrcent and m_bIsUpdateExeUpdateFinish carry state between those threads and the click
 * handler. Download and decompress progress are scaled into fixed bands of one 0–100 bar. When a
 * path finishes, the same button closes the window, except that two paths start the external
 * updater and end this process instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading;
using AppUpdateUnity;
using System.Windows.Controls;
using LogHelper;

namespace VAnalysisMangement
{
    /// <summary>
    /// Version.xaml 的交互逻辑
    /// </summary>
    public partial class Version : Window
    {
        private static String currentDirectory = System.IO.Directory.GetCurrentDirectory();    //项目根目录
        private const String updateExePath = "..\\UpdateApplication\\UpdateApp.exe";   //存在更新程序安装包的路径

        private OnlineUpdateAppHelper helper = new OnlineUpdateAppHelper();
        /// <summary>
        /// Parent of the working directory, and the target of both unzip steps in AutoUpdate. It is
        /// derived from the static currentDirectory, which is fixed when the type is first used, so
        /// a later change of working directory does not move this target.
        /// </summary>
        private String updateExeSrcPath = System.IO.Directory.GetParent(currentDirectory).FullName;

        /// <summary>
        /// Last progress value shown. Worker threads write it, and queued dispatcher delegates read
        /// it when they run, so a delegate shows whatever value is current at that moment rather
        /// than the value set just before it was queued.
        /// </summary>
        int m_nUpdatePrcent;
        int m_nUpdateType;   //0 表示主程序不需要更新 1 表示 只更新主程序  2 表示 只更新更新程序  3 表示 只安装主程序  4 表示 更换更新程序后，升级主程序
        /// <summary>
        /// Set on the UI thread once an update path completes; from then on btnUpdate_Click closes
        /// the window instead of starting another update.
        /// </summary>
        bool m_bIsUpdateExeUpdateFinish;
        /// <summary>
        /// Language code from the caller, compared with SysLanguage values to choose which update
        /// notes CheckNewVersion shows.
        /// </summary>
        public Int32 m_Language;

        /// <summary>
        /// Named form of the codes stored in the int field m_nUpdateType, which is cast to this
        /// enum wherever a path is chosen.
        /// </summary>
        private enum UpdateType
        {
            NoUpdate = 0,

            Update_APP = 1,

            Update_UpdateExe = 2,

            Update_MainExe = 3,

            Update_UpdateExe_Mainexe = 4
        }
        /// <summary>
        /// 升级文件下载进度
        /// </summary>
        /// <param name="per"></param>
        private void UpdateDownloadPercent(int per)
        {
            // Maps download progress into the 0–80 band with integer math: per 50 gives 50*80/100
            // = 40, and per 99 gives 79. AutoUpdate sets 80 itself once the download returns.
            m_nUpdatePrcent = per * 80 / 100;
            // The progress callback runs off the UI thread, so the bar and label are updated
            // through the dispatcher instead of directly.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                , new ThreadStart(
                delegate
                {
                    this.updateProcessBar.Value = m_nUpdatePrcent;
                    lblProcess.Content = m_nUpdatePrcent + "%";
                }));
        }
        /// <summary>
        /// 升级文件解压缩进度
        /// </summary>
        /// <param name="per"></param>
        private void UpdateDecompressPercent(int per)
        {
            // Maps decompression progress into the 85–95 band: per 50 gives 85 + 500/100 = 90, and
            // per 100 gives 95. The values 80 and 85 are set directly by AutoUpdate before and
            // after the checksum step.
            m_nUpdatePrcent = 85 + per * 10 / 100;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                , new ThreadStart(
                delegate
                {
                    this.updateProcessBar.Value = m_nUpdatePrcent;
                    lblProcess.Content = m_nUpdatePrcent + "%";
                }));
        }

        /// <summary>
        /// Fields, including helper, are initialized before this body runs, so initUI can already
        /// read the current version. The check thread starts last, after every control exists,
        /// because its dispatcher callbacks write to those controls.
        /// </summary>
        public Version(Int32 Language)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();

            m_Language = Language;
            initUI();

            Thread thread = new Thread(new ThreadStart(this.CheckNewVersion));   //调用CheckNewVersion函数检查升级信息
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread started by btnUpdate_Click and follows the path
        /// CheckNewVersion chose. Each helper step returns 0 on success; any other code hides the
        /// bar, shows the ErrorCode text followed by that code, and returns, so no later step runs
        /// after a failed download, checksum or unzip. NoUpdate matches no branch and does nothing.
        /// </summary>
        private void AutoUpdate()
        {
            try
            {
                // Update_UpdateExe downloads, verifies and unpacks the updater package, then does
                // the same for the update-notes package, both into updateExeSrcPath, and cleans up
                // only after all six steps succeed.
                if (UpdateType.Update_UpdateExe == (UpdateType)m_nUpdateType)
                {
                    m_nUpdatePrcent = 0;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;
                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));
                    int nRet = helper.DownLoadUpdateZipFile();  //从线上下载更新文件
                    // The queued delegate captures nRet; because the method returns right after
                    // queuing it, the captured value cannot change before the delegate runs.
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    // Download finished, so the bar is fixed at 80 before the checksum step; 85
                    // below matches the start of the UpdateDecompressPercent band.
                    m_nUpdatePrcent = 80;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;
                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));
                    nRet = helper.CheckUpdateExeFileMd5();   //校验更新文件
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    m_nUpdatePrcent = 85;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;
                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));
                    nRet = helper.UnZipUpdateExeFile(updateExeSrcPath);   //解压更新文件到指定目录
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    m_nUpdatePrcent = 95;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;
                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));
                    //下载更新说明文件
                    nRet = helper.DownLoadUpdateInfoZipFile();  //从线上下载更新说明文件
                    // The notes steps do not move the bar, so it stays at 95 until the final 100.
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    nRet = helper.CheckUpdateInfoFileMd5();  //校验更新说明文件
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    nRet = helper.UnZipUpdateInfoFile(updateExeSrcPath);   //解压更新说明文件到指定目录
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    // Cleanup runs only after every step returned 0, and its results are not
                    // checked.
                    helper.DeleteNetVersionXMlFile();   //删除更新目录下的版本配置文件
                    helper.DeleteUpdateExeZipFile();    //删除更新文件压缩包
                    helper.DeleteUpdateInfoZipFile();   //删除更新说明文件压缩包
                    m_nUpdatePrcent = 100;
                    // The final UI step clears the version labels, reports success, turns
                    // btnUpdate into a close button, and asks the main window to refresh its
                    // displayed version. The finish flag is set last so that a click closes the
                    // window.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            lblCurrenVersionTag.Content = String.Empty;
                            lblCurrentVersion.Content = String.Empty;
                            lblNewVersionTag.Content = (string)this.FindResource("UpdateAPPSucceed");
                            lblNewVersion.Content = String.Empty;
                            this.updateProcessBar.Value = m_nUpdatePrcent;
                            lblProcess.Content = m_nUpdatePrcent + "%";
                            btnUpdate.Visibility = Visibility.Visible;
                            btnUpdate.Content = (string)this.FindResource("Yes");
                            
                            WinMain.MainForm.GetAPPVersion();
                            m_bIsUpdateExeUpdateFinish = true;
                        }));
                }
                else if (UpdateType.Update_MainExe == (UpdateType)m_nUpdateType)
                {
                    // Update_MainExe downloads nothing here. It starts the updater at the relative
                    // updateExePath, resolved against the working directory, then kills this
                    // process at once without closing windows or running any further code.
                    System.Diagnostics.Process.Start(updateExePath);  //开启更新程序
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else if (UpdateType.Update_UpdateExe_Mainexe == (UpdateType)m_nUpdateType)
                {
                    // Update_UpdateExe_Mainexe first refreshes the updater with the same download,
                    // checksum and unzip steps, records the updater's new version and removes its
                    // package, then hands over to the updater as Update_MainExe does.
                    m_nUpdatePrcent = 0;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;

                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));

                    int nRet = helper.DownLoadUpdateZipFile();  //从线上下载更新文件
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }

                    m_nUpdatePrcent = 80;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;

                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));

                    nRet = helper.CheckUpdateExeFileMd5();   //校验更新文件
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }

                    m_nUpdatePrcent = 85;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;

                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));
                    nRet = helper.UnZipUpdateExeFile(updateExeSrcPath);   //解压更新文件到指定目录
                    if (0 != nRet)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                this.updateProcessBar.Visibility = Visibility.Hidden;
                                lblProcess.Visibility = Visibility.Hidden;
                                lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + nRet;
                            }));
                        return;
                    }
                    m_nUpdatePrcent = 95;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            this.updateProcessBar.Value = m_nUpdatePrcent;

                            lblProcess.Content = m_nUpdatePrcent + "%";
                        }));
                    // Unlike Update_UpdateExe, this path fetches no update notes and does not
                    // delete the version XML file.
                    helper.UpdateCurrentUpdateExeVersion();
                    helper.DeleteUpdateExeZipFile();

                    m_nUpdatePrcent = 100;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            lblCurrenVersionTag.Content = String.Empty;
                            lblCurrentVersion.Content = String.Empty;
                            this.updateProcessBar.Value = m_nUpdatePrcent;

                            lblProcess.Content = m_nUpdatePrcent + "%";

                            lblNewVersionTag.Content = (string)this.FindResource("ContinueUpdateMainApp");
                            m_bIsUpdateExeUpdateFinish = true;
                        }));
                    System.Diagnostics.Process.Start(updateExePath);  //开启更新程序
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else if (UpdateType.Update_APP == (UpdateType)m_nUpdateType)
                {
                    // Update_APP fetches no files. It only updates the recorded app version and
                    // deletes the version XML file, then sets the bar straight to 100.
                    helper.UpdateCurrentAppVersion();
                    helper.DeleteNetVersionXMlFile();
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            lblCurrenVersionTag.Content = String.Empty;
                            lblCurrentVersion.Content = String.Empty;
                            lblNewVersionTag.Content = (string)this.FindResource("UpdateAPPSucceed");
                            lblNewVersion.Content = String.Empty;
                            this.updateProcessBar.Value = 100;

                            lblProcess.Content = "100%";

                            btnUpdate.Visibility = Visibility.Visible;
                            btnUpdate.Content = (string)this.FindResource("Yes");
                            WinMain.MainForm.GetAPPVersion();
                            m_bIsUpdateExeUpdateFinish = true;
                        }));
                }

            }
            catch (Exception ex)
            {
                // The full exception goes to the log; the window shows only its message text after
                // the ErrorCode prefix.
                Logger.WriteError("Version.AutoUpdate() Exception：", ex);
                //与返回错误码时相同：关闭进度并显示错误
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                    , new ThreadStart(
                    delegate
                    {
                        this.updateProcessBar.Visibility = Visibility.Hidden;
                        lblProcess.Visibility = Visibility.Hidden;
                        lblNewVersionTag.Content = (string)this.FindResource("ErrorCode") + ex.Message;
                    }));
            }
        }

        /// <summary>
        /// The button has two roles: before an update it starts AutoUpdate, and once
        /// m_bIsUpdateExeUpdateFinish is set it closes the window.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (m_bIsUpdateExeUpdateFinish)
            {
                this.Close();
                return;
            }
            // Progress handlers are attached only when an update actually starts. The button is
            // hidden straight afterwards, so one update flow attaches them once.
            helper.ShowDownloadPercent += this.UpdateDownloadPercent;
            helper.ShowDecompressPercent += this.UpdateDecompressPercent;
            btnUpdate.Visibility = Visibility.Hidden;
            cbxSaveUserData.Visibility = Visibility.Hidden;
            tbxUpdateContent.Visibility = Visibility.Hidden;
            updateProcessBar.Visibility = Visibility.Visible;
            // AutoUpdate runs off the UI thread so that network and file work do not block the
            // window; it reports back only through the dispatcher.
            Thread thread = new Thread(new ThreadStart(this.AutoUpdate));
            thread.Start();
        }

        /// <summary>
        /// Every control that depends on the check result starts hidden; CheckNewVersion reveals
        /// the ones that apply.
        /// </summary>
        private void initUI()
        {
            btnUpdate.Visibility = Visibility.Hidden;
            cbxSaveUserData.Visibility = Visibility.Hidden;
            tbxUpdateContent.Visibility = Visibility.Hidden;
            updateProcessBar.Visibility = Visibility.Hidden;

            lblCurrentVersion.Content = helper.GetCurrentVersion();
            lblProcess.Content = String.Empty;
            lblNewVersionTag.Content = String.Empty;
            lblNewVersion.Content = String.Empty;
            tbxUpdateContent.IsEnabled = false;

            // A checked box pairs with UpdateIsSaveUserData(false), the same pairing
            // CheckBox_Checked uses; unchecking the box passes true.
            cbxSaveUserData.IsChecked = true;
            helper.UpdateIsSaveUserData(false);
        }

        /// <summary>
        /// Runs on the thread started by the constructor. Only a CheckAPPNewVersion result of 3
        /// counts as a new version, and the updater and main-program checks then refine the type.
        /// Trace: 3, then 6, sets Update_UpdateExe, and a following 9 turns it into
        /// Update_UpdateExe_Mainexe; 3 with only 9 gives Update_MainExe; 3 alone stays Update_APP.
        /// Exceptions are only logged, which leaves the controls hidden and the labels empty.
        /// </summary>
        private void CheckNewVersion()
        {
            try
            {
                if (helper.CheckAPPNewVersion() == 3)
                {
                    m_nUpdateType = (int)UpdateType.Update_APP;

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            lblNewVersionTag.Content = (string)this.FindResource("FindNewVersion");
                            lblNewVersion.Content = helper.GetNewAPPVersion();
                            tbxUpdateContent.Visibility = Visibility.Visible;
                            // Notes exist only for Chinese and English; any other language value
                            // leaves the text box empty.
                            if(m_Language == (int)SysLanguage.ChineseLanguage)
                            {
                                tbxUpdateContent.Text = helper.GetUpdateContent();
                            }
                            else if(m_Language == (int)SysLanguage.EnglishLanguage)
                            {
                                tbxUpdateContent.Text = helper.GetUpdateContent_En();
                            }
                            
                        }));
                    if (helper.CheckUpdateExeVersion() == 6)
                    {
                        m_nUpdateType = (int)UpdateType.Update_UpdateExe;
                    }
                    if (helper.CheckMainExeVersion() == 9)
                    {
                        if (m_nUpdateType == (int)UpdateType.Update_UpdateExe)
                        {
                            m_nUpdateType = (int)UpdateType.Update_UpdateExe_Mainexe;
                        }
                        else
                        {
                            m_nUpdateType = (int)UpdateType.Update_MainExe;
                        }
                    }
                    // At this point the type is at least Update_APP, so the update button and
                    // save-data option appear whenever a new app version was found.
                    if (m_nUpdateType != (int)UpdateType.NoUpdate)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                            , new ThreadStart(
                            delegate
                            {
                                btnUpdate.Visibility = Visibility.Visible;
                                cbxSaveUserData.Visibility = Visibility.Visible;
                            }));
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                        , new ThreadStart(
                        delegate
                        {
                            lblNewVersionTag.Content = (string)this.FindResource("NowIsNewVersion");
                            lblNewVersion.Content = String.Empty;
                        }));
                    m_nUpdateType = (int)UpdateType.NoUpdate;
                    // With no new version, no update path will run, so the version XML file is
                    // deleted here instead.
                    helper.DeleteNetVersionXMlFile();
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError("Version.CheckNewVersion() Exception：", ex);
            }
        }

        /// <summary>
        /// The checked state sends false to UpdateIsSaveUserData and the unchecked state sends
        /// true, the opposite of the box.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            helper.UpdateIsSaveUserData(false);
        }

        private void CbxSaveUserData_Unchecked(object sender, RoutedEventArgs e)
        {
            helper.UpdateIsSaveUserData(true);
        }
    }
}
