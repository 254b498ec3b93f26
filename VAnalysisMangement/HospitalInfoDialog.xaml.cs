/*
 * Lets the user edit the hospital name, address, telephone and PNG logo, all loaded from the
 * database when the dialog opens. Logo changes are staged: an upload is copied to a temporary file
 * and a delete only hides the image, each recorded by one of two flags. SaveInfo writes the text
 * fields to the database and the main window, then applies the staged logo change to the fixed
 * logo file and resets the flags. Saving happens from the OK button, or on closing with unsaved
 * changes when the user confirms.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;

namespace VAnalysisMangement
{
    /// <summary>
    /// Interaction logic for HospitalInfoDialog.xaml
    /// </summary>
    public partial class HospitalInfoDialog : Window
    {
        /// <summary>
        /// Set by a delete and cleared by an upload or a save; m_bSaveLogoTag is handled the other
        /// way round, so at most one of them is true. Either one counts as an unsaved change.
        /// </summary>
        bool m_bDeleteLogTag = false;
        bool m_bSaveLogoTag = false;

        /// <summary>
        /// Holds the values last loaded or saved; the OK and closing handlers compare the text
        /// boxes against it to detect changes.
        /// </summary>
        HospitalSetting m_HospitalSettingInfo = new HospitalSetting();
        DBAccess m_db = new DBAccess();
        /// <summary>
        /// Uploads are first copied into logoPath under their own file name with a "tmp_" prefix.
        /// On save they are copied over logoFile and removed.
        /// </summary>
        private readonly string logoPath = @"C:\ProgramData\Animal_CDMS\Logo";
        private readonly string logoFile = @"C:\ProgramData\Animal_CDMS\Logo\logo.png";

        /// <summary>
        /// Full path of the latest staged upload; empty until an upload is copied.
        /// </summary>
        string m_strTmpLoadFile = string.Empty;
        public HospitalInfoDialog()
        {
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                InitializeComponent();
                m_HospitalSettingInfo = m_db.GetHospitalSetting();
                // The logo path is always the fixed logoFile, whatever the database holds.
                m_HospitalSettingInfo.HospitalNameLogoFIlePath = logoFile;
                InitHospitalInfo();
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HospitalName.HospitalName() Exception：", err);
            }
        }

        private void InitHospitalInfo()
        {
            hospitalname.Text = m_HospitalSettingInfo.HospitalName;
            hospitalAddress.Text = m_HospitalSettingInfo.HospitalAddress;
            hospitalTelephone.Text = m_HospitalSettingInfo.HospitalTelephone;

            // Without a logo file, the image and the delete button are hidden.
            if (File.Exists(m_HospitalSettingInfo.HospitalNameLogoFIlePath))
            {
                LoadImage(m_HospitalSettingInfo.HospitalNameLogoFIlePath);
            }
            else
            {
                btnDeleteLogo.Visibility = System.Windows.Visibility.Hidden;
                ImgPng.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void LoadImage(string path)
        {
            ImgPng.Source = null;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(path, UriKind.Absolute);  //读取的图片绝对路径
            // OnLoad reads the whole file during EndInit instead of keeping it open, so SaveInfo
            // can later overwrite or delete the same file; Freeze makes the image read-only.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();
            bi.Freeze();
            ImgPng.Source = bi;
        }


        private void HospitalOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing edited means the dialog just closes. Otherwise it saves first; SaveInfo
                // updates m_HospitalSettingInfo and clears both flags, so Window_Closing then
                // finds no change and does not ask again.
                if (m_HospitalSettingInfo.HospitalName == hospitalname.Text
                  && m_HospitalSettingInfo.HospitalAddress == hospitalAddress.Text
                  && m_HospitalSettingInfo.HospitalTelephone == hospitalTelephone.Text
                  &&  m_bDeleteLogTag==false
                  && m_bSaveLogoTag==false)
                {
                    Close();
                }
                else
                {
                    SaveInfo();
                }
                Close();
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HospitalName.HospitalOk_Click() Exception：", err);
                this.Close();
            }
        }

        private void ButtonUpLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDig = new OpenFileDialog();
                openFileDig.Filter = "图像文件|*.png;";
                // ShowDialog returns false when the user cancels, and nothing changes then.
                if (openFileDig.ShowDialog().Value)
                {
                    var strFileName = openFileDig.FileName;
                    string strMsg = string.Empty;
                    string strTip = this.FindResource("Tip") as string;
                    // The current logo stays untouched until the user saves.
                    if (CopyUploadLogoFileToTmpFile(strFileName))
                    {
                        LoadImage(m_strTmpLoadFile);
                        //改变保存图标状态，需要保存logo
                        m_bSaveLogoTag = true;
                        m_bDeleteLogTag = false;
                        ImgPng.Visibility = System.Windows.Visibility.Visible;
                        btnDeleteLogo.Visibility = System.Windows.Visibility.Visible;
                        strMsg = this.FindResource("LogoUploadSucceed") as string;
                    }
                    else
                    {
                        strMsg = this.FindResource("LogUploadFailed") as string; 
                    }

                    UMessageBox.Show(strTip, strMsg, MessageBoxButton.OK);
                }
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HospitalName.ButtonUpLoad_Click() Exception：", err);
            }
        }
        /// <summary>
        /// Copies the staged file over logoFile and creates the folder when missing. Returns false
        /// if the staged file is gone or the copy throws.
        /// </summary>
        private bool CopyTempFileToLogoFile(string tempFile)
        {
            try
            {
                //检测源文件是否关在，然后 拷贝到统一路径
                var info = new FileInfo(tempFile);
                if (!info.Exists) return false;

                if (!Directory.Exists(logoPath)) { Directory.CreateDirectory(logoPath); }
                info.CopyTo(logoFile, true);
                return true;
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HospitalName.CopyTempFileToLogoFile() Exception：", err);
                return false;
            }
        }

        private bool CopyUploadLogoFileToTmpFile(string sourceName)
        {
            try
            {
                //检测源文件是否关在，然后 临时拷贝到统一路径
                var info = new FileInfo(sourceName);
                // A missing source returns false without touching m_strTmpLoadFile.
                if (!info.Exists) return false;

                if (!Directory.Exists(logoPath)) { Directory.CreateDirectory(logoPath); }
                string fileName = System.IO.Path.GetFileName(sourceName);
                // The prefix keeps an upload named logo.png off logoFile until the user saves.
                m_strTmpLoadFile = logoPath + "\\tmp_" + fileName;
                info.CopyTo(m_strTmpLoadFile, true);
                return true;
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HospitalName.CopyUploadLogoFileToTmpFile() Exception：", err);
                return false;
            }
        }

        /// <summary>
        /// Only hides the image and marks the deletion; the logo file stays on disk until SaveInfo
        /// runs.
        /// </summary>
        private void ButonDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImgPng.Visibility = System.Windows.Visibility.Hidden;
                ImgPng.Source = null;
                m_bDeleteLogTag = true;
                m_bSaveLogoTag = false;
                string strMsg = this.FindResource("LogoDeleteSucceed") as string;
                UMessageBox.Show(this.FindResource("Tip") as string,
                                 strMsg,
                                 MessageBoxButton.OK);
                btnDeleteLogo.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception err)
            {
                var strMsg = this.FindResource("LogDeleteFailed") as string;
                UMessageBox.Show(this.FindResource("Tip") as string,
                                 strMsg,
                                 MessageBoxButton.OK);
                
                LogHelper.Logger.WriteError("HospitalName.ButonDelete_Click() Exception：", err);
            }
        }

        private void Barcode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any input that contains a non-digit, e.g. "7" passes while "7a" is blocked
            // as a whole.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// Order matters: the text values are stored and handed to the main window first, then the
        /// logo flags are applied, then both flags are cleared. A delete removes the current logo
        /// file and any staged upload; a save copies the staged upload over logoFile and then
        /// removes the staged copy.
        /// </summary>
        private void SaveInfo()
        {
            m_HospitalSettingInfo.HospitalName = hospitalname.Text;
            m_HospitalSettingInfo.HospitalAddress = hospitalAddress.Text;
            m_HospitalSettingInfo.HospitalTelephone = hospitalTelephone.Text;
            m_db.UpdateHospatialInfo(m_HospitalSettingInfo);
            //更新sysHospital信息
            WinMain.MainForm.SysHospitalSetting = m_HospitalSettingInfo;
            // 清除中心门户现有报告
            WinMain.MainForm.ClearDataShow();

            //删除logo标记有效，判断已有的logo文件是否需要删除；保存logo，见下
            if (m_bDeleteLogTag)
            {
                if (File.Exists(m_HospitalSettingInfo.HospitalNameLogoFIlePath))
                {
                    File.Delete(m_HospitalSettingInfo.HospitalNameLogoFIlePath);
                }

                if (File.Exists(m_strTmpLoadFile))
                {
                    File.Delete(m_strTmpLoadFile);
                }
            }
            //保存logo标记有效，临时文件移动到统一路径
            if (m_bSaveLogoTag)
            {
                CopyTempFileToLogoFile(m_strTmpLoadFile);
                if (File.Exists(m_strTmpLoadFile))
                {
                    File.Delete(m_strTmpLoadFile);
                }
            }

            //恢复保存删除logo标记
            m_bSaveLogoTag = false;
            m_bDeleteLogTag = false;
        }

        /// <summary>
        /// Closing is never cancelled. With unsaved changes the user is asked; OK saves first,
        /// while Cancel closes and drops the changes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_HospitalSettingInfo.HospitalName == hospitalname.Text
                && m_HospitalSettingInfo.HospitalAddress == hospitalAddress.Text
                && m_HospitalSettingInfo.HospitalTelephone == hospitalTelephone.Text
                && m_bDeleteLogTag == false
                && m_bSaveLogoTag == false)
            {
                e.Cancel = false;
            }
            else
            {
                string strMsg = this.FindResource("NotSaved") as string;
                UMessageBox.Show(this.FindResource("Tip") as string, strMsg, MessageBoxButton.OKCancel);
                if (UMessageBox.GetLastOkClicked() == true)
                {
                    SaveInfo();
                }
                e.Cancel = false;
            }

            GC.Collect();
        }
    }
}
