/*
 * A small borderless form with two hot spots, close and settings, that raises OnClose or
 * OnSettings when one is clicked. The background image changes as the mouse enters or leaves each
 * panel. Opacity drops to 0.70 when the form loses focus and returns to full when it is activated
 * or hovered. WndProc rewrites hit tests so the whole surface drags the window.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System;
using brariNo.Properties;

namespace brariNo
{
    public class Toolbar : System.Windows.Forms.Form
    {
        #region delegates
        public delegate void OnCloseEventHandler(object sender, System.EventArgs e);
        /// <summary>
        /// Raised from the close panel's click; the toolbar does not close itself, so the
        /// subscriber decides what happens.
        /// </summary>
        public event OnCloseEventHandler OnClose;

        public delegate void OnSettingsEventHandler(object sender, System.EventArgs e);
        public event OnSettingsEventHandler OnSettings;
        #endregion

        #region windows stuff
        private const int HTCLIENT = 0x01;
        private const int HTCAPTION = 0x02;
        private const int HTTRANSPARENT = -1;
        private const int WM_NCHITTEST = 0x84;
        #endregion

        private Panel panelClose;
        private Panel panelSettings;

        private System.ComponentModel.IContainer components = null;

        public Toolbar()
        {
            InitializeComponent();
            Activated += new EventHandler(ToolbarForm_Activated);
            Deactivate += new EventHandler(ToolbarForm_Deactivate);
            panelSettings.MouseMove += new MouseEventHandler(panelSettings_MouseMove);
            panelSettings.MouseLeave += new EventHandler(panelSettings_MouseLeave);
            panelClose.MouseMove += new MouseEventHandler(panelClose_MouseMove);
            panelClose.MouseLeave += new EventHandler(panelClose_MouseLeave);
            panelSettings.Click += new EventHandler(panelSettings_Click);
            panelClose.Click += new EventHandler(panelClose_Click);
        }

        private void ToolbarForm_Deactivate(object sender, EventArgs e)
        {
            this.Opacity = .70;
        }

        private void ToolbarForm_Activated(object sender, EventArgs e)
        {
            this.Opacity = 1.00;
        }

        /// <summary>
        /// Message 0xA3 is answered with a zero result and not passed on, so its default handling
        /// never runs. For the hit-test message, a client-area result is reported as caption,
        /// letting the user drag the borderless form by any point on it; the panels are separate
        /// child controls, so their clicks still arrive.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 0xA3)
            {
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
                if (m.Msg == WM_NCHITTEST)
                    if ((int)m.Result == HTCLIENT)
                        m.Result = (IntPtr)HTCAPTION;
            }
        }

        #region Event Handlers

        private void panelSettings_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering swaps in the image with the settings spot highlighted and makes the form
            // fully opaque. Leaving restores the plain image but not the reduced opacity, which
            // returns only when the form is deactivated.
            BackgroundImage = global::brariNo.Properties.Resources.toolbar_settings_2;
            Opacity = 1.00;

        }

        private void panelSettings_MouseLeave(object sender, EventArgs e)
        {
            BackgroundImage = global::brariNo.Properties.Resources.toolbar_disabled_2;
        }


        private void panelSettings_Click(object sender, EventArgs e)
        {
            if (OnSettings != null) OnSettings(this, new EventArgs());
        }

        private void panelClose_MouseMove(object sender, MouseEventArgs e)
        {
            BackgroundImage = global::brariNo.Properties.Resources.toolbar_close_2;
            Opacity = 1.00;
        }

        private void panelClose_MouseLeave(object sender, EventArgs e)
        {
            BackgroundImage = global::brariNo.Properties.Resources.toolbar_disabled_2;

        }
        private void panelClose_Click(object sender, EventArgs e)
        {
            if (OnClose != null) OnClose(this, new EventArgs());
        }
        #endregion

        /// <summary>
        /// Designer components are disposed only on an explicit Dispose, not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelClose = new System.Windows.Forms.Panel();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelClose
            // 
            this.panelClose.BackColor = System.Drawing.Color.Transparent;
            this.panelClose.Location = new System.Drawing.Point(2, 3);
            this.panelClose.Name = "panelClose";
            this.panelClose.Size = new System.Drawing.Size(11, 12);
            this.panelClose.TabIndex = 2;
            // 
            // panelSettings
            // 
            this.panelSettings.BackColor = System.Drawing.Color.Transparent;
            this.panelSettings.Location = new System.Drawing.Point(1, 21);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(13, 11);
            this.panelSettings.TabIndex = 3;
            // 
            // Toolbar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.SlateGray;
            this.BackgroundImage = global::brariNo.Properties.Resources.toolbar_disabled_2;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(15, 57);
            this.Controls.Add(this.panelSettings);
            this.Controls.Add(this.panelClose);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(15, 57);
            this.MinimizeBox = false;
            this.Name = "Toolbar";
            this.Opacity = 0.7;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Toolbar";
            this.TransparencyKey = System.Drawing.Color.SlateGray;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
