/*
 * Windows Forms dialog that collects login credentials plus a primary IP address and FQDN, then
 * applies them to the server through SimpleConnection. The constructor fills the address fields
 * with the current server values. On Finish, save_Click works in order: it validates the input,
 * disables the controls, checks that something changed and that the IP exists on an interface,
 * logs on, asks for confirmation, calls ChangeServerIP, updates the registry, logs out, and may
 * offer a restart. On each early-exit path, ChangeControlState(true) re-enables the controls.
 */
namespace NetworkConfigGUI 
{
				/// <summary>
				/// Summary description for Form1.
				/// </summary>
			using System;
				using System.Drawing;
				using System.ComponentModel;
				using System.Windows.Forms;
			using Microsoft.Win32;
			using NetworkConfigurationLib;
				
				
				public class Form1 : System.Windows.Forms.Form
				{
					private System.Windows.Forms.TextBox newIP;
					private System.Windows.Forms.TextBox newfqdn;
					private System.Windows.Forms.Button save;
					private System.Windows.Forms.Label serverip;
					private System.Windows.Forms.Label fqdn;
					private System.Windows.Forms.Label labelISPLogin;
					private System.Windows.Forms.Label labelISPPassword;
					private System.Windows.Forms.TextBox ISPLogin;
					private System.Windows.Forms.TextBox ISPPassword;
					private System.Windows.Forms.Button cancel;
					private System.Windows.Forms.Label message;
					private System.Windows.Forms.Label label1;
					private System.Windows.Forms.Label label2;
					private System.Windows.Forms.Label label3;
					private System.Windows.Forms.Label label4;
					private System.Windows.Forms.Label label5;
				public static string mystr;
					/// <summary>
					/// Required designer variable.
					/// </summary>
					private System.ComponentModel.Container components;

					public Form1()
					{
						//
						// Required for Windows Form Designer support
						//
						InitializeComponent();

						// Prefilling with the current values lets save_Click detect an unchanged
						// submission and stop before logging on.
						newIP.Text = NetworkConfigurationLib.SimpleConnection.GetServerIPAddress();
						newfqdn.Text = NetworkConfigurationLib.SimpleConnection.GetServerFQDN();
					}

					/// <summary>
					/// Clean up any resources being used.
					/// </summary>
					protected override void Dispose( bool disposing )
					{
						if( disposing )
						{
							if (components != null) 
							{
								components.Dispose();
							}
						}
						base.Dispose( disposing );
					}

