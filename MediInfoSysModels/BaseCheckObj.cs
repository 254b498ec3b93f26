/*
 * Adds a bindable IsCheck flag to derived result types; every set raises a change notification,
 * even when the value is unchanged.
 */
namespace MediInfoSysModels
{
    public class BaseCheckObj: NotifyPropertyObject
    {
        private bool _IsCheck;

        public bool IsCheck
        {
            get { return _IsCheck; }
            set
            {
                _IsCheck = value;
                OnPropertyChanged("IsCheck");
            }
        }

    }
}
