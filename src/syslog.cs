/*
 * A borderless Windows Forms widget that listens for syslog messages on UDP port 514, counts
 * alarms for each sending agent and shows the five busiest agents, with availability taken from
 * periodic pings. Listener events are moved onto the UI thread. There they update the agent list,
 * mark the display dirty and queue a formatted archive entry. WinForms timers then rebuild the
 * rows, drain the queue to a daily archive file on a pool thread, ping each agent, and poll an
 * HTTP endpoint whose reply can light an update indicator. Setup runs in a fixed order from the
 * Load event, and settings are saved on close. A companion toolbar form stays docked beside this
 * form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using brariNo.HttpUtils;
using System.Configuration;
using System.Reflection;

namespace brariNo
{
	/// <summary>
	/// Form to receive and process UDP/syslog packages.
	/// </summary>
	public class syslog : System.Windows.Forms.Form
	{
		#region Delegates

		/// <summary>
		/// Delegate types used to run work on the UI thread through Invoke or BeginInvoke, or on a
		/// pool thread through the delegate's own BeginInvoke; their instances are built once in
		/// InitializeDelegates.
		/// </summary>
		private delegate void AddVitalsRowDelegate(NetworkVitalsElement ne, int index);
		private delegate void LogMessagesDelegate();
		private delegate void SetNewSyslogLightDelegate(bool newSyslogs);
		private delegate void SetSyslogUpdateTimeDelegate(string timeText);
		private delegate void ShowMessageDelegate(string text, string caption, System.Windows.Forms.MessageBoxIcon icon);
		private delegate void TestAvailabilityDelegate(string networkVitalsElementKey);
		private delegate void TurnUpdateLightOnDelegate(string tooltip, long currentVersion);
		private delegate void UpdateVitalsDelegate();

		#endregion

		#region Constants

		/// <summary>
		/// Hit-test results for WM_NCHITTEST. WndProc turns HTCLIENT into HTCAPTION so the
		/// borderless form can be dragged from anywhere inside it.
		/// </summary>
		private const int HTCLIENT = 1;
		private const int HTCAPTION = 2;
		private const int HTTRANSPARENT = -1;
		/// <summary>
		/// 132 is 0x84, the Win32 non-client hit-test message.
		/// </summary>
		private const int WM_NCHITTEST = 132;
		private const string CLASS_NAME = "brariNo";
		/// <summary>
		/// Queue length above which LogMessages sets the listener's OverLimit flag. With 10001 or
		/// more entries waiting at an archive tick, the flag is on for that cycle.
		/// </summary>
		private const int QUEUE_LIMIT = 10000;
		
		/// <summary>
		/// Update-check address used when the application configuration has no non-empty
		/// "lighthouse" value.
		/// </summary>
		private const string DEFAULT_UPDATES_URL = "http://updates.product.example/light_6.php";

        /// <summary>
        /// 600000 ms, so the update check repeats every 10 minutes after the immediate first check
        /// in InitializeTimers.
        /// </summary>
        private const int DEFAULT_UPDATES_INTERVAL = 600000;
        
        // 1/6 * 60 * 1000 = 10000
        private const int DEFAULT_AVAILABILITY_INTERVAL = 10000;
        
        // 1/6 * 60 * 1000 = 10000
        private const int DEFAULT_REFRESH_INTERVAL = 10000;

        /// <summary>
        /// Archive drain period in ms: every 10 s the queued syslog text is written to disk in one
        /// batch.
        /// </summary>
        private const int DEFAULT_ARCHIVE_INTERVAL = 10000;

		private const int VITALSROW_SIZE_WIDTH = 118;
		private const int VITALSROW_SIZE_HEIGHT = 13;
		/// <summary>
		/// Rows are 13 px tall and start 18 px apart (2, 20, 38, 56, 74). The fifth row ends at 87
		/// px inside the 90 px vitals panel, which is why only indexes 0 to 4 are placed.
		/// </summary>
		private const int VITALSROW_LOCATION_TOP_0 = 2;
		private const int VITALSROW_LOCATION_TOP_1 = 20;
		private const int VITALSROW_LOCATION_TOP_2 = 38;
		private const int VITALSROW_LOCATION_TOP_3 = 56;
		private const int VITALSROW_LOCATION_TOP_4 = 74;

		#endregion

		#region UI Elements
        
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Cached descriptor for the log directory's drive, created on the first CheckDriveSpace
        /// run that isn't throttled.
        /// </summary>
        private System.IO.DriveInfo _driveInfo = null;
        private DateTime _lastFileTime = DateTime.Now;
        /// <summary>
        /// Time of the last drive-space check. It is set at construction, so checks in the first
        /// minute after start pass without querying the drive.
        /// </summary>
        private DateTime _lastDriveInfoTime = DateTime.Now;
		
        /// <summary>
        /// Debug-file switch. It stays false until InitializeSettings loads the stored value, so
        /// anything logged earlier in start-up only reaches Trace.
        /// </summary>
        private bool _enableLogging = false;
        private string _debugFile = string.Empty;
        /// <summary>
        /// Holds the most recently opened debug stream. Each write opens, writes and closes it, so
        /// between writes it is a closed stream or null.
        /// </summary>
        private FileStream _fsDebug = null;

        /// <summary>
        /// Archive switch. When false, the receive handler stops queueing and archive text goes to
        /// Trace instead of the file. CheckDriveSpace can also clear it.
        /// </summary>
        private bool _enableArchive = true;
        private string _archiveFile = string.Empty;
        private FileStream _fsArchive = null;

        /// <summary>
        /// Paths built once in InitializeLogFiles: the folder holding the executing assembly, and
        /// its "log" subfolder with a trailing backslash.
        /// </summary>
        private string _assemblyDir = string.Empty;
        private string _logDir = string.Empty;
        private string _extension = ".log";

		/// <summary>
		/// Value from the update server, in milliseconds since the Unix epoch, that last lit the
		/// update light; a larger value is needed to light it again. It is loaded from the
		/// persisted settings at start.
		/// </summary>
		private long _lastUpdate = 0;
		/// <summary>
		/// The value of _lastUpdate when the user clicked the update light. Cleanup persists it
		/// only when it is above zero, so a lit but unclicked version lights again after a restart.
		/// </summary>
		private long _updateClick = 0;
		/// <summary>
		/// True only while the settings dialog is open modally; availability ticks skip pinging
		/// during that time.
		/// </summary>
		private bool _settingsShowing = false;
		/// <summary>
		/// Records which side the settings form was placed on, so _settingsForm_Move can drag this
		/// form along with it.
		/// </summary>
		private bool _settingsOnRight = true;

        /// <summary>
        /// Two header images stacked at the same spot with only one visible. Showing picTopOn,
        /// which hosts the clickable panelUpdateLight, is what signals an available update.
        /// </summary>
        private TopBorder picTopOn;
		private TopBorder picTopOff;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel panelUpdateLight;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelForm;
		private System.Windows.Forms.Panel panelStatus;
		private System.Windows.Forms.Label labelMostAlarmedDevices;
		private System.Windows.Forms.Label labelLastUpdateTime;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.PictureBox pictureBoxArchiveFile;
		private System.Windows.Forms.PictureBox pictureBoxNewMessageLight;
		private System.Windows.Forms.PictureBox pictureBoxClear;
		private System.Windows.Forms.Panel panelNetworkVitals;
		
		private System.Windows.Forms.Timer _tmrUpdates;
		private System.Windows.Forms.Timer _tmrTestAvailability;
		private System.Windows.Forms.Timer _tmrRefresh;
        private System.Windows.Forms.Timer _tmrArchive;
		
        /// <summary>
        /// Standard disposal of the components created through the designer container, such as the
        /// tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
 		/// <summary>
 		/// Designer-built layout of a 130 by 228 px borderless form. Its background colour equals
 		/// its TransparencyKey, so those pixels are see-through and only the panel images show.
 		/// </summary>
 		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(syslog));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelForm = new System.Windows.Forms.Panel();
            this.panelNetworkVitals = new System.Windows.Forms.Panel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.pictureBoxNewMessageLight = new System.Windows.Forms.PictureBox();
            this.pictureBoxClear = new System.Windows.Forms.PictureBox();
            this.pictureBoxArchiveFile = new System.Windows.Forms.PictureBox();
            this.panelStatus = new System.Windows.Forms.Panel();
            this.labelLastUpdateTime = new System.Windows.Forms.Label();
            this.labelMostAlarmedDevices = new System.Windows.Forms.Label();
            this.picTopOff = new brariNo.TopBorder();
            this.picTopOn = new brariNo.TopBorder();
            this.panelUpdateLight = new System.Windows.Forms.Panel();
            this.panelForm.SuspendLayout();
            this.panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxNewMessageLight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxClear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxArchiveFile)).BeginInit();
            this.panelStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picTopOff)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTopOn)).BeginInit();
            this.picTopOn.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.Transparent;
            this.panelBottom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panelBottom.Location = new System.Drawing.Point(4, 197);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(122, 27);
            this.panelBottom.TabIndex = 12;
            this.toolTip.SetToolTip(this.panelBottom, "Click here to learn more about TalraLio.");
            this.panelBottom.Click += new System.EventHandler(this.panelBottom_Click);
            // 
            // panelForm
            // 
            this.panelForm.BackgroundImage = global::brariNo.Properties.Resources.lorrevio6_pro_back;
            this.panelForm.Controls.Add(this.panelNetworkVitals);
            this.panelForm.Controls.Add(this.panelButtons);
            this.panelForm.Controls.Add(this.panelStatus);
            this.panelForm.Controls.Add(this.panelBottom);
            this.panelForm.Controls.Add(this.picTopOff);
            this.panelForm.Controls.Add(this.picTopOn);
            this.panelForm.Location = new System.Drawing.Point(0, 0);
            this.panelForm.Name = "panelForm";
            this.panelForm.Size = new System.Drawing.Size(130, 228);
            this.panelForm.TabIndex = 0;
            // 
            // panelNetworkVitals
            // 
            this.panelNetworkVitals.BackColor = System.Drawing.Color.Transparent;
            this.panelNetworkVitals.Location = new System.Drawing.Point(6, 71);
            this.panelNetworkVitals.Name = "panelNetworkVitals";
            this.panelNetworkVitals.Size = new System.Drawing.Size(120, 90);
            this.panelNetworkVitals.TabIndex = 15;
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.Color.Transparent;
            this.panelButtons.Controls.Add(this.pictureBoxNewMessageLight);
            this.panelButtons.Controls.Add(this.pictureBoxClear);
            this.panelButtons.Controls.Add(this.pictureBoxArchiveFile);
            this.panelButtons.Location = new System.Drawing.Point(0, 172);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(130, 18);
            this.panelButtons.TabIndex = 14;
            // 
            // pictureBoxNewMessageLight
            // 
            this.pictureBoxNewMessageLight.Image = global::brariNo.Properties.Resources.button_message_off;
            this.pictureBoxNewMessageLight.Location = new System.Drawing.Point(87, 0);
            this.pictureBoxNewMessageLight.Name = "pictureBoxNewMessageLight";
            this.pictureBoxNewMessageLight.Size = new System.Drawing.Size(20, 18);
            this.pictureBoxNewMessageLight.TabIndex = 2;
            this.pictureBoxNewMessageLight.TabStop = false;
            this.pictureBoxNewMessageLight.Click += new System.EventHandler(this.pictureBoxNewMessageLight_Click);
            // 
            // pictureBoxClear
            // 
            this.pictureBoxClear.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxClear.Image = global::brariNo.Properties.Resources.button_c;
            this.pictureBoxClear.Location = new System.Drawing.Point(107, 0);
            this.pictureBoxClear.Name = "pictureBoxClear";
            this.pictureBoxClear.Size = new System.Drawing.Size(20, 18);
            this.pictureBoxClear.TabIndex = 1;
            this.pictureBoxClear.TabStop = false;
            this.pictureBoxClear.Click += new System.EventHandler(this.pictureBoxClear_Click);
            // 
            // pictureBoxArchiveFile
            // 
            this.pictureBoxArchiveFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxArchiveFile.Image = global::brariNo.Properties.Resources.button_syslog;
            this.pictureBoxArchiveFile.Location = new System.Drawing.Point(3, 0);
            this.pictureBoxArchiveFile.Name = "pictureBoxArchiveFile";
            this.pictureBoxArchiveFile.Size = new System.Drawing.Size(84, 18);
            this.pictureBoxArchiveFile.TabIndex = 0;
            this.pictureBoxArchiveFile.TabStop = false;
            this.pictureBoxArchiveFile.Click += new System.EventHandler(this.pictureBoxArchiveFile_Click);
            // 
            // panelStatus
            // 
            this.panelStatus.BackColor = System.Drawing.Color.Transparent;
            this.panelStatus.Controls.Add(this.labelLastUpdateTime);
            this.panelStatus.Controls.Add(this.labelMostAlarmedDevices);
            this.panelStatus.Location = new System.Drawing.Point(0, 54);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new System.Drawing.Size(130, 13);
            this.panelStatus.TabIndex = 13;
            // 
            // labelLastUpdateTime
            // 
            this.labelLastUpdateTime.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelLastUpdateTime.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.labelLastUpdateTime.Location = new System.Drawing.Point(67, 0);
            this.labelLastUpdateTime.Name = "labelLastUpdateTime";
            this.labelLastUpdateTime.Size = new System.Drawing.Size(60, 13);
            this.labelLastUpdateTime.TabIndex = 1;
            this.labelLastUpdateTime.Text = "12/22 12:00PM";
            this.labelLastUpdateTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelMostAlarmedDevices
            // 
            this.labelMostAlarmedDevices.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelMostAlarmedDevices.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.labelMostAlarmedDevices.Location = new System.Drawing.Point(4, 0);
            this.labelMostAlarmedDevices.Name = "labelMostAlarmedDevices";
            this.labelMostAlarmedDevices.Size = new System.Drawing.Size(67, 13);
            this.labelMostAlarmedDevices.TabIndex = 0;
            this.labelMostAlarmedDevices.Text = "Most Alarmed";
            this.labelMostAlarmedDevices.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // picTopOff
            // 
            this.picTopOff.BackColor = System.Drawing.Color.Transparent;
            this.picTopOff.Image = global::brariNo.Properties.Resources.lorrevio6x_top_pro_off;
            this.picTopOff.Location = new System.Drawing.Point(0, 0);
            this.picTopOff.Name = "picTopOff";
            this.picTopOff.Size = new System.Drawing.Size(130, 41);
            this.picTopOff.TabIndex = 10;
            this.picTopOff.TabStop = false;
            // 
            // picTopOn
            // 
            this.picTopOn.BackColor = System.Drawing.Color.Transparent;
            this.picTopOn.Controls.Add(this.panelUpdateLight);
            this.picTopOn.Image = global::brariNo.Properties.Resources.lorrevio6x_top_pro_on;
            this.picTopOn.Location = new System.Drawing.Point(0, 0);
            this.picTopOn.Name = "picTopOn";
            this.picTopOn.Size = new System.Drawing.Size(130, 41);
            this.picTopOn.TabIndex = 11;
            this.picTopOn.TabStop = false;
            // 
            // panelUpdateLight
            // 
            this.panelUpdateLight.BackColor = System.Drawing.Color.Transparent;
            this.panelUpdateLight.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panelUpdateLight.Location = new System.Drawing.Point(102, 4);
            this.panelUpdateLight.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panelUpdateLight.Name = "panelUpdateLight";
            this.panelUpdateLight.Size = new System.Drawing.Size(25, 25);
            this.panelUpdateLight.TabIndex = 5;
            this.toolTip.SetToolTip(this.panelUpdateLight, "Click to get updates.");
            this.panelUpdateLight.Click += new System.EventHandler(this.panelUpdateLight_Click);
            // 
            // syslog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(4F, 10F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ClientSize = new System.Drawing.Size(130, 228);
            this.Controls.Add(this.panelForm);
            this.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "syslog";
            this.Text = "brariNo";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.Move += new System.EventHandler(this.syslog_Move);
            this.panelForm.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxNewMessageLight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxClear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxArchiveFile)).EndInit();
            this.panelStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picTopOff)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTopOn)).EndInit();
            this.picTopOn.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		/// <summary>
		/// Companion form created in the constructor and owned by this form. PositionToolbar and
		/// toolbar_Move keep the two aligned.
		/// </summary>
		private Toolbar toolbar;

		#endregion

		#region Network Communication Objects

		/// <summary>
		/// Rebuilt for every update check by InitializeHttpObject, because an HttpWebRequest yields
		/// only one response.
		/// </summary>
		private HttpWebRequest _httpRequest;
		/// <summary>
		/// Set by OpenListener and CloseListener from the result of opening or closing the
		/// listener.
		/// </summary>
		private bool _connected = false;

        private bool _enablePing = true;
        /// <summary>
        /// Ping period in ms, taken from settings. It is applied to the availability timer at start
        /// and again whenever the settings change it.
        /// </summary>
        private int _pollingInterval;
        
		/// <summary>
		/// Guard set while toolbar_Move repositions this form, so that syslog_Move doesn't move the
		/// toolbar back in response.
		/// </summary>
		private bool _manual;
        
        private Settings _settingsForm;
        private SyslogListener _syslogListener;
        /// <summary>
        /// Standard syslog UDP port, passed to the listener constructor.
        /// </summary>
        private int _udpPort = 514;

		#endregion

		#region Network Vitals Telemetry

		private bool _newSyslogs = false;
		/// <summary>
		/// Text form of _latestSyslogUpdate, built by the LatestSyslogUpdate setter. Only
		/// SetSyslogUpdateTime copies it into the label.
		/// </summary>
		private string _latestSyslogUpdateString;
		/// <summary>
		/// Formatted archive entries waiting to be written. The queue is filled on the UI thread
		/// and drained on a pool thread, so each access locks the queue object itself.
		/// </summary>
		private Queue<string> _archiveMessagesQueue;
		private DateTime _latestSyslogUpdate;

		/// <summary>
		/// Set whenever alarms or agents change. RefreshVitals rebuilds the rows only while it is
		/// set, and clears it afterwards.
		/// </summary>
		private bool _isDirty = false;

		/// <summary>
		/// Every known agent, one per normalised address key. Only the first five after sorting are
		/// shown.
		/// </summary>
		private List<NetworkVitalsElement> _networkVitalsElements;

		#endregion

		#region Settings
        
        /// <summary>
        /// The loaded store and the working copy of the settings. The working copy is written back
        /// to the store only in Cleanup.
        /// </summary>
        private lorreVioPersistedSettings _persistedSettings;
        private lorreVioSettings _settings;

		#endregion

		#region Delegates

		/// <summary>
		/// Delegate instances cached once, so each marshalled call reuses the same delegate.
		/// </summary>
		private TurnUpdateLightOnDelegate _turnUpdateLightOnDelegate;
		private TestAvailabilityDelegate _testAvailabilityDelegate;
		private UpdateVitalsDelegate _updateVitalsDelegate;
		private AddVitalsRowDelegate _addVitalsRowDelegate;
		private SetSyslogUpdateTimeDelegate _setSyslogUpdateTime;
		private SetNewSyslogLightDelegate _setNewSyslogLightDelegate;
		private ShowMessageDelegate _showMessageDelegate;
		private LogMessagesDelegate _logMessagesDelegate;

		#endregion

		#region Properties

		public bool Connected
		{
			get { return _connected;  }
			set { _connected = value; }
		}

		/// <summary>
		/// Setting this also switches the message light's image and cursor, on the UI thread if
		/// needed.
		/// </summary>
		public bool NewSyslogs
		{
			get { return _newSyslogs; }
			set 
			{
				_newSyslogs = value;
				SetNewSyslogLight(value);
			}
		}

		/// <summary>
		/// Assigning a time also rebuilds _latestSyslogUpdateString in M/DD h:mmAM form. The label
		/// changes only when SetSyslogUpdateTime is called afterwards.
		/// </summary>
		public DateTime LatestSyslogUpdate
		{
			get { return _latestSyslogUpdate; }
			set 
			{
				_latestSyslogUpdate = value;
				
				string mm = _latestSyslogUpdate.Month.ToString();
				string dd = _latestSyslogUpdate.Day.ToString();
				// The day is zero-padded but the month is not, so month 3 and day 5 give "3/05".
				if(dd.Length == 1)
					dd = "0" + dd;

				string ampm = "AM";
				// 12-hour conversion: 14:07 becomes 2:07PM, 12:30 stays 12:30PM, and 0:05 becomes
				// 12:05AM through the hh == 0 check below.
				int hh = _latestSyslogUpdate.TimeOfDay.Hours;
				if(hh >= 12)
				{
					if(hh > 12)
						hh -= 12;
					ampm = "PM";
				}
				else
					ampm = "AM";
				if(hh == 0)
					hh = 12;

				string min = _latestSyslogUpdate.TimeOfDay.Minutes.ToString();
				if(min.Length == 1)
					min = "0" + min;

				// No space is placed between the minutes and AM/PM, which matches the "12:00PM"
				// placeholder in the designer text.
				string display = hh.ToString() + ":" + min.ToString() + ampm;

				_latestSyslogUpdateString = mm + "/" + dd + " " + display;
			}
		}
		#endregion

		/// <summary>
		/// Builds only the UI and the toolbar. Timers, files, settings and the listener are set up
		/// later by Initialize, called from the Load event.
		/// </summary>
		public syslog()
		{
			// Subscribed before anything else, so failures during the rest of construction already
			// reach the fatal-exception handler.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(currentDomain_UnhandledException);

			InitializeComponent();

			this.FormClosing += new FormClosingEventHandler(syslog_FormClosing);

			// Start with the update light off.
			this.picTopOn.Visible = false;
			this.picTopOff.Visible = true;

			this.Load += new EventHandler(syslog_Load);
			this.Activated += new EventHandler(syslog_Activated);
			this.Deactivate += new EventHandler(syslog_Deactivate);

			this.panelUpdateLight.Left = 100;

			// The toolbar is shown before this form loads, and syslog_Load then moves it into
			// place through PositionToolbar.
			toolbar = new Toolbar();
			toolbar.Show();

			toolbar.OnClose += new brariNo.Toolbar.OnCloseEventHandler(toolbar_OnClose);
			toolbar.OnSettings += new brariNo.Toolbar.OnSettingsEventHandler(toolbar_OnSettings);
			toolbar.Move += new EventHandler(toolbar_Move);
			// As an owned form, the toolbar stays in front of this form and is minimised and
			// closed along with it.
			toolbar.Owner = this;
		}

        /// <summary>
        /// Runs the same Cleanup as FormClosing.
        /// </summary>
        ~syslog()
		{
            Cleanup();
		}
        
        #region Startup, Shutdown and Initialize
        //////////////////////////////////////////////////////////////////////
		// Startup, shutdown and init
		//////////////////////////////////////////////////////////////////////

        private void syslog_FormClosing(object sender, FormClosingEventArgs e)
        {
            Cleanup();
        }

        /// <summary>
        /// Copies the working settings into the store and, if the user clicked an update, saves
        /// that version as well. It then closes the listener, disposes the timers and tooltip, and
        /// empties the queue and the agent list.
        /// </summary>
        private void Cleanup()
        {
            _persistedSettings.Settings = _settings;

            if(_updateClick > 0)
                _persistedSettings.LastUpdateTime = _updateClick;

            _persistedSettings.Save();

            CleanupSyslog();
            
            _fsDebug = null;
            _fsArchive = null;
            _syslogListener = null;

            toolTip.Dispose();
            _tmrArchive.Dispose();
            _tmrRefresh.Dispose();
            _tmrTestAvailability.Dispose();
            _tmrUpdates.Dispose();
            _archiveMessagesQueue.Clear();
            _networkVitalsElements.Clear();
        }

        /// <summary>
        /// Order matters. The archive queue must exist before the listener can deliver messages.
        /// Log paths must be set before anything calls DebugLog. Settings must load before
        /// InitializeTimers reads _pollingInterval. The listener opens last.
        /// </summary>
        private void Initialize()
		{
			_archiveMessagesQueue = new Queue<string>();

			InitializeDelegates();
			InitializeConfiguration();
            InitializeLogFiles();
            InitializeFields();
            InitializeHttpObject();
            InitializeSettings();
			// The first update check runs synchronously inside InitializeTimers, so Load blocks
			// until that request's callback signals.
			InitializeTimers();
            InitializeSyslog();
		}

		private void InitializeDelegates()
		{
			_turnUpdateLightOnDelegate = new TurnUpdateLightOnDelegate(TurnUpdateLightOn);
			_testAvailabilityDelegate = new TestAvailabilityDelegate(TestAvailability);
			_updateVitalsDelegate = new UpdateVitalsDelegate(RefreshVitals);
			_addVitalsRowDelegate = new AddVitalsRowDelegate(AddVitalsRowToDisplay);
			_setSyslogUpdateTime = new SetSyslogUpdateTimeDelegate(SetSyslogUpdateTime);
			_setNewSyslogLightDelegate = new SetNewSyslogLightDelegate(SetNewSyslogLight);
			_showMessageDelegate = new ShowMessageDelegate(ShowMessage);
			_logMessagesDelegate = new LogMessagesDelegate(LogMessages);
		}

		/// <summary>
		/// Acts only when the application configuration has no keys at all, and then sets the same
		/// values the field initialisers already give.
		/// </summary>
		private void InitializeConfiguration()
		{
			if(ConfigurationManager.AppSettings.AllKeys == null || ConfigurationManager.AppSettings.AllKeys.Length <= 0)
			{
				// app configuration is empty, make sure we have some default settings
				_enableLogging = false;
				_enableArchive = true;
			}
		}

        /// <summary>
        /// Builds daily file names once at start-up from a zero-padded yyyyMMdd stamp of the local
        /// date, so one run keeps the same names throughout.
        /// </summary>
        private void InitializeLogFiles()
        {
            // Create log file directory if it doesn't already exist
            Assembly assembly = Assembly.GetExecutingAssembly();
            // DirectoryInfo over the assembly file's path; its Parent is the folder that contains
            // the executable.
            DirectoryInfo assemblyDir = new DirectoryInfo(assembly.Location);
            assemblyDir = assemblyDir.Parent;
            _assemblyDir = assemblyDir.FullName;
            _logDir = _assemblyDir + "\\log\\";

            // Use the date to generate a unique file name for each day the app runs
            string year = System.DateTime.Now.Year.ToString();
            string month = System.DateTime.Now.Month.ToString();
            if (month.Length == 1)
                month = "0" + month;
            string day = System.DateTime.Now.Day.ToString();
            if (day.Length == 1)
                day = "0" + day;
            string fileDateString = year + month + day;

            _debugFile = _logDir + "lorrevio6xPro_" + fileDateString + _extension;
            _archiveFile = _logDir + "syslog_archive_" + fileDateString + _extension;

            OpenOrCreateDebugFile();
            OpenOrCreateArchiveFile();

            assembly = null;
            assemblyDir = null;
        }

        /// <summary>
        /// Only makes sure the directory and an empty file exist. The created stream is closed at
        /// once, and later writes reopen the file in append mode. Errors go to Trace alone, since
        /// the debug file may be what failed, and the method then returns false.
        /// </summary>
        private bool OpenOrCreateDebugFile()
        {
            try
            {
                if (!System.IO.Directory.Exists(_logDir))
                    Directory.CreateDirectory(_logDir);

                if (!System.IO.File.Exists(_debugFile))
                {
                    _fsDebug = System.IO.File.Create(_debugFile);
                    _fsDebug.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                string logMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : OpenOrCreateDebugFile : Failed to initialize debug log file [{0}]" + Environment.NewLine + "{1}", _debugFile, ex.ToString());
                Trace.WriteLine(logMsg);
                Trace.Flush();
                return false;
            }
        }

        /// <summary>
        /// Same steps as OpenOrCreateDebugFile, applied to the archive file. LogSyslogMessage calls
        /// it again if the file disappears while the program runs.
        /// </summary>
        private bool OpenOrCreateArchiveFile()
        {
            try
            {
                if (!System.IO.Directory.Exists(_logDir))
                    Directory.CreateDirectory(_logDir);

                if (!System.IO.File.Exists(_archiveFile))
                {
                    _fsArchive = System.IO.File.Create(_archiveFile);
                    _fsArchive.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                string logMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : OpenOrCreateDebugFile : Failed to initialize syslog archive log file [{0}]" + Environment.NewLine + "{1}", _archiveFile, ex.ToString());
                Trace.WriteLine(logMsg);
                Trace.Flush();
                return false;
            }
        }
        
        /// <summary>
        /// Uses the stored settings when there are any. Otherwise it builds a fresh set from the
        /// current field values, with a 10000 ms ping interval. Either way the fields are then
        /// copied out of _settings, which is what later code reads.
        /// </summary>
        private void InitializeSettings()
        {
            _persistedSettings = new lorreVioPersistedSettings();
            if (_persistedSettings.Settings == null)
            {
                _settings = new lorreVioSettings();
                _settings.EnableLogging = _enableLogging;
                _settings.EnableArchive = _enableArchive;
                _settings.EnablePing = _enablePing;
                _settings.Interval = DEFAULT_AVAILABILITY_INTERVAL;
            }
            else
                _settings = _persistedSettings.Settings;

            _enablePing = _settings.EnablePing;
            _pollingInterval = _settings.Interval;
            _enableLogging = _settings.EnableLogging;
            _enableArchive = _settings.EnableArchive;

            // Restores the last acknowledged update version, so that same version doesn't light
            // the indicator again after a restart.
            _lastUpdate = _persistedSettings.LastUpdateTime;
        }

        private void InitializeFields()
        {
            // Passing null rather than 0 only sets the status label's tooltip and leaves the
            // message light off.
            SetConnectionTooltip(null, "UDP Socket on port 514 is closed.");

            // Setting the property fills _latestSyslogUpdateString, which the next call then
            // displays.
            this.LatestSyslogUpdate = DateTime.Now;
            SetSyslogUpdateTime(_latestSyslogUpdateString);

            pictureBoxArchiveFile.Cursor = Cursors.Hand;
            toolTip.SetToolTip(pictureBoxArchiveFile, "Open log file of syslog messages.");

            pictureBoxNewMessageLight.Image = global::brariNo.Properties.Resources.button_message_off;
            pictureBoxNewMessageLight.Cursor = Cursors.Default;
            toolTip.SetToolTip(this.pictureBoxNewMessageLight, "Acknowledge new syslog messages.");

            pictureBoxClear.Cursor = Cursors.Hand;
            toolTip.SetToolTip(this.pictureBoxClear, "Clear all active alarms.");
        }

        /// <summary>
        /// Picks the URL and builds a fresh GET request. With no configuration keys, or with keys
        /// but no non-empty "lighthouse" value, the result is DEFAULT_UPDATES_URL; only a non-empty
        /// "lighthouse" value replaces it.
        /// </summary>
        private void InitializeHttpObject()
        {
            string url = DEFAULT_UPDATES_URL;
            string settingsUrl = string.Empty;
            string[] la = null;

            //////////////////////////////////
            // First check the config file to see if there is a valid updates url
            //////////////////////////////////
            if (ConfigurationManager.AppSettings.AllKeys == null || ConfigurationManager.AppSettings.AllKeys.Length <= 0)
            {
                url = DEFAULT_UPDATES_URL;
            }
            else
            {
                la = ConfigurationManager.AppSettings.GetValues("lighthouse");
                // The empty url set here is overridden below, because settingsUrl stays empty and
                // the next check restores the default.
                if (la == null || la.Length <= 0)
                    url = string.Empty;
                else
                    settingsUrl = ConfigurationManager.AppSettings["lighthouse"].ToString();

                if (string.IsNullOrEmpty(settingsUrl))
                    url = DEFAULT_UPDATES_URL;
                else
                {
                    url = settingsUrl;
                }
            }

            //////////////////////////////////
            // Next, create the HTTP object to handle updates lookup
            //////////////////////////////////
            try
            {
                _httpRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                _httpRequest.Method = "GET";
                _httpRequest.IfModifiedSince = new System.DateTime(2000, 1, 1);
                _httpRequest.KeepAlive = true;
                // A new random group name for each request keeps every check on its own connection
                // group instead of a pooled one.
                _httpRequest.ConnectionGroupName = System.Guid.NewGuid().ToString();

            }
            catch (Exception ex)
            {
                // The failure is only logged, and _httpRequest keeps its previous value;
                // CheckForUpdates catches whatever follows from that.
                string msg = DateTime.Now.ToString("G") + " :: ERROR : InitializeHttpObject :  Failed to create HttpWebRequest" + Environment.NewLine + ex.ToString();
                DebugLog(msg);
            }
        }

		/// <summary>
		/// All four timers are WinForms timers, so their Tick handlers run on the UI thread. Slow
		/// work is pushed to pool threads through delegate BeginInvoke.
		/// </summary>
		private void InitializeTimers()
		{
			_tmrUpdates = new System.Windows.Forms.Timer();
			_tmrUpdates.Interval = DEFAULT_UPDATES_INTERVAL;
			_tmrUpdates.Tick += new EventHandler(_tmrUpdates_Tick);
			_tmrUpdates.Start();

			// Sneak one in at the start
			_tmrUpdates_Tick(_tmrUpdates, new EventArgs());

			_tmrTestAvailability = new System.Windows.Forms.Timer();
			// The interval comes from settings rather than DEFAULT_AVAILABILITY_INTERVAL, so a
			// stored value takes effect from the start.
			_tmrTestAvailability.Interval = _pollingInterval;
			_tmrTestAvailability.Tick += new EventHandler(_tmrTestAvailability_Tick);
			_tmrTestAvailability.Start();

			_tmrRefresh = new System.Windows.Forms.Timer();
			_tmrRefresh.Interval = DEFAULT_REFRESH_INTERVAL;
			_tmrRefresh.Tick += new EventHandler(_tmrRefresh_Tick);
			_tmrRefresh.Start();

			_tmrArchive = new System.Windows.Forms.Timer();
			_tmrArchive.Interval = DEFAULT_ARCHIVE_INTERVAL;
			_tmrArchive.Tick += new EventHandler(_tmrArchive_Tick);
			_tmrArchive.Start();
		}

		/// <summary>
		/// A constructor failure here is only logged. A failure to open the port is handled
		/// separately by OpenListener, which shows a message box.
		/// </summary>
		private void InitializeSyslog()
		{
			try
			{
				_syslogListener = new SyslogListener(_udpPort, AddressFamily.InterNetwork);
				_syslogListener.RequestProcessedEvent += new EventHandler(_syslogListener_RequestProcessedEvent);

				// Created after the listener constructor, so the agent list exists only if that
				// constructor succeeded.
				_networkVitalsElements = new List<NetworkVitalsElement>();

				OpenListener();
			}
			catch (Exception ex)
			{
				string msg = DateTime.Now.ToString("G") + " :: ERROR : InitializeSyslog :  Failed to instantiate SyslogReceiver object" + Environment.NewLine + ex.ToString();
				DebugLog(msg);
			}
		}
        #endregion

		#region ToolBar Form Events

		/// <summary>
		/// The toolbar becomes more opaque when this form loses focus, and fades when this form is
		/// active.
		/// </summary>
		private void syslog_Deactivate(object sender, EventArgs e)
		{
			toolbar.Opacity = 0.7;
		}

		private void syslog_Activated(object sender, EventArgs e)
		{
			toolbar.Opacity = 0.3;
		}

        private void syslog_Load(object sender, EventArgs e)
        {
            // The toolbar is placed before Initialize, which can block on the first update check.
            PositionToolbar();
            Initialize();
        }

		/// <summary>
		/// Client-area hits are reported as caption hits, so the whole borderless form drags like a
		/// title bar. A double-click then counts as a caption double-click, which normally
		/// maximises or restores a window; trapping 0x00a3 and returning zero prevents that.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x00a3) // Trap WM_NCLBUTTONDBLCLK
				m.Result = IntPtr.Zero;
			else
			{
				base.WndProc(ref m);
				if (m.Msg == WM_NCHITTEST)
				{
					if (m.Result.ToInt32() == HTCLIENT)
						m.Result = (IntPtr)HTCAPTION;
				}
			}
		}
		#endregion

        #region Updates

		private void _tmrUpdates_Tick(object sender, EventArgs e)
		{
            CheckForUpdates();
		}

        /// <summary>
        /// Creates a new request, starts it asynchronously, and registers a one-shot pool wait that
        /// calls the timeout callback with the request if DefaultTimeout passes. The calling thread
        /// then blocks on the shared allDone event until ResponseCallback or ReadCallBack sets it,
        /// and closes the response if one was stored.
        /// </summary>
        private void CheckForUpdates()
        {
            InitializeHttpObject();

            try
            {
                RequestState rs = new RequestState();
                rs.request = _httpRequest;

                IAsyncResult result = _httpRequest.BeginGetResponse(new AsyncCallback(ResponseCallback), rs);
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(HttpWebRequest_BeginGetResponse.TimeoutCallback), _httpRequest, HttpWebRequest_BeginGetResponse.DefaultTimeout, true);

                // This blocks the UI thread, which is why ReadCallBack reaches the UI with
                // BeginInvoke rather than Invoke.
                HttpWebRequest_BeginGetResponse.allDone.WaitOne();
                if (rs != null && rs.response != null)
                    rs.response.Close();
            }
            catch (WebException webex)
            {
                string error = string.Format("Main Exception raised!" + Environment.NewLine +
                                                "Message:  {0}" + Environment.NewLine +
                                                "Status:  {1}",
                                                webex.Message,
                                                webex.Status);

                string msg = DateTime.Now.ToString("G") + " :: ERROR : CheckForUpdates :  " + error + Environment.NewLine + webex.ToString();
                DebugLog(msg);
                Console.WriteLine(error);
            }
            catch (Exception ex)
            {
                string error = string.Format("Main Exception raised!" + Environment.NewLine +
                                                "Source:  {0}" + Environment.NewLine +
                                                "Message:  {1}" + Environment.NewLine +
                                                "Exception:  {2}",
                                                ex.Source,
                                                ex.Message,
                                                ex.ToString());

                string msg = DateTime.Now.ToString("G") + " :: ERROR : CheckForUpdates :  " + error + Environment.NewLine + ex.ToString();
                DebugLog(msg);
                Console.WriteLine(error);
            }
        }

        /// <summary>
        /// Runs on a pool thread. On success it starts the read chain and returns without
        /// signalling, leaving allDone to ReadCallBack. It signals here only after a WebException,
        /// so that CheckForUpdates stops waiting.
        /// </summary>
        private void ResponseCallback(IAsyncResult result)
        {
            try
            {
                // State of request is asynchronous.
                RequestState myRequestState = (RequestState)result.AsyncState;
                HttpWebRequest myHttpWebRequest = myRequestState.request;
                myRequestState.response = (HttpWebResponse)myHttpWebRequest.EndGetResponse(result);

                // Read the response into a Stream object.
                Stream responseStream = myRequestState.response.GetResponseStream();
                myRequestState.streamResponse = responseStream;

                // Begin reading the contents of the response.
                responseStream.BeginRead(myRequestState.BufferRead, 0, HttpWebRequest_BeginGetResponse.BUFFER_SIZE, new AsyncCallback(ReadCallBack), myRequestState);
                return;
            }
            catch (WebException ex)
            {
                string error = string.Format("Main Exception raised!" + Environment.NewLine +
                                                "Message:  {0}" + Environment.NewLine +
                                                "Status:  {1}" + Environment.NewLine +
                                                "Exception:  {2}",
                                                ex.Message,
                                                ex.Status,
                                                ex.ToString());

                string msg = DateTime.Now.ToString("G") + " :: ERROR : ResponseCallback :  " + error + Environment.NewLine + ex.ToString();
                DebugLog(msg);
                Console.WriteLine(error);
            }

            HttpWebRequest_BeginGetResponse.allDone.Set();
        }

        /// <summary>
        /// Each call appends one chunk of up to BUFFER_SIZE bytes, decoded as ASCII, and starts the
        /// next read. A zero-byte read marks the end of the body, which is then parsed before
        /// allDone is signalled.
        /// </summary>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                RequestState myRequestState = (RequestState)asyncResult.AsyncState;
                Stream responseStream = myRequestState.streamResponse;
                int read = responseStream.EndRead(asyncResult);
                // Keep reading until the whole response has arrived.
                if (read > 0)
                {
                    myRequestState.requestData.Append(Encoding.ASCII.GetString(myRequestState.BufferRead, 0, read));
                    responseStream.BeginRead(myRequestState.BufferRead, 0, HttpWebRequest_BeginGetResponse.BUFFER_SIZE, new AsyncCallback(ReadCallBack), myRequestState);
                    return;
                }
                else
                {
                    if (myRequestState.requestData.Length > 1)
                    {
                        // The response body must be "number#tooltip" with exactly one '#'.
                        // Anything else, a non-numeric first part, or a body of 0 or 1 character,
                        // is ignored.
                        string[] values = myRequestState.requestData.ToString().Split('#');
                        // For example, "123#Hi" splits into two parts and 123 parses, but the time
                        // check below drops it because it is smaller than the current epoch time
                        // in milliseconds.
                        long intVal;
                        if (values.Length == 2 && long.TryParse(values[0], out intVal))
                        {

                            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
                            DateTime now = DateTime.UtcNow;
                            // One tick is 100 ns, so dividing by 10000 gives milliseconds since
                            // the Unix epoch in UTC.
                            long nowMilliseconds = (now - epoch).Ticks / 10000;

                            // optimize system resources by only updating the light
                            // when the data has changed
                            if (intVal > _lastUpdate && intVal >= nowMilliseconds)
                            {

                                if (this.InvokeRequired)
                                    this.BeginInvoke(_turnUpdateLightOnDelegate, new object[] { values[1], intVal });
                                else
                                    TurnUpdateLightOn(values[1], intVal);
                            }
                        }
                    }
                }
                Console.ReadLine();
                responseStream.Close();
            }
            catch (WebException ex)
            {
                string error = string.Format("Main Exception raised!" + Environment.NewLine +
                                                "Message:  {0}" + Environment.NewLine +
                                                "Status:  {1}" + Environment.NewLine +
                                                "Exception:  {2}",
                                                ex.Message,
                                                ex.Status,
                                                ex.ToString());

                string msg = DateTime.Now.ToString("G") + " :: ERROR : ReadCallBack :  " + error + Environment.NewLine + ex.ToString();
                DebugLog(msg);
                Console.WriteLine(error);
            }

            HttpWebRequest_BeginGetResponse.allDone.Set();
        }        

        /// <summary>
        /// Swaps the header images so the lit one, with its clickable update panel, is shown. It
        /// records the version so ReadCallBack won't light the indicator again for it.
        /// </summary>
        private void TurnUpdateLightOn(string tooltip, long currentVersion)
        {
            picTopOff.Visible = false;
            picTopOn.Visible = true;
            toolTip.SetToolTip(picTopOn, tooltip);
            toolTip.SetToolTip(panelUpdateLight, tooltip);
            _lastUpdate = currentVersion;
        }

        #endregion

		#region Event Handlers

		/// <summary>
		/// Opens a web page through the shell.
		/// </summary>
		private void panelBottom_Click(object sender, EventArgs e)
		{
			Process.Start("www.product.example");
		}

		/// <summary>
		/// Turns the light off, opens the web page and marks the shown version as acknowledged;
		/// Cleanup persists it.
		/// </summary>
		private void panelUpdateLight_Click(object sender, EventArgs e)
		{
			picTopOn.Visible = false;
			picTopOff.Visible = true;
			Process.Start("www.product.example");
			_updateClick = _lastUpdate;
		}

        private void toolbar_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

		private void toolbar_OnSettings(object sender, EventArgs e)
		{
			ShowSettings();
		}
		
		/// <summary>
		/// Opens the settings form beside this one and blocks until it closes. Meanwhile this form
		/// is dimmed to 30% opacity and the toolbar is hidden.
		/// </summary>
		private void ShowSettings()
		{
			_settingsForm = new Settings();
			_settingsForm.SaveSettings += new Settings.SaveSettingsEventHandler(settings_SaveSettings);
			_settingsForm.Owner = this;
			_settingsForm.StartPosition = FormStartPosition.Manual;

			// The form goes to the right when there isn't room for it on the left, for example
			// with this form at X 100 and a 300 px wide settings form. Either way it sits a third
			// of this form's height lower, which is 76 px for a height of 228.
			if (this.Location.X < _settingsForm.Size.Width)
			{
				_settingsForm.Location = new Point(this.Location.X + this.Width, this.Location.Y + (this.Size.Height / 3));
				_settingsOnRight = true;
			}
			else
			{
				_settingsForm.Location = new Point(this.Location.X - _settingsForm.Width, this.Location.Y + (this.Size.Height / 3));
				_settingsOnRight = false;
			}

			_settingsForm.Move += new EventHandler(_settingsForm_Move);

			this.Opacity = 0.3;
			toolbar.Hide();

			_settingsForm.LoadSettings(_settings);
			_settingsShowing = true;
			// The dialog is modal, and the flag set around it makes availability ticks skip
			// pinging while it is up.
			_settingsForm.ShowDialog();
			_settingsShowing = false;
			this.Opacity = 1.0;
			toolbar.Show();
		}

		/// <summary>
		/// Reverses the offsets used in ShowSettings, so dragging the settings form carries this
		/// form along on the same side.
		/// </summary>
		private void _settingsForm_Move(object sender, EventArgs e)
		{
			if (_settingsOnRight)
			{
				this.Location = new Point(_settingsForm.Location.X - this.Width, _settingsForm.Location.Y - (this.Size.Height / 3));
			}
			else
			{
				this.Location = new Point(_settingsForm.Location.X + _settingsForm.Width, _settingsForm.Location.Y - (this.Size.Height / 3));
			}
		}

        private void settings_SaveSettings(object sender, lorreVioSettings e)
        {
            ValidateNewSettings(e);
        }

		/// <summary>
		/// Applies the dialog's settings to the fields immediately; they reach the store only at
		/// Cleanup.
		/// </summary>
		private void ValidateNewSettings(lorreVioSettings newSettings)
		{
			string thisFunc = "ValidateNewSettings";
			bool newAgent = false;

			try
			{
				// The timer is restarted only when the interval actually changed, so saving
				// unchanged settings doesn't reset the ping cycle.
				if (_pollingInterval != newSettings.Interval)
				{
					_tmrTestAvailability.Stop();
					_tmrTestAvailability.Interval = newSettings.Interval;
                    _tmrTestAvailability.Start();
				}

				_settings = newSettings;

				_enablePing = _settings.EnablePing;
				_pollingInterval = _settings.Interval;
				_enableLogging = _settings.EnableLogging;
				_enableArchive = _settings.EnableArchive;

				if (newAgent == true)
					ResetDisplay();
			}
			catch (Exception ex)
			{
				string err = DateTime.Now.ToString("G") + " :: ERROR :" + thisFunc + " :  Failed to validate new settings." + Environment.NewLine + ex.ToString();
				DebugLog(err);
			}
		}

		private void ResetDisplay()
		{
		}

		/// <summary>
		/// Reacts only when this form isn't focused, so moves of the toolbar made by
		/// PositionToolbar are not bounced back. This form is placed 1 px left of the toolbar and 2
		/// px higher, the inverse of PositionToolbar.
		/// </summary>
		private void toolbar_Move(object sender, EventArgs e)
		{
			if (!this.Focused)
			{
				// _manual stops syslog_Move from repositioning the toolbar in response to this
				// move.
				_manual = true;
				this.Location = new Point(toolbar.Location.X - this.Width - 1, toolbar.Location.Y - 2);
				_manual = false;
			}
		}

		private void syslog_Move(object sender, EventArgs e)
		{
			if (!_manual)
				PositionToolbar();
		}

		/// <summary>
		/// The toolbar sits 1 px right of this form's right edge and 2 px below its top.
		/// </summary>
		private void PositionToolbar()
		{
			toolbar.Location = new Point(Location.X + Width + 1, Location.Y + 2);
		}

		#endregion

		#region Syslog Communication

		/// <summary>
		/// Any failure while closing is only logged, so Cleanup carries on.
		/// </summary>
		private void CleanupSyslog()
		{
			try
			{
				_syslogListener.Close();
				_syslogListener = null;
			}
			catch (Exception ex)
			{
				string msg = DateTime.Now.ToString("G") + " :: ERROR : CleanupSyslog :  Failed to clean up SyslogReceiver object properly" + Environment.NewLine + ex.ToString();
				DebugLog(msg);
			}
		}

		/// <summary>
		/// Opens the UDP listener and reports the result in Connected, the tooltips and the debug
		/// log. On failure it also lights the message light with the error text and shows a message
		/// box.
		/// </summary>
		private bool OpenListener()
		{
			string thisFunc = "OpenListener";

			if (_syslogListener.OpenListener())
			{
				Connected = true;
				SetConnectionTooltip(1, "Listening on UDP port 514 " + Environment.NewLine + "for incoming syslog messages.");
				DebugLog(string.Format("{0} :: DEBUG : OpenSocket : UDP Socket opened on port {1}", DateTime.Now.ToString("G"), _udpPort.ToString()));
			}
			else
			{
				Connected = false;
				string msg = "Connection failure:" + Environment.NewLine + "Unable to open listener on UDP port 514." + Environment.NewLine + Environment.NewLine + "Make sure port 514 is not being used by another application" + Environment.NewLine + "then restart this application.";
				SetConnectionTooltip(0, msg);
				DebugLog(string.Format("{0} :: ERROR : " + thisFunc + " : Unable to open UDP Socket on port {1}", DateTime.Now.ToString("G"), _udpPort.ToString()));
				ShowMessage(msg, "Connection failure!", MessageBoxIcon.Exclamation);
			}

			return _connected;
		}

		/// <summary>
		/// Closes the listener and reports the closed state in Connected, the status tooltip and
		/// the debug log.
		/// </summary>
		private bool CloseListener()
		{
		    _syslogListener.Close();
			Connected = false;
			SetConnectionTooltip(0, "UDP Socket on port 514 is closed.");
			DebugLog(string.Format("{0} :: DEBUG : CloseListener : Closed UDP Socket on port {1}", DateTime.Now.ToString("G"), _udpPort.ToString()));

			return true;
		}

        /// <summary>
        /// Listener events can arrive on another thread. Invoke runs this handler again on the UI
        /// thread and waits, so the listener's thread stays blocked until the message is processed.
        /// </summary>
        private void _syslogListener_RequestProcessedEvent(object sender, EventArgs ea)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate { _syslogListener_RequestProcessedEvent(sender, ea); });
            }
            else
            {
                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString("G") + ": _syslogListener_RequestProcessedEvent start");
                string thisFunc = "_syslogListener_RequestProcessedEvent";

                SyslogInfoEventArgs e = (SyslogInfoEventArgs)ea;

                try
                {
                    bool newAgent = false;
                    _isDirty = true;

                    // Entries are queued only while archiving is on, so messages received while it
                    // is off are never written.
                    if (_enableArchive)
                    {
                        SyslogInfo si = new SyslogInfo();
                        si.Message = e.SyslogMessage;
                        si.AgentAddress = e.AgentAddress;
                        si.FacilityString = e.Facility;
                        si.SeverityString = e.Severity;
                        si.MessageDate = e.Date;
                        si.Source = e.Source;
                        si.Details = e.Details;
                        si.ReceiverAddress = e.ReceiverAddress;
                        QueueSyslogMessage(si);
                        si = null;
                    }

                    // Agents are matched by trimmed, lower-cased address, so "Host-A " and
                    // "host-a" count as one agent.
                    NetworkVitalsElement ne = _networkVitalsElements.Find(delegate(NetworkVitalsElement obj)
                    {
                        return obj.Key == e.AgentAddress.Trim().ToLower();
                    });

                    if (ne == null)
                    {
                        // register the new agent
                        DebugLog(string.Format("{0} :: DEBUG : " + thisFunc + " : Creating new agent [{1}]", DateTime.Now.ToString("G"), e.AgentAddress));
                        ne = new NetworkVitalsElement();

                        ne.ClearAlarmsClick += new NetworkVitalsElement.ClearAlarmsMenuClickEventHandler(networkElement_ClearAlarmsClick);
                        ne.DeleteAgentClick += new NetworkVitalsElement.DeleteAgentMenuClickEventHandler(networkElement_DeleteAgentClick);
                        ne.Text = e.AgentAddress;
                        ne.Key = e.AgentAddress.Trim().ToLower();
                        // null means availability is unknown until the first ping result arrives.
                        ne.Available = null;
                        _networkVitalsElements.Add(ne);

                        newAgent = true;
                    }

                    AlarmSeverity severity = MapSyslogSeverityToAlarmSeverity(e.Severity);
                    ne.AddAlarm(severity);

                    // new row? create graphic representation
                    if (newAgent)
                    {
                        // The new row goes after the rows already shown. AddVitalsRowToDisplay
                        // ignores indexes above 4, so a sixth agent appears only after a later
                        // refresh sorts it into the top five.
                        int index = panelNetworkVitals.Controls.Count;
                        AddVitalsRowToDisplay(ne, index);
                    }

                    // Turns the message light on. The time label itself changes only the next time
                    // RefreshVitals or AcknowledgeNewMessages runs.
                    NewSyslogs = true;
                    LatestSyslogUpdate = DateTime.Now;

                    System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString("G") + ": _syslogListener_RequestProcessedEvent finish");

                }
                catch (Exception ex)
                {
                    string msg = DateTime.Now.ToString("G") + " :: ERROR : " + thisFunc + " :  Failed to process incoming syslog message" + Environment.NewLine + ex.ToString();
                    DebugLog(msg);
                    System.Diagnostics.Debug.WriteLine(msg);
                }
                finally
                {
                    if (e != null)
                    {
                        e = null;
                    }
                    if (ea != null)
                    {
                        ea = null;
                    }
                }
            }
		}

		/// <summary>
		/// Example: " warning" trims and upper-cases to WARNING and maps to Warning. Unknown text
		/// maps to Indeterminate, and a null argument throws inside the try and also yields
		/// Indeterminate.
		/// </summary>
		private AlarmSeverity MapSyslogSeverityToAlarmSeverity(string syslogSeverity)
		{
			string thisFunc = "MapSyslogSeverityToAlarmSeverity";
			string msg;
			try
			{
				string sev = syslogSeverity.Trim().ToUpper();
				switch (sev)
				{
					case "EMERGENCY":
					case "CRITICAL":
					case "ALERT":
						return AlarmSeverity.Critical;

					case "ERROR":
						return AlarmSeverity.Major;

					case "WARNING":
						return AlarmSeverity.Warning;

					case "NOTICE":
					case "INFORMATIONAL":
					case "DEBUG":
						return AlarmSeverity.Minor;

					default:
						return AlarmSeverity.Indeterminate;
				}
			}
			catch(Exception ex)
			{
				msg = DateTime.Now.ToString("G") + " :: ERROR :" + thisFunc + " : Failed to map syslog Severity to AlarmSeverity" + Environment.NewLine + ex.ToString();
				DebugLog(msg);
				return AlarmSeverity.Indeterminate;
			}
		}
		#endregion

		#region Network Vitals Telemetry

		/// <summary>
		/// Fires every _pollingInterval ms. With ping disabled, each agent's availability is reset
		/// to unknown. Otherwise each agent is pinged on a pool thread, given its key rather than
		/// the element, so an agent deleted in the meantime is simply not found.
		/// </summary>
		private void _tmrTestAvailability_Tick(object sender, EventArgs e)
		{
			string thisFunc = "_tmrTestAvailability_Tick";

			if (_settingsShowing)
			{
				DebugLog(DateTime.Now.ToString("G") + " :: " + thisFunc + " : Settings window open.  Skipping device pings...");
				return;
			}

			for (int i = 0; i < _networkVitalsElements.Count; i++)
			{
				if (!_enablePing)
					_networkVitalsElements[i].Available = null;
				else
				{
					// A synchronous call will cause a deadlock when called from a timer event.  Use asynchronous call instead.
					_testAvailabilityDelegate.BeginInvoke(_networkVitalsElements[i].Key, null, null);
				}
			}
		}

		/// <summary>
		/// Runs on a pool thread and pings the agent's displayed address with a 120 ms timeout, TTL
		/// 128, don't-fragment set and a 32-byte payload. A success reply gives 1; any other status
		/// or any exception gives 0. The result is stored on the element, and the message text is
		/// logged only for exceptions.
		/// </summary>
		private void TestAvailability(string networkVitalsElementKey)
		{
			string thisFunc = "TestAvailability";

			NetworkVitalsElement ne = _networkVitalsElements.Find(delegate(NetworkVitalsElement obj)
			{
				return obj.Key == networkVitalsElementKey;
			});

			if (ne == null)
				return;

			string ipAddress = ne.Text;
			string msg = string.Empty;
			int available = 0;
            Ping pingSender = new Ping();
            PingOptions options = new PingOptions(128, true);
            PingReply reply = null;
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
            int timeout = 120;

            
            try
            {
                // Ping the address.
                reply = pingSender.Send(ipAddress, timeout, buffer, options);

                if (reply.Status == IPStatus.Success)
                {
                    available = 1;
                    msg = string.Format("Roundtrip time = {0} ms", reply.RoundtripTime.ToString());
                }
                else
                {
                    available = 0;
                    msg = string.Format("{0} did not respond to ICMP echo request.{1}Status: [{2}]", ipAddress, Environment.NewLine, reply.Status.ToString());
                }
            }
            catch (SocketException ex)
            {
                available = 0;
                msg = string.Format("ICMP echo request to {0} failed.{1}{2}", ipAddress, Environment.NewLine, ex.Message);
                DebugLog(DateTime.Now.ToString("G") + " :: ERROR :" + thisFunc + " :  " + msg);
            }
            catch (PingException ex)
            {
                available = 0;
                msg = string.Format("ICMP echo request to {0} failed.{1}{2}", ipAddress, Environment.NewLine, ex.Message);
                DebugLog(DateTime.Now.ToString("G") + " :: ERROR :" + thisFunc + " :  " + msg);
            }
            catch (Exception ex)
            {
                available = 0;
                msg = string.Format("ICMP echo request to {0} failed.{1}{2}", ipAddress, Environment.NewLine, ex.Message);
                DebugLog(DateTime.Now.ToString("G") + " :: ERROR :" + thisFunc + " :  " + msg);
            }
            finally
            {
                options = null;
                pingSender.Dispose();
                reply = null;
            }

            ne.Available = available;
            
		}

		private void _tmrRefresh_Tick(object sender, EventArgs e)
		{
			RefreshVitals();
		}

		/// <summary>
		/// Does nothing unless _isDirty is set. It stamps the time label, clears the panel, sorts
		/// agents by alarm count, refreshes every agent's tooltips and re-adds the rows. Only
		/// indexes 0 to 4 are placed, so the five agents with the most alarms are shown.
		/// </summary>
		private void RefreshVitals()
		{
			// When called off the UI thread, it runs itself again on the UI thread and waits.
			if (panelNetworkVitals.InvokeRequired)
				this.Invoke(_updateVitalsDelegate);
			else
			{
				if (!_isDirty)
					return;

				this.LatestSyslogUpdate = DateTime.Now;
				this.SetSyslogUpdateTime(_latestSyslogUpdateString);

				panelNetworkVitals.Controls.Clear();

				SortVitalsElements();

				for (int i = 0; i < _networkVitalsElements.Count; i++)
				{
					NetworkVitalsElement ne = _networkVitalsElements[i];

					ne.TextToolTip = string.Format("{0} has {1} total alarms." + Environment.NewLine + "Last Update:  {2}.", ne.Text, ne.TotalAlarmCount.ToString(), ne.LastUpdateTime);
					ne.UpdateSeverityTooltips();
					AddVitalsRowToDisplay(ne, i);
				}
				_isDirty = false;
			}
		}

        
		/// <summary>
		/// Places one agent row in the slot for its index. The call is skipped when the row is
		/// already in the panel or the index is above 4.
		/// </summary>
		private void AddVitalsRowToDisplay(NetworkVitalsElement ne, int index)
		{
			if (panelNetworkVitals.InvokeRequired)
			{
				this.Invoke(_addVitalsRowDelegate, new object[] { ne, index });
				Debug.WriteLine(DateTime.Now.ToString("G") + ": AddVitalsRowToDisplay invoke required");
				return;
			}
			else
			{
				if (panelNetworkVitals.Controls.Contains(ne))
					return;

				if (index > 4)
					return;

				ne.Left = 0;

				// Slot tops come from the constants; for example, index 2 gives a top of 38 px.
				switch (index)
				{
					case 0:
						ne.Top = VITALSROW_LOCATION_TOP_0;
						break;
					case 1:
						ne.Top = VITALSROW_LOCATION_TOP_1;
						break;
					case 2:
						ne.Top = VITALSROW_LOCATION_TOP_2;
						break;
					case 3:
						ne.Top = VITALSROW_LOCATION_TOP_3;
						break;
					case 4:
						ne.Top = VITALSROW_LOCATION_TOP_4;
						break;
					default:
						return;
				}

				panelNetworkVitals.Controls.Add(ne);
			}
		}

		/// <summary>
		/// Switches the message light to its off image and default cursor, and restamps the time
		/// label.
		/// </summary>
		private void AcknowledgeNewMessages()
		{
			pictureBoxNewMessageLight.Image = global::brariNo.Properties.Resources.button_message_off;
			pictureBoxNewMessageLight.Cursor = Cursors.Default;
			this.LatestSyslogUpdate = DateTime.Now;
			this.SetSyslogUpdateTime(_latestSyslogUpdateString);
		}
		
		/// <summary>
		/// Sorts ascending by TotalAlarmCount and then reverses, giving the highest count first:
		/// counts 3, 9, 1 end up as 9, 3, 1. Agents with equal counts have no guaranteed order,
		/// because List.Sort is not stable.
		/// </summary>
		private void SortVitalsElements()
		{
			_networkVitalsElements.Sort(delegate(NetworkVitalsElement ne1, NetworkVitalsElement ne2)
				{
					return Comparer<int>.Default.Compare(ne1.TotalAlarmCount, ne2.TotalAlarmCount);
				});
			_networkVitalsElements.Reverse();
		}

		#region Delegated Calls

		/// <summary>
		/// Shows _latestSyslogUpdateString in the label and its tooltip, so callers set
		/// LatestSyslogUpdate first.
		/// </summary>
		private void SetSyslogUpdateTime(string timeString)
		{
			if (this.InvokeRequired)
				this.Invoke(_setSyslogUpdateTime, new object[] { timeString });
			else
			{
				labelLastUpdateTime.Text = _latestSyslogUpdateString;
				toolTip.SetToolTip(labelLastUpdateTime, string.Format("Last update occurred at " + Environment.NewLine + "{0}", _latestSyslogUpdateString));
			}
		}

		private void SetNewSyslogLight(bool newSyslogs)
		{
			if (this.InvokeRequired)
				this.Invoke(_setNewSyslogLightDelegate, new object[] { newSyslogs });
			else
			{
				if (newSyslogs)
				{
					pictureBoxNewMessageLight.Image = global::brariNo.Properties.Resources.button_message_on;
					pictureBoxNewMessageLight.Cursor = Cursors.Hand;
				}
				else
				{
					pictureBoxNewMessageLight.Image = global::brariNo.Properties.Resources.button_message_off;
					pictureBoxNewMessageLight.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Always sets the status label's tooltip. Only a value of 0 also lights the message light
		/// and gives it the same text; 1 and null leave the light alone.
		/// </summary>
		private void SetConnectionTooltip(int? connected, string text)
		{
			toolTip.SetToolTip(labelMostAlarmedDevices, text);
			if (connected == 0)
			{
				pictureBoxNewMessageLight.Image = global::brariNo.Properties.Resources.button_message_on;
				toolTip.SetToolTip(pictureBoxNewMessageLight, text);
			}
		}

		#endregion

		#region Vitals Row Context Menu Events

		/// <summary>
		/// Finds the agent by the key in the event args and unsubscribes its handlers, so the
		/// disposed control can't call back. It removes the agent from the list, disposes it, then
		/// forces an immediate rebuild so the next agent can fill the freed slot.
		/// </summary>
		private void networkElement_DeleteAgentClick(object sender, EventArgs e)
		{
			NetworkVitalsElementEventArgs nea = (NetworkVitalsElementEventArgs)e;

			string ip = nea.Key;
			string thisFunc = "networkElement_DeleteAgentClick";

			string agent = nea.Text;

			try
			{
				DebugLog(string.Format("{0} :: DEBUG : {1} : Deleting agent [{2}]", DateTime.Now.ToString("G"), thisFunc, agent));

				int index = _networkVitalsElements.FindIndex(delegate(NetworkVitalsElement obj)
				{
					return obj.Key == ip;
				});

				if (index != -1)
				{
					NetworkVitalsElement ne = _networkVitalsElements[index];
					ne.ClearAlarmsClick -= new NetworkVitalsElement.ClearAlarmsMenuClickEventHandler(networkElement_ClearAlarmsClick);
					ne.DeleteAgentClick -= new NetworkVitalsElement.DeleteAgentMenuClickEventHandler(networkElement_DeleteAgentClick);
					_networkVitalsElements.RemoveAt(index);
					if (!ne.IsDisposed)
						ne.Dispose();
					ne = null;

					_isDirty = true;

					RefreshVitals();
				}
			}
			catch (Exception ex)
			{
				DebugLog(DateTime.Now.ToString("G") + " :: ERROR : networkElement_DeleteAgentClick : " + Environment.NewLine + ex.ToString());
			}

			nea = null;
		}

		/// <summary>
		/// Clears the agent's alarms and rewrites its tooltip in place. It doesn't set _isDirty, so
		/// the row order changes only at a refresh triggered by something else.
		/// </summary>
		private void networkElement_ClearAlarmsClick(object sender, EventArgs e)
		{
			NetworkVitalsElement ne = null;
			NetworkVitalsElementEventArgs nea = (NetworkVitalsElementEventArgs)e;

			string ip = nea.Key;
			string thisFunc = "networkElement_ClearAlarmsClick";

			string agent = nea.Text;

			try
			{
				DebugLog(string.Format("{0} :: DEBUG : {1} : Clearing alarms for agent [{2}]", DateTime.Now.ToString("G"), thisFunc, agent));

				ne = _networkVitalsElements.Find(delegate(NetworkVitalsElement obj)
				{
					return obj.Key == ip;
				});

				if (ne != null)
				{
					ne.ClearAlarms();
					ne.TextToolTip = string.Format("{0} has {1} total alarms." + Environment.NewLine + "Last Update:  {2}.",ne.Text, ne.TotalAlarmCount.ToString(), ne.LastUpdateTime);
				}
			}
			catch (Exception ex)
			{
				DebugLog(DateTime.Now.ToString("G") + " :: ERROR : networkElement_ClearAlarmsClick : " + Environment.NewLine + ex.ToString());
			}
			ne = null;
			nea = null;
		}

		#endregion

		/// <summary>
		/// Formats one archive entry: a blank line, the receipt time, then the message, message
		/// date, agent address, facility and severity on tab-indented lines. Other SyslogInfo
		/// fields are not written.
		/// </summary>
		private void QueueSyslogMessage(SyslogInfo si)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine();
			sb.AppendLine(System.DateTime.Now.ToString("G") + ":");
			sb.AppendLine("\tMessage:\t" + si.Message);
			sb.AppendLine("\tDate:\t\t" + si.MessageDate);
            sb.AppendLine("\tAgent Address:\t" + si.AgentAddress);
			sb.AppendLine("\tFacility:\t" + si.FacilityString);
			sb.AppendLine("\tSeverity:\t" + si.SeverityString);
			QueueSyslogMessage(sb.ToString());
			sb = null;
			si = null;
		}

		/// <summary>
		/// Locks the queue object, which LogMessages also locks while draining it on a pool thread.
		/// </summary>
		private void QueueSyslogMessage(string msg)
		{
			lock (_archiveMessagesQueue)
			{
				_archiveMessagesQueue.Enqueue(msg);
			}
		}

		/// <summary>
		/// Runs the drain through the delegate's BeginInvoke, so the disk writes happen on a pool
		/// thread rather than the UI thread.
		/// </summary>
		private void _tmrArchive_Tick(object sender, EventArgs e)
		{
			if (_enableArchive)
				_logMessagesDelegate.BeginInvoke(null, null);
		}

		/// <summary>
		/// Besides writing the backlog, it sets the listener's OverLimit flag from the queue length
		/// seen at each tick.
		/// </summary>
		private void LogMessages()
		{
			// pop the entire queue first, then do all the open-read-write-close processing
			// to roll up any outstanding syslog messages before doing the relatively expensive
			// disk i/o

			StringBuilder sb = new StringBuilder();

			lock (_archiveMessagesQueue)
			{
				if (_archiveMessagesQueue == null || _archiveMessagesQueue.Count <= 0)
				{
                    _syslogListener.OverLimit = false;
                    return;
				}

				// Example: with 10001 entries waiting, OverLimit turns on and a warning is logged,
				// yet all 10001 are still drained below. On the next tick with 10000 or fewer
				// waiting, including none, the flag is cleared.
				if (_archiveMessagesQueue.Count > QUEUE_LIMIT)
				{
                    _syslogListener.OverLimit = true;
                    DebugLog(DateTime.Now.ToString("G") + " :: LogMessages : WARNING :  Collector queue is too full." + Environment.NewLine + "\tDiscarding incoming syslogs until queue is cleared.");
				}
                else
                    _syslogListener.OverLimit = false;

				while (_archiveMessagesQueue.Count > 0)
				{
					sb.Append(_archiveMessagesQueue.Dequeue());
				}

				// Releases the backing array the queue grew into during a large batch.
				_archiveMessagesQueue.TrimExcess();
			}

			// The write happens outside the lock, so the receive handler can keep enqueueing
			// during file I/O.
			if (sb.Length > 0)
				LogSyslogMessage(sb.ToString());

			sb = null;
		}

        /// <summary>
        /// Formats an entry the same way as QueueSyslogMessage, but writes it straight away instead
        /// of queueing it.
        /// </summary>
        private void LogSyslogMessage(SyslogInfo si)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine(System.DateTime.Now.ToString("G") + ":");
            sb.AppendLine("\tMessage:\t" + si.Message);
            sb.AppendLine("\tDate:\t\t" + si.MessageDate);
            sb.AppendLine("\tAgent Address:\t" + si.AgentAddress);
            sb.AppendLine("\tFacility:\t" + si.FacilityString);
            sb.AppendLine("\tSeverity:\t" + si.SeverityString);
            LogSyslogMessage(sb.ToString());
            si = null;
            sb = null;
        }

		/// <summary>
		/// Writes archive text, or nothing when the drive check fails. When archiving is off, the
		/// text goes to Trace instead. The file is opened for each call in append mode with
		/// ReadWrite sharing, so other programs can open the archive while it is being written.
		/// </summary>
		private bool LogSyslogMessage(string msg)
		{
            if (!CheckDriveSpace())
                return false;

			try
			{
				if (_enableArchive)
				{
					// The buffer is sized exactly with GetByteCount before encoding.
					byte[] line = new byte[System.Text.Encoding.UTF8.GetByteCount(msg)];
					System.Text.Encoding enc = System.Text.Encoding.UTF8;
					enc.GetBytes(msg, 0, msg.Length, line, 0);

					// Recreates the archive if it was deleted while the program runs. A failure is
					// logged, and the append below is still attempted.
					if (!System.IO.File.Exists(_archiveFile))
					{
						if (!OpenOrCreateArchiveFile())
							DebugLog(DateTime.Now.ToString("G") + " :: LogSyslogMessage : Error:  Failed to log syslog message." + Environment.NewLine + "Unable to create and/or open archive file.");
					}

					_fsArchive = System.IO.File.Open(_archiveFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
					_fsArchive.Write(line, 0, line.Length);
					_fsArchive.Close();
					line = null;
				}
				else
				{
					Trace.WriteLine(msg);
					Trace.Flush();
				}
				return true;
			}
			catch (ObjectDisposedException ode)
			{
				string logMsg = DateTime.Now.ToString("G") + " :: LogSyslogMessage : Error:  " + Environment.NewLine + ode.ToString();
				DebugLog(logMsg);
				Trace.WriteLine(logMsg);
				Trace.Flush();
				// Returns true here, unlike the general catch below.
				return true;
			}
			catch (Exception ex)
			{
				string logMsg = DateTime.Now.ToString("G") + " :: LogSyslogMessage : Error:  Failed to log syslog message." + Environment.NewLine + ex.ToString();
				DebugLog(logMsg);
				Trace.WriteLine(logMsg);
				Trace.Flush();
				return false;
			}
		}

		/// <summary>
		/// Opens the archive through the shell's file association, but only if the file exists.
		/// </summary>
		private void pictureBoxArchiveFile_Click(object sender, EventArgs e)
		{
			if (System.IO.File.Exists(_archiveFile))
				Process.Start(_archiveFile);
		}

		private void pictureBoxNewMessageLight_Click(object sender, EventArgs e)
		{
			AcknowledgeNewMessages();
		}

		private void pictureBoxClear_Click(object sender, EventArgs e)
		{
			try
			{
				for (int i = 0; i < _networkVitalsElements.Count; i++)
				{
					NetworkVitalsElement ne = _networkVitalsElements[i];
					ne.ClearAlarms();
					ne.TextToolTip = string.Format("{0} has {1} total alarms." + Environment.NewLine + "Last Update:  {2}.", ne.Text, ne.TotalAlarmCount.ToString(), ne.LastUpdateTime);
				}
				AcknowledgeNewMessages();
			}
			catch(Exception ex)
			{
				string msg = DateTime.Now.ToString("G") + " :: ERROR : pictureBoxClear_Click:  Failed to clear all existing alarms." + Environment.NewLine + ex.ToString();
				DebugLog(msg);
			}
		}

		private void ShowMessage(string text, string caption, MessageBoxIcon icon)
		{
			if (this.InvokeRequired)
				this.Invoke(_showMessageDelegate, new object[] { text, caption, icon });
			else
			{
				MessageBox.Show(this, text, caption, MessageBoxButtons.OK, icon);
			}
		}

		#endregion

        #region Logging
		/// <summary>
		/// Shown with DefaultDesktopOnly and no owner window, then the application exits.
		/// </summary>
		private void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
		{
			// handle fatal exceptions
			Exception ex = (Exception)args.ExceptionObject;
			MessageBox.Show(DateTime.Now.ToString("G") + Environment.NewLine + "Fatal exception has occurred, application will now exit." + Environment.NewLine + Environment.NewLine + ex.ToString(), "Fatal Exception", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			Application.Exit();
		}

		/// <summary>
		/// Writes to the debug file only when _enableLogging is set, and always to Trace unless the
		/// drive check fails. Exceptions go to Trace only, so callers never see one from here.
		/// </summary>
		private void DebugLog(string msg)
		{
			msg += Environment.NewLine;

			try
			{
				if (!CheckDriveSpace())
					return;

				byte[] line = new byte[System.Text.Encoding.UTF8.GetByteCount(msg)];
				System.Text.Encoding enc = System.Text.Encoding.UTF8;
				enc.GetBytes(msg, 0, msg.Length, line, 0);

				if (_enableLogging)
				{
					_fsDebug = System.IO.File.Open(_debugFile, FileMode.Append, FileAccess.Write, FileShare.Read);
					_fsDebug.Write(line, 0, line.Length);
					_fsDebug.Close();
				}

				Trace.WriteLine(msg);
				Trace.Flush();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception writing to file:  " + ex.ToString());
				Trace.Flush();
			}
		}

		/// <summary>
		/// Looks at the drive named by the first character of _logDir. Below 10% free, for example
		/// 50 of 1000 units, it turns off both logging and archiving and returns false. Those flags
		/// stay off until ValidateNewSettings copies them from settings again. An exception also
		/// returns false.
		/// </summary>
		public bool CheckDriveSpace()
		{

			// Limit message executions to [1/min]
			try
			{
				DateTime now = DateTime.Now;

				// Uses the Minutes component of the elapsed span: while that is below 1, the
				// method returns true without looking at the drive.
				if (now.Subtract(_lastDriveInfoTime).Minutes < 1)
				{
					return true;
				}
				else
				{
					_lastDriveInfoTime = now;
				}

				if (_driveInfo == null)
				{
					// DriveInfo is built from the drive letter alone.
					_driveInfo = new System.IO.DriveInfo(_logDir.Substring(0, 1));
				}

				if (_driveInfo != null)
				{
					Debug.Print(_driveInfo.TotalFreeSpace.ToString());
					Debug.Print(_driveInfo.TotalSize.ToString());
					long free = _driveInfo.TotalFreeSpace;
					long total = _driveInfo.TotalSize;
					double percentFree = (double)free / total * 100;
					if (percentFree < 10)
					{
						_enableLogging = false;
						_enableArchive = false;
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(DateTime.Now.ToString("G") + " : CheckDriveSpace Error: " + Environment.NewLine + ex.ToString());
				Trace.WriteLine("while attempting to check available drive space.");
                Trace.Flush();

                return false;
			}
			return true;
		}

        #endregion
    }
}
