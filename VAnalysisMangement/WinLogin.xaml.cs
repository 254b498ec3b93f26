/*
 * Builds the login window. It reads a system setting to choose English or Chinese, moves the
 * matching string dictionary to the end of the application's merged resources, and adjusts a few
 * margins for that language. It fills the user list from t_User, preloads the stored password of
 * the first user, and hands name, password and language to a WinLoginViewModel set as the
 * DataContext, which performs the login itself. The handlers keep the password box and the view
 * model in step, and save or delete a user's stored password through DBAccess.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using MediInfoSysDal;
using MediInfoSysModels;
using RalviVex;
using MediInfoSysCommon;
using MediInfoSysUI.Controls;

using LogHelper;
namespace VAnalysisMangement
{
    /// <summary>
    /// WinLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WinLogin : MetroWindow
    {
        DBAccess dbLogin = new DBAccess();
        public static String UseName;
        List<String> UserList = new List<string>();
        List<String> SysInfoList = new List<string>();

        public WinLogin()
        {
            try
            {
                InitializeComponent();

                String requestedCulture = String.Empty;
                SysInfoList = dbLogin.GetSysInfo(11, 1, 0);
                Int32 wLang = 0;

                List<ResourceDictionary> resources = new List<ResourceDictionary>();

                foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
                {
                    resources.Add(item);
                }

                // FirstOrDefault yields null for an empty setting list, and null falls through to
                // the Chinese branch.
                if ("英文".Equals(SysInfoList.FirstOrDefault()))
                {
                    requestedCulture = @"Resources\en-us.xaml";
                    Thickness markginUser = new Thickness(10, 0, 0, 0);
                    UserName.Margin = markginUser;
                    Thickness markginPwd = new Thickness(0, 0, 0, 0);
                    UserPwd.Margin = markginPwd;
                    UserPwd.Width = 90;

                    wLang = (int)SysLanguage.EnglishLanguage;
                }
                else
                {
                    requestedCulture = @"Resources\zh-cn.xaml";
                    Thickness markgin = new Thickness(4, 0, 0, 0);
                    UserName.Margin = markgin;

                    wLang = (int)SysLanguage.ChineseLanguage;
                }

                // Finds the already merged dictionary whose source path matches. Removing and
                // re-adding it places it last, and WPF resolves keys from the last merged
                // dictionary first, so its strings take precedence over the other language's.
                ResourceDictionary oRes = resources.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
                
                Application.Current.Resources.MergedDictionaries.Remove(oRes);
                Application.Current.Resources.MergedDictionaries.Add(oRes);
                
                UserList = dbLogin.GetListString("UserName", "t_User");
                LoginUser.ItemsSource = UserList;
                LoginUser.SelectedIndex = 0;
                WinLoginViewModel wLogin = new WinLoginViewModel();
                wLogin.Lang = wLang;

                // With no users, the view model keeps its empty name and password, and Login will
                // report an empty user name.
                if (UserList.Count > 0)
                {

                    wLogin.UserName = UserList[0];
                    String Username = wLogin.UserName;

                    PwdLogin.Password = dbLogin.GetUserPwd(Username, "t_User");
                    //用户密码
                    wLogin.UserPwd = PwdLogin.Password;

                }
                this.DataContext = wLogin;
            }
            catch (Exception ex)
            {
                Logger.WriteError("WinLogin.WinLogin() Exception：", ex);
            }
        }

        private void LoginUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String Username = (String)LoginUser.SelectedValue;
            // A null or empty selection leaves the password box unchanged.
            if (Username == "" || Username == null)
            {
                return;
            }

            PwdLogin.Password = dbLogin.GetUserPwd(Username, "t_User");
        }

        //输入或切换用户后的密码交给视图模型
        private void PwdLogin_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The type check skips the copy until the constructor has set the view model, and also
            // whenever DataContext holds something else.
            if (DataContext is WinLoginViewModel wLogin)
            {
                wLogin.UserPwd = PwdLogin.Password;
            }
        }

        private void UserCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {

                String Username = (String)LoginUser.SelectedValue;
                if (Username == String.Empty || Username == "")
                {
                    return;
                }

                // Saves the password currently in the box under the combo box text, not under the
                // selected value checked above.
                if (UserCheck.IsChecked == true)
                {
                    dbLogin.UpdateUserPwd(LoginUser.Text, "t_User", PwdLogin.Password);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("WinLogin.UserCheck_Checked() Exception：", ex);
            }
        }

        private void UserDel_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserDel.IsChecked == true)
                {
                    // Deletes the stored password of the user named in the combo box text whenever
                    // this box becomes checked.
                    dbLogin.DelUserPwd(LoginUser.Text);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("WinLogin.UserDel_Checked() Exception：", ex);
            }
        }
    }
}
