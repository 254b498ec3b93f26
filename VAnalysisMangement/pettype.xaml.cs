/*
 * A dialog that either adds or removes one species name, depending on the Type argument. Type 1
 * hides the add button, and any other value hides the delete button, so only one action is
 * offered. The text box value is trimmed and, if not empty, passed as both arguments to
 * AddSpecial_DZ or DelSpecial_DZ. Either button then sets DialogResult to true and closes the
 * dialog, even when the box was empty. A caller using ShowDialog therefore sees true in both
 * cases.
 */
using System;
using System.Windows;
using LogHelper;

namespace VAnalysisMangement
{
    /// <summary>
    /// pettype.xaml 的交互逻辑
    /// </summary>
    public partial class PetType : Window
    {
        private DBAccess m_db = new DBAccess();
        public int m_Language = 0;
        public PetType(int Language, int Type)
        {
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                InitializeComponent();
                m_Language = Language;
                // Only the value 1 selects delete mode. Every other value, including 0, shows the
                // add button.
                if (1 == Type)
                {
                    AddPetType.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DelPetType.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError("PetType.PetType() Exception：", exp);
            }
        }
        private void BtnAddPetType_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trim runs before the empty check, so a box holding only spaces adds nothing but
                // still reports success.
                if (!string.IsNullOrEmpty(PetTypeBox.Text.Trim()))
                {
                    m_db.AddSpecial_DZ(PetTypeBox.Text.Trim(), PetTypeBox.Text.Trim());
                }
                // Setting DialogResult only works on a window opened with ShowDialog. On a
                // modeless window it throws, the catch logs the error, and the dialog stays open.
                DialogResult = true;
                Close();
            }
            catch (Exception exp)
            {
                Logger.WriteError("PetType.BtnAddPetType_Clicked() Exception：", exp);
            }
        }

        /// <summary>
        /// 删除物种
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDelPetType_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(PetTypeBox.Text.Trim()))
                {
                    // The trimmed name is passed twice, matching the add call, so deletion uses
                    // the same value for both parameters.
                    m_db.DelSpecial_DZ(PetTypeBox.Text.Trim(), PetTypeBox.Text.Trim());
                }
                DialogResult = true;
                Close();
            }
            catch (Exception exp)
            {
                Logger.WriteError("PetType.BtnDelPetType_Clicked() Exception：", exp);
            }
        }
    }
}
