/*
 * Acts as a drag handle for the owning form: after the picture box's own handling, a left press is
 * resent to the form as a non-client caption press, starting a window move.
 */
using System;
using System.Windows.Forms;

namespace brariNo
{
    public class TopBorder : PictureBox
    {
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int WM_LBUTTONDOWN = 0x201;

        private const int WM_NCLBUTTONDBLCLK = 0x0A3; //Double left clicking 
        private const int WM_NCLBUTTONDOWN = 0xA1; //Left click 
        private const int HTCAPTION = 2;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    this.Capture = false;
                    // Addressed to the form's handle, so the form moves rather than this box.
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
