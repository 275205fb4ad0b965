/*
 * Makes this panel act as a title bar: a left button press on it is replayed to the parent form as
 * a press on the caption, so dragging the panel moves the form.
 */
using System;
using System.Windows.Forms;

namespace brariNo
{
    public class CaptionToolbar : Panel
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
                    // The press has captured the mouse; releasing it lets the move loop take over.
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
