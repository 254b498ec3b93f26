/*
 * Dialog for a minute value. The constructor shows the first value of one stored system info
 * entry, and the plus and minus buttons step it with wrap-around within 0 to 59. OK saves the
 * value under the label 送检时间 and copies it into the main form's SendCheckDate box before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VAnalysisMangement.MyWindow;

namespace VAnalysisMangement
{
    /// <summary>
    /// TimeSet.xaml 的交互逻辑
    /// </summary>
    public partial class TimeSet : Window
    {
        /// <summary>
        /// Working value for the step buttons. It is seeded from the current clock minute, but each
        /// step recomputes it from the text box, so the box holds the value that counts.
        /// </summary>
        private int m_minute;
        public int m_Language;
        DBAccess m_db = new DBAccess();
        public TimeSet(int Language)
        {
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                InitializeComponent();
                GetNowTime();
                m_Language = Language;
                List <string> times = m_db.GetSysInfo(9, 0, Language);
                // If the list is empty, FirstOrDefault gives null and the resulting exception is
                // logged, leaving the box as the XAML set it.
                TexMinute.Text = times.FirstOrDefault().ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("TimeSet.TimeSet() Exception：" ,ex);
            }


        }

        /// <summary>
        /// 获取当前系统时间
        /// </summary>
        public void GetNowTime()
        {
            m_minute = DateTime.Now.Minute;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TexMinute.Text = TexMinute.Text;
                List<string> time = new List<string>();
                time.Add(TexMinute.Text);
                // The text is saved as a one-item list without a range check here, so whatever the
                // box holds is stored.
                m_db.SaveSysInfoItem(time, "送检时间", m_Language);
                WinMain.MainForm.SendCheckDate.Text = TexMinute.Text;

                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("TimeSet.OK_Click() Exception：" ,ex);
            }
        }

        private void MinuteAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text that is not a whole number makes Convert throw; the error is logged and the
                // box keeps its text. 59 steps to 0, and so does any typed value above 58.
                m_minute = Convert.ToInt32(TexMinute.Text) + 1;
                if (m_minute > 59)//超过59分钟归零
                {
                    m_minute = 0;
                }
                TexMinute.Text = m_minute.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("TimeSet.MinuteAdd_Click() Exception：" ,ex);
            }
        }

        private void MinuteSub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // As with adding, non-numeric text is only logged. A typed -5 becomes -6 and so
                // wraps to 59.
                m_minute = Convert.ToInt32(TexMinute.Text) - 1;
                // Stepping down wraps 0 to 59, as stepping up wraps 59 to 0.
                if (m_minute < 0)//小于0分钟回到59分钟
                {
                    m_minute = 59;
                }
                TexMinute.Text = m_minute.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("TimeSet.MinuteSub_Click() Exception：" ,ex);
            }
        }

    }
}
