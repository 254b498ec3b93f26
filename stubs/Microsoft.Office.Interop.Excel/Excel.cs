// 替代品：代替 Microsoft Office Excel 的 COM 互操作程序集。Excel 是宿主程序，本机没有。
// 只有 DBAccess.getProInfoByExcelFile 用到的成员。和没装 Excel 的机器上一样，
// new Application() 抛出异常（调用方记录日志并返回空列表），其余成员因此不会被用到。
using System;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            // This stub always throws NotSupportedException, whereas the real interop class starts
            // Excel through COM and fails with a COMException where Excel is not installed.
            throw new NotSupportedException("Microsoft Excel is not installed on this machine.");
        }

        public Workbooks Workbooks { get; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            throw new NotSupportedException("Microsoft Excel is not installed on this machine.");
        }
    }

    public class Workbook
    {
        public Sheets Sheets { get; }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    public class Sheets
    {
        public int Count { get; }

        public Worksheet this[int index] => throw new IndexOutOfRangeException();
    }

    public class Worksheet
    {
        public Range UsedRange { get; }
    }

    public class Range
    {
        public Range Rows { get; }
        public Range Columns { get; }
        public Range Cells { get; }
        public int Count { get; }
        public object Value2 { get; set; }

        public Range this[int RowIndex, int ColumnIndex] => throw new IndexOutOfRangeException();
    }
}
