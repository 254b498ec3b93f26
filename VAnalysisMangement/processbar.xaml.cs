/*
 * A window whose code-behind only loads its XAML layout.
 */
using System.Windows;

namespace VAnalysisMangement
{
    /// <summary>
    /// processbar.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessBar : Window
    {
        public ProcessBar()
        {
            InitializeComponent();
        }
    }
}
