// Stand-in for the POS console's machine power-off (Regent.PosOne.ServerRoot); not the real console.
// Powering off is a device action: the stand-in only says so and ends the program.
using System.Windows.Forms;

namespace Regent.PosOne
{
    public static class ServerRoot
    {
        public static void PowerOff()
        {
            MessageBox.Show("关机：此替代程序不会关闭计算机，只退出程序。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Application.Exit();
        }
    }
}
