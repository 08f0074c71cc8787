/*
 * A one-field window whose Register button writes the typed text as the REG_SZ value Registration
 * under frmMain.stAppKey in HKLM, then closes. A blank box is written as an empty string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using EvveRix.Registry;

namespace mStayConnected
{
	/// <summary>
	/// Stores the registration code as typed. It checks nothing itself: frmMain checks the code on
	/// its next activation.
	/// </summary>
	public class frmRegistration : System.Windows.Forms.Form
	{
		private EvveRix.Registry.Registry myRegistry;
		private System.Windows.Forms.Label lblRegistration;
		private System.Windows.Forms.TextBox txtRegistration;
		private System.Windows.Forms.Button btnRegister;

		public frmRegistration()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			myRegistry = new EvveRix.Registry.Registry();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblRegistration = new System.Windows.Forms.Label();
			this.txtRegistration = new System.Windows.Forms.TextBox();
			this.btnRegister = new System.Windows.Forms.Button();
			// 
			// lblRegistration
			// 
			this.lblRegistration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblRegistration.Location = new System.Drawing.Point(4, 8);
			this.lblRegistration.Size = new System.Drawing.Size(232, 16);
			this.lblRegistration.Text = "Registration code:";
			// 
			// txtRegistration
			// 
			this.txtRegistration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtRegistration.Location = new System.Drawing.Point(4, 26);
			this.txtRegistration.Size = new System.Drawing.Size(232, 21);
			// 
			// btnRegister
			// 
			this.btnRegister.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.btnRegister.Location = new System.Drawing.Point(4, 54);
			this.btnRegister.Size = new System.Drawing.Size(72, 22);
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// frmRegistration
			// 
			this.ClientSize = new System.Drawing.Size(240, 84);
			this.Controls.Add(this.lblRegistration);
			this.Controls.Add(this.txtRegistration);
			this.Controls.Add(this.btnRegister);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Registration";
		}
		#endregion

		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			// A zero handle skips the write, but CloseKey still runs and the window still closes,
			// so a failed open gives no message.
			UInt32 mdw=myRegistry.OpenKey("HKLM", frmMain.stAppKey);
			if (mdw!=0)
			{
				myRegistry.WriteString(mdw, "Registration", "REG_SZ", txtRegistration.Text);
			}
			myRegistry.CloseKey(mdw);
			this.Close();
		}
	}
}
