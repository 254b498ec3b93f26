/*
 * Lets the user choose how printed reports look, and previews each choice with a sample image. The
 * constructor reads three saved settings (result show type, paper type and clinical show type),
 * checks the matching radio buttons and shows the preview. Each radio click only changes a field;
 * clicks on show type or paper type also refresh the image. Nothing is written until btnSave_Click
 * stores all three fields and closes the window. The clinical panel is visible only while the
 * paper type is A4_CS, and the Language passed in only picks the image folder.
 */
using LogHelper;
using System;
using System.Windows;

namespace VAnalysisMangement
{
    public partial class PrintSet : Window
    {
        /// <summary>
        /// Working copies of the settings: radio clicks change them, and btnSave_Click writes them
        /// back.
        /// </summary>
        private ResultShowType m_ResultShowType;
        private ResultPrintPaperType m_PaperType;
        /// <summary>
        /// The constructor replaces this initializer with the saved value, so it only remains if an
        /// earlier step in the constructor throws.
        /// </summary>
        private ResulttClinicalShowType m_ClinicalShowType = ResulttClinicalShowType.TypeAbnormal;
        /// <summary>
        /// A value of 1 selects the English preview images; any other value selects the Chinese
        /// ones.
        /// </summary>
        private int m_Language;
        DBAccess m_db = new DBAccess();
        /// <summary>
        /// Each saved value is mapped to one radio button. A value with no matching branch leaves
        /// that group with nothing checked, but the field keeps the value, so saving writes it back
        /// unchanged.
        /// </summary>
        public PrintSet(int Language)
        {
            try
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                InitializeComponent();
                m_Language = Language;
                m_ResultShowType = m_db.GetRptItemTipsTypeSelect();
                if (m_ResultShowType == ResultShowType.TypeIcon)
                {
                    IconRadButton.IsChecked = true;
                }
                else if (m_ResultShowType == ResultShowType.TypeArrow)
                {
                    ArrowRadButton.IsChecked = true;
                }

                m_PaperType = m_db.GetReportPapreTypeSelect();
                if (m_PaperType == ResultPrintPaperType.TypeA5_H)
                {
                    HA5RadButton.IsChecked = true;
                }
                else if (m_PaperType == ResultPrintPaperType.TypeA5_V)
                {
                    VA5RadButton.IsChecked = true;
                }
                else if (m_PaperType == ResultPrintPaperType.TypeA4)
                {
                    A4RadButton.IsChecked = true;
                }
                else if (m_PaperType == ResultPrintPaperType.TypeA4_CS)
                {
                    A4SRadButton.IsChecked = true;
                }

                m_ClinicalShowType = m_db.GetReportClinicalShowTypeSelect();
                if (m_ClinicalShowType == ResulttClinicalShowType.TypeAbnormal)
                {
                    AbnormalItemsRadButton.IsChecked = true;
                }
                else if (m_ClinicalShowType == ResulttClinicalShowType.TypeAll)
                {
                    AllItemsRadButton.IsChecked = true;
                }

                // Hidden rather than Collapsed, so the panel keeps its space in the layout. It is
                // shown only for A4_CS, matching what the paper-type click handlers do.
                if (m_PaperType != ResultPrintPaperType.TypeA4_CS)
                {
                    clinicalShowPanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    clinicalShowPanel.Visibility = Visibility.Visible;
                }
                // Called last, so the image reflects both loaded fields.
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.PrintSet() Exception：", ex);
            }
        }

