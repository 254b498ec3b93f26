/*
 * Holds one editable row of the ProjectRange grid. Init fills nine of its fields from t_Project,
 * but the save handler writes back only the name, Chinese name, limits and unit.
 */
namespace VAnalysisMangement
{
    public class ProjectItemRange
    {
        #region 属性
        public string Num { get; set; }
        public string ItemName { get; set; }
        public string ChineseName { get; set; }
        public string Lowerlimit { get; set; }
        public string Upperlimit { get; set; }
        public string Unitname { get; set; }
        public string mSexKey { get; set; }
        public string Upperagelimit { get; set; }
        public string Loweragelimit { get; set; }
        public string Unit { get; set; }
        public string EnUnit { get; set; }
        public string Upperlinelimit { get; set; }
        public string Lowerlinelimit { get; set; }
        #endregion
    }
}
