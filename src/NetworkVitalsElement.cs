/*
 * Shows one monitored agent as a compact 118 by 13 pixel tile: an availability light, the agent's
 * address text with a "..." overflow marker, and five severity lights from Critical to
 * Indeterminate. Each count setter stores its value and then redraws the matching light, so
 * AddAlarm and ClearAlarms update the lights by going through those setters. The text, tooltip,
 * availability and light setters check InvokeRequired and re-run on the UI thread through
 * delegates cached in the constructor. The labels' context menu raises ClearAlarmsClick or
 * DeleteAgentClick carrying the tile's Key and Text, and tiles compare equal by Key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using brariNo.Properties;

namespace brariNo
{
    public class NetworkVitalsElement : UserControl, IDisposable
    {
        /// <summary>
        /// Width in pixels, as measured by the paint handler, beyond which the "..." marker is
        /// shown.
        /// </summary>
        const int TEXT_LENGTH_MAX = 60;

        /// <summary>
        /// Owns the tooltip and the context menu, which are created with it, so Dispose(bool)
        /// releases them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PictureBox pictureBoxAvailability;
        private Label labelAgentAddress;
        private Panel panelLEDs;
        private PictureBox pictureBoxIndeterminate;
        private PictureBox pictureBoxWarning;
        private PictureBox pictureBoxMinor;
        private PictureBox pictureBoxMajor;
        private PictureBox pictureBoxCritical;
        private ToolTip toolTip;
        private Label labelOverflow;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuItemClearAgentAlarms;
        private ToolStripMenuItem menuItemDeleteAgent;
        /// <summary>
        /// Cleared whenever the text is set and set again by the next paint, so the overflow check
        /// runs once per text change.
        /// </summary>
        public bool _textAdjusted = false;

        /// <summary>
        /// The first five members share AlarmSeverity's numbering, 0 to 4; Availability takes 5,
        /// where AlarmSeverity has NA.
        /// </summary>
        public enum StatusType
        {
            Critical = 0,
            Major,
            Minor,
            Warning,
            Indeterminate,
            Availability
        }

        /// <summary>
        /// Disposes the container, and with it the tooltip and context menu, only on an explicit
        /// dispose, then defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBoxAvailability = new System.Windows.Forms.PictureBox();
            this.labelAgentAddress = new System.Windows.Forms.Label();
            this.panelLEDs = new System.Windows.Forms.Panel();
            this.pictureBoxIndeterminate = new System.Windows.Forms.PictureBox();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.pictureBoxMinor = new System.Windows.Forms.PictureBox();
            this.pictureBoxMajor = new System.Windows.Forms.PictureBox();
            this.pictureBoxCritical = new System.Windows.Forms.PictureBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.labelOverflow = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemClearAgentAlarms = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteAgent = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAvailability)).BeginInit();
            this.panelLEDs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIndeterminate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMinor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMajor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCritical)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxAvailability
            // 
            this.pictureBoxAvailability.Image = global::brariNo.Properties.Resources.light_green_on;
            this.pictureBoxAvailability.Location = new System.Drawing.Point(0, 1);
            this.pictureBoxAvailability.Name = "pictureBoxAvailability";
            this.pictureBoxAvailability.Size = new System.Drawing.Size(10, 11);
            this.pictureBoxAvailability.TabIndex = 0;
            this.pictureBoxAvailability.TabStop = false;
            // 
            // labelAgentAddress
            // 
            this.labelAgentAddress.ContextMenuStrip = this.contextMenuStrip1;
            this.labelAgentAddress.Font = new System.Drawing.Font("Arial Narrow", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelAgentAddress.ForeColor = System.Drawing.Color.White;
            this.labelAgentAddress.Location = new System.Drawing.Point(11, 0);
            this.labelAgentAddress.Name = "labelAgentAddress";
            this.labelAgentAddress.Size = new System.Drawing.Size(61, 13);
            this.labelAgentAddress.TabIndex = 1;
            this.labelAgentAddress.Text = "255.255.255.255";
            this.labelAgentAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelLEDs
            // 
            this.panelLEDs.Controls.Add(this.pictureBoxIndeterminate);
            this.panelLEDs.Controls.Add(this.pictureBoxWarning);
            this.panelLEDs.Controls.Add(this.pictureBoxMinor);
            this.panelLEDs.Controls.Add(this.pictureBoxMajor);
            this.panelLEDs.Controls.Add(this.pictureBoxCritical);
            this.panelLEDs.Location = new System.Drawing.Point(74, 1);
            this.panelLEDs.Name = "panelLEDs";
            this.panelLEDs.Size = new System.Drawing.Size(46, 11);
            this.panelLEDs.TabIndex = 2;
            // 
            // pictureBoxIndeterminate
            // 
            this.pictureBoxIndeterminate.Image = global::brariNo.Properties.Resources.light_violet_on;
            this.pictureBoxIndeterminate.Location = new System.Drawing.Point(36, 0);
            this.pictureBoxIndeterminate.Name = "pictureBoxIndeterminate";
            this.pictureBoxIndeterminate.Size = new System.Drawing.Size(9, 11);
            this.pictureBoxIndeterminate.TabIndex = 4;
            this.pictureBoxIndeterminate.TabStop = false;
            // 
            // pictureBoxWarning
            // 
            this.pictureBoxWarning.Image = global::brariNo.Properties.Resources.light_blue_on;
            this.pictureBoxWarning.Location = new System.Drawing.Point(28, 0);
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.Size = new System.Drawing.Size(9, 11);
            this.pictureBoxWarning.TabIndex = 3;
            this.pictureBoxWarning.TabStop = false;
            // 
            // pictureBoxMinor
            // 
            this.pictureBoxMinor.Image = global::brariNo.Properties.Resources.light_yellow_on;
            this.pictureBoxMinor.Location = new System.Drawing.Point(19, 0);
            this.pictureBoxMinor.Name = "pictureBoxMinor";
            this.pictureBoxMinor.Size = new System.Drawing.Size(9, 11);
            this.pictureBoxMinor.TabIndex = 2;
            this.pictureBoxMinor.TabStop = false;
            // 
            // pictureBoxMajor
            // 
            this.pictureBoxMajor.Image = global::brariNo.Properties.Resources.light_orange_on;
            this.pictureBoxMajor.Location = new System.Drawing.Point(10, 0);
            this.pictureBoxMajor.Name = "pictureBoxMajor";
            this.pictureBoxMajor.Size = new System.Drawing.Size(9, 11);
            this.pictureBoxMajor.TabIndex = 1;
            this.pictureBoxMajor.TabStop = false;
            // 
            // pictureBoxCritical
            // 
            this.pictureBoxCritical.Image = global::brariNo.Properties.Resources.light_red_on;
            this.pictureBoxCritical.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxCritical.Name = "pictureBoxCritical";
            this.pictureBoxCritical.Size = new System.Drawing.Size(10, 11);
            this.pictureBoxCritical.TabIndex = 0;
            this.pictureBoxCritical.TabStop = false;
            // 
            // labelOverflow
            // 
            this.labelOverflow.BackColor = System.Drawing.Color.Transparent;
            this.labelOverflow.ContextMenuStrip = this.contextMenuStrip1;
            this.labelOverflow.Font = new System.Drawing.Font("Arial Narrow", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelOverflow.Location = new System.Drawing.Point(64, 0);
            this.labelOverflow.Margin = new System.Windows.Forms.Padding(0);
            this.labelOverflow.Name = "labelOverflow";
            this.labelOverflow.Size = new System.Drawing.Size(10, 11);
            this.labelOverflow.TabIndex = 3;
            this.labelOverflow.Text = "...";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemClearAgentAlarms,
            this.menuItemDeleteAgent});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(173, 48);
            // 
            // menuItemClearAgentAlarms
            // 
            this.menuItemClearAgentAlarms.Name = "menuItemClearAgentAlarms";
            this.menuItemClearAgentAlarms.Size = new System.Drawing.Size(172, 22);
            this.menuItemClearAgentAlarms.Text = "Clear agent alarms";
            // 
            // menuItemDeleteAgent
            // 
            this.menuItemDeleteAgent.Name = "menuItemDeleteAgent";
            this.menuItemDeleteAgent.Size = new System.Drawing.Size(172, 22);
            this.menuItemDeleteAgent.Text = "Delete agent";
            // 
            // NetworkVitalsElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(4F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.labelOverflow);
            this.Controls.Add(this.panelLEDs);
            this.Controls.Add(this.labelAgentAddress);
            this.Controls.Add(this.pictureBoxAvailability);
            this.Font = new System.Drawing.Font("Arial Narrow", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "NetworkVitalsElement";
            this.Size = new System.Drawing.Size(118, 13);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAvailability)).EndInit();
            this.panelLEDs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIndeterminate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMinor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMajor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCritical)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public delegate void ClearAlarmsMenuClickEventHandler(object sender, NetworkVitalsElementEventArgs e);
        public event ClearAlarmsMenuClickEventHandler ClearAlarmsClick;
        /// <summary>
        /// Raises ClearAlarmsClick only when a handler is subscribed; the arguments carry this
        /// tile's current Key and displayed address text.
        /// </summary>
        private void OnClearAlarmsMenuClick(string key)
        {
            if (this.ClearAlarmsClick != null)
            {
                NetworkVitalsElementEventArgs e = new NetworkVitalsElementEventArgs();
                e.Key = this.Key;
                e.Text = this.Text;
                this.ClearAlarmsClick(this, e);
            }
        }

        public delegate void DeleteAgentMenuClickEventHandler(object sender, NetworkVitalsElementEventArgs e);
        public event DeleteAgentMenuClickEventHandler DeleteAgentClick;
        /// <summary>
        /// Same pattern as the clear-alarms event: nothing happens without a subscriber, and
        /// handlers receive this tile's Key and Text.
        /// </summary>
        private void OnDeleteAgentClick(string key)
        {
            if (this.DeleteAgentClick != null)
            {
                NetworkVitalsElementEventArgs e = new NetworkVitalsElementEventArgs();
                e.Key = this.Key;
                e.Text = this.Text;
                this.DeleteAgentClick(this, e);
            }
        }

        /// <summary>
        /// Only stored and returned here; stays -1 until a caller assigns an order.
        /// </summary>
        private int _displayOrderIndex = -1;

        private string _key;
        private AlarmSeverity _latestSeverity;
        private DateTime _lastUpdateTime;
        /// <summary>
        /// Null means availability was not tested; SetAvailability maps the value to the light.
        /// </summary>
        private double? _available;
        private int _totalAlarmCount;
        private int _criticalCount;
        private int _majorCount;
        private int _minorCount;
        private int _warningCount;
        private int _indeterminateCount;

        /// <summary>
        /// Designer layout comes first and the font and colour set after it replace the designer's;
        /// the marshalling delegates are cached before InitializeControls, whose setters call the
        /// methods that use them.
        /// </summary>
        public NetworkVitalsElement()
        {
            InitializeComponent();

            this.ForeColor = Color.White;
            this.Font = new Font("Arial Narrow", 8F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.Paint += new PaintEventHandler(NetworkVitalsElement_Paint);
            this.Click += new EventHandler(NetworkVitalsElement_Click);
            this.Load += new EventHandler(NetworkVitalsElement_Load);
            this.menuItemClearAgentAlarms.Click += new EventHandler(menuItemClearAgentAlarms_Click);
            this.menuItemDeleteAgent.Click += new EventHandler(menuItemDeleteAgent_Click);

            _setTextDelegate = new SetTextDelegate(SetText);
            _setTextTooltipDelegate = new SetTextTooltipDelegate(SetTextTooltip);
            _setAvailabilityDelegate = new SetAvailabilityDelegate(SetAvailability);
            _setAlarmSeverityLightDelegate = new SetAlarmSeverityLightDelegate(SetAlarmSeverityLight);
            _updateSeverityTooltipsDelegate = new UpdateSeverityTooltipsDelegate(UpdateSeverityTooltips);

            InitializeControls();
        }

        /// <summary>
        /// Fixes child sizes (label 61, overflow 8, LED panel 46 pixels wide, all 11 high) and
        /// resets state through the public setters, so the designer's lit images give way:
        /// Available = null shows the unlit green light and each zero count turns its severity
        /// light off.
        /// </summary>
        private void InitializeControls()
        {
            pictureBoxAvailability.Size = new Size(10, 11);
            labelAgentAddress.Size = new Size(71 - 10, 11);
            labelOverflow.Size = new Size(80 - 72, 11);
            panelLEDs.Size = new Size(10 * 5 - 4, 11);

            LatestSeverity = AlarmSeverity.NA;
            LastUpdateTime = DateTime.Now;
            Available = null;
            TotalAlarmCount = 0;
            CriticalCount = 0;
            MajorCount = 0;
            MinorCount = 0;
            WarningCount = 0;
            IndeterminateCount = 0;
        }

        public int DisplayOrderIndex
        {
            set { this._displayOrderIndex = value; }
            get { return this._displayOrderIndex; }
        }

        /// <summary>
        /// Identity of the tile: Equals and GetHashCode use it, and both menu events pass it on.
        /// </summary>
        public string Key
        {
            set { _key = value; }
            get { return _key; }
        }

        /// <summary>
        /// Setting Text afterwards overwrites this tooltip with the text itself, so assign Text
        /// first.
        /// </summary>
        public string TextToolTip
        {
            set { SetTextTooltip(value); }
            get { return toolTip.GetToolTip(labelAgentAddress); }
        }

        /// <summary>
        /// Backed by the address label rather than the control's own Text; the setter also resets
        /// the overflow check and copies the text into both labels' tooltips.
        /// </summary>
        public override string Text
        {
            set { SetText(value); }
            get { return labelAgentAddress.Text; }
        }

        /// <summary>
        /// LatestSeverity, LastUpdateTime and TotalAlarmCount are plain stored values with no
        /// effect on the display.
        /// </summary>
        public AlarmSeverity LatestSeverity
        {
            set { _latestSeverity = value; }
            get { return _latestSeverity; }
        }

        public DateTime LastUpdateTime
        {
            set { _lastUpdateTime = value; }
            get { return _lastUpdateTime; }
        }

        public double? Available
        {
            set {
                _available = value;
                SetAvailability(value);
            }
            get { return _available; }
        }

        public int TotalAlarmCount
        {
            set { _totalAlarmCount = value; }
            get { return _totalAlarmCount; }
        }

        /// <summary>
        /// Each count setter assigns its field before calling SetAlarmSeverityLight; this order
        /// matters because that method reads the Major to Indeterminate fields rather than its
        /// count argument, and only Critical uses the argument.
        /// </summary>
        public int CriticalCount
        {
            set
            {
                _criticalCount = value;
                SetAlarmSeverityLight(AlarmSeverity.Critical, value);
            }
            get { return _criticalCount; }
        }

        public int MajorCount
        {
            set {
                _majorCount = value;
                SetAlarmSeverityLight(AlarmSeverity.Major, value);
            }
            get { return _majorCount; }
        }

        public int MinorCount
        {
            set {
                _minorCount = value;
                SetAlarmSeverityLight(AlarmSeverity.Minor, value);
            }
            get { return _minorCount; }
        }

        public int WarningCount {
            set {
                _warningCount = value;
                SetAlarmSeverityLight(AlarmSeverity.Warning, value);
            }
            get { return _warningCount; }
        }

        public int IndeterminateCount
        {
            set {
                _indeterminateCount = value;
                SetAlarmSeverityLight(AlarmSeverity.Indeterminate, value);
            }
            get { return _indeterminateCount; }
        }

        /// <summary>
        /// Measures the label text in this control's font and shows the "..." marker when it is
        /// wider than 60 pixels; a text measuring 72 pixels turns it on, one measuring 55 turns it
        /// off.
        /// </summary>
        private void NetworkVitalsElement_Paint(object sender, PaintEventArgs e)
        {
            if (_textAdjusted == false)
            {
                _textAdjusted = true;
                if (e.Graphics.MeasureString(labelAgentAddress.Text, this.Font).Width > TEXT_LENGTH_MAX)
                    labelOverflow.Visible = true;
                else
                    labelOverflow.Visible = false;
            }
        }

        /// <summary>
        /// Two tiles are equal when their Keys match, including when both are null; any other
        /// object type is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is NetworkVitalsElement && ((NetworkVitalsElement)obj).Key == this.Key)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Matches Equals: equal Keys give equal hashes, with 0 for a null Key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Key == null ? 0 : this.Key.GetHashCode();
        }

        private void NetworkVitalsElement_Click(object sender, EventArgs e)
        {
            labelAgentAddress.Focus();
        }

        private void NetworkVitalsElement_Load(object sender, EventArgs e)
        {
            labelAgentAddress.Focus();
        }

        private void menuItemClearAgentAlarms_Click(object sender, EventArgs e)
        {
            OnClearAlarmsMenuClick(this.Key);
        }

        private void menuItemDeleteAgent_Click(object sender, EventArgs e)
        {
            OnDeleteAgentClick(this.Key);
        }

        /// <summary>
        /// Bumps the matching count through its property, which relights that LED, then the total,
        /// latest severity and time; NA or any value outside the five changes nothing and returns
        /// the current total. Example: from zero, Major, Major, Critical gives MajorCount 2,
        /// CriticalCount 1, total 3 and LatestSeverity Critical. Severity tooltips are not
        /// refreshed here.
        /// </summary>
        public int AddAlarm(AlarmSeverity severity)
        {
            switch (severity)
            {
                case AlarmSeverity.Critical:
                    CriticalCount++;
                    break;
                case AlarmSeverity.Major:
                    MajorCount++;
                    break;
                case AlarmSeverity.Minor:
                    MinorCount++;
                    break;
                case AlarmSeverity.Warning:
                    WarningCount++;
                    break;
                case AlarmSeverity.Indeterminate:
                    IndeterminateCount++;
                    break;
                default:
                    return TotalAlarmCount;
            }

            TotalAlarmCount++;
            LatestSeverity = severity;
            LastUpdateTime = DateTime.Now;

            return TotalAlarmCount;
        }

        /// <summary>
        /// Resets every count through its setter, so all five lights go dark, sets LatestSeverity
        /// to NA and stamps the time; the returned total is always 0.
        /// </summary>
        public int ClearAlarms()
        {
            LatestSeverity = AlarmSeverity.NA;
            TotalAlarmCount = 0;
            CriticalCount = 0;
            MajorCount = 0;
            MinorCount = 0;
            WarningCount = 0;
            IndeterminateCount = 0;
            LastUpdateTime = DateTime.Now;
            
            return TotalAlarmCount;
        }
       
        // WINFORMS THREAD INTERACTION

        private delegate void SetTextDelegate(string text);
        /// <summary>
        /// Each Set method and UpdateSeverityTooltips re-runs itself on the UI thread through its
        /// cached delegate via Invoke, which blocks the calling thread until the UI thread has run
        /// it.
        /// </summary>
        private SetTextDelegate _setTextDelegate;
        private void SetText(string text)
        {
            if (this.InvokeRequired)
                this.Invoke(_setTextDelegate, new object[] { text });
            else
            {
                // Clearing the flag makes the next paint re-measure the new text.
                _textAdjusted = false;
                labelAgentAddress.Text = text;
                // Both labels get the full text as tooltip, so a cut-off address can still be read
                // by hovering.
                toolTip.SetToolTip(labelAgentAddress, text);
                toolTip.SetToolTip(labelOverflow, text);
            }   
        }

        private delegate void SetTextTooltipDelegate(string tooltip);
        private SetTextTooltipDelegate _setTextTooltipDelegate;
        private void SetTextTooltip(string tooltip)
        {
            if (this.InvokeRequired)
                this.Invoke(_setTextTooltipDelegate, new object[] { tooltip });
            else
            {
                toolTip.SetToolTip(labelAgentAddress, tooltip);
            }
        }

        private delegate void SetAvailabilityDelegate(double? availability);
        private SetAvailabilityDelegate _setAvailabilityDelegate;
        private void SetAvailability(double? availability)
        {
            if (pictureBoxAvailability.InvokeRequired)
            {
                this.Invoke(_setAvailabilityDelegate, new object[] { availability });
            }
            else
            {
                // A null availability fails the lifted > comparison and reaches the not-tested
                // branch; a positive value such as 0.5 lights green with a responded tooltip,
                // while 0 or a negative value shows the down image. Each tooltip quotes the
                // address text and the current local time.
                if (availability > 0)
                {
                    pictureBoxAvailability.Visible = true;
                    pictureBoxAvailability.Image = Resources.light_green_on;
                    toolTip.SetToolTip(pictureBoxAvailability, String.Format("{0} responded to ICMP echo request:{1}{2}", Text, Environment.NewLine, DateTime.Now));
                }
                else if (availability == null)
                {

                    pictureBoxAvailability.Visible = true;
                    pictureBoxAvailability.Image = Resources.light_green_off;
                    toolTip.SetToolTip(pictureBoxAvailability, String.Format("{0} Availability was not tested:{1}{2}", Text, Environment.NewLine, DateTime.Now));
                }
                else
                {
                    pictureBoxAvailability.Visible = true;
                    pictureBoxAvailability.Image = Resources.light_availability_down;
                    toolTip.SetToolTip(pictureBoxAvailability, String.Format("{0} did not respond to ICMP echo request within specified timeout:{1}{2}", Text, Environment.NewLine, DateTime.Now));
                }
            }
        }

        private delegate void SetAlarmSeverityLightDelegate(AlarmSeverity severity, int count);
        private SetAlarmSeverityLightDelegate _setAlarmSeverityLightDelegate;
        /// <summary>
        /// Chooses the on or off image for one severity's LED; NA and unknown values change
        /// nothing. Example: MinorCount going from 1 to 0 swaps the yellow light to its off image.
        /// </summary>
        private void SetAlarmSeverityLight(AlarmSeverity severity, int count)
        {
            if (this.InvokeRequired)
                this.Invoke(_setAlarmSeverityLightDelegate, new object[] { severity, count });
            else
            {
                switch (severity)
                {
                    case AlarmSeverity.Critical:
                        if (count > 0)
                            pictureBoxCritical.Image = Resources.light_red_on;
                        else
                            pictureBoxCritical.Image = Resources.light_red_off;
                        break;
                    case AlarmSeverity.Major:
                        if (_majorCount > 0)
                            pictureBoxMajor.Image = Resources.light_orange_on;
                        else
                            pictureBoxMajor.Image = Resources.light_orange_off;
                        break;
                    case AlarmSeverity.Minor:
                        if (_minorCount > 0)
                            pictureBoxMinor.Image = Resources.light_yellow_on;
                        else
                            pictureBoxMinor.Image = Resources.light_yellow_off;
                        break;
                    case AlarmSeverity.Warning:
                        if (_warningCount > 0)
                            pictureBoxWarning.Image = Resources.light_blue_on;
                        else
                            pictureBoxWarning.Image = Resources.light_blue_off;
                        break;
                    case AlarmSeverity.Indeterminate:
                        if (_indeterminateCount > 0)
                            pictureBoxIndeterminate.Image = Resources.light_violet_on;
                        else
                            pictureBoxIndeterminate.Image = Resources.light_violet_off;
                        break;
                    case AlarmSeverity.NA:
                    default:
                        break;
                }
            }
        }

        private delegate void UpdateSeverityTooltipsDelegate();
        private UpdateSeverityTooltipsDelegate _updateSeverityTooltipsDelegate;
        /// <summary>
        /// Writes each severity's current count into its LED tooltip; nothing in this class calls
        /// it, so callers refresh tooltips themselves after changing counts.
        /// </summary>
        public void UpdateSeverityTooltips()
        {
            if (this.InvokeRequired)
                this.Invoke(_updateSeverityTooltipsDelegate);
            else
            {
                toolTip.SetToolTip(pictureBoxCritical, "Critical Alarm Count = " + this.CriticalCount);
                toolTip.SetToolTip(pictureBoxMajor, "Major Alarm Count = " + this.MajorCount);
                toolTip.SetToolTip(pictureBoxMinor, "Minor Alarm Count = " + this.MinorCount);
                toolTip.SetToolTip(pictureBoxWarning, "Warning Alarm Count = " + this.WarningCount);
                toolTip.SetToolTip(pictureBoxIndeterminate, "Indeterminate Alarm Count = " + this.IndeterminateCount);
            }
        }

        /// <summary>
        /// The call below resolves to the public Component.Dispose, not back to this explicit
        /// member, so it does not recurse.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Component.Dispose releases the tile and, through components, its tooltip.
            this.Dispose();
        }
    }

    /// <summary>
    /// Key and Text are copied from the tile when an event is raised, so handlers can identify the
    /// agent by Key.
    /// </summary>
    public class NetworkVitalsElementEventArgs : EventArgs
    {
        public string Key;
        public string Text;
    }
}
