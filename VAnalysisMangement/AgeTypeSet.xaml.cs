/*
 * Lets the user choose the application's age unit from three localized choices and saves that
 * choice. On open, the combo box is filled with the year, month and day resource strings in that
 * order, and the stored setting (system item 14 for the current language) becomes the selected
 * index. On OK the new index is written back to item 14, passed to the main window, and the dialog
 * closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VAnalysisMangement
{
    /// <summary>
    /// AgeTypeSet.xaml 的交互逻辑
    /// </summary>
    public partial class AgeTypeSet : Window
    {
        private DBAccess m_db = new DBAccess();
        /// <summary>
        /// Starts at -1 and is overwritten by initAgeTypeCom. After that it holds the combo index:
        /// 0 year, 1 month, 2 day.
        /// </summary>
        private int m_AgeUnit = -1;
        private int m_Language;     // 语言 0：中文 ，1:英文

        public AgeTypeSet(int Language)
        {
            m_Language = Language;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            initAgeTypeCom();
        }
        private void initAgeTypeCom()
        {
            string year = (string)this.TryFindResource("DicYear");
            string month = (string)this.TryFindResource("DicMonth");
            string day = (string)this.TryFindResource("DicDay");
            AgetTypeCom.Items.Clear();
            AgetTypeCom.Items.Add(year);
            AgetTypeCom.Items.Add(month);
            AgetTypeCom.Items.Add(day);
            List<string> list = m_db.GetSysInfo(14, 0, m_Language);

            // An empty list gives a null first element, and TryParse then sets m_AgeUnit to 0, so
            // year is preselected.
            int.TryParse(list.FirstOrDefault(), out m_AgeUnit);

            AgetTypeCom.SelectedIndex = m_AgeUnit;
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            m_AgeUnit = AgetTypeCom.SelectedIndex;
            // The setting is stored before the main window is told, so the main window's handler
            // already sees the new value if it rereads item 14.
            m_db.UpdateSysItem(m_Language, 14, AgetTypeCom.SelectedIndex);
            WinMain.MainForm.AgeTypeChanged(m_AgeUnit);

            Close();
        }
    }
}
