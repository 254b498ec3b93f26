/*
 * Adapts a typed action and predicate to WPF's untyped ICommand by casting each command parameter
 * to T before calling either of them.
 */
using System;
using System.Windows.Input;

namespace MediInfoSysCommon
{
    /// <summary>
    /// 绑定用命令，执行 execute；canExecute 为 null 时总可执行
    /// </summary>
    public class ExecuteCommand<T> : ICommand
    {
        private readonly Action<T> m_Execute;
        private readonly Func<T, bool> m_CanExecute;

        public ExecuteCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // CanExecuteChanged is passed through to CommandManager.RequerySuggested, so bound
            // controls re-query CanExecute whenever WPF suggests a requery, and never because this
            // command raised anything itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            m_Execute((T)parameter);
        }
    }
}
