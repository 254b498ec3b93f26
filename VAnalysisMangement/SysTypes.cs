/*
 * Holds shared types for report output: enums whose integer values are stored as lookup-table
 * TypeIDs, so renumbering a member changes what it maps to. It also holds the interface that fills
 * a WPF FlowDocument with a report, a window-to-window string delegate, and a pair of strings for
 * a local test record.
 */
using System.Windows.Documents;

namespace VAnalysisMangement
{
    /// <summary>
    /// 报告单结果提示方式，值即 t_RptItemTipsType.TypeID
    /// </summary>
    public enum ResultShowType
    {
        TypeIcon = 0,   //图标
        TypeArrow = 1   //箭头
    }

    /// <summary>
    /// 报告单打印纸张，值即 t_RptPaperType.TypeID
    /// </summary>
    public enum ResultPrintPaperType
    {
        TypeA5_H = 0,   //A5横向
        TypeA5_V = 1,   //A5纵向
        TypeA4 = 2,     //A4（不含临床意义）
        TypeA4_CS = 3   //A4（含临床意义）
    }

    /// <summary>
    /// 报告单临床意义显示方式，值即 t_RptClinicalShowType.TypeID
    /// </summary>
    public enum ResulttClinicalShowType
    {
        /// <summary>
        /// Unlike the other enums, this one starts at 1, so 0 is not a named member.
        /// </summary>
        TypeAll = 1,        //显示全部项目临床意义
        TypeAbnormal = 2    //显示异常项目临床意义
    }

    /// <summary>
    /// 系统语言 0 中文 1 英文
    /// </summary>
    public enum SysLanguage
    {
        ChineseLanguage = 0,
        EnglishLanguage = 1
    }

    /// <summary>
    /// 窗体间数据传递委托
    /// </summary>
    public delegate void PassDataBetweenFormHandler(object sender, string e);

    /// <summary>
    /// 报告单填充
    /// </summary>
    public interface IDocumentRenderer
    {
        void Render(FlowDocument doc, object data, ResultPrintPaperType PageType, ResulttClinicalShowType ClinicalShowType, int Language);
        void RenderSharp(FlowDocument doc, object data, ResultPrintPaperType PageType, ResulttClinicalShowType ClinicalShowType, int Language);
    }

    /// <summary>
    /// 本地检验记录的检验时间与设备ID
    /// </summary>
    public struct Checkresult
    {
        public string strChkTIme;
        public string strDeviceID;
    }
}

namespace VAnalysisMangement.MyWindow
{
}

namespace VAnalysisMangement.Vanimal
{
}

namespace MediInfoSysApp.Models.Results
{
}
