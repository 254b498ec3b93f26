/*
 * Edits the project list stored in table t_Project through a grid bound to an observable
 * collection. Init loads the table rows into the collection. The add and remove buttons change
 * only the collection, and nothing reaches the database until the save handler runs. That handler
 * reconciles the table with the grid by project name: rows still present are updated, rows whose
 * name is gone are deleted, and grid rows with new names are inserted. Every handler except
 * CloseBtn_Click catches and logs exceptions, so a failure leaves the window open.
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
    /// addproject.xaml 的交互逻辑
    /// </summary>
    public partial class AddProject : Window
    {

        private DBAccess m_db = new DBAccess();
        /// <summary>
        /// ObservableCollection notifies the bound grid of adds and removes, so new rows appear
        /// without rebinding.
        /// </summary>
        private ObservableCollection<AddProjectItem> infos = new ObservableCollection<AddProjectItem>();

        public AddProject()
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
                Logger.WriteError("AddProject.AddProject() Exception：", exp);
            }
        }
        public void Init()
        {
            try
            {
                infos.Clear();
                // Five columns are selected, but each row is read at indices 0 to 5. As the
                // comment in ProjectRange.Init says, each row starts with a sequence number, so
                // index 1 is ProjectName and index 5 is unit.
                List<List<string>> list = m_db.GetListListString("ProjectName,ChineseName,llimit,ulimit,unit", "t_Project", "");

                foreach (List<string> listItem in list)
                {
                    infos.Add(new AddProjectItem()
                    {
                        Num = listItem[0],
                        ItemName = listItem[1],
                        ChineseName = listItem[2],
                        Lowerlimit = listItem[3],
                        Upperlimit = listItem[4],
                        Unitname = listItem[5]
                    });
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("AddProject.Init() Exception：", exp);
            }
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AddProjectBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Num is the row count before the add. With three rows, the new row gets "3".
                infos.Add(new AddProjectItem { Num = infos.Count().ToString(), ItemName = "", ChineseName = "", Upperlimit = "", Lowerlimit = "", Unitname = "" });
            }
            catch (Exception exp)
            {
                Logger.WriteError("AddProject.AddProjectBtn_Click() Exception：", exp);
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when no row is selected, so nothing is removed in that case.
                if (AdddataRecords.SelectedIndex >= 0)
                {
                    infos.RemoveAt(AdddataRecords.SelectedIndex);

                    // Clearing and resetting ItemsSource makes the grid rebuild all of its rows
                    // from the collection.
                    AdddataRecords.ItemsSource = null;
                    AdddataRecords.ItemsSource = infos;
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("AddProject.Button_Click() Exception：", exp);
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal. For
        /// example, it's becomes it''s. A null value is returned as null.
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
                // Pass one takes each table row and looks for a grid row with the same project
                // name at index 1. A match updates the other four columns, and no match deletes
                // the table row.
                foreach (List<string> listItemn in list)
                {
                    bool isChanged = false;
                    foreach (AddProjectItem item in infos)
                    {
                        // 查到这个项目
                        if (item.ItemName == listItemn[1])
                        {
                            isChanged = true;
                            string sql = string.Format("UPDATE t_Project SET ChineseName='{0}',llimit='{1}',ulimit='{2}',unit='{3}' WHERE ProjectName='{4}'",
                                EscapeSql(item.ChineseName), EscapeSql(item.Lowerlimit), EscapeSql(item.Upperlimit), EscapeSql(item.Unitname), EscapeSql(item.ItemName));
                            m_db.ExecuteNonQuery(sql);
                            // Only the first grid row with a given name updates the table. Later
                            // rows with the same name are ignored in this pass.
                            break;
                        }
                    }
                    // 没有匹配
                    if (!isChanged)
                    {
                        string sql = string.Format("delete from t_Project where ProjectName = '{0}'", EscapeSql(listItemn[1]));
                        m_db.ExecuteNonQuery(sql);
                    }
                }

                // Pass two compares each grid name against the list read before any change. A name
                // absent from that list is inserted. Two grid rows sharing a new name both cause
                // an insert, and a blank new row inserts an empty ProjectName.
                foreach (AddProjectItem item in infos)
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
                        // G2En is always written as '1' for new rows. Num is never stored.
                        string sql = string.Format("insert into t_Project(ProjectName,ChineseName,llimit,ulimit,unit,G2En)values('{0}','{1}','{2}','{3}','{4}','1')",
                            EscapeSql(item.ItemName), EscapeSql(item.ChineseName), EscapeSql(item.Lowerlimit), EscapeSql(item.Upperlimit), EscapeSql(item.Unitname));
                        m_db.ExecuteNonQuery(sql);
                    }

                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("AddProject.Button_Click_1() Exception：", exp);
            }
        }
    }
}
