using System;
using System.Windows.Forms;

namespace MellaVio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Form1 owns the whole run; the process ends when it closes.
            Application.Run(new Form1());
        }
    }
}
