// 替代品：代替 PDF 显示控件 MoonPdfLib.MoonPdfPanel（不重建 PDF 渲染器）。
// about.xaml 用 assembly=MoonPdfLib 引用它，about.xaml.cs 只调用 OpenFile(path)。
// 文件不存在时抛出 FileNotFoundException，否则显示打开的文件路径。
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MoonPdfLib
{
    public class MoonPdfPanel : UserControl
    {
        private readonly TextBlock fileText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap
        };

        public MoonPdfPanel()
        {
            Content = fileText;
        }

        public void OpenFile(string pdfFilename)
        {
            if (!File.Exists(pdfFilename))
            {
                throw new FileNotFoundException("PDF file not found.", pdfFilename);
            }
            // The stub only shows the full path as text, whereas the real panel renders the PDF
            // pages.
            fileText.Text = Path.GetFullPath(pdfFilename);
        }
    }
}
