/*
 * Edits reference ranges for the projects in t_Project through a grid bound to an observable
 * collection. Init loads eight columns per row, including the English unit and the two line
 * limits. The add and remove buttons change only the collection. The save handler rereads five
 * columns and reconciles the table with the grid by project name: matching rows are updated,
 * missing names are deleted, and new names are inserted. Only the name, Chinese name, limits and
 * unit are written, so the EnUnit, Lowerlinelimit and Upperlinelimit fields shown in the grid are
 * never sent to the database. Most handlers log exceptions instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using LogHelper;

namespace VAnalysisMangement
{
    /// <summary>
    /// projectrange.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectRange : Window
    {

        private DBAccess m_db = new DBAccess();
        /// <summary>
        /// Changes to this collection reach the bound grid through collection-change notifications.
        /// </summary>
        private ObservableCollection<ProjectItemRange> infos = new ObservableCollection<ProjectItemRange>();

        public ProjectRange()
        {
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                InitializeComponent();
                AdddataRecords.ItemsSource = infos;
                Init();
            }
            catch (Exception exp)
            {
                Logger.WriteError("ProjectRange.ProjectRange() Exception：", exp);
            }
        }
        public void Init()
        {
            try
            {
                infos.Clear();
                // Eight columns are selected, and each row comes back with a sequence number
                // first, so indices 0 to 8 are read.
                List<List<string>> list = m_db.GetListListString("ProjectName,ChineseName,llimit,ulimit,unit,enunit,LowLine,UpLine", "t_Project", "");

                foreach (List<string> listItem in list)
                {
                    // LowLine at index 7 maps to Lowerlinelimit and UpLine at index 8 maps to
                    // Upperlinelimit, following the select order.
                    infos.Add(new ProjectItemRange()
                    {
                        // 行为 序号 加上所选的八列
                        Num = listItem[0],
                        ItemName = listItem[1],
                        ChineseName = listItem[2],
                        Lowerlimit = listItem[3],
                        Upperlimit = listItem[4],
                        Unitname = listItem[5],
                        EnUnit = listItem[6],
                        Lowerlinelimit = listItem[7],
                        Upperlinelimit = listItem[8]
                    });
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("ProjectRange.Init() Exception：", exp);
            }
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AddProjectBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new row leaves EnUnit and both line limits null. This handler has no try/catch, so
            // an exception here is not logged.
            infos.Add(new ProjectItemRange { Num = infos.Count().ToString(), ItemName = "", ChineseName = "", Upperlimit = "", Lowerlimit = "", Unitname = "" });
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, SelectedIndex is -1 and the removal is skipped.
                if (AdddataRecords.SelectedIndex >= 0)
                {
                    infos.RemoveAt(AdddataRecords.SelectedIndex);

                    // Resetting ItemsSource makes the grid rebuild its rows after the removal.
                    AdddataRecords.ItemsSource = null;
                    AdddataRecords.ItemsSource = infos;
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("ProjectRange.Button_Click() Exception：", exp);
            }
        }

        /// <summary>
        /// Doubles every single quote so a value can be placed inside a quoted SQL literal. Null is
        /// returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // 检查以前是否有这个项目名 如果有更新 如果没有增加否则删除
                // 获取现有的数据库的项目名
                List<List<string>> list = m_db.GetListListString("ProjectName,ChineseName,llimit,ulimit,unit", "t_Project", "");
                // For each table row, the first grid row with the same ProjectName triggers an
                // update of four columns. If no grid row matches, the table row is deleted.
                foreach (List<string> listItemn in list)
                {
                    bool isChanged = false;
                    foreach (ProjectItemRange item in infos)
                    {
                        // 查到这个项目
                        if (item.ItemName == listItemn[1])
                        {
                            isChanged = true;
                            string sql = string.Format("UPDATE t_Project SET ChineseName='{0}',llimit='{1}',ulimit='{2}',unit='{3}' WHERE ProjectName='{4}'",
                                EscapeSql(item.ChineseName), EscapeSql(item.Lowerlimit), EscapeSql(item.Upperlimit), EscapeSql(item.Unitname), EscapeSql(item.ItemName));
                            m_db.ExecuteNonQuery(sql);
                            // After the first match the search stops, so later grid rows sharing
                            // that name do not update the table.
                            break;
                        }
                    }
                    // 没有匹配
                    if (!isChanged)
                    {
                        // Deleting by name removes every table row with that ProjectName, not just
                        // the one being checked.
                        string sql = string.Format("delete from t_Project where ProjectName = '{0}'", EscapeSql(listItemn[1]));
                        m_db.ExecuteNonQuery(sql);
                    }
                }

                // Grid names are compared against the list read at the start, before pass one
                // changed anything. Names not found there are inserted.
                foreach (ProjectItemRange item in infos)
                {
                    bool isChanged = false;
                    foreach (List<string> listItemn in list)
                    {
                        if (item.ItemName == listItemn[1])
                        {
                            isChanged = true;
                            break;
                        }
                    }
                    if (!isChanged)
                    {
                        // New rows get G2En = '1'. EnUnit and the line limits are left to the
                        // table's defaults, since they are not part of the insert.
                        string sql = string.Format("insert into t_Project(ProjectName,ChineseName,llimit,ulimit,unit,G2En)values('{0}','{1}','{2}','{3}','{4}','1');",
                            EscapeSql(item.ItemName), EscapeSql(item.ChineseName), EscapeSql(item.Lowerlimit), EscapeSql(item.Upperlimit), EscapeSql(item.Unitname));
                        m_db.ExecuteNonQuery(sql);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("ProjectRange.Button_Click_1() Exception：", exp);
            }
        }
    }
}
