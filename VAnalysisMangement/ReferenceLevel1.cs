/*
 * Holds one record of string values, such as number, name, Chinese name, bounds, unit, sex and age
 * type, with no logic of its own; Speices is a public field rather than a property.
 */
using System;

namespace VAnalysisMangement
{
    public class ReferenceLevel1
    {
        public string mNum { get; set; }
        public string mName { get; set; }
        public string mChineseName { get; set; }
        public string mLower { get; set; }
        public string mUpper { get; set; }
        public string mUint { get; set; }
        public string UnitType { get; set; }
        public string mSex { get; set; }
        public string mAgeType { get; set; }
        public string mLineLower { get; set; }
        public string mLineUpper { get; set; }
        public String Speices;
    }
}
