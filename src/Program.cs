using System;
using System.Threading;
using System.Windows.Forms;

namespace brariNo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // syslog_Load waits on this thread for the first update check. Without this, Mono
            // would post the HTTP callbacks back to this same thread and Load would never return.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Windows Forms shows its exception dialog when an event handler throws; Mono here
            // would end the message loop instead, without closing the window or saving settings.
            Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
            {
                if (new ThreadExceptionDialog(e.Exception).ShowDialog() == DialogResult.Abort)
                    Application.Exit();
            };
            syslog form = new syslog();
            // Mono answers InvokeRequired with false during Load unless the handle was made
            // first, and the update check would then show the light from a pool thread.
            IntPtr handle = form.Handle;
            Application.Run(form);
        }
    }
}
