/*
 * Runs the EntitlementCreation Form1 on an STA thread until the window closes.
 */
using System;
using System.Windows.Forms;

namespace Gemalto.PscDemo.EntitlementCreation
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
