// Stand-in for the POS console's goods-picture window (Regent.PosOne.FormGoodsPicture); not the real console.
// Shows a picture file; a relative path is looked for under the server store's folder, then the program's folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;

namespace Regent.PosOne
{
    public class FormGoodsPicture : FormDialogRegent
    {
        public PictureBox picGoods;

        public FormGoodsPicture()
        {
            Text = GetCaption("货品图片");
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(600, 480);
            picGoods = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            Controls.Add(picGoods);
        }

        /// <summary>Loads the picture; false when it can't be found or read (a web address can't: nothing connects).</summary>
        public bool ShowPicture(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Contains("://")) return false;
            string file = path;
            if (!Path.IsPathRooted(file))
            {
                string home = AppDomain.CurrentDomain.BaseDirectory;
                file = Path.Combine(Path.Combine(home, ServerStore.Folder ?? ""), path);
                if (!File.Exists(file)) file = Path.Combine(home, path);
            }
            try
            {
                using (var fs = File.OpenRead(file))
                using (var img = Image.FromStream(fs))
                    picGoods.Image = new Bitmap(img);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
