/*
 * Holds the login form's name, password and language, and exposes two commands bound from the
 * view. Login validates the input, asks UserDal for the user and compares passwords, stopping with
 * a localized message box at each failure. On success it behaves like LoginLine: it creates
 * WinMain through SysStaticObject, makes that window the application's main window, and closes the
 * window passed as the command parameter. LoginLine skips all checks and passes "Line" in place of
 * a user name.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MediInfoSysDal;
using MediInfoSysModels;
using RalviVex;
using MediInfoSysCommon;
using LogHelper;

namespace VAnalysisMangement
{
    public class WinLoginViewModel : NotifyPropertyObject
    {
        /// <summary>
        /// The empty defaults keep the empty checks in Login valid even before the view assigns any
        /// values.
        /// </summary>
        public string UserName { get; set; } = "";

        public string UserPwd { get; set; } = "";

        public int Lang { get; set; }

        private UserDal _userDal = new UserDal();

        /// <summary>
        /// A new command object is built on every read; it forwards the command parameter, expected
        /// to be the login window, to Login.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return new ExecuteCommand<object>(
                    delegate(object o) { Login(o); }, null);
            }
        }

        public ICommand LoginLineCommand
        {
            get
            {
                return new ExecuteCommand<object>(
                    delegate(object o) { LoginLine(o); }, null);
            }
        }

        private void LoginLine(object o)
        {
            try
            {
                // The new window is shown and made the application's main window before the login
                // window closes, so an open main window always exists at the moment the login
                // window closes.
                Window window = SysStaticObject.CreateWindow("VAnalysisMangement.WinMain", "Line");

                window.Show();

                Application.Current.MainWindow = window;

                Window wMain = o as Window;
                if (wMain != null)
                {
                    wMain.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("WinLoginViewModel.LoginLine() Error:", ex);
            }
        }

        public void Login(object o)
        {
            try
            {
                if (string.IsNullOrEmpty(UserName))
                {
                    String strError = (String)Application.Current.FindResource("UserNameIsEmpty");
                    UMessageBox.Show((String)Application.Current.FindResource("Tip"), strError,
                        MessageBoxButton.OK);
                    return;
                }

                if (string.IsNullOrEmpty(UserPwd))
                {
                    String strError = (String)Application.Current.FindResource("UserPwdIsEmpty");
                    UMessageBox.Show((String)Application.Current.FindResource("Tip"), strError, MessageBoxButton.OK);
                    return;
                }

                User myUser = new User();
                // IsUserExist fills myUser. Its return code is checked for a lost database
                // connection and for an unknown user before any password comparison.
                int nExist = _userDal.IsUserExist(UserName, ref myUser);
                if (nExist == (int)RetCode.RET_BD_DISCONNECTED)
                {
                    String strCon = (String)Application.Current.FindResource("DBDisconnected");
                    UMessageBox.Show((String)Application.Current.FindResource("Tip"), strCon, MessageBoxButton.OK);
                    return;
                }
                if (nExist == (int)RetCode.RET_USER_NOTEXIST)
                {
                    string strErr = (string)System.Windows.Application.Current.FindResource("UserNOTExist");
                    UMessageBox.Show((string)System.Windows.Application.Current.FindResource("Tip"), strErr,
                        MessageBoxButton.OK);
                    return;
                }

                // Exact, case-sensitive comparison with the stored password string.
                if (UserPwd != myUser.UserPwd)
                {
                    String strError = (String)System.Windows.Application.Current.FindResource("PasswordIsIncorrect");
                    UMessageBox.Show((String)Application.Current.FindResource("Tip"), strError, MessageBoxButton.OK);
                    return;
                }
                Window window = SysStaticObject.CreateWindow("VAnalysisMangement.WinMain", UserName);

                window.Show();

                Application.Current.MainWindow = window;

                // If the parameter is not a Window, the login window stays open alongside WinMain.
                Window wMain = o as Window;
                if (wMain != null)
                {
                    wMain.Close();
                }
            }
            catch (Exception ex)
            {
                // Every exception, including a missing resource key from FindResource, is only
                // logged, so the user sees no message.
                Logger.WriteError("WinLoginViewModel.Login() Error:", ex);
            }
        }

    }
}
