/*
 * Starts the application by running the Big_Text form on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace SimpleDiscordBigTextTool
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Big_Text());
        }
    }
}
