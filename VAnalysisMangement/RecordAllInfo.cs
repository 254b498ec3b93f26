/*
 * Groups one test record into plain field-only holders: message header data, patient data, order
 * and sample data, and one entry per measured item, all gathered by RecordAllInfo. The constructor
 * creates each single-instance part and the item list starts empty, so callers can fill fields
 * directly without null checks, though every string field starts as null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MediInfoSysCommon;

namespace VAnalysisMangement
{
    internal class MSHInfo
    {
        public String company;//厂商
        public String equipment;//设备类型
        public String systime;//系统时间
        public String mnchip_version_3;//软件版本
        public String ORUR01;//型号
        public String controlid;//报告编号
        public String versionid;//文件结构版本
        public String machineid;//SN
        public String resoulttype;//结果格式
        public String charactor;//字符集
    }
    internal class PIDInfo
    {
        public String id;//ID
        public String species;//样本种属
        public String petname;//宠物名
        public String mastername;//主人姓名
        public String birthym;//出生年月
        public String sex;//性别
    }
    internal class OBRInfo
    {
        public String  sampleBarcode;
        public String id;//样本ID
        public String HL7_USI;//条码号
        public String chktime;//检测时间
        public String SpecimenReceivedTime;//Samle got time
        public String swatchtype;//样本类型
        public String PanelErrcode;//是否异常判断为正常
        public String PanelID;
        public String PanelLot;
        public String PanelIndex;
        public String OrderingProvider;//医院名称
        public String Tester;//检测者
        public String Checker;//审核者
        public String Diagnosis;//诊断意见
        public String Remark;//备注
    }
    /// <summary>
    /// Public while its sibling classes are internal, because CaseInfo exposes it through a public
    /// field and C# rejects a public member whose type is less accessible.
    /// </summary>
    public class OBXInfo
    {
        public String vType;//样本检测项目类型
        public String tname;//样本检测项目名称
        public String result;//样本检测项目结果值
        public String unit;//样本检测项目结果值单位
        public String srllimit;//样本检测项目参考范围
        public String tresult;//样本检测项目是否异常
        public String tresultVal;//样本检测项目结果值
        public String datetime;//样本检测项目检测日期时间
        public String llimit;//样本检测项目参考范围下限
        public String ulimit;//样本检测项目参考范围上限
        /// <summary>
        /// Both int fields default to 0 when never set, which cannot be told apart from an explicit
        /// 0.
        /// </summary>
        public int unittype;
        public int orderid;

    }
    internal class RecordAllInfo
    {
        public MSHInfo msh;
        public PIDInfo pid;
        public OBRInfo obr;
        public List<OBXInfo> obxs = new List<OBXInfo>();
        public RecordAllInfo()
        {
            this.msh = new MSHInfo();
            this.pid = new PIDInfo();
            this.obr = new OBRInfo();
        }
    }
}
