/*
 * Settings hub window in which each button opens a modal child dialog for one kind of setting,
 * passing on the current language. The unit setting is read when the window opens and again when
 * it closes, and if it changed in between, the main window's btnUpdateRecord_Click handler is
 * invoked. Changing the language stores it, tells the main window to switch, then closes this
 * window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VAnalysisMangement.MyWindow;

namespace VAnalysisMangement
{
    /// <summary>
    /// SystemSet.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSet : Window
    {
        DBAccess m_db = new DBAccess();
        public int m_Language;
        /// <summary>
        /// Static, so the value read by the most recently opened SystemSet is the baseline that
        /// Window_Closed compares against.
        /// </summary>
        public static int OldUnitType = 0;

        public SystemSet(int Language)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            m_Language = Language;

            // Only the first stored value counts. Either of two labels, one Chinese and one
            // English, maps to unit type 1, and anything else maps to 0.
            string str = m_db.GetSysInfo(13, 1, Language).FirstOrDefault();
            if (str.Equals("英制单位") || str.Equals("Common"))
            {
                OldUnitType = 1;
            }
            else
            {
                OldUnitType = 0;
            }
        }

        private WinMain parentWindow;
        public WinMain ParentWindow
        {
            get { return parentWindow; }
            set { parentWindow = value; }
        }

        private void HospitalNameBtn_Click(object sender, RoutedEventArgs e)
        {
            HospitalInfoDialog hospitalinfodiaolg = new HospitalInfoDialog();
            hospitalinfodiaolg.ShowDialog();
        }

        private void Button_Version(object sender, RoutedEventArgs e)
        {
            var version = new Version(m_Language);
            version.ShowDialog();
        }

        private void AddProjectBtn_Click(object sender, RoutedEventArgs e)
        {
            ReferenceRange add = new ReferenceRange(m_Language);
            add.ShowDialog();
        }

        private void PrintSetBtn_Click(object sender, RoutedEventArgs e)
        {
            PrintSet print = new PrintSet(m_Language);
            print.ShowDialog();
        }

        //修改系统语言
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stores the language change first, then asks the main window to apply it. The
                // cast requires the application's main window to be a WinMain.
                m_db.ChangeSysLanguage(m_Language);

                WinMain MainWindow = (WinMain)(System.Windows.Application.Current.MainWindow);

                MainWindow.LangChange();

                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("SystemSet.Button_Click() Exception：" ,ex);
            }

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                WinMain MainWindow = (WinMain)(System.Windows.Application.Current.MainWindow);
                int NewUnitType = 0;
                string str = m_db.GetSysInfo(13, 1, m_Language).FirstOrDefault();
                if (str.Equals("英制单位") || str.Equals("Common"))
                {
                    NewUnitType = 1;
                }
                else
                {
                    NewUnitType = 0;
                }
                // Main window records are refreshed only when the unit type differs from the one
                // read at open; the handler is called directly with a null sender and null
                // arguments.
                if (NewUnitType != OldUnitType)
                {
                    MainWindow.btnUpdateRecord_Click(null, null);
                }
                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("SystemSet.Window_Closed() Exception：" ,ex);
            }
        }

        private void SysInfomationBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            if (btn != null)
            {
                // The clicked button's content text names the value list to edit and also becomes
                // the editor's column title.
                SysInformationWin Win = new SysInformationWin(btn.Content.ToString(),m_Language);
                Win.ShowDialog();
            }
        }

        private void SubmittimeBtn_Click(object sender, RoutedEventArgs e)
        {
            TimeSet TimeWindow = new TimeSet(m_Language);
            TimeWindow.ShowDialog();
        }

        private void AgeTypeBtn_Click(object sender, RoutedEventArgs e)
        {
            AgeTypeSet AgeTypeWindow = new AgeTypeSet(m_Language);
            AgeTypeWindow.ShowDialog();
        }
    }
}
