using LogHelper;
using System;
using System.Windows;

namespace VAnalysisMangement
{
    public partial class ProjectAdd : Window
    {
        public int m_Language;
        DBAccess m_db = new DBAccess();
        public string m_PetType = string.Empty;
        /// <summary>
        /// Fills the Chinese name and ratio boxes from the row whose ProjectName equals ItemType.
        /// Language 1 reads t_Project_En; any other value reads t_Project. The clinical text comes
        /// from t_ProjectClinical for the same language. Specials is only kept in m_PetType.
        /// </summary>
        public ProjectAdd(int Language, String Specials, String ItemType)
        {
            try
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                InitializeComponent();
                m_Language = Language;
                m_PetType = Specials;
                if (!string.IsNullOrEmpty(ItemType))
                {
                    ItemBox.Text = ItemType.Trim();
                }

                // Quotes are doubled so a name such as O'Neil stays one literal. A null ItemType
                // looks up ProjectName=''.
                string Condition = "ProjectName='" + EscapeSql(ItemType) + "' order by ProjectName";

                string TableName = "t_Project";
                if (m_Language == 1)
                {
                    TableName = "t_Project_En";
                    // The Chinese name controls are hidden in English mode, but the hidden text is
                    // still passed to SaveProject_DZ.
                    ChineseBox.Visibility = System.Windows.Visibility.Hidden;
                    ChineseBlock.Visibility = System.Windows.Visibility.Hidden;
                }

                var tmpData = m_db.GetListListString("ProjectName,ChineseName,unit,G2En", TableName, Condition);
                if (tmpData.Count > 0)
                {
                    if (tmpData[0].Count > 0)
                    {
                        // 行为 序号,ProjectName,ChineseName,unit,G2En；临床意义按语言取自 t_ProjectClinical
                        ChineseBox.Text = tmpData[0][2];
                        m_db.GetClinicalMap(m_Language).TryGetValue(ItemBox.Text, out string strClinical);
                        ClinicalBox.Text = strClinical;
                        RatioBox.Text = tmpData[0][4];
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("ProjectAdd.ProjectAdd() Exception：", ex);
            }
        }

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b. Null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        private void BtnSave_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name and ratio are trimmed. The clinical text and Chinese name are saved as
                // typed, so line breaks in the clinical text are kept.
                string itemName = ItemBox.Text.Trim();

                string Ratio = RatioBox.Text.Trim();

                string ClinicalShow = ClinicalBox.Text;

                string ChineseName = ChineseBox.Text;

                string TableName = "t_Project";
                if (m_Language == 1)
                {
                    TableName = "t_Project_En";
                }

                m_db.SaveProject_DZ(itemName, ClinicalShow, Ratio, ChineseName, TableName);

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("ProjectAdd.BtnSave_Clicked() Exception：", ex);
            }
        }
    }
}
