/*
 * Collects search criteria for stored test records, turns them into SQL condition text and passes
 * the matching records back through the PassDataBetweenForm event. The constructor sets both date
 * pickers to today and puts an "All" entry at index 0 of the sex and project lists. Choosing index
 * 0 applies no filter for that list. BtnFindRecord_Clicked checks the date range, appends one "
 * and ..." clause for each filled field and calls FindRecord. A non-empty result raises the event
 * and closes the window; an empty result shows a message.
 */
using LogHelper;
using System;
using System.Collections.Generic;
using System.Windows;

namespace VAnalysisMangement
{
    public partial class QueryResults : Window
    {
        public int m_Language;

        /// <summary>
        /// Raised with the found records as the sender argument and null event args; the window
        /// closes right after.
        /// </summary>
        public event PassDataBetweenFormHandler PassDataBetweenForm;
        DBAccess m_db = new DBAccess();
        public QueryResults(int Language)
        {
            try
            {
                m_Language = Language;
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                InitializeComponent();
                DateStart.SelectedDate = DateTime.Now;
                DateEnd.SelectedDate = DateTime.Now;

                // Index 0 of each list is the language-specific placeholder, which is why the
                // filters below test SelectedIndex > 0.
                List<string> SexList = m_db.GetSysInfo(1, 2, Language);
                if (Language == 1)
                {
                    SexList.Insert(0, "All");
                }
                else
                {
                    SexList.Insert(0, "全部");
                }
                Sexual.ItemsSource = SexList;
                Sexual.SelectedIndex = 0;
                
                // Project names come from t_ProjectClinical and are later compared with TName in
                // t_CheckItems.
                List<string> ObjNameList = m_db.GetListString("ProjectName", "t_ProjectClinical");
                if (Language == 1)
                {
                    ObjNameList.Insert(0, "All");
                }
                else
                {
                    ObjNameList.Insert(0, "全部");
                }
                ObjName.ItemsSource = ObjNameList;
                ObjName.SelectedIndex = 0;

                List<string> MachineList = m_db.GetAllMachineID();
                if (Language == 1)
                {
                    MachineList.Insert(0, "All");
                }
                else
                {
                    MachineList.Insert(0, "全部");
                }

            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("QueryResults.QueryResults() Exception：", ex);
            }
        }

        /// <summary>
        /// Doubles single quotes so typed text stays inside its quoted SQL literal; for example,
        /// it's becomes it''s. A null value gives an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        private void BtnFindRecord_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty picker counts as the current time.
                DateTime start_time = DateStart.SelectedDate ?? DateTime.Now;
                DateTime end_time = DateEnd.SelectedDate ?? DateTime.Now;
                // Equal or ascending dates pass. One day is added to the end so the whole end date
                // is covered. Both bounds are then formatted as yyyyMMddHHmmss strings for
                // FindRecord.
                if (start_time == end_time || start_time < end_time)
                {
                    end_time = end_time.AddDays(1);
                    string startTime = start_time.ToString("yyyyMMddHHmmss");
                    string endTime = end_time.ToString("yyyyMMddHHmmss");

                    var Condition = "";
                    // Every filled field adds a clause that starts with " and ", so the clauses
                    // combine in any mix. Name matches anywhere inside the stored name, while the
                    // other fields must match exactly.
                    if (Name.Text.Length > 0)
                    {
                        Condition += " and Name like '%" + EscapeSql(Name.Text) + "%'";
                    }
                    if (AgeBox.Text.Length > 0)
                    {
                        Condition += " and Age = '" + EscapeSql(AgeBox.Text) + "'";
                    }
                    if (Sexual.SelectedIndex > 0)
                    {
                        // Sexual.Text is the displayed item, so the stored Sex value is compared
                        // with the text shown for the window's language.
                        Condition += " and Sex ='" + EscapeSql(Sexual.Text) + "'";
                    }
                    if (CardNo.Text.Length > 0)
                    {
                        Condition += " and DescID='" + EscapeSql(CardNo.Text) + "'";
                    }
                    if (MachineID.Text.Length > 0)
                    {
                        Condition += " and MachineID ='" + EscapeSql(MachineID.Text) + "'";
                    }

                    // Item and result filters go through a subquery that matches CheckDateTime
                    // against resultid in t_CheckItems. The clause resultid like '%' lets every
                    // following filter start with " and ". Both result bounds are strict and numeric
                    // (the stored result is text, so it is cast to a number; "---" counts as 0).
                    if (ObjName.SelectedIndex > 0 || ResultStart.Text.Length > 0 || RusultEnd.Text.Length > 0)
                    {
                        Condition += " and CheckDateTime in (select distinct resultid from t_CheckItems where resultid like '%'";

                        if (ObjName.SelectedIndex > 0)
                        {
                            Condition += " and TName ='" + EscapeSql(ObjName.Text) + "'";
                        }
                        if (ResultStart.Text.Length > 0)
                        {
                            Condition += " and cast(result as real)>'" + EscapeSql(ResultStart.Text) + "'";
                        }
                        if (RusultEnd.Text.Length > 0)
                        {
                            Condition += " and cast(result as real)<'" + EscapeSql(RusultEnd.Text) + "'";
                        }
                        Condition += ")";
                    }
                    var records = m_db.FindRecord(startTime, endTime, Condition);

                    if (records.Count > 0)
                    {
                        PassDataBetweenForm(records, null);
                        Close();
                    }
                    else
                    {
                        String NoDataMesg = (string)FindResource("NoMatchingDataFound");
                        UMessageBox.Show((string)FindResource("Tip"), NoDataMesg, MessageBoxButton.OK);
                    }
                }
                else
                {
                    String CompareMesg = (string)FindResource("QueryTimeError");
                    UMessageBox.Show((string)FindResource("Tip"), CompareMesg, MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("QueryResults.BtnFindRecord_Clicked() Exception：", ex);
            }
        }
    }
}
