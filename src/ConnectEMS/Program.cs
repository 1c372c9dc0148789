/*
 * Runs ConnectEMS's Form1 on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace ConnectEMS
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
