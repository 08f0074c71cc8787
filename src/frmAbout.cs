/*
 * An About window: two labels show the name held in frmMain.myAppName and "Version " plus the
 * executing assembly's version, and its OK button closes it. Nothing is read from or written to
 * the registry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace mStayConnected
{
	/// <summary>
	/// The program's name and version.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblAppName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnOK;

		public frmAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblAppName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			// 
			// lblAppName
			// 
			this.lblAppName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblAppName.Location = new System.Drawing.Point(4, 8);
			this.lblAppName.Size = new System.Drawing.Size(232, 16);
			this.lblAppName.Text = frmMain.myAppName;
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblVersion.Location = new System.Drawing.Point(4, 26);
			this.lblVersion.Size = new System.Drawing.Size(232, 16);
			this.lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.btnOK.Location = new System.Drawing.Point(4, 50);
			this.btnOK.Size = new System.Drawing.Size(64, 22);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// frmAbout
			// 
			this.ClientSize = new System.Drawing.Size(240, 80);
			this.Controls.Add(this.lblAppName);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnOK);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "About " + frmMain.myAppName;
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
