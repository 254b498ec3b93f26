/*
 * Holds one panel test result: panel lot and index, times, patient, sample, device versions and
 * staff fields. Only chkdatetime, SpecimenReceivedTime, name, mastername, id and age raise
 * PropertyChanged, each through a private auto-property backing. The other properties are plain
 * auto-properties and raise no notification when set. panellot and panelindex start as empty
 * strings, and the other strings start as null. CopyObject returns a shallow duplicate, or null
 * after logging if cloning fails.
 */
using System;

namespace MediInfoSysModels
{
    /// <summary>
    /// 检测面板 基础类型
    /// </summary>
    public class PanelChkResult : BaseCheckObj
    {
        /// <summary>
        /// 面板结果 唯一标识 
        /// </summary>
        public string panelid { get; set; }

        /// <summary>
        /// 面板 批次号
        /// </summary>
        public string panellot { get;set; } = string.Empty;

        /// <summary>
        /// 序号索引 - 批次号
        /// </summary>
        public string panelindex { get; set; } = string.Empty;

        /// <summary>
        /// Reads as DateTime.MinValue until assigned, as does SpecimenReceivedTime.
        /// </summary>
        private DateTime _chkdatetime { get; set; }
        /// <summary>
        /// 检测时间
        /// </summary>
        public DateTime chkdatetime
        {
            get { return this._chkdatetime; }
            set
            {
                _chkdatetime = value;
                // Fires on every set, even when the time is unchanged.
                OnPropertyChanged("chkdatetime");
            }
        }

        private DateTime _specimenReceivedTime { get; set; }
        /// <summary>
        /// 标本接收时间
        /// </summary>
        public DateTime SpecimenReceivedTime
        {
            get { return this._specimenReceivedTime; }
            set
            {
                _specimenReceivedTime = value;
                OnPropertyChanged("SpecimenReceivedTime");
            }
        }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string versionsoft { get; set; }
        /// <summary>
        /// 错误码
        /// </summary>
        public string errcode { get; set; }
        /// <summary>
        /// 种属
        /// </summary>
        public string species { get; set; }
        /// <summary>
        /// 检测病人姓名
        /// </summary>
        private string _name { get; set; }
        /// <summary>
        /// Notifies as "name" in lower case, matching this property; PanelChkResult_DZ uses Name,
        /// so bindings written for one type do not match the other.
        /// </summary>
        public string name
        {
            get { return this._name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }
        /// <summary>
        /// 设备检验曾用备用名
        /// </summary>
        private string _mastername { get; set; }
        public string mastername
        {
            get { return this._mastername; }
            set
            {
               _mastername = value;
                OnPropertyChanged("mastername");
            }
        }

        /// <summary>
        /// This id is a notifying property, unlike panelid, which is a plain auto-property.
        /// </summary>
        private string _id { get; set; }
        /// <summary>
        /// 检测病人ID
        /// </summary>
        public string id
        {
            get { return this._id; }
            set
            {
                _id = value;
                OnPropertyChanged("id");
            }
        }
        /// <summary>
        /// An int that reads 0 until set. There is no range check, so negative values are stored as
        /// given.
        /// </summary>
        private int _age { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        public int age
        {
            get { return this._age; }
            set
            {
                _age = value;
                OnPropertyChanged("age");
            }
        }
        /// <summary>
        /// 性别
        /// </summary>
        public string sex { get; set; }
        /// <summary>
        /// 标本类型
        /// </summary>
        public string sampletype { get; set; }
        /// <summary>
        /// 判定值
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 硬件1版本
        /// </summary>
        public string hardware1version { get; set; }
        /// <summary>
        /// 硬件2版本
        /// </summary>
        public string hardware2version { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string machineid { get; set; }

        /// <summary>
        /// 送检者
        /// </summary>
        public string OrderingProvider { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string Tester { get; set; }
        /// <summary>
        /// 审核者
        /// </summary>
        public string Checker { get; set; }
        /// <summary>
        /// 诊断结论
        /// </summary>
        public string Diagnosis { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// MemberwiseClone copies every instance value, including IsCheck and the PropertyChanged
        /// subscribers. Strings are shared but immutable, so editing the copy leaves the source
        /// unchanged.
        /// </summary>
        public static PanelChkResult CopyObject(PanelChkResult panelChkResult)
        {
            try
            {
                return panelChkResult.MemberwiseClone() as PanelChkResult;
            }
            catch (Exception ex)
            {
                // Any failure, such as a null argument, is logged here instead of being thrown to
                // the caller.
                LogHelper.Logger.WriteError("PanelChkResult.PanelChkResult() Error:", ex);
            }

            // Reached only when cloning threw, so callers must check the result for null.
            return null;
        }
    }
}
