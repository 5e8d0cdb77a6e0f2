// Stand-ins for the POS console's user dialogs (Regent.PosOne.PosConfirmUserDiscount, FormLock, FormModifyPwd);
// not the real console. Users and passwords are those of the server's Users table.
using System;
using System.Data;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    /// <summary>A supervisor confirms with user number and password; UserNo is the confirmed user.</summary>
    public class PosConfirmUserDiscount : FormDialogRegent
    {
        public TextBox txtUserNo, txtPassword;
        public Button btnOK, btnCancel;

        public PosConfirmUserDiscount()
        {
            Setup(this, "授权确认", 3, "");
            txtUserNo = AddBox(this, "用户编号", 0);
            txtPassword = AddBox(this, "密码", 1, true);
            btnOK = AddButton(this, "确定", 0, 2, (s, e) => Confirm());
            btnCancel = AddButton(this, "取消", 1, 2, (s, e) => DialogResult = DialogResult.Cancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>The user number: set to prefill the box; after OK, the user as stored on the server.</summary>
        public string UserNo
        {
            get { return txtUserNo.Text.Trim(); }
            set { txtUserNo.Text = value ?? ""; }
        }

        void Confirm()
        {
            if (UserNo == "") { Warn("请输入用户编号"); return; }
            if (!ServerStore.IsReachable) { Warn("无法连接服务器"); return; }
            DataRow user = User(UserNo);
            if (!PasswordMatches(user, txtPassword.Text)) { Warn("用户编号或密码错误"); return; }
            UserNo = Text(user, "UserID");
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>Locks the screen: stays open until the logged-in user's password is typed.</summary>
    public class FormLock : FormDialogRegent
    {
        public TextBox txtPassword;
        public Button btnOK;
        readonly string _userId;
        bool _unlocked;

        public FormLock(string languageId, string userId)
        {
            _userId = userId ?? "";
            Setup(this, "锁屏", 3, languageId);
            ControlBox = false;
            AddLabel(this, GetCaption("用户") + "：" + _userId, 0, 330);
            txtPassword = AddBox(this, "密码", 1, true);
            btnOK = AddButton(this, "解锁", 0, 2, (s, e) => Unlock());
            AcceptButton = btnOK;
        }

        void Unlock()
        {
            if (!ServerStore.IsReachable) { Warn("无法连接服务器，无法验证密码"); return; }
            if (!PasswordMatches(User(_userId), txtPassword.Text)) { Warn("密码错误"); txtPassword.Text = ""; return; }
            _unlocked = true;
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_unlocked && e.CloseReason != CloseReason.ApplicationExitCall && e.CloseReason != CloseReason.WindowsShutDown)
                e.Cancel = true;
            base.OnFormClosing(e);
        }
    }

    /// <summary>Changes the logged-in user's password in the server's Users table.</summary>
    public class FormModifyPwd : FormDialogRegent
    {
        public TextBox txtOldPwd, txtNewPwd, txtConfirmPwd;
        public Button btnOK, btnCancel;
        readonly string _userId;

        public FormModifyPwd(string languageId, string userId)
        {
            _userId = userId ?? "";
            Setup(this, "修改密码", 4, languageId);
            txtOldPwd = AddBox(this, "原密码", 0, true);
            txtNewPwd = AddBox(this, "新密码", 1, true);
            txtConfirmPwd = AddBox(this, "确认新密码", 2, true);
            btnOK = AddButton(this, "确定", 0, 3, (s, e) => Confirm());
            btnCancel = AddButton(this, "取消", 1, 3, (s, e) => DialogResult = DialogResult.Cancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        void Confirm()
        {
            if (!ServerStore.IsReachable) { Warn("无法连接服务器"); return; }
            DataRow user = User(_userId);
            if (user == null) { Warn("用户不存在：" + _userId); return; }
            if (!PasswordMatches(user, txtOldPwd.Text)) { Warn("原密码错误"); return; }
            if (txtNewPwd.Text == "") { Warn("新密码不能为空"); return; }
            if (txtNewPwd.Text != txtConfirmPwd.Text) { Warn("两次输入的新密码不一致"); return; }
            user["Password"] = txtNewPwd.Text;
            ServerStore.Save("Users");
            DialogResult = DialogResult.OK;
        }
    }
}
