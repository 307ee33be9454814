/*
 * Enables visual styles before any form exists, then runs MainForm's message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace M51
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
