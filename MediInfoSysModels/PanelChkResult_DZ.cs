/*
 * Holds a panel test result in a second layout with capitalised property names. Its times are kept
 * as strings rather than DateTime, so nothing here parses or validates dates. CheckDateTime,
 * SubmitterTime, Name, MasterName, id and Age raise PropertyChanged on every set; the other
 * properties are plain auto-properties with no notification. panellot and PanelIndex start empty,
 * and IsCheck comes from BaseCheckObj. CopyObject returns a shallow duplicate, or null after
 * logging if cloning fails.
 */
using System;

namespace MediInfoSysModels
{
    /// <summary>
    /// 检 测面板 基础结果
    /// </summary>
    public class PanelChkResult_DZ: BaseCheckObj
    {
        /// <summary>
        /// 面板 批次号
        /// </summary>
        public string panellot { get; set; } = string.Empty;

        /// <summary>
        /// 序号索引 - 批次号
        /// </summary>
        public string PanelIndex { get; set; } = string.Empty;
        /// <summary>
        /// 面板结果 唯一标识 
        /// </summary>
        public string PanelId { get;set; }

        /// <summary>
        /// The time is held as text exactly as assigned: null until set, with any format accepted.
        /// Consumers that parse it must handle null, empty or malformed values.
        /// </summary>
        private string _chkdatetime { get; set; }
        /// <summary>
        /// 测试时间
        /// </summary>
        public string CheckDateTime
        {
            get { return this._chkdatetime; }
            set
            {
                _chkdatetime = value;
                OnPropertyChanged("CheckDateTime");
            }
        }
        /// <summary>
        /// Like CheckDateTime, this is stored as unparsed text and is null until assigned.
        /// </summary>
        private string _submittertime { get; set; }
        /// <summary>
        /// 标本接收时间
        /// </summary>
        public string SubmitterTime
        {
            get { return this._submittertime; }
            set
            {
                _submittertime = value;
                OnPropertyChanged("SubmitterTime");
            }
        }
        /// <summary>
        /// 种属
        /// </summary>
        public string Species { get; set; }
        /// <summary>
        /// 错误码
        /// </summary>
        public string Errcode { get; set; }
        /// <summary>
        /// 描述ID
        /// </summary>
        public string DescID { get; set; }
        /// <summary>
        /// 检测病人姓名
        /// </summary>
        private string _name { get; set; }
        /// <summary>
        /// Notifies as "Name", capitalised, matching this property rather than the lower-case name
        /// used in PanelChkResult.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// 设备检验曾用备用名
        /// </summary>
        private string _mastername { get; set; }
        public string MasterName
        {
            get { return this._mastername; }
            set
            {
               _mastername = value;
                OnPropertyChanged("MasterName");
            }
        }

        /// <summary>
        /// id stays lower case unlike its neighbours, and its notification string matches that
        /// spelling exactly.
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
        /// Age reads 0 until set. Nothing rejects zero or negative values.
        /// </summary>
        private int _age { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        public int Age
        {
            get { return this._age; }
            set
            {
                _age = value;
                OnPropertyChanged("Age");
            }
        }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string VersionSoft { get; set; }
        /// <summary>
        /// 标本类型
        /// </summary>
        public string SampleType { get; set; }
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
        public string MachineId { get; set; }
        /// <summary>
        /// 送检者
        /// </summary>
        public string Submitter { get; set; }
        /// <summary>
        /// 操作者
        /// </summary>
        public string Operator { get; set; }
        /// <summary>
        /// 审核者
        /// </summary>
        public string Reviewer { get; set; }
        /// <summary>
        /// 诊断结论
        /// </summary>
        public string Diagnosis { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 复制对象
        /// </summary>
        public static PanelChkResult_DZ CopyObject(PanelChkResult_DZ panelChkResult)
        {
            // MemberwiseClone copies every instance value, the PropertyChanged subscribers
            // included. Strings are shared but immutable, so setting a property on the copy does
            // not touch the source.
            try
            {
                return panelChkResult.MemberwiseClone() as PanelChkResult_DZ;
            }
            catch(Exception ex)
            {
                LogHelper.Logger.WriteError("PanelChkResult_DZ.CopyObject() Error:", ex);
            }

            // Reached only after a logged failure, such as a null argument, so callers must check
            // for null.
            return null;
        }
    }
}
