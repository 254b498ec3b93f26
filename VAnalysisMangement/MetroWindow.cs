using System.Windows;

namespace MediInfoSysUI.Controls
{
    /// <summary>
    /// 主窗口与登录窗口的基类窗口
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
