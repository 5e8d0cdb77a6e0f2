/*
 * Builds a one-row toolbar from a fixed table and sets each button's Enabled state through
 * IsAllowed, which combines the user's module right, an offline flag and an upload switch.
 * RefreshButtons applies this to every button when the handle is created and whenever
 * SetControlStatus changes the offline flag. SetUploadButton and GetButtonEnabled re-evaluate only
 * one button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;

namespace Dorvitec.PosQuickSpeakFor
{
    /// <summary>
    /// 语音定购工作区的工具栏：每个按钮以 ButtonName 标识，单击时交给工作区的 ButtonsClick。
    /// 用户没有权限的按钮不可用；离线时需要服务器的按钮(会员卡、上传、下载、会员查询)不可用。
    /// 权限在读取时才取，因为构造时工作区的 MainConsole 还没有设置。
    /// </summary>
    public class PosSpeakForButtonTools : UserControl
    {
        // 按钮名、显示文字、是否需要连接服务器
        private static readonly string[,] ButtonDefines = new string[,]
        {
            { "Cash", "结算(F2)", "0" },
            { "HangList", "挂单(F3)", "0" },
            { "Balance", "日结(F6)", "0" },
            { "Cancel", "取消(F5)", "0" },
            { "Query", "查询", "0" },
            { "VIPCard", "会员卡(F4)", "1" },
            { "Upload", "上传", "1" },
            { "Download", "下载", "1" },
            { "VipInquire", "会员查询", "1" },
            { "OpenReceipt", "预售开票", "0" },
            { "Close", "关闭", "0" },
        };

        private readonly AreaWorkBase _Area;
        private readonly Dictionary<string, ButtonRegent> _Buttons = new Dictionary<string, ButtonRegent>();
        private readonly List<string> _ServerButtons = new List<string>();
        /// <summary>
        /// Read once at construction; after that it changes only through SetControlStatus.
        /// </summary>
        private bool _IsOffline = GenericObject.IsOffline;
        /// <summary>
        /// Cleared by SetUploadButton(false); it affects only the Upload button.
        /// </summary>
        private bool _UploadEnabled = true;

        public PosSpeakForButtonTools(AreaWorkBase area)
        {
            _Area = area;
            this.Name = "PosSpeakForButtonTools";
            this.Height = 40;
            this.Dock = DockStyle.Top;
            FlowLayoutPanel flow = new FlowLayoutPanel();
            flow.Dock = DockStyle.Fill;
            flow.WrapContents = false;
            for (int i = 0; i < ButtonDefines.GetLength(0); i++)
            {
                ButtonRegent button = new ButtonRegent();
                button.ButtonName = ButtonDefines[i, 0];
                button.Name = "btn" + ButtonDefines[i, 0];
                button.Text = ButtonDefines[i, 1];
                button.Size = new System.Drawing.Size(80, 30);
                // Kept out of the tab order so Tab never stops on the toolbar.
                button.TabStop = false;
                button.Click += new EventHandler(Button_Click);
                if (ButtonDefines[i, 2] == "1") _ServerButtons.Add(ButtonDefines[i, 0]);
                // Dictionary.Add throws on a repeated key, so each button name in the table must
                // be unique.
                _Buttons.Add(ButtonDefines[i, 0], button);
                flow.Controls.Add(button);
            }
            this.Controls.Add(flow);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // The cast holds because this handler is attached only to the buttons created in the
            // constructor.
            _Area.ButtonsClick((ButtonRegent)sender, e);
        }

        /// <summary>
        /// 当前用户是否有该按钮的权限（工作区尚未连到主控台时视为没有）。
        /// </summary>
        private bool HasRight(string buttonName)
        {
            return _Area.MainConsole != null && _Area.MainConsole.globalRegent.RightListObject.IsHaveModuleRight(buttonName);
        }

        private bool IsAllowed(string buttonName)
        {
            // Example: the user has the right and the toolbar is offline. Upload is then refused
            // even when _UploadEnabled is true, while HangList is allowed because its table flag
            // is "0".
            if (!HasRight(buttonName)) return false;
            if (_IsOffline && _ServerButtons.Contains(buttonName)) return false;
            if (buttonName == "Upload" && !_UploadEnabled) return false;
            return true;
        }

        /// <summary>
        /// 按当前权限、离线状态刷新全部按钮的可用状态。
        /// </summary>
        private void RefreshButtons()
        {
            foreach (KeyValuePair<string, ButtonRegent> pair in _Buttons)
            {
                pair.Value.Enabled = IsAllowed(pair.Key);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // This is the first point where Enabled is computed; before it every button keeps its
            // default state.
            RefreshButtons();
        }

        /// <summary>
        /// 用户是否有结算(Cash)的权限。
        /// </summary>
        public bool CheckRight
        {
            // Offline status and the upload switch do not affect this result.
            get { return HasRight("Cash"); }
        }

        /// <summary>
        /// 上传进行中时关掉上传按钮，结束后再打开（仍受权限和离线状态限制）。
        /// </summary>
        public void SetUploadButton(bool enabled)
        {
            _UploadEnabled = enabled;
            _Buttons["Upload"].Enabled = IsAllowed("Upload");
        }

        public bool GetButtonEnabled(string buttonName)
        {
            ButtonRegent button;
            // A name not in the table yields false instead of throwing.
            if (!_Buttons.TryGetValue(buttonName, out button)) return false;
            bool allowed = IsAllowed(buttonName);
            // The answer is also written back to the button, so each query brings it in step with
            // current rights and status.
            button.Enabled = allowed;
            return allowed;
        }

        /// <summary>
        /// 工具栏上有该按钮即为可见（本工具栏不隐藏任何按钮）。
        /// </summary>
        public bool GetButtonVisible(string buttonName)
        {
            return _Buttons.ContainsKey(buttonName);
        }

        /// <summary>
        /// 设置网络状态：离线时需要服务器的按钮不可用，其余按钮按权限可用。
        /// </summary>
        public void SetControlStatus(bool isOffline)
        {
            _IsOffline = isOffline;
            RefreshButtons();
        }
    }
}
