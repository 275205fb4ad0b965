/*
 * Closes the parent form as soon as the left mouse button goes down on this picture box, after the
 * box's normal message handling; the form closes without waiting for the button to be released.
 */
using System;
using System.Windows.Forms;

namespace brariNo
{
    public class CloseButton : PictureBox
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
                    this.FindForm().Close();
                    break;
                default:
                    break;
            }
        }
    }
}
