using System;
using System.Windows.Forms;

namespace Lzard_TBX_NET40.My
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