					#region Windows Form Designer generated code
					/// <summary>
					/// Required method for Designer support - do not modify
					/// the contents of this method with the code editor.
					/// </summary>
					private void InitializeComponent()
					{
						this.newIP = new System.Windows.Forms.TextBox();
						this.newfqdn = new System.Windows.Forms.TextBox();
						this.save = new System.Windows.Forms.Button();
						this.serverip = new System.Windows.Forms.Label();
						this.fqdn = new System.Windows.Forms.Label();
						this.labelISPLogin = new System.Windows.Forms.Label();
						this.labelISPPassword = new System.Windows.Forms.Label();
						this.ISPLogin = new System.Windows.Forms.TextBox();
						this.ISPPassword = new System.Windows.Forms.TextBox();
						this.cancel = new System.Windows.Forms.Button();
						this.message = new System.Windows.Forms.Label();
						this.label1 = new System.Windows.Forms.Label();
						this.label2 = new System.Windows.Forms.Label();
						this.label3 = new System.Windows.Forms.Label();
						this.label4 = new System.Windows.Forms.Label();
						this.label5 = new System.Windows.Forms.Label();
						this.SuspendLayout();
						// 
						// newIP
						// 
						this.newIP.Location = new System.Drawing.Point(168, 168);
						this.newIP.Name = "newIP";
						this.newIP.Size = new System.Drawing.Size(232, 20);
						this.newIP.TabIndex = 3;
						this.newIP.Text = "";
						// 
						// newfqdn
						// 
						this.newfqdn.Location = new System.Drawing.Point(168, 280);
						this.newfqdn.Name = "newfqdn";
						this.newfqdn.Size = new System.Drawing.Size(232, 20);
						this.newfqdn.TabIndex = 4;
						this.newfqdn.Text = "";
						// 
						// save
						// 
						this.save.Location = new System.Drawing.Point(120, 368);
						this.save.Name = "save";
						this.save.Size = new System.Drawing.Size(80, 24);
						this.save.TabIndex = 5;
						this.save.Text = "Finish";
						this.save.Click += new System.EventHandler(this.save_Click);
						// 
						// serverip
						// 
						this.serverip.Location = new System.Drawing.Point(32, 168);
						this.serverip.Name = "serverip";
						this.serverip.Size = new System.Drawing.Size(112, 16);
						this.serverip.TabIndex = 3;
						this.serverip.Text = "Primary IP Address :";
						// 
						// fqdn
						// 
						this.fqdn.Location = new System.Drawing.Point(32, 280);
						this.fqdn.Name = "fqdn";
						this.fqdn.Size = new System.Drawing.Size(120, 16);
						this.fqdn.TabIndex = 4;
						this.fqdn.Text = "Fully qualified domain name :";
						// 
						// labelISPLogin
						// 
						this.labelISPLogin.Location = new System.Drawing.Point(32, 40);
						this.labelISPLogin.Name = "labelISPLogin";
						this.labelISPLogin.Size = new System.Drawing.Size(56, 16);
						this.labelISPLogin.TabIndex = 5;
						this.labelISPLogin.Text = "Username";
						// 
						// labelISPPassword
						// 
						this.labelISPPassword.Location = new System.Drawing.Point(32, 72);
						this.labelISPPassword.Name = "labelISPPassword";
						this.labelISPPassword.Size = new System.Drawing.Size(56, 16);
						this.labelISPPassword.TabIndex = 6;
						this.labelISPPassword.Text = "Password";
						// 
						// ISPLogin
						// 
						this.ISPLogin.Location = new System.Drawing.Point(104, 40);
						this.ISPLogin.Name = "ISPLogin";
						this.ISPLogin.Size = new System.Drawing.Size(152, 20);
						this.ISPLogin.TabIndex = 1;
						this.ISPLogin.Text = "admin";

						// 
						// ISPPassword
						// 
						this.ISPPassword.Location = new System.Drawing.Point(104, 72);
						this.ISPPassword.Name = "ISPPassword";
						this.ISPPassword.PasswordChar = '*';
						this.ISPPassword.Size = new System.Drawing.Size(152, 20);
						this.ISPPassword.TabIndex = 2;
						this.ISPPassword.Text = "";
						// 
						// cancel
						// 
						this.cancel.Location = new System.Drawing.Point(224, 368);
						this.cancel.Name = "cancel";
						this.cancel.Size = new System.Drawing.Size(80, 24);
						this.cancel.TabIndex = 6;
						this.cancel.Text = "Cancel";
						this.cancel.Click += new System.EventHandler(this.cancel_Click);
						// 
						// message
						// 
						this.message.ForeColor = System.Drawing.Color.Red;
						this.message.Location = new System.Drawing.Point(40, 328);
						this.message.Name = "message";
						this.message.Size = new System.Drawing.Size(384, 32);
						this.message.TabIndex = 10;
						// 
						// label1
						// 
						this.label1.Location = new System.Drawing.Point(32, 128);
						this.label1.Name = "label1";
						this.label1.Size = new System.Drawing.Size(360, 24);
						this.label1.TabIndex = 11;
						this.label1.Text = "Enter the primary network settings of the server. This IP address will be assigne" +
							"d to all the name based domains.";
						// 
						// label2
						// 
						this.label2.Location = new System.Drawing.Point(168, 192);
						this.label2.Name = "label2";
						this.label2.Size = new System.Drawing.Size(152, 16);
						this.label2.TabIndex = 12;
						this.label2.Text = "For example : 10.70.14.1";
						// 
						// label3
						// 
						this.label3.Location = new System.Drawing.Point(32, 232);
						this.label3.Name = "label3";
						this.label3.Size = new System.Drawing.Size(384, 40);
						this.label3.TabIndex = 13;
						this.label3.Text = "Enter the fully qualified domain name (FQDN) of the server. The FQDN consists of " +
							"a host and domain name. Ensure that this FQDN resolves to the above IP address" +
							" through the Internet.";
						// 
						// label4
						// 
						this.label4.Location = new System.Drawing.Point(168, 304);
						this.label4.Name = "label4";
						this.label4.Size = new System.Drawing.Size(192, 16);
						this.label4.TabIndex = 14;
						this.label4.Text = "For example: host.mydomain.com";
						// 
						// label5
						// 
						this.label5.Location = new System.Drawing.Point(32, 16);
						this.label5.Name = "label5";
						this.label5.Size = new System.Drawing.Size(64, 16);
						this.label5.TabIndex = 15;
						this.label5.Text = "ISP Login";
						// 
						// Form1
						// 
						this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
						this.ClientSize = new System.Drawing.Size(456, 413);
						this.Controls.Add(this.label5);
						this.Controls.Add(this.label4);
						this.Controls.Add(this.label3);
						this.Controls.Add(this.label2);
						this.Controls.Add(this.label1);
						this.Controls.Add(this.message);
						this.Controls.Add(this.cancel);
						this.Controls.Add(this.ISPPassword);
						this.Controls.Add(this.ISPLogin);
						this.Controls.Add(this.newfqdn);
						this.Controls.Add(this.newIP);
						this.Controls.Add(this.labelISPPassword);
						this.Controls.Add(this.labelISPLogin);
						this.Controls.Add(this.fqdn);
						this.Controls.Add(this.serverip);
						this.Controls.Add(this.save);
						this.Name = "Form1";
						this.Text = "Network Settings";
						this.ResumeLayout(false);

					}
					#endregion

