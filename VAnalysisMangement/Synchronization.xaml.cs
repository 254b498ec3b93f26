/*
 * Dialog that asks for a start date and an end date, both shown as today when it opens, and
 * reports acceptance through DialogResult only when the range is in order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VAnalysisMangement.MyWindow;

namespace VAnalysisMangement
{
    /// <summary>
    /// Synchronization.xaml 的交互逻辑
    /// </summary>
    public partial class Synchronization : Window
    {
        DBAccess m_db = new DBAccess();
      
        public Synchronization()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            StartDate.Text = DateTime.Today.ToLongDateString();
            EndDate.Text = DateTime.Today.ToLongDateString();

        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // An unpicked date falls back to today at midnight, as a picked date is.
            var SelectStartDate = StartDate.SelectedDate ?? DateTime.Today;
            var SelectEndDate = EndDate.SelectedDate ?? DateTime.Today;

            // Equal dates pass. A start later than the end shows the localized QueryTimeError text
            // and leaves the dialog open for correction.
            if (SelectStartDate > SelectEndDate)
            {
                string strQueryError = (string)FindResource("QueryTimeError");
                UMessageBox.Show((string)FindResource("Tip"), strQueryError, MessageBoxButton.OK);
                return;
            }


            // Setting DialogResult marks the dialog as accepted for the ShowDialog caller; closing
            // through CloseBtn leaves it unset.
            this.DialogResult = true;
            Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
