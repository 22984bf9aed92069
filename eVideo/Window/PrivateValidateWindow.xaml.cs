/*
 * Dialog for the private-mode password, with a set-password tab, an unlock tab and a
 * change-password tab. Which tabs show depends on whether private mode is locked and whether
 * MainDb already stores a password. Each button handler checks its input, then calls MainDb to
 * set, validate or delete the password. A successful handler records the outcome in Result and
 * closes the window, and the opener reads Result after the window has closed.
 */
using System.Windows;
using System.Windows.Input;
namespace eVideo.Window
{
    public partial class PrivateValidateWindow
    {
        /// <summary>
        /// Outcome for the opener. It stays None until a successful handler sets it, and the
        /// Closing handler turns any None left at close into Cancel.
        /// </summary>
        internal Dialog Result;
        internal enum Dialog
        {
            /// <summary>未选择菜单</summary>
            None,
            /// <summary>解锁成功</summary>
            Unlock,
            /// <summary>锁定成功</summary>
            Lock,
            /// <summary>取消操作</summary>
            Cancel,
        }
        public PrivateValidateWindow()
        {
            InitializeComponent();

            Result = Dialog.None;
            Result = Dialog.None;
            // Both tabs are hidden first, so the branches below only reveal the ones that apply.
            UISetPassword.Visibility = Visibility.Collapsed;
            UIUnlock.Visibility = Visibility.Collapsed;
            // The locked state wins: only the unlock tab is shown, and it is preselected.
            if (Data.GlobalData.IsPrivateLock)
            {
                UIUnlock.IsSelected = true;
                UIUnlock.Visibility = Visibility.Visible;
            }
            else
            {
                // No stored password yet, so only the set-password tab is offered and the unlock
                // and change tabs stay hidden.
                if (!Server.Db.MainDb.UserIsHasPassword())
                {
                    UISetPassword.IsSelected = true;
                    UISetPassword.Visibility = Visibility.Visible;
                    UIRePassword.Visibility = Visibility.Collapsed;
                    UIUnlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    UIUnlock.Visibility = Visibility.Visible;
                    UIRePassword.Visibility = Visibility.Visible;
                }
            }
            // Closing also runs when handlers call Close(). Those handlers set Result first, so
            // only a close without a successful action, such as the close button, ends as Cancel.
            Closing += (o, e) =>
            {
                if (Result == Dialog.None)
                {
                    Result = Dialog.Cancel;
                }
            };
        }

        #region 页面控件事件
        private void UISetPassButton_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only entries are rejected before the two fields are compared.
            if (string.IsNullOrWhiteSpace(UISetPassTxt1.Password) || string.IsNullOrWhiteSpace(UISetPassTxt2.Password))
            {
                HandyControl.Controls.MessageBox.Warning("输入的密码不能为空或者是空格，请重新设置!", "私密模式");
                return;
            }
            if (UISetPassTxt1.Password == UISetPassTxt2.Password)
            {
                Server.Db.MainDb.SetUserPassword(UISetPassTxt1.Password);
                Data.GlobalData.ShowMainWindowGrowlMessage("密码设置成功，私密模式已锁定！", Data.Enum.Base.MessageboxImageType.Success);
                // A newly set password is reported as Lock, which matches the message telling the
                // user that private mode is now locked.
                Result = Dialog.Lock;
                Close();
            }
            else
            {
                HandyControl.Controls.MessageBox.Warning("输入的密码不一样，请重新设置!", "私密模式");
            }
        }

        private void UIUnLockButton_Click(object sender, RoutedEventArgs e)
        {
            UnLock();
        }
        /// <summary>
        /// Pressing Enter in the unlock box takes the same path as the unlock button.
        /// </summary>
        private void UIUnLockPassTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                UnLock();
        }
        /// <summary>
        /// On a wrong password the window stays open for another try and Result is left unchanged.
        /// </summary>
        private void UnLock()
        {
            if (Server.Db.MainDb.ValidateUserPassword(UIUnLockPassTxt.Password))
            {
                Data.GlobalData.ShowMainWindowGrowlMessage("已解锁私密模式！", Data.Enum.Base.MessageboxImageType.Success);
                Result = Dialog.Unlock;
                Close();
            }
            else
            {
                  HandyControl.Controls.MessageBox.Error("密码错误，请重试!", "私密模式");
            }
        }

        private void UIRePassButton_Click(object sender, RoutedEventArgs e)
        {
            // Both new-password checks run before the old password in UIRePassTxt1 is validated,
            // so blank or mismatched input is caught without querying the database.
            if (string.IsNullOrWhiteSpace(UIRePassTxt2.Password) || string.IsNullOrWhiteSpace(UIRePassTxt3.Password))
            {
                 HandyControl.Controls.MessageBox.Warning("输入的密码不能为空或者是空格，请重新设置!", "私密模式");
                return;
            }
            if (UIRePassTxt2.Password != UIRePassTxt3.Password)
            {
                HandyControl.Controls.MessageBox.Warning("需要设置的两次新密码不一样，请重新设置!", "私密模式");
                return;
            }
            if (Server.Db.MainDb.ValidateUserPassword(UIRePassTxt1.Password))
            {
                Server.Db.MainDb.SetUserPassword(UIRePassTxt2.Password);
                HandyControl.Controls.MessageBox.Info("密码已修改！", "私密模式");
                // The fields are cleared after a change, and the tab control moves to index 1. The
                // window stays open and Result is not changed.
                UIRePassTxt1.Password = "";
                UIRePassTxt2.Password = "";
                UIRePassTxt3.Password = "";
                UITabControl.SelectedIndex = 1;
            }
            else
            {
                HandyControl.Controls.MessageBox.Error("密码错误，请重试!", "私密模式");
            }
        }
        private void UICloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void UIDeletePWButton_Click(object sender, RoutedEventArgs e)
        {
            // Declining the confirmation returns with nothing changed.
            if (HandyControl.Controls.MessageBox.Show("确定要关闭私密模式吗？", "私密模式", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            // Deletion reuses the password typed in the unlock box. It is reported as Unlock, so
            // the opener treats private mode as open.
            if (Server.Db.MainDb.ValidateUserPassword(UIUnLockPassTxt.Password))
            {
                Server.Db.MainDb.DeleteUserPassword();
                Data.GlobalData.ShowMainWindowGrowlMessage("已关闭私密模式！", Data.Enum.Base.MessageboxImageType.Success);
                Result = Dialog.Unlock;
                Close();
            }
            else
            {
                HandyControl.Controls.MessageBox.Error("密码错误，请重试!", "私密模式");
            }
        }
        #endregion
    }
}