					/// <summary>
					/// Windows Forms requires a single-threaded apartment on the thread that runs
					/// the message loop.
					/// </summary>
					[STAThread]
					static void Main() 
					{
						Application.Run(new Form1());
					}


					/// <summary>
					/// Toggles every input and both buttons together, so the failure paths in
					/// save_Click can undo the disabling done before the long-running work.
					/// </summary>
					void ChangeControlState(bool state)
					{
						newIP.Enabled = state;
						newfqdn.Enabled = state;
						save.Enabled = state;
						ISPLogin.Enabled = state;
						ISPPassword.Enabled = state;
						cancel.Enabled = state;
					}


			private void save_Click(object sender, System.EventArgs e)
			{
				string strIP=newIP.Text.Trim();
				// The FQDN is lowercased before validation, so the comparisons with GetServerFQDN
				// below are exact string matches against a lowercased value.
				string strFQDN=newfqdn.Text.Trim().ToLower();
				string username = ISPLogin.Text;
				string password = ISPPassword.Text;
				string strRootKey="SOFTWARE\\Minonex\\WEBppliance";
				string messageBoxCS;
				string messageBoxCS_Title;
				bool bRestart = false;

				bool inputValSuccess=true;

				validations validationObj=new validations();

				// Because this is an else-if chain, only the first failing field is reported,
				// checked in this order: username, password, IP, FQDN.
				if(false == validationObj.isValidateUsername(username))
				{
					
					message.Text="Please give valid login name";
					inputValSuccess=false;
				}
				else if(false == validationObj.isValidatePassword(password))
				{
					message.Text="Please give valid password";
					inputValSuccess=false;
				}
				else if(false == validationObj.isValidIPAddress(strIP))
				{
					message.Text="Please give valid IP Address";
					inputValSuccess=false;
				}
				else if(false == validationObj.isValidFQDN(strFQDN))
				{
					message.Text="Please give valid FQDN";
					inputValSuccess=false;
				}
				if(inputValSuccess)
				{
					//Display message if can be displayed
					newIP.Enabled = false;
					newfqdn.Enabled = false;
					save.Enabled = false;
					ISPLogin.Enabled = false;
					ISPPassword.Enabled = false;
					cancel.Enabled = false;
					message.Text="Configuring networking setting. Please wait";
				}
				if(inputValSuccess)
				{
		
					// If both values match what the server reports now, nothing is applied and no
					// logon is attempted.
					if ((SimpleConnection.GetServerIPAddress() == strIP) &&
							(SimpleConnection.GetServerFQDN() == strFQDN))
					{
						message.Text="No change in IP Address or FQDN";
						ChangeControlState (true);
						return;
					}

					// Runs before logon, so an address that is not bound to this machine is
					// rejected without contacting the connection layer.
					if(false == validationObj.CheckNetInterface(strIP) )
					{
						message.Text ="Specified IP address could not be found. Please add the IP address if not already added";
						ChangeControlState (true);
						return;
					}

					SimpleConnection conn = null;

					// An exception from either UpdateDBComputerName or the constructor is reported
					// as a logon failure; conn then stays null, and the block at 347 is skipped.
					try{
					SimpleConnection.UpdateDBComputerName ();
					conn = new SimpleConnection (username, password, "");
					}
					catch(System.Exception ee)
					{
						message.Text = "Logon failure: unknown user name or bad password.";
						ChangeControlState(true);
					}

					if(conn != null) {
					messageBoxCS = "Changing network settings may take up substantial amount of time based" + 
							" on the number of domains hosted on your system." +
							 " At the end of this process, this utility will popup a message box. Please" +
							 " be patient while this process is in progress. "+
							"Are you sure you want to continue?";
					messageBoxCS_Title = "information";
					MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;

					DialogResult dialogResult = MessageBox.Show ( this, messageBoxCS , messageBoxCS_Title, messageBoxButtons );
					// Answering No closes the whole form rather than returning to editing.
					if ( dialogResult == DialogResult.No )
					{
						this.Close();
						return;
					}
					
					// The return value records whether ChangeServerIP needs a reboot, and it
					// drives the restart prompt at 390.
					bRestart = conn.ChangeServerIP (strIP, strFQDN );

					if (SimpleConnection.GetServerFQDN() != strFQDN)
					{
						conn.SetRedirect(strFQDN);
					}
					try
					{
					if ( SimpleConnection.GetServerIPAddress() != strIP )
						{
							string values = SimpleConnection.GetNamebasedIP();
							values = values.Replace(SimpleConnection.GetServerIPAddress(), strIP);
							SimpleConnection.SetRegistryValue(Registry.LocalMachine,strRootKey, "NamebasedIP", values );
							
							SimpleConnection.SetRegistryValue(Registry.LocalMachine,strRootKey, "ServerIP", strIP );
						}
					if ( SimpleConnection.GetServerFQDN() != strFQDN )
						{
							SimpleConnection.SetRegistryValue(Registry.LocalMachine,strRootKey, "ServerFQDN", strFQDN );
						}
					}
					catch(Exception ex)
					{
						message.Text = "Could not update registry values for IP Address";
					}
					conn.LogOut();
					// Reached even after the registry catch above, so this text replaces the
					// registry error message.
					message.Text="Network settings have been configured.";
					if ( bRestart == true )
					{
						messageBoxCS = "Network Settings have been configured. \nThe computer needs to be restarted for the changes to take effect. \nDo you want to restart the computer?";
						messageBoxCS_Title = "information";
						messageBoxButtons = MessageBoxButtons.YesNo;

						dialogResult = MessageBox.Show ( this, messageBoxCS , messageBoxCS_Title, messageBoxButtons );
						if ( dialogResult == DialogResult.Yes )
						{
							ServerOps serverOps = new ServerOps();
							if ( !serverOps.DoRestart() )
								Console.WriteLine("\nAuto restart could not be initiated, please restart manually.");
						}
						else
						{
							// Declining the restart disposes and closes the form; accepting leaves
							// it open while ServerOps attempts the reboot.
							this.Dispose(true);
							this.Close();
						}
					}
					}
				}
			}

			private void cancel_Click(object sender, System.EventArgs e)
			{
				string messageBoxCS = "Are you sure you want to exit?";
				string messageBoxCs_Title = "Minonex Pro";
				MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;

				DialogResult dialogResult = MessageBox.Show ( this, messageBoxCS , messageBoxCs_Title, messageBoxButtons );
				if ( dialogResult == DialogResult.Yes )
				{
					// Disposing the main form ends Application.Run started in Main, which exits
					// the program.
					this.Dispose(true);
				}
			}
	}

}
