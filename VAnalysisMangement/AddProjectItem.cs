/*
 * Holds one editable row of the AddProject grid. Every field is a string, so limits and units keep
 * the text typed into the grid or read from t_Project.
 */
namespace VAnalysisMangement
{
    public class AddProjectItem
    {
        #region 属性
        public string Num { get; set; }
        public string ItemName { get; set; }
        public string ChineseName { get; set; }
        public string Lowerlimit { get; set; }
        public string Upperlimit { get; set; }
        public string Unitname { get; set; }
        public string SexKey { get; set; }

        public string Upperagelimit { get; set; }
        public string Loweragelimit { get; set; }
        #endregion
    }
}
