using System;
using System.Windows.Forms;


namespace StopWatch
{
    /// <summary>
    /// This class contains main entry point for the program and nothing else
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Runs the message loop until Form1 closes, which ends the program.
            Application.Run(new Form1());
        }
    }
}
