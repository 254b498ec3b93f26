/*
 * Defines the objects the UI binds to: a report row (CaseInfo) holding hospital, patient and
 * sample fields plus its result lines, a result line (OBXShow), and a progress holder
 * (ProgressShow). Each class raises PropertyChanged only from its selection or progress setter,
 * through a helper method that does nothing when no handler is attached. The plain auto-properties
 * raise no notification, so a bound view does not show later changes to them until it rebinds or
 * refreshes. CaseInfo keeps raw OBXInfo records in obxsinfo alongside the display-ready OBXShow
 * list in obxs.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace VAnalysisMangement
{
    public class CaseInfo : INotifyPropertyChanged
    {
        //医院
        public string hospitalname { get; set; }
        public string hospitaladdress { get; set; }
        public string hospitaltelephone { get; set; }
        public string Ordernum { get; set; }
        public string hospitalnameen { get; set; }
        //病例资料
        public string species { get; set; }
        public string petname { get; set; }
        public string mastername { get; set; }
        public string CaseNum { get; set; }
        /// <summary>
        /// The constructor does not set this field, so it stays null until a caller assigns it,
        /// unlike obxs.
        /// </summary>
        public List<OBXInfo> obxsinfo;
        /// <summary>
        /// This is a public field rather than a property, so WPF binding paths cannot reach it; the
        /// constructor gives it an empty list so callers can Add without a null check.
        /// </summary>
        public List<OBXShow> obxs;
        public string chktime { get; set; }
        public string SpecimenReceivedTime { get; set; }
        public string machineid { get; set; }
        public string sex { get; set; }
        public string swatchtype { get; set; }
        public string OrderingProvider { get; set; }
        public string Tester { get; set; }
        public string Checker { get; set; }
        public string Diagnosis { get; set; }
        public string Remark { get; set; }

        public string Age { get; set; }         // 年
        public string AgeUnit { get; set; }     // 月
        public string Birthday { get; set; }
        public int AgeDays { get; set; }        //时间戳
        public string AgeReport { get; set; }       //时间戳
        /// <summary>
        /// 选择
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so a checkbox
        /// bound to it stays in step when code changes the selection.
        /// </summary>
        public bool chkSelect
        {
            get { return isChecked; }
            set
            {
                this.isChecked = value;
                this.INotifyPropertyChanged("chkSelect");
            }
        }
        public string SampleTraits { get; set; }

        public CaseInfo()
        {
            obxs = new List<OBXShow>();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property name is a plain string, so a mistyped name still raises the event but no
        /// bound control refreshes the intended property.
        /// </summary>
        public void INotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// obx值
    /// </summary>
    public class OBXShow : INotifyPropertyChanged
    {
        /// <summary>
        /// 检测项名称
        /// </summary>
        public string tname { get; set; }
        /// <summary>
        /// 中文名称
        /// </summary>
        public string chinesename { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Tip { get; set; }
        /// <summary>
        /// 检测项的标记信息
        /// </summary>
        public string Flag { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        /// 参考范围
        /// </summary>
        public string srllimit { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string clinical { get; set; }

        /// <summary>
        /// 选择
        /// </summary>
        private bool isChecked = true;
        /// <summary>
        /// Starts as true, so every new result line is selected until the user or code clears it.
        /// </summary>
        public bool choSelect
        {
            get { return isChecked; }
            set
            {
                this.isChecked = value;
                this.INotifyPropertyChanged("choSelect");
            }
        }

        #region  实现INotifyPropertyChanged接口来实时通知View界面更新
        //为属性注册事件 
        public event PropertyChangedEventHandler PropertyChanged;

        //创建事件  
        public void INotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
    /// <summary>
    /// 进度条
    /// </summary>
    public class ProgressShow : INotifyPropertyChanged
    {
        private int _progressvalue;
        /// <summary>
        /// Every assignment notifies, so a progress bar bound to ProgressValue moves as values are
        /// set; no range check is made here, and the value reaches the bound control exactly as
        /// given.
        /// </summary>
        public int ProgressValue
        {
            get { return _progressvalue; }
            set
            {
                _progressvalue = value;
                this.INotifyPropertyChanged("ProgressValue");
            }
        }
        #region  实现INotifyPropertyChanged接口来实时通知View界面更新
        //为属性注册事件 
        public event PropertyChangedEventHandler PropertyChanged;

        //创建事件  
        public void INotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
