/*
 * Describes the shape of one network result record for the LIS. NetRecord_DZ carries instrument
 * and panel metadata, plus a nested Patientinfo and a VanaTestresults object. VanaTestresults
 * holds one string list per analyte. Every value is a string, so dates, codes and numbers keep
 * whatever text form the record arrived in. No parsing or validation is done in these classes.
 */
using System.Collections.Generic;

namespace VAnalysisMangement
{
    // 患者信息
    public class Patientinfo
    {
        /// <summary>
        /// Age is text with no unit attached. The unit shown to users is chosen separately in
        /// AgeTypeSet.
        /// </summary>
        public string age { get; set; }
        public string id { get; set; }
        public string mastername { get; set; }
        public string petname { get; set; }
        public string sex { get; set; }
        public string species { get; set; }
    }
    // 试剂盘测定结果
    public class VanaTestresults
    {
        /// <summary>
        /// Each analyte property is a list of strings, not a single value. Any property the record
        /// omits stays null, because nothing here initializes it.
        /// </summary>
        public List<string> ALB { get; set; }
        public List<string> ALB_GLOB { get; set; }
        public List<string> ALKP { get; set; }
        public List<string> ALT { get; set; }
        public List<string> AMY { get; set; }
        public List<string> AST { get; set; }
        /// <summary>
        /// Names joined by an underscore pair two analytes under one key, such as AST_ALT or
        /// BUN_CRE. They are read like any other analyte list.
        /// </summary>
        public List<string> AST_ALT { get; set; }
        public List<string> BUN { get; set; }
        public List<string> BUN_CRE { get; set; }
        public List<string> CHOL { get; set; }
        public List<string> CK { get; set; }
        public List<string> CO2 { get; set; }
        public List<string> CRE { get; set; }
        public List<string> Ca { get; set; }
        public List<string> Cl { get; set; }
        public List<string> DBIL { get; set; }
        public List<string> GGT { get; set; }
        public List<string> GLOB { get; set; }
        public List<string> GLU { get; set; }
        public List<string> IBIL { get; set; }
        public List<string> K { get; set; }
        public List<string> LDH { get; set; }
        public List<string> Mg { get; set; }
        public List<string> Na { get; set; }
        public List<string> Na_K { get; set; }
        public List<string> PHOS { get; set; }
        public List<string> TBIL { get; set; }
        public List<string> TP { get; set; }
        public List<string> UA { get; set; }
        public List<string> TRIG { get; set; }
        public List<string> CHE { get; set; }
        public List<string> pH { get; set; }
        public List<string> LPS { get; set; }
        public List<string> NH3 { get; set; }
        public List<string> LAC { get; set; }
        public List<string> FRU { get; set; }
        public List<string> TBA { get; set; }
        /// <summary>
        /// C# identifiers may contain Greek letters, so code that reads this property must spell it
        /// with the same α character.
        /// </summary>
        public List<string> αHBDH { get; set; }
        public List<string> CRP { get; set; }
        public List<string> SAA { get; set; }
        public List<string> AG { get; set; }
        /// <summary>
        /// The property name spells out multiply because the symbol cannot appear in an identifier.
        /// </summary>
        public List<string> Ca_multiply_PHOS { get; set; }
        public List<string> HCO3 { get; set; }
        public List<string> PT { get; set; }
        public List<string> APTT { get; set; }
        public List<string> TT { get; set; }
        public List<string> FIB { get; set; }
    }
    ///////////////////////////////////////////////////////////////////////////////////////////////////////////
    /// 网络结果数据LIS
    ///
    public class NetRecord_DZ
    {
        /// <summary>
        /// The check time is kept as raw text, and no date format is enforced here.
        /// </summary>
        public string chkdatetime { get; set; }
        public string errcode { get; set; }
        public string hardware1version { get; set; }
        public string hardware2version { get; set; }
        public string machineid { get; set; }
        public string panelid { get; set; }
        public string panelindex { get; set; }
        public string panellot { get; set; }
        /// <summary>
        /// This nested object is null unless something assigns it, so check for null before reading
        /// its fields.
        /// </summary>
        public Patientinfo patientinfo { get; set; }
        public string sampletype { get; set; }
        public string softversion { get; set; }
        /// <summary>
        /// This is the analyte results object. Like patientinfo, it defaults to null.
        /// </summary>
        public VanaTestresults testresults { get; set; }
    }
}
