/*
 * Base for the bindable models: it raises PropertyChanged with the given name, and logs rather
 * than rethrows any exception a subscriber throws.
 */
using System;
using System.ComponentModel;

namespace MediInfoSysModels
{
    /// <summary>
    /// 基于INotifyPropertyChanged接口的类型
    /// </summary>
    public class NotifyPropertyObject : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性改变信号
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 引发PropertyChanged事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void OnPropertyChanged(string propertyName = null)
        {
            try
            {
                // Nothing is raised when there are no subscribers. A null propertyName, the
                // default, signals that all properties changed.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch(Exception ex)
            {
                // Once a handler throws, later handlers in the list are not called.
                LogHelper.Logger.WriteError("NotifyPropertyObject.OnPropertyChanged() Error:", ex);
            }
        }
    }
}
