/*
 * Editor for the list of values stored for one project description in a given language. The
 * constructor titles the second grid column with that description and loads its values into an
 * observable collection bound to the grid, numbering each row from 1. Add, delete and reset change
 * only that collection; nothing reaches the database until Save writes back the non-empty,
 * distinct values. Spaces are removed from the description on both load and save, so both use the
 * same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using LogHelper;
using VAnalysisMangement.MyWindow;

namespace VAnalysisMangement
{
    /// <summary>
    /// SysInformationWin.xaml 的交互逻辑
    /// </summary>
    public partial class SysInformationWin : Window
    {
        /// <summary>
        /// Bound to dataRecords as ItemsSource. The add and delete handlers keep the row numbers in
        /// n_Num 1-based and contiguous.
        /// </summary>
        private ObservableCollection<AddItem> infos = new ObservableCollection<AddItem>();

        DBAccess m_db = new DBAccess();
        private string FormType;
        public string strProjectDesc = string.Empty;
        public static int nLang = 0;
        public int m_Language;

        public SysInformationWin(string str,int Language)
        {
      
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                InitializeComponent();
                strProjectDesc = str;
                m_Language = Language;
                // The passed description becomes the column title exactly as given, spaces
                // included.
                dataRecords.Columns[1].Header = str;
                dataRecords.ItemsSource = infos;
                InitList(str, m_Language);
            }
            catch (Exception ex)
            {
                Logger.WriteError("SysInformationWin.SysInformationWin() Exception：" ,ex);
            }
        }

        public void InitList(string str, int Language)
        {
            try
            {
                infos.Clear();
                // The collection is cleared first, so a reload replaces rows rather than appending
                // them; three stored values come out as rows 1, 2 and 3.
                List<string> Values = m_db.GetSysInfoFromProjectDesc(str.Replace(" ", ""), Language);
                for (int i = 0; i < Values.Count; i++)
                {
                    infos.Add(new AddItem
                    {
                        n_Num = (i + 1).ToString(),
                        n_Type = Values[i],
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("SysInformationWin.InitList() Exception：" ,ex);
            }

        }
        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int count = infos.Count();
                // Appends a blank row, so with 4 rows the new one is number 5. A row left blank is
                // dropped on save.
                infos.Add(new AddItem()
                {
                    n_Num = (count + 1).ToString(),
                    n_Type = "",
                });
            }
            catch (Exception ex)
            {
                Logger.WriteError("SysInformationWin.AddBtn_Click() Exception：" ,ex);
            }
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection, SelectedIndex is -1 and nothing happens.
                if (dataRecords.SelectedIndex >= 0)
                {
                    infos.RemoveAt(dataRecords.SelectedIndex);

                    for (int i = 0; i < infos.Count(); i++)
                    {
                        // Renumbering after removal keeps the numbers contiguous: deleting row 2
                        // of 4 turns 1, 3, 4 into 1, 2, 3.
                        infos[i].n_Num = (i + 1).ToString();
                    }

                    // AddItem raises no change notifications, so the grid would keep showing the
                    // old numbers; rebinding forces it to redraw from the collection.
                    dataRecords.ItemsSource = null;
                    dataRecords.ItemsSource = infos;

                }

            }
            catch (Exception ex)
            {
                Logger.WriteError("SysInformationWin.DeleteBtn_Click() Exception：" ,ex);
            }
        }
        public class Param
        {
            public String Table;
            public String TableCol;
        }
        public class AddItem
        {
            public string n_Num { get; set; }
            public string n_Type { get; set; }
        }
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> arr = new List<string>();
                foreach (var info in infos)
                {
                    string Val = info.n_Type;
                    // Blank entries and repeats are dropped while first-seen order is kept: rows
                    // A, empty, A, B are saved as A, B.
                    if (Val.Length > 0 && !arr.Exists(x => x == Val))
                    {
                        arr.Add(info.n_Type);
                    }
                }
                m_db.SaveSysInfoItem(arr, strProjectDesc.Replace(" ", ""),m_Language);
            }
            catch (Exception ex)
            {
                Logger.WriteError("SysInformationWin.SaveBtn_Click() Exception：" ,ex);
            }
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reloads from the database, discarding any unsaved edits in the grid.
            InitList(strProjectDesc,m_Language);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
