/*
 * A window for editing per-species reference ranges of test projects, kept in a table chosen by
 * language (t_Project or its _En variant) and filtered by the unit type currently selected.
 * Picking a species calls DataRecordsInit, which fills RecordsList with the rows marked IsSelected
 * = 1; the DataGrid is bound to that list and re-bound after every change. Add and delete work
 * only on RecordsList until SaveData writes the whole list back. Changing the sex or age combo on
 * a row moves the IsSelected flag to the matching variant row, or inserts that row. Closing only
 * hides the window unless Dispose is called first.
 */
using LogHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VAnalysisMangement
{
    /// <summary>
    /// ReferenceRange.xaml 的交互逻辑
    /// </summary>
    public partial class ReferenceRange : Window
    {
        /// <summary>
        /// Shared by every query and update here; each handler builds its SQL text itself and
        /// passes it in.
        /// </summary>
        readonly DBAccess m_db = new DBAccess();
        //用于记录当前的ReferenceLevel1
        ReferenceLevel1 m_CurLevel;
        //数据源记录集
        readonly List<ReferenceLevel1> RecordsList = new List<ReferenceLevel1>();
        /// <summary>
        /// 0 or 1; it is part of every WHERE clause, so switching it shows and saves a separate set
        /// of rows for the same species.
        /// </summary>
        private int UnitType;
        /// <summary>
        /// Static, so SaveData calls from any instance of this window run one at a time.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// While true, Window_Closing turns Close into Hide; only Dispose clears it.
        /// </summary>
        public bool IsCancel = true;

        /// <summary>
        /// 0:中文；   1：英文
        /// </summary>
        public int m_Language;

        /// <summary>
        /// Any exception in the setup is logged and not rethrown, so the window can still open with
        /// some controls left unset.
        /// </summary>
        public ReferenceRange(int Language)
        {
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                InitializeComponent();
                m_Language = Language;

                // Only the first value is read; matching either of the two names below selects
                // unit type 1, and any other value selects 0.
                string UnitTypeName = (m_db.GetSysInfo(13, 1, Language)).FirstOrDefault();
                if (UnitTypeName.Equals("英制单位") || UnitTypeName.Equals("Common"))
                {
                    UnitType = 1;
                }
                else
                {
                    UnitType = 0;
                }
                if (UnitType == 0)
                {
                    RdoInternalUnit.IsChecked = true;
                }
                else
                {
                    RdoEnUnit.IsChecked = true;
                }

                // Must run after UnitType is set, because selecting the first species can reload
                // the grid with the current unit type.
                InitlistboxSpecies();
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.ReferenceRange() Exception：", ex);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; null stays
        /// null and is inserted into the SQL text as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 初始化项目标记
        /// </summary>
        public void DataRecordsInit(string PetType)
        {
            try
            {
                // Only rows flagged IsSelected = 1 are loaded, giving one chosen sex/age variant
                // per project in the grid.
                string RangeCondition = $"species='{EscapeSql(PetType)}' and UnitType = '{UnitType}' and IsSelected = 1 order by ProjectName";
                string TableName = "t_Project";
                if (m_Language == 1)
                    TableName = "t_Project_En";

                // 查询
                List<List<string>> records = m_db.GetListListString("ProjectName,ChineseName,llimit,ulimit,unit,sex,AgeType,llimitLine,ulimitLine", TableName, RangeCondition);
                // Cleared before the loop, so an exception partway through leaves only the rows
                // read so far.
                RecordsList.Clear();
                foreach (var item in records)
                {
                    ReferenceLevel1 referenceLevel = new ReferenceLevel1();
                    // Each row is read with an offset of one: index 0 goes to mNum, and indices 1
                    // to 9 follow the nine requested columns in order, so item[6] is sex and
                    // item[7] is AgeType.
                    referenceLevel.mNum = item[0];
                    referenceLevel.mName = item[1];
                    referenceLevel.mChineseName = item[2];
                    referenceLevel.mLower = item[3];
                    referenceLevel.mUpper = item[4];
                    referenceLevel.mUint = item[5];
                    referenceLevel.Speices = PetType;

                    referenceLevel.mLineLower = item[8];
                    referenceLevel.mLineUpper = item[9];
                    if (m_Language == 1)
                    {
                        // Stored sex codes: "0" becomes Male, "1" Female and "2" Neuter; any other
                        // code is shown as Male.
                        if (item[6] == "0")
                            referenceLevel.mSex = "Male";
                        else if (item[6] == "1")
                            referenceLevel.mSex = "Female";
                        else if (item[6] == "2")
                            referenceLevel.mSex = "Neuter";
                        else
                            referenceLevel.mSex = "Male";

                        // Only "0" is shown as a juvenile age type; every other code, empty
                        // included, is shown as Adult.
                        if (item[7] == "0")
                            referenceLevel.mAgeType = "Children";
                        else
                            referenceLevel.mAgeType = "Adult";
                    }
                    else
                    {
                        if (item[6] == "0")
                            referenceLevel.mSex = "雄性";
                        else if (item[6] == "1")
                            referenceLevel.mSex = "雌性";
                        else if (item[6] == "2")
                            referenceLevel.mSex = "中性";
                        else
                            referenceLevel.mSex = "雄性";

                        if (item[7] == "0")
                            referenceLevel.mAgeType = "幼年";
                        else
                            referenceLevel.mAgeType = "成年";
                    }

                    RecordsList.Add(referenceLevel);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.DataRecordsInit() Exception：", ex);
            }
        }

        private void NType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty((string)listboxSpecies.SelectedItem))
                {
                    DataRecordsInit((string)listboxSpecies.SelectedItem);
                    // List<T> raises no change notifications, so the grid is cleared and then
                    // given the list again to make it re-read the rows.
                    dataRecords.ItemsSource = null;
                    dataRecords.ItemsSource = RecordsList;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.NType_SelectionChanged() Exception：", ex);
            }
        }

        private void DataRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_CurLevel = dataRecords.SelectedItem as ReferenceLevel1;
        }

        /// <summary>
        /// 添加参考值
        /// </summary>
        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new row exists only in memory until SaveData; its number is the count plus
                // one, e.g. 6 when five rows exist. Its empty sex and age are saved as codes '2'
                // and '0'.
                RecordsList.Add(new ReferenceLevel1() { mNum = (RecordsList.Count() + 1).ToString(), mName = "", mChineseName = "", mLower = "", mUpper = "", mUint = "", UnitType = "", mSex = "", mAgeType = "", Speices = "", mLineLower = "", mLineUpper = "" });
                dataRecords.ItemsSource = null;
                dataRecords.ItemsSource = RecordsList;
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.AddBtn_Click() Exception：", ex);
            }
        }

        /// <summary>
        /// 删除当前的参考值
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataRecords.SelectedIndex >= 0)
                {
                    // Removes only from the in-memory list; the database row stays until SaveData
                    // rewrites the set.
                    RecordsList.RemoveAt(dataRecords.SelectedIndex);

                    dataRecords.ItemsSource = null;
                    dataRecords.ItemsSource = RecordsList;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.DeleteBtn_Click() Exception：", ex);
            }
        }

        /// <summary>
        /// 保存当前修改的参考值数据库
        /// </summary>
        public void SaveData()
        {
            try
            {
                // An empty list skips the whole save, database included, so removing every row and
                // saving changes nothing.
                lock (lockObj)
                {
                    if (RecordsList.Count > 0)
                    {
                        string TableName = "t_Project";
                        if (m_Language == 1)
                            TableName = "t_Project_En";
                        // Removes duplicate rows for this species and unit type: within each
                        // ProjectName/AgeType/sex/UnitType group only the row with the highest
                        // rowid is kept.
                        string delstr = "delete from " + TableName + " where rowid not in (select max(rowid) from " + TableName + " where species='" + EscapeSql(RecordsList[0].Speices) + "' and UnitType = '" + UnitType + "' group by ProjectName,AgeType,sex,UnitType) and species='" + EscapeSql(RecordsList[0].Speices) + "' and UnitType = '" + UnitType + "'";
                        m_db.ExecuteNonQuery(delstr);

                        string speciesType = string.Empty;
                        // The species written into each row comes from the list box selection,
                        // while the delete and selection filters use the first record's Speices.
                        if (!string.IsNullOrEmpty((string)listboxSpecies.SelectedItem))
                        {
                            speciesType = (string)listboxSpecies.SelectedItem;
                        }

                        List<string> addList = new List<string>();
                        foreach (var item in RecordsList)
                        {
                            string addstr = "";
                            addstr += "'" + EscapeSql(item.mName) + "',"; // Project
                            addstr += "'" + EscapeSql(item.mChineseName) + "',"; // 显示为  中文名 
                            addstr += "'" + EscapeSql(item.mLower) + "',"; //下限
                            addstr += "'" + EscapeSql(item.mUpper) + "',"; // 上限值
                            addstr += "'" + EscapeSql(item.mUint) + "',"; // 单位
                            // Converts the shown sex back to its code: Male/雄性 to '0', Female/雌性
                            // to '1', anything else to '2'. An unknown code that loaded as Male
                            // therefore saves as '0'.
                            if (item.mSex.ToUpper().Equals("MALE") || item.mSex.ToUpper().Equals("雄性"))
                            {
                                addstr += "'0',"; //添加性别
                            }
                            else if (item.mSex.ToUpper().Equals("FEMALE") || item.mSex.ToUpper().Equals("雌性"))
                            {
                                addstr += "'1',"; //添加性别
                            }
                            else
                            {
                                addstr += "'2',"; //添加性别
                            }
                            // Adult/成年 saves as '1' and anything else as '0', the reverse of the
                            // mapping in DataRecordsInit.
                            if (item.mAgeType.ToUpper().Equals("ADULT") || item.mAgeType.ToUpper().Equals("成年"))
                            {
                                addstr += "'1',"; //添加年龄类型 
                            }
                            else
                            {
                                addstr += "'0',"; //添加年龄类型 
                            }

                            addstr += "'" + UnitType + "',";//添加单位类型
                            addstr += "'" + EscapeSql(speciesType) + "',";//添加物种类型
                            addstr += "'" + EscapeSql(item.mLineLower) + "',"; //下限
                            addstr += "'" + EscapeSql(item.mLineUpper) + "',"; // 上限值
                            // The IsSelected value is the final field and is left unquoted; every
                            // saved row is marked as the selected variant.
                            addstr += "1";

                            addList.Add(addstr);
                        }
                        // The same species, unit type and IsSelected filter used for loading is
                        // passed along with the rows.
                        string selStr = $"species='{EscapeSql(RecordsList[0].Speices)}' and UnitType = '{UnitType}' and IsSelected =1";
                        m_db.SetListListString(addList, "ProjectName,ChineseName,llimit,ulimit,unit,Sex,AgeType,UnitType,species,llimitLine,ulimitLine,IsSelected", TableName, selStr);

                        string show = (string)TryFindResource("DicSaveSucess");
                        UMessageBox.Show((string)FindResource("Tip"), show, MessageBoxButton.OK);

                        // Reloads from the database so the grid shows the stored rows, with their
                        // database numbering, rather than the edited list.
                        if (!string.IsNullOrEmpty((string)listboxSpecies.SelectedItem))
                        {
                            DataRecordsInit((string)listboxSpecies.SelectedItem);
                            dataRecords.ItemsSource = null;
                            dataRecords.ItemsSource = RecordsList;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.SaveData() Exception：", ex);
            }
        }

        /// <summary>
        /// 保存当前修改的参考值数据库
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (listboxSpecies.SelectedIndex >= 0)
                {
                    DataRecordsInit((string)listboxSpecies.SelectedItem);
                    dataRecords.ItemsSource = null;
                    dataRecords.ItemsSource = RecordsList;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.ResetBtn_Click() Exception：", ex);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnUnitSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The radio button's Tag must parse as an integer; "1" selects unit type 1 and any
                // other number selects 0, while a missing or non-numeric Tag throws and is logged.
                if (int.Parse(((e.Source as RadioButton).Tag) as string) == 1)
                {
                    UnitType = 1;
                }
                else
                {
                    UnitType = 0;
                }
                // Writes the choice to the system settings as well, so the next window opens with
                // the same unit type.
                m_db.ChangeSysUnit(UnitType, m_Language);
                if (listboxSpecies.SelectedIndex >= 0)
                {
                    DataRecordsInit((string)listboxSpecies.SelectedItem);
                    dataRecords.ItemsSource = null;
                    dataRecords.ItemsSource = RecordsList;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.BtnUnitSelect_Click() Exception：", ex);
            }
        }

        /// <summary>
        /// Only records the edited row; the edited values stay in RecordsList until SaveData.
        /// </summary>
        private void DataRecords_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            m_CurLevel = dataRecords.SelectedItem as ReferenceLevel1;
        }

        /// <summary>
        /// Clears IsCancel first so that the Close call really closes the window instead of hiding
        /// it.
        /// </summary>
        public void Dispose()
        {
            IsCancel = false;
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Hides and cancels the close, so the same instance and its data can be shown again.
            if (IsCancel)
            {
                this.Hide();
                e.Cancel = IsCancel;
            }
        }

        private void itemDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected, m_CurLevel is null and building the message throws; the
                // catch logs it and nothing is deleted.
                m_CurLevel = dataRecords.SelectedItem as ReferenceLevel1;
                string delsurtitle = (string)TryFindResource("Tip");
                string delsurmess = (string)TryFindResource("DicDelSpeices");
                string dicItem = (string)TryFindResource("DicItem");
                string delmeg = delsurmess + m_CurLevel.Speices + dicItem + ":" + m_CurLevel.mName + "?";
                if (UMessageBox.Show(delsurtitle, delmeg, MessageBoxButton.OKCancel) != true)
                {
                    return;
                }
                // Deletes from the database directly, by species and project name, without going
                // through RecordsList.
                m_db.DelProjectItem_DZ(m_CurLevel.Speices, m_CurLevel.mName, m_Language == 1 ? "t_Project_En" : "t_Project");
                // Jumps to the first species before the reload, so after a delete the grid shows
                // that species rather than the one being edited.
                listboxSpecies.SelectedIndex = 0;//触发刷新
                if (!string.IsNullOrEmpty((string)listboxSpecies.SelectedItem))
                {
                    DataRecordsInit((string)listboxSpecies.SelectedItem);
                    dataRecords.ItemsSource = null;
                    dataRecords.ItemsSource = RecordsList;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.itemDel_Click() Exception：", ex);
            }
        }


        List<string> Elements;
        private void InitlistboxSpecies()
        {
            try
            {
                List<string> lis = null;
                if (m_Language == 1)
                {
                    // The Chinese-name column is shown only for language 0.
                    ChineseName.Visibility = Visibility.Collapsed;
                    lis = m_db.GetListString("pettypename_En", "t_pettype");
                }
                else
                {
                    ChineseName.Visibility = Visibility.Visible;
                    lis = m_db.GetListString("pettypename", "t_pettype");
                }
                listboxSpecies.ItemsSource = null;
                listboxSpecies.ItemsSource = lis;
                // Selecting the first species raises the list box selection change whenever the
                // list has items.
                listboxSpecies.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.InitlistboxSpecies() Exception：", ex);
            }
        }

        private void AddSpecail_Click(object sender, RoutedEventArgs e)
        {
            // Opens the species dialog in mode 0 and, after it closes, reloads the species list so
            // additions appear; this also resets the selection to the first species.
            PetType petType = new PetType(m_Language, 0);
            petType.ShowDialog();
            InitlistboxSpecies();
        }

        private void DelSpecail_Click(object sender, RoutedEventArgs e)
        {
            // The same dialog in mode 1; the list is reloaded after it closes, so removed species
            // disappear.
            PetType petType = new PetType(m_Language, 1);
            petType.ShowDialog();
            InitlistboxSpecies();
        }
        /// <summary>
        /// 参考值性别、年龄类型选择
        /// </summary>
        private void Sex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string TableName = "t_Project";
                if (m_Language == 1)
                    TableName = "t_Project_En";

                string Sex = string.Empty;
                string AgeType = string.Empty;

                ComboBox cbSender = (ComboBox)sender;
                string speciesType = string.Empty;
                if (!string.IsNullOrEmpty((string)listboxSpecies.SelectedItem))
                {
                    speciesType = (string)listboxSpecies.SelectedItem;
                }

                if (dataRecords.SelectedIndex >= 0)
                {
                    ReferenceLevel1 referenceLevel = (ReferenceLevel1)dataRecords.SelectedItem;
                    // The combo that raised the event supplies its own value through
                    // SelectedIndex, used directly as the stored code, so the combo's item order
                    // must match the codes 0/1/2 for sex and 0/1 for age. The other value comes
                    // from the row's current text.
                    if (cbSender.Name.Equals("SexName"))
                    {
                        Sex = cbSender.SelectedIndex.ToString();
                    }
                    else
                    {
                        if (referenceLevel.mSex.ToUpper().Equals("MALE") || referenceLevel.mSex.ToUpper().Equals("雄性"))
                        {
                            Sex = "0";
                        }
                        else if (referenceLevel.mSex.ToUpper().Equals("FEMALE") || referenceLevel.mSex.ToUpper().Equals("雌性"))
                        {
                            Sex = "1";
                        }
                        else
                        {
                            Sex = "2";
                        }
                    }

                    if (cbSender.Name.Equals("AgeTypeName"))
                    {
                        AgeType = cbSender.SelectedIndex.ToString();
                    }
                    else
                    {
                        // Example: a row shown as 成年 with its sex combo changed to index 1 gives
                        // Sex "1", AgeType "1".
                        if (referenceLevel.mAgeType.ToUpper().Equals("ADULT") || referenceLevel.mAgeType.ToUpper().Equals("成年"))
                        {
                            AgeType = "1";
                        }
                        else
                        {
                            AgeType = "0";
                        }
                    }
                    //清除上路选择的
                    string updateStr = string.Format($"UPDATE {TableName} SET IsSelected = 0  WHERE ProjectName='{EscapeSql(referenceLevel.mName)}' and UnitType = '{UnitType}' and species = '{EscapeSql(speciesType)}'");
                    m_db.ExecuteNonQuery(updateStr);
                    //查询当前记录是否存在
                    int res = m_db.DZ_GetRowNum(TableName, referenceLevel.mName, Sex, AgeType, speciesType, UnitType.ToString());
                    if (res == 1)
                    {
                        //说明当前记录存在，直接执行
                        updateStr = string.Format($"UPDATE {TableName} SET IsSelected = 1  WHERE ProjectName='{EscapeSql(referenceLevel.mName)}' and sex='{Sex}' and AgeType='{AgeType}' and UnitType = '{UnitType}' and species = '{EscapeSql(speciesType)}'");
                        m_db.ExecuteNonQuery(updateStr);
                    }
                    else if (res == 0)
                    {
                        //说明当前记录不存在，新建一条
                        updateStr = $"INSERT into {TableName}(ProjectName, ChineseName, llimit, ulimit, unit,  AgeType, Sex,species, UnitType,llimitLine, ulimitLine, IsSelected) Values('{EscapeSql(referenceLevel.mName)}','{EscapeSql(referenceLevel.mChineseName)}','{EscapeSql(referenceLevel.mLower)}','{EscapeSql(referenceLevel.mUpper)}','{EscapeSql(referenceLevel.mUint)}','{AgeType}','{Sex}','{EscapeSql(speciesType)}','{UnitType}','{EscapeSql(referenceLevel.mLineLower)}','{EscapeSql(referenceLevel.mLineUpper)}','1')";
                        m_db.ExecuteNonQuery(updateStr);
                    }

                    if (!string.IsNullOrEmpty((string)listboxSpecies.SelectedItem))
                    {
                        DataRecordsInit((string)listboxSpecies.SelectedItem);
                        dataRecords.ItemsSource = null;
                        dataRecords.ItemsSource = RecordsList;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.Sex_SelectionChanged() Exception：", ex);
            }
        }

        private void dataRecords_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                ReferenceLevel1 refelve = dataRecords.SelectedItem as ReferenceLevel1;
                if (refelve == null)
                {
                    return;
                }
                // Opens the project dialog modally for the selected species and project; the grid
                // is not reloaded afterwards.
                ProjectAdd projectAdd = new ProjectAdd(m_Language, (string)listboxSpecies.SelectedItem, refelve.mName);
                projectAdd.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.WriteError($"ReferenceRange.dataRecords_MouseRightButtonDown() Exception：", ex);
            }
        }
    }
}
