/*
 * Builds a modal WPF prompt in code rather than XAML. The static Show marshals to the UI thread,
 * makes the active window the owner, and records the outcome in a static field that
 * GetLastOkClicked reads back later.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VAnalysisMangement
{
    /// <summary>
    /// 提示框：点确定返回 true，点取消或关闭返回 false，并记住最近一次是否点了确定
    /// </summary>
    public class UMessageBox : Window
    {
        private static bool? s_LastOkClicked = null;

        private UMessageBox(string caption, string message, MessageBoxButton buttons)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 300;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 16) });
            StackPanel btnPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button btnOK = new Button { Content = "OK", Width = 80, IsDefault = true };
            // Setting DialogResult closes the modal window and makes ShowDialog return true. The
            // Cancel button needs no handler, because IsCancel closes a dialog with false.
            btnOK.Click += (s, e) => { DialogResult = true; };
            btnPanel.Children.Add(btnOK);
            // Any value other than OK, such as OKCancel or YesNo, adds the Cancel button; the
            // labels stay OK and Cancel in every case.
            if (buttons != MessageBoxButton.OK)
            {
                Button btnCancel = new Button { Content = "Cancel", Width = 80, IsCancel = true, Margin = new Thickness(8, 0, 0, 0) };
                btnPanel.Children.Add(btnCancel);
            }
            panel.Children.Add(btnPanel);
            Content = panel;
        }

        public static bool? Show(string caption, string message, MessageBoxButton buttons)
        {
            //工作线程调用时转到界面线程显示
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke blocks the calling worker thread until the dialog closes and hands back
                // its result.
                return Application.Current.Dispatcher.Invoke(() => Show(caption, message, buttons));
            }
            UMessageBox box = new UMessageBox(caption, message, buttons);
            Window owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (owner != null)
            {
                box.Owner = owner;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // Closing by Cancel or the title bar gives false or null, and both are stored as
            // false, so after the first Show the field is never null.
            s_LastOkClicked = box.ShowDialog() == true;
            return s_LastOkClicked;
        }

        public static bool? GetLastOkClicked()
        {
            return s_LastOkClicked;
        }
    }
}
