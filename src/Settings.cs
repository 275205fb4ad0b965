/*
 * Shows a settings object in the dialog's controls and builds a new one from them when Save is
 * clicked. A caller fills the controls with LoadSettings, subscribes to SaveSettings and shows the
 * dialog. On Save, the click handler copies the four controls into a fresh lorreVioSettings,
 * raises SaveSettings with it and then closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace brariNo
{
    /// <summary>
    /// Borderless dialog that edits a copy of the running settings. Save hands a new
    /// lorreVioSettings to SaveSettings and closes; closing any other way changes nothing.
    /// </summary>
    public class Settings : System.Windows.Forms.Form
    {
        #region delegates
        /// <summary>
        /// The handler receives the settings object itself in place of an EventArgs, so subscribers
        /// read the new values directly.
        /// </summary>
        public delegate void SaveSettingsEventHandler(object sender, lorreVioSettings e);
        public event SaveSettingsEventHandler SaveSettings;
        #endregion

        private CaptionToolbar captionToolbar;
        private CloseButton closeButton;
        private MinButton minButton;
        private LeftBorder leftBorder;
        private RightBorder rightBorder;
        private BottomBorder bottomBorder;
        private CheckBox checkBoxEnablePing;
        private Label labelInterval;
        private NumericUpDown numericUpDownInterval;
        private CheckBox checkBoxEnableLogging;
        private CheckBox checkBoxEnableArchive;
        private Button buttonSave;

        private System.ComponentModel.IContainer components = null;

        public Settings()
        {
            InitializeComponent();
            // The Save click is wired here, outside the designer method; without this line Save
            // would neither raise SaveSettings nor close.
            this.buttonSave.Click += new EventHandler(buttonSave_Click);
        }

        /// <summary>
        /// Shows the given settings. The interval is held in milliseconds and shown in seconds.
        /// </summary>
        public void LoadSettings(lorreVioSettings settings)
        {
            this.checkBoxEnablePing.Checked = settings.EnablePing;
            // Integer division truncates, so 1500 ms shows as 1. NumericUpDown throws if Value
            // falls outside its range of 1 to 3600, so Interval must lie between 1000 and 3600999
            // ms. For example, 500 ms gives 0 and throws.
            this.numericUpDownInterval.Value = settings.Interval / 1000;
            this.checkBoxEnableLogging.Checked = settings.EnableLogging;
            this.checkBoxEnableArchive.Checked = settings.EnableArchive;
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // A new object is built rather than the one passed to LoadSettings being changed, so
            // that caller's instance is left untouched and any member not set below keeps its
            // default.
            lorreVioSettings settings = new lorreVioSettings();
            settings.EnablePing = this.checkBoxEnablePing.Checked;
            // Seconds go back to milliseconds, so 2 in the box becomes 2000.
            settings.Interval = (int)this.numericUpDownInterval.Value * 1000;
            settings.EnableLogging = this.checkBoxEnableLogging.Checked;
            settings.EnableArchive = this.checkBoxEnableArchive.Checked;

            // With no subscriber the new settings are discarded, but the dialog still closes.
            if (SaveSettings != null) SaveSettings(this, settings);
            // Closing comes after raising the event, so the handler runs while the dialog is still
            // open.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; base.Dispose disposes the child
            // controls.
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
            this.captionToolbar = new brariNo.CaptionToolbar();
            this.closeButton = new brariNo.CloseButton();
            this.minButton = new brariNo.MinButton();
            this.leftBorder = new brariNo.LeftBorder();
            this.rightBorder = new brariNo.RightBorder();
            this.bottomBorder = new brariNo.BottomBorder();
            this.checkBoxEnablePing = new System.Windows.Forms.CheckBox();
            this.labelInterval = new System.Windows.Forms.Label();
            this.numericUpDownInterval = new System.Windows.Forms.NumericUpDown();
            this.checkBoxEnableLogging = new System.Windows.Forms.CheckBox();
            this.checkBoxEnableArchive = new System.Windows.Forms.CheckBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.captionToolbar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // captionToolbar
            // 
            this.captionToolbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(39)))), ((int)(((byte)(51)))));
            this.captionToolbar.Controls.Add(this.minButton);
            this.captionToolbar.Controls.Add(this.closeButton);
            this.captionToolbar.Location = new System.Drawing.Point(0, 0);
            this.captionToolbar.Name = "captionToolbar";
            this.captionToolbar.Size = new System.Drawing.Size(170, 16);
            this.captionToolbar.TabIndex = 0;
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.Firebrick;
            this.closeButton.Location = new System.Drawing.Point(153, 2);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(13, 12);
            this.closeButton.TabIndex = 1;
            this.closeButton.TabStop = false;
            // 
            // minButton
            // 
            this.minButton.BackColor = System.Drawing.Color.Gray;
            this.minButton.Location = new System.Drawing.Point(137, 2);
            this.minButton.Name = "minButton";
            this.minButton.Size = new System.Drawing.Size(13, 12);
            this.minButton.TabIndex = 0;
            this.minButton.TabStop = false;
            // 
            // leftBorder
            // 
            this.leftBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(39)))), ((int)(((byte)(51)))));
            this.leftBorder.Location = new System.Drawing.Point(0, 16);
            this.leftBorder.Name = "leftBorder";
            this.leftBorder.Size = new System.Drawing.Size(3, 114);
            this.leftBorder.TabIndex = 7;
            this.leftBorder.TabStop = false;
            // 
            // rightBorder
            // 
            this.rightBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(39)))), ((int)(((byte)(51)))));
            this.rightBorder.Location = new System.Drawing.Point(167, 16);
            this.rightBorder.Name = "rightBorder";
            this.rightBorder.Size = new System.Drawing.Size(3, 114);
            this.rightBorder.TabIndex = 8;
            this.rightBorder.TabStop = false;
            // 
            // bottomBorder
            // 
            this.bottomBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(39)))), ((int)(((byte)(51)))));
            this.bottomBorder.Location = new System.Drawing.Point(0, 127);
            this.bottomBorder.Name = "bottomBorder";
            this.bottomBorder.Size = new System.Drawing.Size(170, 3);
            this.bottomBorder.TabIndex = 9;
            this.bottomBorder.TabStop = false;
            // 
            // checkBoxEnablePing
            // 
            this.checkBoxEnablePing.Location = new System.Drawing.Point(10, 22);
            this.checkBoxEnablePing.Name = "checkBoxEnablePing";
            this.checkBoxEnablePing.Size = new System.Drawing.Size(150, 17);
            this.checkBoxEnablePing.TabIndex = 1;
            this.checkBoxEnablePing.Text = "Ping agents";
            // 
            // labelInterval
            // 
            this.labelInterval.Location = new System.Drawing.Point(10, 44);
            this.labelInterval.Name = "labelInterval";
            this.labelInterval.Size = new System.Drawing.Size(100, 17);
            this.labelInterval.TabIndex = 2;
            this.labelInterval.Text = "Ping interval (s):";
            this.labelInterval.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownInterval
            // 
            this.numericUpDownInterval.Location = new System.Drawing.Point(110, 42);
            this.numericUpDownInterval.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.numericUpDownInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownInterval.Name = "numericUpDownInterval";
            this.numericUpDownInterval.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownInterval.TabIndex = 3;
            this.numericUpDownInterval.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // checkBoxEnableLogging
            // 
            this.checkBoxEnableLogging.Location = new System.Drawing.Point(10, 66);
            this.checkBoxEnableLogging.Name = "checkBoxEnableLogging";
            this.checkBoxEnableLogging.Size = new System.Drawing.Size(150, 17);
            this.checkBoxEnableLogging.TabIndex = 4;
            this.checkBoxEnableLogging.Text = "Write debug log";
            // 
            // checkBoxEnableArchive
            // 
            this.checkBoxEnableArchive.Location = new System.Drawing.Point(10, 86);
            this.checkBoxEnableArchive.Name = "checkBoxEnableArchive";
            this.checkBoxEnableArchive.Size = new System.Drawing.Size(150, 17);
            this.checkBoxEnableArchive.TabIndex = 5;
            this.checkBoxEnableArchive.Text = "Archive syslog messages";
            // 
            // buttonSave
            // 
            this.buttonSave.BackColor = System.Drawing.SystemColors.Control;
            this.buttonSave.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonSave.Location = new System.Drawing.Point(95, 104);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(65, 20);
            this.buttonSave.TabIndex = 6;
            this.buttonSave.Text = "Save";
            // 
            // Settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(59)))), ((int)(((byte)(76)))));
            this.ClientSize = new System.Drawing.Size(170, 130);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.checkBoxEnableArchive);
            this.Controls.Add(this.checkBoxEnableLogging);
            this.Controls.Add(this.numericUpDownInterval);
            this.Controls.Add(this.labelInterval);
            this.Controls.Add(this.checkBoxEnablePing);
            this.Controls.Add(this.bottomBorder);
            this.Controls.Add(this.rightBorder);
            this.Controls.Add(this.leftBorder);
            this.Controls.Add(this.captionToolbar);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "Settings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Settings";
            this.captionToolbar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
