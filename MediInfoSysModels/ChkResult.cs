/*
 * Holds one detailed test record with patient identity, ward, sample, staff and conclusion fields,
 * for binding to a view. Every property except id keeps its value in a private auto-property. Its
 * public setter writes that value and then raises PropertyChanged with its own name through
 * NotifyPropertyObject. IsCheck comes from BaseCheckObj. CopyObject makes a shallow duplicate, so
 * a record can be edited apart from its source.
 */
using System;

namespace MediInfoSysModels
{
    /// <summary>
    /// 检测JS详细结果类
    /// 隶属检测JS结果类
    /// </summary>
    public class ChkResult : BaseCheckObj
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// The backing store is a private auto-property, not a field. Only the public setter
        /// notifies, so code inside the class that assigns the backing member directly raises no
        /// change. Like every DateTime here, it reads as DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _resultchkdatetime { get; set; }
        /// <summary>
        /// 检测时间
        /// </summary>
        public DateTime ResultChkDateTime
        {
            get { return this._resultchkdatetime; }
            set
            {
                _resultchkdatetime = value;
                // Fires on every assignment, even when the new value equals the old one, so bound
                // views refresh each time.
                OnPropertyChanged("ResultChkDateTime");
            }
        }

        private string _resultsickbay { get; set; }
        /// <summary>
        /// 病室号(ResultsickBay)，反比
        /// </summary>
        public string ResultsickBay
        {
            get { return this._resultsickbay; }
            set
            {
                _resultsickbay = value;
                // This string must stay identical to the property name, including the lower-case s
                // in ResultsickBay, or views bound to it will not refresh.
                OnPropertyChanged("ResultsickBay");
            }
        }

        /// <summary>
        /// Held as text, so any leading zeros are kept, and no numeric or format check is applied.
        /// </summary>
        private string _resultcardnumber { get; set; }
        /// <summary>
        /// 住院号(ResultCardNumber), 反比
        /// </summary>
        public string ResultCardNumber
        {
            get { return this._resultcardnumber; }
            set
            {
                _resultcardnumber = value;
                OnPropertyChanged("ResultCardNumber");
            }
        }
        private string _resultname { get; set; }
        /// <summary>
        /// 姓名(ResultName) 
        /// </summary>
        public string ResultName
        {
            get { return this._resultname; }
            set
            {
                _resultname = value;
                OnPropertyChanged("ResultName");
            }
        }
        private string _resultidcard { get; set; }
        /// <summary>
        /// 身份证号(ResultIDCard)
        /// </summary>
        public string ResultIDCard
        {
            get { return this._resultidcard; }
            set
            {
                _resultidcard = value;
                OnPropertyChanged("ResultIDCard");
            }
        }
        private string _resultsex { get; set; }
        /// <summary>
        /// 性别(ResultSex)
        /// </summary>
        public string ResultSex
        {
            get { return this._resultsex; }
            set
            {
                _resultsex = value;
                OnPropertyChanged("ResultSex");
            }
        }
        /// <summary>
        /// The age is a string, so no range is enforced. Any text, including empty or null, is
        /// stored as given.
        /// </summary>
        private string _resultyear { get; set; }

        /// <summary>
        /// 年龄(ResultYear)
        /// </summary>
        public string ResultYear
        {
            get { return this._resultyear; }
            set
            {
                _resultyear = value;
                OnPropertyChanged("ResultYear");
            }
        }
        private string _resultoffice { get; set; }
        /// <summary>
        /// 科室(ResultOffice)，反比
        /// </summary>
        public string ResultOffice
        {
            get { return this._resultoffice; }
            set
            {
                _resultoffice = value;
                OnPropertyChanged("ResultOffice");
            }
        }
        private string _resultbednumber { get; set; }
        /// <summary>
        /// 床号(ResultBedNumber)，反比
        /// </summary>
        public string ResultBedNumber
        {
            get { return this._resultbednumber; }
            set
            {
                _resultbednumber = value;
                OnPropertyChanged("ResultBedNumber");
            }
        }
        private string _resultsampletype { get; set; }
        /// <summary>
        /// 标本类型(ResultSampleType)
        /// </summary>
        public string ResultSampleType
        {
            get { return this._resultsampletype; }
            set
            {
                _resultsampletype = value;
                OnPropertyChanged("ResultSampleType");
            }
        }
        private string _resultsubmitter { get; set; }
        /// <summary>
        /// 送检者(ResultSubmitter)
        /// </summary>
        public string ResultSubmitter
        {
            get { return this._resultsubmitter; }
            set
            {
                _resultsubmitter = value;
                OnPropertyChanged("ResultSubmitter");
            }
        }
        private DateTime _resultdatetime { get; set; }
        /// <summary>
        /// 下单时间(ResultDateTime) 暂无！
        /// </summary>
        public DateTime ResultDateTime
        {
            get { return this._resultdatetime; }
            set
            {
                _resultdatetime = value;
                OnPropertyChanged("ResultDateTime");
            }
        }
        /// <summary>
        /// The backing name _resultspector differs from the public name SesultInspector; only the
        /// public name matters to bindings.
        /// </summary>
        private string _resultspector { get; set; }
        /// <summary>
        /// 操作者(检验者) SesultInspector
        /// </summary>
        public string SesultInspector
        {
            get { return this._resultspector; }
            set
            {
                _resultspector = value;
                // The raised name matches the public property SesultInspector exactly, so renaming
                // the property means changing this string too.
                OnPropertyChanged("SesultInspector");
            }
        }
        private string _resultreviewer { get; set; }
        /// <summary>
        /// 核验者 ResultReviewer
        /// </summary>
        public string ResultReviewer
        {
            get { return this._resultreviewer; }
            set
            {
                _resultreviewer = value;
                OnPropertyChanged("ResultReviewer");
            }
        }
        /// <summary>
        /// Null until assigned, as are all string properties of this class.
        /// </summary>
        private string _resultclinical { get; set; }
        /// <summary>
        /// 临床意义(结论) 暂无！
        /// </summary>
        public string ResultClinical
        {
            get { return this._resultclinical; }
            set
            {
                _resultclinical = value;
                OnPropertyChanged("ResultClinical");
            }
        }
        private string _resultclinicalremark { get; set; }
        /// <summary>
        /// 备注 暂无！
        /// </summary>
        public string ResultClinicalRemark
        {
            get { return this._resultclinicalremark; }
            set
            {
                _resultclinicalremark = value;
                OnPropertyChanged("ResultClinicalRemark");
            }
        }

        /// <summary>
        /// Returns a shallow copy made by MemberwiseClone, which duplicates every instance value,
        /// IsCheck and id included. Strings are shared but immutable, so setting a property on the
        /// copy leaves the source unchanged. The event's delegate field is copied too, so the copy
        /// starts with the source's PropertyChanged subscribers. There is no catch here, so a null
        /// argument throws NullReferenceException to the caller.
        /// </summary>
        public static ChkResult CopyObject(ChkResult chkResult)
        {
            // The as cast cannot yield null here, because MemberwiseClone keeps the runtime type,
            // which is ChkResult or a subclass.
            return chkResult.MemberwiseClone() as ChkResult;
        }
    }
}
