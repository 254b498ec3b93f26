/*
 * A bindable login account. UserName, UserPwd and Email each raise PropertyChanged on every set,
 * even when unchanged, while Id is a plain auto-property that raises no notification.
 */
namespace MediInfoSysModels
{
    /// <summary>
    /// 用户类  用于登录系统
    /// </summary>
    public class User : NotifyPropertyObject
    {
        /// <summary>
        /// 唯一标识ID
        /// </summary>
        public int Id { get; set; }

        private string _userName;
        /// <summary>
        /// 标识用户唯一性
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// The password is kept as an ordinary string, exactly as assigned; nothing in this class
        /// transforms or checks it.
        /// </summary>
        private string _userPwd;
        /// <summary>
        /// 用户密码
        /// </summary>
        public string UserPwd
        {
            get { return _userPwd; }
            set
            {
                _userPwd = value;
                OnPropertyChanged("UserPwd");
            }
        }
        /// <summary>
        /// Stored as given with no format check, and null until set.
        /// </summary>
        private string _email;
        /// <summary>
        /// 邮箱地址
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }
    }
}
