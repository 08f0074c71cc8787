/*
 * Runs a single-instance Windows CE form that watches the device's data connection on a timer.
 * When the cellular line is fully up, the device is not connected and dialling is allowed, it
 * starts a connect attempt on a worker thread. Settings live as flags under the HKLM application
 * key: frmMain_Load reads them into the in* fields and check boxes, and each change handler writes
 * its flag back. Each activation rechecks registration or a fifteen-day trial and sets boLicensed,
 * which gates the timer, the Connect button and the Connect menu item. boThreadRunning keeps
 * connect attempts, the activation check and timer checks from overlapping, and the worker thread
 * reaches the form only through Invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net;
using Microsoft.WindowsCE.Forms;

using EvveRix.Tapi;
using EvveRix.Sound;
using EvveRix.NotifyIcon;
using EvveRix.Registration;
using EvveRix.Registry;

namespace mStayConnected
{
	public class frmMain : System.Windows.Forms.Form
	{
		public string Message = " ";
		/// <summary>
		/// Set in frmMain_Load to the assembly's code base.
		/// </summary>
		public string stAppPath;
		public string stAppDir;
    /// <summary>
    /// Hashed first-run date read from the default value under stRegKey; an empty string means no
    /// trial has started yet.
    /// </summary>
    public string stDate;
    /// <summary>
    /// Hashed registration string read from stAppKey; on activation it is unhashed and matched
    /// against myApp.
    /// </summary>
    public string stRegistration;
		private EvveRix.NotifyIcon.NotifyIcon myNotifyIcon;
		private EvveRix.Registry.Registry myRegistry;
		private EvveRix.Registration.Registration myRegistration;
		/// <summary>
		/// First command-line argument; "m" makes frmMain_Load minimise the window, and the Startup
		/// shortcut written by myEnableMinimize passes it.
		/// </summary>
		public string stSwitch;
		/// <summary>
		/// True while a connect thread or the activation licence check is under way; the timer, the
		/// Connect button and the Connect menu item do nothing while it is set.
		/// </summary>
		public bool boThreadRunning;
		public bool boMinAfterSync=false;
		/// <summary>
		/// True when registered or inside the trial period; each activation resets it to false
		/// before recomputing it.
		/// </summary>
		public bool boLicensed;
		/// <summary>
		/// The in* flags mirror DWORD values under stAppKey, each 0 or 1 as written by its check
		/// box handler; inNoDial and inNoMinimize are inverted, so 0 means dialling or minimising
		/// is on.
		/// </summary>
		public int inAllowClose;
		public int inNoMinimize;
		public int inHideTodayIcon;
		public int inDisableAudio;
		public int inNoDial;
		/// <summary>
		/// Check interval in seconds, 5 to 300 from numCheckEvery; a stored 0 becomes 5, and the
		/// timer runs at this value times 1000 ms.
		/// </summary>
		public int inCheckEvery;
		/// <summary>
		/// Address requested by myConnect; an empty stored value falls back to the default text of
		/// txtPingURL.
		/// </summary>
		public string stPingURL;

		/// <summary>
		/// Soft input panel, shown only while txtPingURL has focus and hidden by the option check
		/// boxes, the Status tab and each activation.
		/// </summary>
		internal InputPanel myInputPanel;

		/// <summary>
		/// Receives the process and thread handles and ids from CreateProcess; sequential layout
		/// keeps the field order the native call fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class ProcessInfo 
		{
			public IntPtr hProcess;
			public IntPtr hThread;

			public int ProcessId;
			public int ThreadId;
		}
		/// <summary>
		/// Native overload; the public static CreateProcess below wraps it with null attributes and
		/// a zeroed startup block.
		/// </summary>
		[DllImport("CoreDll.DLL", EntryPoint="CreateProcess", SetLastError=true)]
					private static extern int CreateProcess(string imageName, string cmdLine, IntPtr lpProcessAttributes, 
					IntPtr lpThreadAttributes, int boolInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, 
					IntPtr lpszCurrentDir, byte[] si, ProcessInfo pi);
				
				[ DllImport( "CoreDll.dll" , EntryPoint="GetLastError" )] 
					private static extern Int32 GetLastError();

				[ DllImport( "CoreDll.dll" , EntryPoint="WaitForSingleObject" )] 
					private static extern Int32 WaitForSingleObject( IntPtr Handle, Int32 Wait );

		/// <summary>
		/// Windows are looked up by title only; Main, myMinimizer, frmMain_Load and the icon click
		/// all pass a null class and myAppName, so the form's Text must stay equal to myAppName.
		/// </summary>
		[DllImport("coredll.dll")]
			public static extern IntPtr FindWindow(string lpClassName,string lpWindowName);

		[DllImport("CoreDll")]
			public static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);
		
		[DllImport("coredll.dll")]
			internal static extern int SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// Prefix that an unhashed registration string must start with, compared without regard to
		/// case.
		/// </summary>
		public const string myApp = "mStayConn";
		public const string myAppName = "Stay Connected";
		/// <summary>
		/// HKLM key holding the setting flags, the Ping URL, the registration string and the
		/// menu-disabling values.
		/// </summary>
		public const string stAppKey = "\\Software\\EvveRix.co.uk\\mStayConn";
		/// <summary>
		/// HKCR key whose default value holds the hashed trial start date.
		/// </summary>
		public const string stRegKey = "\\CLSID\\{872BD37B-EF36-4282-BCAB-DCB0BB288F0D}\\InprocServer32";

		public const uint CSIDL_PROGRAMS          = 0x0002;

		public const uint CSIDL_PERSONAL          = 0x0005;
		public const uint CSIDL_FAVOURITES        = 0x0006;
		/// <summary>
		/// Folder id passed to SHGetSpecialFolderPath to find the Startup folder that holds the
		/// program's shortcut.
		/// </summary>
		public const uint CSIDL_STARTUP           = 0x0007;
		public const uint CSIDL_RECENT            = 0x0008;

		public const uint CSIDL_STARTMENU          = 0x000b;
		public const uint CSIDL_DESKTOPDIRECTORY   = 0x0010;
		public const uint CSIDL_FONTS              = 0x0014;
		public const uint CSIDL_APPLICATIONDATA    = 0x001a;
		public const uint CSIDL_WINDOWS            = 0x0024;
		public const uint CSIDL_PROGRAMFILES       = 0x0026;
		/// <summary>
		/// ShowWindow command used to minimise the main window.
		/// </summary>
		public const int SW_MINIMIZE=6;

		[DllImport("coredll.dll", SetLastError=true)]
			public static extern int 
			SHGetSpecialFolderPath(int hwndOwner, System.Text.StringBuilder lpszPath, 
			uint nFolder, int fCreate);

		[DllImport("coredll", SetLastError=true)]
			private extern static bool CeRunAppAtTime(
			string pwszAppName,
			ref SystemTime lpSystemTime);

		[DllImport("coredll", EntryPoint="CeRunAppAtTime", SetLastError=true)]
			private extern static bool CeRunAppAtTimeCancel(
			string pwszAppName,
			byte[] lpTime);
		// Stores SYSTIME members                  
		public struct SystemTime 
		{                                                                            
			public ushort wYear;                                                    
			public ushort wMonth;                                                    
			public ushort wDayOfWeek;                                                
			public ushort wDay;                                                      
			public ushort wHour;                                                     
			public ushort wMinute;                                                   
			public ushort wSecond;                                                   
			public ushort wMilliseconds;                                             
		} 



		/// <summary>
		/// Telephony session and the opened cellular line; myInitialiseTAPI rebuilds both and
		/// myDisposeTAPI releases them, and myLine stays null when no cellular line is found.
		/// </summary>
		Tapi myTapi = null;
		Line myLine = null;

		internal System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem mnuTools;
		private System.Windows.Forms.MenuItem mnuToolsConnect;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuToolsRegistration;
		private System.Windows.Forms.MenuItem menuItem1;
    internal System.Windows.Forms.MenuItem mnuToolsExit;
		internal System.Windows.Forms.MenuItem mnuHelp;
    internal System.Windows.Forms.MenuItem mnuHelpAbout;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem mnuHelpHelp;
		private System.Windows.Forms.TabPage tabStatus;
		private System.Windows.Forms.TabPage tabOptions;
		private System.Windows.Forms.NumericUpDown numCheckEvery;
		private System.Windows.Forms.CheckBox chkDialIfNotConnected;
		private System.Windows.Forms.CheckBox chkDisableAudio;
		private System.Windows.Forms.CheckBox chkMinimize;
		private System.Windows.Forms.CheckBox chkAllowClose;
		private System.Windows.Forms.Panel panelOptions;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		internal System.Windows.Forms.Button btnConnectNow;
    private System.Windows.Forms.Panel panelStatus;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox txtPingURL;
    private System.Windows.Forms.Panel panelButtonsLowerLine;
    private System.Windows.Forms.Panel panelButtons;
    private System.Windows.Forms.Panel panelButtonsUpperLine;
    private System.Windows.Forms.Label lblSecs;
    private System.Windows.Forms.Label lblCheckConnEvery;
    private System.Windows.Forms.Label lblDays;
    private System.Windows.Forms.Label lblRegistered;
    private System.Windows.Forms.TabControl myTabControl;
    private System.Windows.Forms.CheckBox chkShowTodayIcon;
		/// <summary>
		/// Ticks to run Timer_Tick; the designer starts it enabled at 5000 ms, before the stored
		/// interval is loaded.
		/// </summary>
		internal System.Windows.Forms.Timer Timer;

		/// <summary>
		/// Keeps the command-line switch for frmMain_Load and creates the notify icon, registry and
		/// registration helpers; the icon is shown only later, when the load handler or the Today
		/// icon check box adds it.
		/// </summary>
		public frmMain(string stArg)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			stSwitch=stArg;
			myNotifyIcon = new EvveRix.NotifyIcon.NotifyIcon();
			myRegistry = new EvveRix.Registry.Registry();
			myRegistration = new EvveRix.Registration.Registration();
			myNotifyIcon.Click+=new EventHandler(this.myNotifyIcon_Click);
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.myInputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.MainMenu = new System.Windows.Forms.MainMenu();
			this.mnuTools = new System.Windows.Forms.MenuItem();
			this.mnuToolsConnect = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuToolsRegistration = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuToolsExit = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuHelpHelp = new System.Windows.Forms.MenuItem();
			this.Timer = new System.Windows.Forms.Timer();
			this.myTabControl = new System.Windows.Forms.TabControl();
			this.tabStatus = new System.Windows.Forms.TabPage();
			this.panelButtonsUpperLine = new System.Windows.Forms.Panel();
			this.panelStatus = new System.Windows.Forms.Panel();
			this.lblStatus = new System.Windows.Forms.Label();
			this.panelButtonsLowerLine = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.btnConnectNow = new System.Windows.Forms.Button();
			this.numCheckEvery = new System.Windows.Forms.NumericUpDown();
			this.lblSecs = new System.Windows.Forms.Label();
			this.lblCheckConnEvery = new System.Windows.Forms.Label();
			this.lblDays = new System.Windows.Forms.Label();
			this.lblRegistered = new System.Windows.Forms.Label();
			this.chkDialIfNotConnected = new System.Windows.Forms.CheckBox();
			this.tabOptions = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.txtPingURL = new System.Windows.Forms.TextBox();
			this.panelOptions = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.chkDisableAudio = new System.Windows.Forms.CheckBox();
			this.chkMinimize = new System.Windows.Forms.CheckBox();
			this.chkAllowClose = new System.Windows.Forms.CheckBox();
			this.chkShowTodayIcon = new System.Windows.Forms.CheckBox();
			// 
			// MainMenu
			// 
			this.MainMenu.MenuItems.Add(this.mnuTools);
			this.MainMenu.MenuItems.Add(this.mnuHelp);
			// 
			// mnuTools
			// 
			this.mnuTools.MenuItems.Add(this.mnuToolsConnect);
			this.mnuTools.MenuItems.Add(this.menuItem2);
			this.mnuTools.MenuItems.Add(this.mnuToolsRegistration);
			this.mnuTools.MenuItems.Add(this.menuItem1);
			this.mnuTools.MenuItems.Add(this.mnuToolsExit);
			this.mnuTools.Text = "&Tools";
			// 
			// mnuToolsConnect
			// 
			this.mnuToolsConnect.Text = "&Connect!";
			this.mnuToolsConnect.Click += new System.EventHandler(this.mnuToolsConnect_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// mnuToolsRegistration
			// 
			this.mnuToolsRegistration.Text = "&Registration...";
			this.mnuToolsRegistration.Click += new System.EventHandler(this.mnuToolsRegistration_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// mnuToolsExit
			// 
			this.mnuToolsExit.Text = "E&xit";
			this.mnuToolsExit.Click += new System.EventHandler(this.mnuToolsExit_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.MenuItems.Add(this.mnuHelpAbout);
			this.mnuHelp.MenuItems.Add(this.menuItem3);
			this.mnuHelp.MenuItems.Add(this.mnuHelpHelp);
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Text = "&About Stay Connected...";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// mnuHelpHelp
			// 
			this.mnuHelpHelp.Text = "Index...";
			this.mnuHelpHelp.Click += new System.EventHandler(this.mnuHelpHelp_Click);
			// 
			// Timer
			// 
			this.Timer.Enabled = true;
			this.Timer.Interval = 5000;
			this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// myTabControl
			// 
			this.myTabControl.Controls.Add(this.tabStatus);
			this.myTabControl.Controls.Add(this.tabOptions);
			this.myTabControl.SelectedIndex = 0;
			this.myTabControl.Size = new System.Drawing.Size(314, 270);
			this.myTabControl.SelectedIndexChanged += new System.EventHandler(this.myTabControl_SelectedIndexChanged);
			// 
			// tabStatus
			// 
			this.tabStatus.Controls.Add(this.panelButtonsUpperLine);
			this.tabStatus.Controls.Add(this.panelStatus);
			this.tabStatus.Controls.Add(this.panelButtonsLowerLine);
			this.tabStatus.Controls.Add(this.pictureBox1);
			this.tabStatus.Controls.Add(this.pictureBox2);
			this.tabStatus.Controls.Add(this.panelButtons);
			this.tabStatus.Controls.Add(this.numCheckEvery);
			this.tabStatus.Controls.Add(this.lblSecs);
			this.tabStatus.Controls.Add(this.lblCheckConnEvery);
			this.tabStatus.Controls.Add(this.lblDays);
			this.tabStatus.Controls.Add(this.lblRegistered);
			this.tabStatus.Controls.Add(this.chkDialIfNotConnected);
			this.tabStatus.Location = new System.Drawing.Point(4, 4);
			this.tabStatus.Size = new System.Drawing.Size(306, 244);
			this.tabStatus.Text = "Status";
			// 
			// panelButtonsUpperLine
			// 
			this.panelButtonsUpperLine.BackColor = System.Drawing.Color.Black;
			this.panelButtonsUpperLine.Location = new System.Drawing.Point(0, 93);
			this.panelButtonsUpperLine.Size = new System.Drawing.Size(320, 1);
			// 
			// panelStatus
			// 
			this.panelStatus.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.panelStatus.Controls.Add(this.lblStatus);
			this.panelStatus.Location = new System.Drawing.Point(4, 30);
			this.panelStatus.Size = new System.Drawing.Size(78, 16);
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblStatus.Size = new System.Drawing.Size(78, 16);
			this.lblStatus.Text = "Disconnected";
			// 
			// panelButtonsLowerLine
			// 
			this.panelButtonsLowerLine.BackColor = System.Drawing.Color.Black;
			this.panelButtonsLowerLine.Location = new System.Drawing.Point(0, 118);
			this.panelButtonsLowerLine.Size = new System.Drawing.Size(320, 1);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Size = new System.Drawing.Size(320, 93);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Size = new System.Drawing.Size(320, 93);
			this.pictureBox2.Visible = false;
			// 
			// panelButtons
			// 
			this.panelButtons.BackColor = System.Drawing.SystemColors.Control;
			this.panelButtons.Controls.Add(this.btnConnectNow);
			this.panelButtons.Location = new System.Drawing.Point(0, 94);
			this.panelButtons.Size = new System.Drawing.Size(320, 24);
			// 
			// btnConnectNow
			// 
			this.btnConnectNow.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.btnConnectNow.Location = new System.Drawing.Point(1, 1);
			this.btnConnectNow.Size = new System.Drawing.Size(64, 22);
			this.btnConnectNow.Text = "Connect!";
			this.btnConnectNow.Click += new System.EventHandler(this.btnConnectNow_Click);
			// 
			// numCheckEvery
			// 
			this.numCheckEvery.Increment = new System.Decimal(new int[] {
																																		5,
																																		0,
																																		0,
																																		0});
			this.numCheckEvery.Location = new System.Drawing.Point(124, 144);
			this.numCheckEvery.Maximum = new System.Decimal(new int[] {
																																	300,
																																	0,
																																	0,
																																	0});
			this.numCheckEvery.Minimum = new System.Decimal(new int[] {
																																	5,
																																	0,
																																	0,
																																	0});
			this.numCheckEvery.Size = new System.Drawing.Size(52, 21);
			this.numCheckEvery.Value = new System.Decimal(new int[] {
																																5,
																																0,
																																0,
																																0});
			this.numCheckEvery.TextChanged += new System.EventHandler(this.numCheckEvery_ValueChanged);
			this.numCheckEvery.ValueChanged += new System.EventHandler(this.numCheckEvery_ValueChanged);
			// 
			// lblSecs
			// 
			this.lblSecs.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblSecs.Location = new System.Drawing.Point(180, 148);
			this.lblSecs.Size = new System.Drawing.Size(48, 17);
			this.lblSecs.Text = "seconds";
			// 
			// lblCheckConnEvery
			// 
			this.lblCheckConnEvery.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblCheckConnEvery.Location = new System.Drawing.Point(4, 148);
			this.lblCheckConnEvery.Size = new System.Drawing.Size(128, 17);
			this.lblCheckConnEvery.Text = "Check connection every";
			// 
			// lblDays
			// 
			this.lblDays.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblDays.Location = new System.Drawing.Point(4, 220);
			this.lblDays.Size = new System.Drawing.Size(232, 17);
			this.lblDays.Text = "Trial time remaining: 0 days";
			this.lblDays.Visible = false;
			// 
			// lblRegistered
			// 
			this.lblRegistered.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblRegistered.Location = new System.Drawing.Point(4, 204);
			this.lblRegistered.Size = new System.Drawing.Size(232, 17);
			this.lblRegistered.Text = "This software is Unregistered";
			this.lblRegistered.Visible = false;
			// 
			// chkDialIfNotConnected
			// 
			this.chkDialIfNotConnected.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkDialIfNotConnected.Location = new System.Drawing.Point(4, 128);
			this.chkDialIfNotConnected.Size = new System.Drawing.Size(232, 16);
			this.chkDialIfNotConnected.Text = "Dial if not connected";
			this.chkDialIfNotConnected.CheckStateChanged += new System.EventHandler(this.chkDialIfNotConnected_CheckStateChanged);
			// 
			// tabOptions
			// 
			this.tabOptions.Controls.Add(this.chkShowTodayIcon);
			this.tabOptions.Controls.Add(this.label4);
			this.tabOptions.Controls.Add(this.txtPingURL);
			this.tabOptions.Controls.Add(this.panelOptions);
			this.tabOptions.Controls.Add(this.label3);
			this.tabOptions.Controls.Add(this.chkDisableAudio);
			this.tabOptions.Controls.Add(this.chkMinimize);
			this.tabOptions.Controls.Add(this.chkAllowClose);
			this.tabOptions.Location = new System.Drawing.Point(4, 4);
			this.tabOptions.Size = new System.Drawing.Size(306, 244);
			this.tabOptions.Text = "Options";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(4, 30);
			this.label4.Size = new System.Drawing.Size(216, 16);
			this.label4.Text = "Ping URL:";
			// 
			// txtPingURL
			// 
			this.txtPingURL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtPingURL.Location = new System.Drawing.Point(4, 46);
			this.txtPingURL.Size = new System.Drawing.Size(232, 21);
			this.txtPingURL.Text = "http://www.pinghost.example";
			this.txtPingURL.GotFocus += new System.EventHandler(this.popInputPanel);
			this.txtPingURL.TextChanged += new System.EventHandler(this.txtPingURL_TextChanged);
			// 
			// panelOptions
			// 
			this.panelOptions.BackColor = System.Drawing.Color.Black;
			this.panelOptions.Location = new System.Drawing.Point(0, 24);
			this.panelOptions.Size = new System.Drawing.Size(320, 1);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(4, 6);
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.Text = "Options";
			// 
			// chkDisableAudio
			// 
			this.chkDisableAudio.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkDisableAudio.Location = new System.Drawing.Point(6, 76);
			this.chkDisableAudio.Size = new System.Drawing.Size(228, 16);
			this.chkDisableAudio.Text = "Disable audio notifications";
			this.chkDisableAudio.GotFocus += new System.EventHandler(this.hideInputPanel);
			this.chkDisableAudio.CheckStateChanged += new System.EventHandler(this.chkDisableAudio_CheckStateChanged);
			// 
			// chkMinimize
			// 
			this.chkMinimize.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkMinimize.Location = new System.Drawing.Point(6, 116);
			this.chkMinimize.Size = new System.Drawing.Size(228, 16);
			this.chkMinimize.Text = "Minimize program on start-up";
			this.chkMinimize.GotFocus += new System.EventHandler(this.hideInputPanel);
			this.chkMinimize.CheckStateChanged += new System.EventHandler(this.chkMinimize_CheckStateChanged);
			// 
			// chkAllowClose
			// 
			this.chkAllowClose.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkAllowClose.Location = new System.Drawing.Point(6, 96);
			this.chkAllowClose.Size = new System.Drawing.Size(228, 16);
			this.chkAllowClose.Text = "Allow operating system to close program";
			this.chkAllowClose.GotFocus += new System.EventHandler(this.hideInputPanel);
			this.chkAllowClose.CheckStateChanged += new System.EventHandler(this.chkAllowClose_CheckStateChanged);
			// 
			// chkShowTodayIcon
			// 
			this.chkShowTodayIcon.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkShowTodayIcon.Location = new System.Drawing.Point(6, 136);
			this.chkShowTodayIcon.Size = new System.Drawing.Size(216, 16);
			this.chkShowTodayIcon.Text = "Show Today screen icon";
			this.chkShowTodayIcon.CheckStateChanged += new System.EventHandler(this.chkShowTodayIcon_CheckStateChanged);
			// 
			// frmMain
			// 
			this.ClientSize = new System.Drawing.Size(314, 265);
			this.Controls.Add(this.myTabControl);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Menu = this.MainMenu;
			this.Text = myAppName;
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Activated += new System.EventHandler(this.frmMain_Activated);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] stArgArray) 
		{
			// Only the first argument is kept; any further arguments are ignored.
			string stArg = "";
			if(stArgArray.Length!=0) stArg=stArgArray[0];
			// A window already titled myAppName means an instance is running, so that window is
			// brought forward instead of starting a second one.
			IntPtr WindowToFind = FindWindow(null, myAppName);
			if (WindowToFind.ToInt32()==0)
			{
				try
				{
					// Any exception escaping the message loop ends the program silently.
					Application.Run(new frmMain(stArg));
				}
				catch
				{
				}
			}
			else
			{
				SetForegroundWindow(WindowToFind);
			}
		}

		#region Menu Selections
		/// <summary>
		/// Opens the registration form without waiting for it; a new form is created on every
		/// click.
		/// </summary>
		private void mnuToolsRegistration_Click(object sender, System.EventArgs e)
		{
			Form myForm = new frmRegistration();
			myForm.Show();
		}

		/// <summary>
		/// Releases the telephony line and removes the notify icon first; detaching frmMain_Closing
		/// keeps that handler from setting Cancel while the application exits.
		/// </summary>
		private void mnuToolsExit_Click(object sender, System.EventArgs e)
		{
			myDisposeTAPI();
			myNotifyIcon.Remove();
			this.Closing -= new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			Application.Exit();
		}

		private void mnuHelpAbout_Click(object sender, System.EventArgs e)
		{
      Form myForm = new frmAbout();
			myForm.Show();
		}

    /// <summary>
    /// Starts the help viewer at the contents anchor of the program's help page; the result of the
    /// launch is not checked.
    /// </summary>
    private void mnuHelpHelp_Click(object sender, System.EventArgs e)
    {
      ProcessInfo pi = new ProcessInfo();
      CreateProcess(@"\windows\peghelp.exe", @"\windows\stayconnected.htm#main_contents", pi);
    }


		#endregion

		/// <summary>
		/// Stores the inverse of the box as NoDial, so checked writes 0 and unchecked writes 1. The
		/// value reaches WriteString as a one-character string whose character code equals the
		/// number. Setting Checked in frmMain_Load fires this handler when the value changes, which
		/// writes the same flag back.
		/// </summary>
		private void chkDialIfNotConnected_CheckStateChanged(object sender, System.EventArgs e)
		{
			UInt32 mdw;
			string stValue;
			if (chkDialIfNotConnected.Checked==true)
			{
				inNoDial=0;
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(inNoDial));
					myRegistry.WriteString(mdw, "NoDial", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
			else
			{
				inNoDial=1;
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(inNoDial));
					myRegistry.WriteString(mdw, "NoDial", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}

		}

		/// <summary>
		/// Checked stores DisableAudio as 1; myConnect reads inDisableAudio to decide whether to
		/// report status and play the fail sound.
		/// </summary>
		private void chkDisableAudio_CheckStateChanged(object sender, System.EventArgs e)
		{
			UInt32 mdw;
			string stValue;
			if (chkDisableAudio.Checked==true)
			{
        inDisableAudio=1;
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(inDisableAudio));
					myRegistry.WriteString(mdw, "DisableAudio", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
			else
			{
				inDisableAudio=0;
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(inDisableAudio));
					myRegistry.WriteString(mdw, "DisableAudio", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
		}

		/// <summary>
		/// Checked stores AllowClose as 1, which lets frmMain_Closing exit instead of refusing the
		/// close.
		/// </summary>
		private void chkAllowClose_CheckStateChanged(object sender, System.EventArgs e)
		{
			UInt32 mdw;
			string stValue;
			if (chkAllowClose.Checked==true)
			{
				inAllowClose=1;
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(inAllowClose));
					myRegistry.WriteString(mdw, "AllowClose", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
			else
			{
				inAllowClose=0;
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(inAllowClose));
					myRegistry.WriteString(mdw, "AllowClose", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
		}

		/// <summary>
		/// Rewrites the Startup shortcut before storing NoMinimize, which is inverted like NoDial:
		/// checked adds the "m" switch and writes 0.
		/// </summary>
		private void chkMinimize_CheckStateChanged(object sender, System.EventArgs e)
		{
			UInt32 mdw;
			string stValue;
			if (chkMinimize.Checked==true)
			{
        myEnableMinimize();
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(0));
					myRegistry.WriteString(mdw, "NoMinimize", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
			else
			{
        myDisableMinimize();
				mdw=myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stValue = Convert.ToString(Convert.ToChar(1));
					myRegistry.WriteString(mdw, "NoMinimize", "REG_DWORD",stValue);
				}
				myRegistry.CloseKey(mdw);
			}
		}



		#region Form Methods
		/// <summary>
		/// Always cancels the close first; only when inAllowClose is 1 does it clean up and exit,
		/// so otherwise a close request leaves the window open.
		/// </summary>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel=true;
			if (Convert.ToBoolean(inAllowClose)==true)
			{
				myDisposeTAPI();
				myNotifyIcon.Remove();
				this.Closing -= new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
				Application.Exit();
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke: swaps in the second banner image and shows
		/// Connected.
		/// </summary>
		private void myIsConnected(object sender, EventArgs e)
		{
			pictureBox1.Visible=false;
      pictureBox2.Visible=true;
			lblStatus.Text="Connected";
		}

		/// <summary>
		/// Reverse of myIsConnected; the first banner image is the one shown at start.
		/// </summary>
		private void myIsDisconnected(object sender, EventArgs e)
		{
			pictureBox1.Visible=true;
			pictureBox2.Visible=false;
			lblStatus.Text="Disconnected";
		}

		/// <summary>
		/// Closes the line before shutting down the session; only the line's Dispose is wrapped in
		/// a catch.
		/// </summary>
		private void myDisposeTAPI()
		{
			if(myLine!=null)
			{
				try
				{
					myLine.Dispose();
					myLine = null;
				}
				catch
				{
				}
			}
			if(myTapi!=null)
			{
				myTapi.Shutdown();
				myTapi = null;
			}	
		}

		/// <summary>
		/// Starts a fresh session each time: any old session and line are dropped with errors
		/// ignored, then a new Tapi is created and kept even if Initialize fails.
		/// </summary>
		private void myInitialiseTAPI()
		{
			if(myTapi!=null)
			{
				try
				{
					myTapi.Shutdown();
					myTapi=null;
				}
				catch
				{
				}
			}

			myTapi = new Tapi();
			try
			{
				myTapi.Initialize();
			}
			catch
			{
			}

			if(myLine!=null)
			{
				try
				{
					myLine.Dispose();
					myLine = null;
				}
				catch
				{
				}
			}

			// Opens the first device whose line name is exactly "Cellular Line" for voice and
			// modem media, as owner and monitor; setting i to NumDevices ends the loop after a
			// match. A device whose query or open throws is skipped, and with no match myLine
			// stays null.
			for(int i = 0; i < myTapi.NumDevices; i++)
			{
				try
				{
					LINEDEVCAPS myDevCaps;
					myTapi.GetDevCaps(i, out myDevCaps);
					if(myDevCaps.LineName=="Cellular Line")
					{
						LINEMEDIAMODE dwMediaModes = LINEMEDIAMODE.INTERACTIVEVOICE | LINEMEDIAMODE.DATAMODEM;
						myLine = myTapi.CreateLine(i, dwMediaModes, LINECALLPRIVILEGE.MONITOR | LINECALLPRIVILEGE.OWNER);
						i=myTapi.NumDevices;//get out of loop
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Sets boThreadRunning and disables the connect controls on the UI thread before starting
		/// myConnect, so a second click or tick cannot start another thread in between.
		/// </summary>
		private void myConnectThread()
		{
			boThreadRunning=true;
			myDisableControls();
			Thread myThread;
			myThread=new Thread(new ThreadStart(myConnect));
			myThread.Start();
		}

		private void myConnect()
		{
			boThreadRunning=true;
			myInitialiseTAPI();
			// Requesting a web page is what makes the device dial a data connection. The response
			// itself is ignored, and any failure, an unusable Ping URL included, is swallowed.
			try
			{
				HttpWebRequest myWebRequest = (HttpWebRequest)WebRequest.Create(stPingURL);
				// Timeout is in milliseconds, so the request gives up after 10 seconds.
				myWebRequest.Timeout=10000;
				HttpWebResponse myWebResponse = (HttpWebResponse)myWebRequest.GetResponse();
				myWebResponse.Close();
			}
			catch
			{
			}
			// The connected or disconnected status and the fail sound are updated only when audio
			// is enabled. With audio disabled, the status is left to the next timer tick.
			// A host name that does not resolve counts as disconnected, as it does on a timer tick.
			if (inDisableAudio==0)
			{
				try
				{
					string myHost = Dns.GetHostName();
					IPHostEntry myIpHostEntry = Dns.GetHostByName(myHost);
					if (myIpHostEntry.AddressList[0].ToString()==IPAddress.Loopback.ToString())
					{
						mySoundFail();
						this.Invoke(new EventHandler(this.myIsDisconnected));
					}
					else
					{
						this.Invoke(new EventHandler(this.myIsConnected));
					}
				}
				catch
				{
					mySoundFail();
					this.Invoke(new EventHandler(this.myIsDisconnected));
				}
			}

			// The controls stay disabled if the licence was lost in the meantime;
			// myReEnableControls checks boLicensed again on the UI thread.
			if(boLicensed==true)
			{
				this.Invoke(new EventHandler(this.myReEnableControls));
			}
			// Cleared last, after the Invoke calls have returned, so the timer cannot start a
			// check while status is still being posted.
			boThreadRunning=false;
		}

		private void myReEnableControls(object sender, EventArgs e)
		{
			if(boLicensed==true)
			{
				btnConnectNow.Enabled=true;
				mnuToolsConnect.Enabled=true;
				mnuToolsExit.Enabled=true;
			}
		}

		/// <summary>
		/// Exit is disabled too, so the program cannot be closed from the menu during a connect
		/// attempt.
		/// </summary>
		private void myDisableControls()
		{
			btnConnectNow.Enabled=false;
			mnuToolsConnect.Enabled=false;
			mnuToolsExit.Enabled=false;
		}

    /// <summary>
    /// Shows the form and brings it forward; the window is found by title, as in Main.
    /// </summary>
    private void myNotifyIcon_Click(object sender, EventArgs e)
    {
      IntPtr WindowToFind = FindWindow(null, myAppName);
      this.Visible=true;
      SetForegroundWindow(WindowToFind);
    }

		#endregion

		#region Misc Methods
		/// <summary>
		/// Passes a zeroed 128-byte startup block and null attributes, environment and directory;
		/// returns true when the native call returns non-zero. A null pi is replaced so the call
		/// always has a buffer, but the caller then cannot see the handles.
		/// </summary>
		public static bool CreateProcess(string ExeName, string CmdLine, ProcessInfo pi) 
		{
			// if no processInfo structure is provided, then allocate one
			if (pi == null) 
			{
				pi = new ProcessInfo();
			}

			byte[] startupInfoBytes = new byte[128];

			int retVal = CreateProcess(ExeName, CmdLine, // application name and command line
				IntPtr.Zero, // process attributes
				IntPtr.Zero, // thread attributes
				0, // inherit handles
				0, // creation flags
				IntPtr.Zero, // environment
				IntPtr.Zero, // current directory
				startupInfoBytes, // startup info
				pi);

			// the function returns non-zero if it was successful
			return retVal != 0;
		}

		/// <summary>
		/// Plays conn_fail.wav from the directory the assembly was loaded from.
		/// </summary>
		private void mySoundFail()
		{
			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase)+"\\conn_fail.wav";
			Sound mySound = new Sound(path);
			mySound.Play();
		}

		/// <summary>
		/// Minimises the window found by title, with the same steps as the "m" switch in
		/// frmMain_Load.
		/// </summary>
		public void myMinimizer(object sender, EventArgs e)
		{
			System.IntPtr hwnd = FindWindow(null, myAppName);
			ShowWindow(hwnd,SW_MINIMIZE);
		}

		/// <summary>
		/// Reads the first line of mStayConnected.lnk in the Startup folder and, unless it already
		/// ends in "m", rewrites it as length#"exe path" m, where length counts the quoted command.
		/// For example, the command "\a.exe" m is 10 characters long, giving 10#"\a.exe" m. A
		/// missing shortcut or any other failure is ignored.
		/// </summary>
		private void myEnableMinimize()
		{
			try
			{
				StringBuilder myBuffer= new StringBuilder();
				SHGetSpecialFolderPath(0, myBuffer, CSIDL_STARTUP, 0);
				string myFileName=myBuffer.ToString()+"\\mStayConnected.lnk";
				StreamReader myStreamReader = new StreamReader(myFileName);
				string myShortcutLine;
				myShortcutLine=myStreamReader.ReadLine();
				myStreamReader.Close();
				if(!myShortcutLine.EndsWith("m"))
				{
					string myShortcut=@"""" + Path.GetFullPath(Assembly.GetExecutingAssembly().GetName().CodeBase) + @""" m";
					myShortcut=Convert.ToString(myShortcut.Length)+@"#"+myShortcut;
					File.Delete(myFileName);
					StreamWriter myStreamWriter = new StreamWriter(myFileName, false);
					myStreamWriter.Write(myShortcut);
					myStreamWriter.Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Opposite of myEnableMinimize: a shortcut ending in "m" is rewritten without the switch,
		/// for example 8#"\a.exe".
		/// </summary>
		private void myDisableMinimize()
		{
			try
			{
				StringBuilder myBuffer= new StringBuilder();
				SHGetSpecialFolderPath(0, myBuffer, CSIDL_STARTUP, 0);
				string myFileName=myBuffer.ToString()+"\\mStayConnected.lnk";
				StreamReader myStreamReader = new StreamReader(myFileName);
				string myShortcutLine;
				myShortcutLine=myStreamReader.ReadLine();
				myStreamReader.Close();
				if(myShortcutLine.EndsWith("m"))
				{
					string myShortcut=@"""" + Path.GetFullPath(Assembly.GetExecutingAssembly().GetName().CodeBase) + @"""";
					myShortcut=Convert.ToString(myShortcut.Length)+@"#"+myShortcut;
					File.Delete(myFileName);
					StreamWriter myStreamWriter = new StreamWriter(myFileName, false);
					myStreamWriter.Write(myShortcut);
					myStreamWriter.Close();
				}
			}
			catch
			{
			}		
		}


		#endregion

		/// <summary>
		/// Opens the telephony line, then loads each flag from stAppKey into its field and control;
		/// setting a check box or numCheckEvery here can fire its handler, which writes the value
		/// back. When the key cannot be opened, the fields keep their defaults, the timer stays at
		/// 5 seconds and stPingURL stays unset.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			boThreadRunning=false;
			
			// Get parameters from windows registry

			myInitialiseTAPI();

      try{lblStatus.BackColor=System.Drawing.Color.White;}
      catch{}
			UInt32 mdw = 0;
			mdw=myRegistry.OpenKey("HKLM", stAppKey);
			if (mdw!=0)
			{
				inNoDial=myRegistry.ReadDWord(mdw, "NoDial"); // 0=auto dial enabled : 1=autodial disabled
				if (inNoDial==1)
				{
					chkDialIfNotConnected.Checked=false;
				}
				else
				{
					chkDialIfNotConnected.Checked=true;
				}

        inDisableAudio=myRegistry.ReadDWord(mdw, "DisableAudio"); //1=disable audio notifications
        if (inDisableAudio==1)
        {
          chkDisableAudio.Checked=true;
        }
        else
        {
          chkDisableAudio.Checked=false;
        }

        inAllowClose=myRegistry.ReadDWord(mdw, "AllowClose"); //1=allow os to request close program: 0=refuse os requests to close
        if (inAllowClose==1)
        {
          chkAllowClose.Checked=true;
        }
        else
        {
          chkAllowClose.Checked=false;
        }

        inNoMinimize=myRegistry.ReadDWord(mdw, "NoMinimize"); //0=enable minimize: 1= disable minimize
        // The shortcut is synced with the stored flag on every load, not only when the box
        // changes.
        if (inNoMinimize==1)
        {
          chkMinimize.Checked=false;
          myDisableMinimize();
        }
        else
        {
          chkMinimize.Checked=true;
          myEnableMinimize();
        }

        inHideTodayIcon=myRegistry.ReadDWord(mdw, "HideTodayIcon"); //0=show today screen icon : 1=hide today screen icon
        if (inHideTodayIcon==1)
        {
          chkShowTodayIcon.Checked=false;
        }
        else
        {
          chkShowTodayIcon.Checked=true;
          myNotifyIcon.Add();
        }

        inCheckEvery = myRegistry.ReadDWord(mdw, "CheckEvery"); //frequency with which to check connection
				// For example, a stored 15 gives numCheckEvery 15 and a 15000 ms timer, while a
				// stored 0 falls back to 5 and 5000 ms.
				if (inCheckEvery==0) inCheckEvery=5;
				numCheckEvery.Value=inCheckEvery;
				Timer.Interval=inCheckEvery*1000;
        
				stPingURL=myRegistry.ReadString(mdw, "PingURL");
        if (stPingURL.Length==0) stPingURL="http://www.pinghost.example";
        txtPingURL.Text=stPingURL;
 
				myRegistry.CloseKey(mdw);
			}

			stAppPath = Assembly.GetExecutingAssembly().GetName().CodeBase;

			// The "m" switch from the Startup shortcut minimises the window as soon as it loads.
			if (stSwitch=="m")
			{
				System.IntPtr hwnd = FindWindow(null, myAppName);
				ShowWindow(hwnd,SW_MINIMIZE);

			}



		}

		/// <summary>
		/// Runs the licence check on every activation unless a connect attempt is running;
		/// boThreadRunning is held true meanwhile so the timer and buttons stay idle. Because
		/// boLicensed starts false each time, a check that fails leaves the program unlicensed.
		/// </summary>
		private void frmMain_Activated(object sender, System.EventArgs e)
		{
      myInputPanel.Enabled=false;

			if (boThreadRunning==false)
			{
				boThreadRunning=true;
				boLicensed=false;

				// Check registration profile

				UInt32 mdw;
				// A missing trial key is created empty, which the trial branch below treats as a
				// first run.
				mdw = myRegistry.OpenKey("HKCR", stRegKey);
				if (mdw!=0)
				{
					stDate = myRegistry.ReadString(mdw, "Default");
				}
				else
				{
					myRegistry.CreateKey("HKCR", stRegKey);
					stDate="";
				}
				myRegistry.CloseKey(mdw);

				// Besides the registration string, four DWORDs set to 1 disable the Registration
				// menu item, Exit, About and the Options tab.
				mdw = myRegistry.OpenKey("HKLM", stAppKey);
				if (mdw!=0)
				{
					stRegistration = myRegistry.ReadString(mdw, "Registration");
          int mdwDisableRegistration=myRegistry.ReadDWord(mdw, "DisableRegistration");
          if(mdwDisableRegistration==1)
          {
            mnuToolsRegistration.Enabled=false;
          }
          else
          {
            mnuToolsRegistration.Enabled=true;
          }

          int mdwDisableExit=myRegistry.ReadDWord(mdw, "DisableExit");
          if(mdwDisableExit==1)
          {
            mnuToolsExit.Enabled=false;
          }
          else
          {
            mnuToolsExit.Enabled=true;
          }
          
          int mdwDisableAbout=myRegistry.ReadDWord(mdw, "DisableAbout");
          if(mdwDisableAbout==1)
          {
            mnuHelpAbout.Enabled=false;
          }
          else
          {
            mnuHelpAbout.Enabled=true;
          }

          int mdwDisableOptions=myRegistry.ReadDWord(mdw, "DisableOptions");
          if(mdwDisableOptions==1)
          {
            tabOptions.Enabled=false;
          }
          else
          {
            tabOptions.Enabled=true;
          }

          myRegistry.CloseKey(mdw);
				}

        // registered user?
				if (stRegistration!="")
				{
					try  // may fail if stRegistration is blank or has been corrupted 
					{
						string stHashed;
						stHashed=myRegistration.UnHash(stRegistration);
						int myInt=String.Compare(myApp,0,stHashed,0,(myApp.Length),true,System.Globalization.CultureInfo.InvariantCulture);
						if (myInt==0)
						{
              lblRegistered.Text = "This software is Registered";
							lblRegistered.Visible=false;
							lblDays.Visible=false;
							btnConnectNow.Enabled=true;
							mnuToolsConnect.Enabled=true;
							boLicensed=true;
						}
						else
						{
              lblRegistered.Text = "This software is Unregistered";
						}
					}
					catch
					{
              lblRegistered.Text = "This software is Unregistered";
					}
				}

        // display trial period available
				if (boLicensed==false)
				{
					try
					{
						lblRegistered.Visible=true;
						lblDays.Visible=true;

						if (stDate!="")
						{
							string MyString;
							MyString=myRegistration.UnHash(stDate);
							DateTime myInitial = Convert.ToDateTime(MyString);
							DateTime myDateTime = Convert.ToDateTime(DateTime.Today.ToShortDateString());
							TimeSpan myTimeSpan = myDateTime.Subtract(myInitial);
							if (myTimeSpan.Days>15)
							{
                lblDays.Text="Trial time remaining: 0 days";
								btnConnectNow.Enabled=false;
								mnuToolsConnect.Enabled=false;
								boLicensed=false;
							}
							else
							{
                lblDays.Text="Trial time remaining: " + Convert.ToString(15-myTimeSpan.Days) + " days";
								boLicensed=true;
							}
						}
						else
						{
              // First run: today's date is hashed and stored as the trial start, and the full 15
              // days are granted even when the key cannot be opened for the write.
              string MyString;
              string stCoded;
              MyString=DateTime.Today.ToShortDateString();
              stCoded=myRegistration.Hash(MyString);
              mdw = myRegistry.OpenKey("HKCR", stRegKey);
              lblDays.Text="Trial time remaining: 15 days";
              boLicensed=true;
              if (mdw!=0)
              {
                myRegistry.WriteString(mdw, "Default", "REG_SZ",stCoded);
                myRegistry.CloseKey(mdw);
              }
						}
					}
					catch
					{
            lblDays.Text="Trial time remaining: 0 days";
						btnConnectNow.Enabled=false;
						mnuToolsConnect.Enabled=false;
						boLicensed=false;
					}
				}
        // end of display trial period available

        frmMain_Resize(null,null);

				// The layout call above relies on lblRegistered's visibility having just been set,
				// since that visibility picks the short-screen layout.
				boThreadRunning=false;
			}//end of if statement active
		}

		/// <summary>
		/// A connect starts only when no attempt is running and the program is licensed;
		/// mnuToolsConnect_Click applies the same guard.
		/// </summary>
		private void btnConnectNow_Click(object sender, System.EventArgs e)
		{
			if (boThreadRunning==false && boLicensed==true)
			{
				myConnectThread();
			}
		}

		private void mnuToolsConnect_Click(object sender, System.EventArgs e)
		{
			if (boThreadRunning==false && boLicensed==true)
			{
				myConnectThread();
			}
		}

		/// <summary>
		/// DoEvents lets pending UI messages run first. The device counts as connected when the
		/// first address for its own host name is not loopback, and any error counts as
		/// disconnected.
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.DoEvents();
			if (boThreadRunning==false && boLicensed==true)
			{
				bool boConnected=false;
				try 
				{
					string myHost = Dns.GetHostName();
					IPHostEntry myIpHostEntry = Dns.GetHostByName(myHost);
					if (myIpHostEntry.AddressList[0].ToString()!=IPAddress.Loopback.ToString())
					{
						this.Invoke(new EventHandler(this.myIsConnected));
						boConnected=true;
					}
					else
					{
						this.Invoke(new EventHandler(this.myIsDisconnected));
						boConnected=false;
					}
				}
				catch
				{
					this.Invoke(new EventHandler(this.myIsDisconnected));
					boConnected=false;
				}

				// The enum's name is compared as text; a connect starts only when the radio is
				// fully on, the check found no connection and auto-dial is enabled (inNoDial is
				// 0).
				LINEEQUIPSTATE myEquipmentState=0;
				LINERADIOSUPPORT myRadioSupport=0;
				// With no line open, the equipment state stays unknown and the tick does not dial.
				if(myLine!=null) NativeTapi.lineGetEquipmentState(myLine.hLine, out myEquipmentState, out myRadioSupport);

				if((myEquipmentState.ToString()=="FULL")&&(boConnected==false)&&(inNoDial==0))
				{
					myConnectThread();
				}

			}

		}

		/// <summary>
		/// Bound to both TextChanged and ValueChanged, so one edit can write twice. The timer
		/// interval follows the field even if the key did not open; for example, 300 seconds gives
		/// 300000 ms.
		/// </summary>
		private void numCheckEvery_ValueChanged(object sender, System.EventArgs e)
		{
			UInt32 mdw=myRegistry.OpenKey("HKLM", stAppKey);
			if (mdw!=0)
			{
				inCheckEvery=Convert.ToInt32(numCheckEvery.Value);
				string stValue = Convert.ToString(Convert.ToChar(inCheckEvery));
				myRegistry.WriteString(mdw, "CheckEvery", "REG_DWORD",stValue);
			}
			myRegistry.CloseKey(mdw);
			Timer.Interval=inCheckEvery*1000;
		}

		/// <summary>
		/// Every keystroke is written to the registry; stPingURL changes only when the key opens.
		/// </summary>
		private void txtPingURL_TextChanged(object sender, System.EventArgs e)
		{
			UInt32 mdw=myRegistry.OpenKey("HKLM", stAppKey);
			if (mdw!=0)
			{
        stPingURL=txtPingURL.Text;
				myRegistry.WriteString(mdw, "PingURL", "REG_SZ",stPingURL);
			}
			myRegistry.CloseKey(mdw);
		}

		/// <summary>
		/// Stretches the tab, lines and text box to the client width and right-aligns the 320-pixel
		/// banners, so at width 240 they start at -80. Below 240 pixels high, the banner shrinks to
		/// 47 rows when the licence labels are shown and to 79 otherwise; at 240 or more, the
		/// designer's 93-row layout is restored.
		/// </summary>
		private void frmMain_Resize(object sender, System.EventArgs e)
		{
      this.myTabControl.Size= new System.Drawing.Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
      pictureBox1.Left=this.ClientRectangle.Width-320;
      pictureBox2.Left=this.ClientRectangle.Width-320;
      panelButtonsUpperLine.Width=this.ClientRectangle.Width;
      panelButtons.Width=this.ClientRectangle.Width;
      panelButtonsLowerLine.Width=this.ClientRectangle.Width;
      panelOptions.Width=this.ClientRectangle.Width;
      txtPingURL.Width=this.ClientRectangle.Width-8;
      
      
      if(this.ClientRectangle.Height<240)
        {
        if(lblRegistered.Visible==true)
        {
          pictureBox1.Height=47;
          pictureBox2.Height=47;
          panelButtonsUpperLine.Location=new Point(0,47);
          panelButtons.Location=new Point(0,48);
          panelButtonsLowerLine.Location=new Point(0,72);
          this.chkDialIfNotConnected.Location = new Point(4,80);
          lblCheckConnEvery.Top=100;
          numCheckEvery.Top=96;
          lblSecs.Top=100;
          lblRegistered.Location= new Point(4,128);
          lblDays.Location=new Point(4,144);
        }
        else
        {
          pictureBox1.Height=79;
          pictureBox2.Height=79;
          panelButtonsUpperLine.Location=new Point(0,79);
          panelButtons.Location=new Point(0,80);
          panelButtonsLowerLine.Location=new Point(0,104);
          this.chkDialIfNotConnected.Location = new Point(4,112);
          lblCheckConnEvery.Top=132;
          numCheckEvery.Top=128;
          lblSecs.Top=132;
          lblRegistered.Location=new Point(4,160);
          lblDays.Location=new Point(4,176);
        }
        }
      else
        {
          pictureBox1.Height=93;
          pictureBox2.Height=93;
          panelButtonsUpperLine.Location=new Point(0,93);
          panelButtons.Location=new Point(0,94);
          panelButtonsLowerLine.Location=new Point(0,118);
          this.chkDialIfNotConnected.Location = new Point(4,128);
          lblCheckConnEvery.Top=148;
          numCheckEvery.Top=144;
          lblSecs.Top=148;
          lblRegistered.Location=new Point(4,204);
          lblDays.Location=new Point(4,220);
        }
		}

    /// <summary>
    /// Shows the soft keyboard for the Ping URL box only; the option check boxes and the Status tab
    /// hide it again.
    /// </summary>
    private void popInputPanel(object sender, EventArgs e)
    {
		myInputPanel.Enabled=true;
    }

    private void hideInputPanel(object sender, EventArgs e)
    {
		myInputPanel.Enabled=false;
    }

    private void myTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
    {
		if(myTabControl.SelectedIndex==0) myInputPanel.Enabled=false;
    }

    /// <summary>
    /// Adds or removes the notify icon and stores HideTodayIcon inverted, so checked writes 0.
    /// </summary>
    private void chkShowTodayIcon_CheckStateChanged(object sender, System.EventArgs e)
    {
      UInt32 mdw;
      string stValue;
      if (chkShowTodayIcon.Checked==true)
      {
        myNotifyIcon.Add();
        mdw=myRegistry.OpenKey("HKLM", stAppKey);
        if (mdw!=0)
        {
          stValue = Convert.ToString(Convert.ToChar(0));
          myRegistry.WriteString(mdw, "HideTodayIcon", "REG_DWORD",stValue);
        }
        myRegistry.CloseKey(mdw);
      }
      else
      {
        myNotifyIcon.Remove();
        mdw=myRegistry.OpenKey("HKLM", stAppKey);
        if (mdw!=0)
        {
          stValue = Convert.ToString(Convert.ToChar(1));
          myRegistry.WriteString(mdw, "HideTodayIcon", "REG_DWORD",stValue);
        }
        myRegistry.CloseKey(mdw);
      }
    }
  }// eof class
}//eof namespace
