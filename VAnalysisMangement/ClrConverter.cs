/*
 * WPF value converter that turns a single-letter code into an ARGB colour string: "L" gives
 * translucent blue, "H" translucent red, and anything else fully transparent. Plimit is a plain
 * holder of lower and upper bounds, a unit string and two line values.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;
using RalviVex;
using LogHelper;

namespace VAnalysisMangement
{
    public class ClrConverter : IValueConverter
    {
        public object Convert(object value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Comparison is case-sensitive; null becomes an empty string and falls through to
                // transparent.
                if (System.Convert.ToString(value) == "L")
                {
                    return "#4F0000FF";
                }
                else if (System.Convert.ToString(value) == "H")
                {
                    return "#4FFF0000";
                }
                return "#00000000";
            }
            catch (Exception ex)
            {
                Logger.WriteError("ClrConverter.Convert() Exception：", ex);
                // Null signals a failed conversion to the binding.
                return null;
            }
        }
        public object ConvertBack(object value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // Any two-way binding through this converter writes an empty string back to the
            // source.
            return "";
        }
    }
    class Plimit
    {
        public double Low;
        public double Up;
        public string sUnit;
        public double Low_Line;
        public double Up_Line;
    }
}
