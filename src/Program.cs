/*
 * Registers the mouse message filter, subscribes the form's burst handler to its static MouseMove
 * event, then runs the form as the main window.
 */
using System;
using System.Windows.Forms;

namespace QuadeRo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.AddMessageFilter(new MouseMessageFilter());

            Form1 form1 = new Form1();

            MouseMessageFilter.MouseMove += new MouseEventHandler(form1.OnBrowserMouseMove);

            Application.Run(form1);
        }
    }
}
