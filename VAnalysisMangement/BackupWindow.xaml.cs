/*
 * Lets the user copy the application's database file out to a chosen .dbbak file, or overwrite the
 * database with one. The constructor stores the language code in a static field, and both button
 * handlers read it to pick English (1) or Chinese (any other value) messages. Because the field is
 * static, the window constructed most recently sets the language for every instance. Recovery ends
 * by shutting the whole application down, so the restored file is opened only on the next start.
 */
using System;
using System.IO;
using System.Windows;
using LogHelper;


namespace VAnalysisMangement
{
    /// <summary>
    /// Interaction logic for BackupWindow.xaml
    /// </summary>
    public partial class BackupWindow : Window
    {
        /// <summary>
        /// Defaults to 0, so any code that reads it before a window is constructed gets the Chinese
        /// messages.
        /// </summary>
        public static int m_Language = 0;
        public BackupWindow(int Language)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            m_Language = Language;
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The suggested file name includes the current time to the minute, so backups
                // taken in different minutes get distinct default names; the dialog adds the
                // .dbbak extension.
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    FileName = "backup-" + DateTime.Now.ToString("yyyy-dd-MM-HH-mm"),
                    DefaultExt = ".dbbak",
                    Filter = "(.dbbak)|*.dbbak",
                };
                bool? result = saveFileDialog.ShowDialog();
                // ShowDialog returns null or false when the user cancels, and only an explicit
                // confirmation copies anything.
                if (result == true)
                {
                    // Both branches copy the same relative path, which is resolved against the
                    // process's current directory, and overwrite an existing target; only the
                    // message language differs.
                    if (m_Language == 1)
                    {
                        // Backup The database file
                        File.Copy(Path.Combine("Database\\VB50Analysis.db"), saveFileDialog.FileName, true);
                        UMessageBox.Show((string)TryFindResource("Tip"), "Backup data successful", MessageBoxButton.OK);
                    }
                    else
                    {
                        // Backup The database file
                        File.Copy(Path.Combine("Database\\VB50Analysis.db"), saveFileDialog.FileName, true);
                        UMessageBox.Show((string)TryFindResource("Tip"), "备份数据库成功!", MessageBoxButton.OK);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures here are only logged, so unlike recovery the user sees no message.
                Logger.WriteError("BackupWindow.btnBackup_Click() Exception：", ex);
            }
        }

        private void btnRecover_Click(object sender, RoutedEventArgs e)
        {
            // Any failure, such as a missing source or a locked or denied file, is logged and
            // shown to the user.
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.AddExtension = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Filter = "*.dbbak|*.dbbak";
                openFileDialog.FilterIndex = 0;
                openFileDialog.Multiselect = false;
                bool? result = openFileDialog.ShowDialog();
                // Cancel is handled as in backup: both null and false skip the copy.
                if (result.HasValue && result.Value)
                {
                    String RecoverPath = String.Empty;
                    if (m_Language == 1)
                    {
                        RecoverPath = Path.Combine("Database\\VB50Analysis.db");
                        // Overwrites the live database in place with the chosen backup, and the
                        // relative path depends on the current working directory.
                        File.Copy(openFileDialog.FileName, RecoverPath, true);
                        UMessageBox.Show((string)TryFindResource("Tip"), "Recover database successfully, Please restart software!", MessageBoxButton.OK);
                    }
                    else
                    {
                        RecoverPath = Path.Combine("Database\\VB50Analysis.db");
                        File.Copy(openFileDialog.FileName, RecoverPath, true);
                        UMessageBox.Show((string)TryFindResource("Tip"), "恢复数据库成功，请重启软件!", MessageBoxButton.OK);
                    }
                    // This runs only after a successful copy and once the user has dismissed the
                    // message; an exception skips it and leaves the application running.
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("BackupWindow.btnRecover_Click() Exception：", ex);
                UMessageBox.Show((string)TryFindResource("Tip"), m_Language == 1 ? "Recover database failed!" : "恢复数据库失败!", MessageBoxButton.OK);
            }
        }
    }
}
