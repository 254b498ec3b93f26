/*
 * A bindable system entry with a type, an item name and a project description, each raising
 * PropertyChanged on every set through NotifyPropertyObject.
 */
namespace MediInfoSysModels
{
    public class SysInformation : NotifyPropertyObject
    {
        /// <summary>
        /// A plain auto-property, so changing Id raises no notification.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Real private fields back these properties, unlike the auto-property backing used in the
        /// result models.
        /// </summary>
        private string _sysType;
        public string SysType
        {
            get { return _sysType; }
            set
            {
                _sysType = value;
                OnPropertyChanged("SysType");
            }
        }

        private string _sysItemName;
        public string SysItemName
        {
            get { return _sysItemName; }
            set
            {
                _sysItemName = value;
                OnPropertyChanged("SysItemName");
            }
        }

        private string _sysProjectDesc;
        public string SysProjectDesc
        {
            get { return _sysProjectDesc; }
            set
            {
                _sysProjectDesc = value;
                OnPropertyChanged("SysProjectDesc");
            }
        }
    }
}