        /// <summary>
        /// All three settings are written even if they did not change. If any write throws, the
        /// error is logged and the window stays open.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_db.SetRptItemTipsTypeSelect(m_ResultShowType);
                m_db.SetReportPapreTypeSelect(m_PaperType);
                m_db.SetReportClinicalShowTypeSelect(m_ClinicalShowType);
                Close();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.btnSave_Click() Exception：", ex);
            }
        }

        /// <summary>
        /// A change of show type refreshes the preview; the paper type and the panel are left as
        /// they are.
        /// </summary>
        private void IconRadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_ResultShowType = ResultShowType.TypeIcon;
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.IconRadButton_Click() Exception：", ex);
            }

        }

        private void ArrowRadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_ResultShowType = ResultShowType.TypeArrow;
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.ArrowRadButton_Click() Exception：", ex);
            }
        }

        /// <summary>
        /// Each paper-type handler first sets the panel visibility, hiding it for A5_H, A5_V and A4
        /// and showing it only for A4_CS. It then stores the type and refreshes the preview.
        /// </summary>
        private void HA5RadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                clinicalShowPanel.Visibility = Visibility.Hidden;
                m_PaperType = ResultPrintPaperType.TypeA5_H;
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.HA5RadButton_Click() Exception：", ex);
            }
        }

        private void VA5RadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                clinicalShowPanel.Visibility = Visibility.Hidden;
                m_PaperType = ResultPrintPaperType.TypeA5_V;
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.VA5RadButton_Click() Exception：", ex);
            }
        }

        private void A4RadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                clinicalShowPanel.Visibility = Visibility.Hidden;
                m_PaperType = ResultPrintPaperType.TypeA4;
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.A4RadButton_Click() Exception：", ex);
            }
        }

        private void A4SRadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                clinicalShowPanel.Visibility = Visibility.Visible;
                m_PaperType = ResultPrintPaperType.TypeA4_CS;
                Show_PreViewPic();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.A4SRadButton_Click() Exception：", ex);
            }
        }

        /// <summary>
        /// Builds the working directory plus \lang\en\ or \lang\zh\ plus a file name chosen by show
        /// type and paper type, then loads that file into PreImage. Example: language 1, Arrow and
        /// A4_CS give the working directory followed by \lang\en\A4_significance.png. A paper type
        /// with no branch leaves the path ending at the folder.
        /// </summary>
        private void Show_PreViewPic()
        {
            try
            {
                string ImgPath;
                // Every language other than 1 uses the zh folder.
                if (m_Language == 1)
                {
                    ImgPath = "\\lang\\en\\";
                    // In the English icon branch, A5_H maps to A5_H.png, the same file as in the
                    // arrow branch, while the other paper types use the _shape images.
                    if (m_ResultShowType == ResultShowType.TypeIcon)
                    {
                        if (m_PaperType == ResultPrintPaperType.TypeA5_H)
                        {
                            ImgPath += "A5_H.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA5_V)
                        {
                            ImgPath += "A5_shape.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4)
                        {
                            ImgPath += "A4_shape.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4_CS)
                        {
                            ImgPath += "A4_significance_shape.png";
                        }
                    }
                    else
                    {
                        // The arrow branches use the same four file names in both languages and
                        // differ only by folder.
                        if (m_PaperType == ResultPrintPaperType.TypeA5_H)
                        {
                            ImgPath += "A5_H.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA5_V)
                        {
                            ImgPath += "A5_V.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4)
                        {
                            ImgPath += "A4.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4_CS)
                        {
                            ImgPath += "A4_significance.png";
                        }
                    }
                }
                else
                {
                    ImgPath = "\\lang\\zh\\";
                    if (m_ResultShowType == ResultShowType.TypeIcon)
                    {
                        // In the Chinese icon branch, A5_H maps to A5_V_shape.png and A5_V to
                        // A5_shape.png.
                        if (m_PaperType == ResultPrintPaperType.TypeA5_H)
                        {
                            ImgPath += "A5_V_shape.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA5_V)
                        {
                            ImgPath += "A5_shape.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4)
                        {
                            ImgPath += "A4_shape.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4_CS)
                        {
                            ImgPath += "A4_significance_shape.png";
                        }
                    }
                    else
                    {
                        if (m_PaperType == ResultPrintPaperType.TypeA5_H)
                        {
                            ImgPath += "A5_H.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA5_V)
                        {
                            ImgPath += "A5_V.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4)
                        {
                            ImgPath += "A4.png";
                        }
                        else if (m_PaperType == ResultPrintPaperType.TypeA4_CS)
                        {
                            ImgPath += "A4_significance.png";
                        }
                    }
                }
                // ImgPath already starts with a backslash, so plain concatenation gives a full
                // path under the process working directory.
                String FilePath = System.Environment.CurrentDirectory + ImgPath;
                // The absolute file path forms a valid absolute Uri, so the image is read from
                // disk rather than from application resources.
                PreImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(FilePath));
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.Show_PreViewPic() Exception：", ex);
            }
        }

        /// <summary>
        /// Clinical show choices only change the field. The preview image does not depend on them,
        /// so it is not refreshed.
        /// </summary>
        private void AllItemsRadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_ClinicalShowType = ResulttClinicalShowType.TypeAll;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.AllItemsRadButton_Click() Exception：", ex);
            }
        }

        private void AbnormalItemsRadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_ClinicalShowType = ResulttClinicalShowType.TypeAbnormal;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintSet.AbnormalItemsRadButton_Click() Exception：", ex);
            }
        }
    }
}
