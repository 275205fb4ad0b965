/*
 * Lets this picture box serve as a grip for moving its parent form: a left button press is passed
 * to the form as a caption press, which starts the window-move loop.
 */
using System;
using System.Windows.Forms;

namespace brariNo
{
    public class LeftBorder : PictureBox
    {
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int WM_LBUTTONDOWN = 0x201;

        private const int WM_NCLBUTTONDBLCLK = 0x0A3; //Double left clicking 
        private const int WM_NCLBUTTONDOWN = 0xA1; //Left click 
        private const int HTCAPTION = 2;

        protected override void WndProc(ref Message m)
        {
            // Normal handling runs first, so the box's own mouse-down events still fire before the
            // move begins.
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    this.Capture = false;
                    Message m2 = Message.Create(this.FindForm().Handle, WM_NCLBUTTONDOWN, new IntPtr(HTCAPTION), IntPtr.Zero);
                    m2.Result = new IntPtr(1);
                    DefWndProc(ref m2);
                    break;
                default:
                    break;
            }
        }
    }
}
