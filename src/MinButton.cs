/*
 * Minimizes the parent form when the left button goes down on this picture box, by handing the
 * form's window a minimize system command through the default window procedure after the box's own
 * handling.
 */
using System;
using System.Windows.Forms;

namespace brariNo
{
    public class MinButton : PictureBox
    {
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MINIMIZE = 0xF020;
        private const int WM_NCLBUTTONDBLCLK = 0x0A3; //Double left clicking 
        private const int WM_NCLBUTTONDOWN = 0xA1; //Left click 
        private const int HTCAPTION = 2;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    // Mouse capture from the press is released before the form is minimized.
                    this.Capture = false;
                    Message m2 = Message.Create(this.FindForm().Handle, WM_SYSCOMMAND,
                                                new IntPtr(SC_MINIMIZE), IntPtr.Zero);
                    m2.Result = new IntPtr(1);
                    DefWndProc(ref m2);
                    break;
                default:
                    break;
            }
        }
    }
}
