/*
 * Starts the application by running the calibration form.
 */
using System;
using System.Windows.Forms;

namespace KartKal
{
    internal static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormKartKal());
        }
    }
}
