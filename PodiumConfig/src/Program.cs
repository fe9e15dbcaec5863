/*
 * Starts the configuration tool: it runs the shared ConfigurationForm, which loads podium.config
 * when it is created, until the user closes it.
 */
using System;

namespace Evdador.Podium.Config
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the configuration tool.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Evdador.Application (012) would hide the Windows Forms class inside Evdador.*.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(ConfigurationForm.GetInstance());
        }
    }
}
