/*
 * Shows the monitor revision of the ladder being edited and the status and revision of two control
 * programs, and lets the user load, run or stop each one. Update_AB_Dlg is the single refresh path:
 * it asks Module1 to re-read the controller state, then sets labels, button enablement and captions
 * from Module1's shared status fields. Every button handler follows the same order: it disables the
 * relevant buttons, shows a progress message, calls Module1, waits one second, refreshes through
 * Update_AB_Dlg, and then notifies the main form. Permission checks run last in each refresh, so
 * they can only disable buttons, never enable them.
 */
using System;
using System.Drawing;
namespace LL2 {
	public partial class DlgLoadRunProgram : System.Windows.Forms.Form  {
		private System.Windows.Forms.Button buttonHelp;
		public System.Windows.Forms.Label lblRevPC;
		public System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.Label lblStatusA;
		public System.Windows.Forms.Label lblRevA;
		public System.Windows.Forms.Button buStopA;
		public System.Windows.Forms.Button buRunA;
		public System.Windows.Forms.Button buLoadA;
		public System.Windows.Forms.Button buStopB;
		public System.Windows.Forms.Button buRunB;
		public System.Windows.Forms.Button buLoadB;
		public System.Windows.Forms.GroupBox groupBox2;
		public System.Windows.Forms.Label lblStatusB;
		public System.Windows.Forms.Label lblRevB;
		public System.Windows.Forms.Button buClose;
		private System.Windows.Forms.Label lblDisabled;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Original button captions, saved once in the constructor so each refresh can strip the "
		/// ***Disabled***" suffix that an earlier refresh may have appended.
		/// </summary>
		string sLoadA;
		string sRunA;
		string sStopA;
		string sLoadB;
		string sRunB;
		string sStopB;

		// This method updates the form to show current PgmRdyInfo
		unsafe void Update_AB_Dlg() {
			// If the controller info can't be read, the dialog result becomes Cancel and nothing
			// below runs, so the labels and buttons keep their previous state.
			if ( !Module1.GetCtrlPgmRdyInfo() )
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
			else {
				// Captions are reset before any status logic runs; without this, each refresh
				// under missing permissions would append another suffix.
				buLoadA.Text = sLoadA;
				buRunA.Text = sRunA;
				buStopA.Text = sStopA;
				buLoadB.Text = sLoadB;
				buRunB.Text = sRunB;
				buStopB.Text = sStopB;
				// The notice stays hidden unless a permission check below actually disables a
				// button that was enabled.
				lblDisabled.Visible = false;
				lblRevPC.Text = "Monitor program revision = " + RevToStr( Module1.MonRev() );
				// In the not-loaded branch, Load is turned on and Run and Stop are turned off.
				if ( Module1.usStatusPgmA == (ushort)Module1.OBC_CTL_STATUS.CTL_NOT_LOAD ) {
					lblStatusA.Text = "Not loaded.";
					lblRevA.Text = "";
					buLoadA.Enabled = true;
					buRunA.Enabled = false;
					buStopA.Enabled = false;
				} else {
					// The revision is the uint read through the unsafe pointer at the AddrIdx.REV
					// entry of Module1.pA_Addresses, formatted by RevToStr.
					lblRevA.Text = "Program A revision = " + RevToStr( *( (uint*)( Module1.pA_Addresses + (int)AddrIdx.REV ) ) );
					// Running and Simulating are handled the same way: Load and Run are locked and
					// only Stop is allowed. Every other loaded status counts as idle.
					switch ( Module1.usStatusPgmA ) {
						case (ushort)Module1.OBC_CTL_STATUS.CTL_RUNNING:
							lblStatusA.Text = "Running.";
							buLoadA.Enabled = false;
							buRunA.Enabled = false;
							buStopA.Enabled = true;
							break;
						case (ushort)Module1.OBC_CTL_STATUS.CTL_SIMULATING:
							lblStatusA.Text = "Simulating.";
							buLoadA.Enabled = false;
							buRunA.Enabled = false;
							buStopA.Enabled = true;
							break;
						default:
							lblStatusA.Text = "Loaded but not running.";
							buLoadA.Enabled = true;
							buRunA.Enabled = true;
							buStopA.Enabled = false;
							break;
					}
				}
				if ( Module1.usStatusPgmB == (ushort)Module1.OBC_CTL_STATUS.CTL_NOT_LOAD ) {
					lblStatusB.Text = "Not loaded.";
					lblRevB.Text = "";
					buLoadB.Enabled = true;
					buRunB.Enabled = false;
					buStopB.Enabled = false;
				} else {
					// Same handling as program A, reading from Module1.pB_Addresses and
					// usStatusPgmB.
					lblRevB.Text = "Program B revision = " + RevToStr( *( (uint*)( Module1.pB_Addresses + (int)AddrIdx.REV ) ) );
					switch ( Module1.usStatusPgmB ) {
						case (ushort)Module1.OBC_CTL_STATUS.CTL_RUNNING:
							lblStatusB.Text = "Running.";
							buLoadB.Enabled = false;
							buRunB.Enabled = false;
							buStopB.Enabled = true;
							break;
						case (ushort)Module1.OBC_CTL_STATUS.CTL_SIMULATING:
							lblStatusB.Text = "Simulating.";
							buLoadB.Enabled = false;
							buRunB.Enabled = false;
							buStopB.Enabled = true;
							break;
						default:
							lblStatusB.Text = "Loaded but not running.";
							buLoadB.Enabled = true;
							buRunB.Enabled = true;
							buStopB.Enabled = false;
							break;
					}
				}

				// Disable Load, Run, and Stop when the permission checks fail
				if ( !Module1.LoadProgramPermission() ) {
					// Only buttons that the status logic left enabled get the suffix. A button
					// that is already disabled because of program state is not marked.
					if ( buLoadA.Enabled ) {
						buLoadA.Text += " ***Disabled***";
						buLoadA.Enabled = false;
						lblDisabled.Visible = true;
					}
					if ( buLoadB.Enabled ) {
						buLoadB.Text += " ***Disabled***";
						buLoadB.Enabled = false;
						lblDisabled.Visible = true;
					}
				}
				// A single Run/Stop permission covers all four Run and Stop buttons of both
				// programs.
				if ( !Module1.RunStopProgramPermission() ) {
					if ( buRunA.Enabled ) {
						buRunA.Text += " ***Disabled***";
						buRunA.Enabled = false;
						lblDisabled.Visible = true;
					}
					if ( buStopA.Enabled ) {
						buStopA.Text += " ***Disabled***";
						buStopA.Enabled = false;
						lblDisabled.Visible = true;
					}
					if ( buRunB.Enabled ) {
						buRunB.Text += " ***Disabled***";
						buRunB.Enabled = false;
						lblDisabled.Visible = true;
					}
					if ( buStopB.Enabled ) {
						buStopB.Text += " ***Disabled***";
						buStopB.Enabled = false;
						lblDisabled.Visible = true;
					}
				}
			}
		} // end of Update_AB_Dlg()

		/// <summary>
		/// Captions are captured after InitializeComponent and before the first refresh, so the
		/// saved text never contains the suffix. On any failure, the form is disposed and the
		/// exception is rethrown to the caller.
		/// </summary>
		public DlgLoadRunProgram() {
			try {
				InitializeComponent();
				sLoadA = buLoadA.Text;
				sRunA  = buRunA.Text;
				sStopA = buStopA.Text;
				sLoadB = buLoadB.Text;
				sRunB  = buRunB.Text;
				sStopB = buStopB.Text;
				Update_AB_Dlg();
			}
			catch {
				Dispose();
				throw;
			}
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				try {
					if( components != null )
						components.Dispose();
				}
				finally {
					base.Dispose( disposing );
				}
			} else {
				base.Dispose( disposing );
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// buClose returns OK and is also the AcceptButton, so pressing Enter closes the dialog
		/// with OK.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgLoadRunProgram));
			this.lblRevPC = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buStopA = new System.Windows.Forms.Button();
			this.buRunA = new System.Windows.Forms.Button();
			this.buLoadA = new System.Windows.Forms.Button();
			this.lblStatusA = new System.Windows.Forms.Label();
			this.lblRevA = new System.Windows.Forms.Label();
			this.buStopB = new System.Windows.Forms.Button();
			this.buRunB = new System.Windows.Forms.Button();
			this.buLoadB = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblStatusB = new System.Windows.Forms.Label();
			this.lblRevB = new System.Windows.Forms.Label();
			this.buClose = new System.Windows.Forms.Button();
			this.lblDisabled = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblRevPC
			// 
			this.lblRevPC.AutoSize = true;
			this.lblRevPC.Location = new System.Drawing.Point(10, 7);
			this.lblRevPC.Name = "lblRevPC";
			this.lblRevPC.Size = new System.Drawing.Size(113, 13);
			this.lblRevPC.TabIndex = 0;
			this.lblRevPC.Text = "Current program status";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox1.Controls.Add(this.buStopA);
			this.groupBox1.Controls.Add(this.buRunA);
			this.groupBox1.Controls.Add(this.buLoadA);
			this.groupBox1.Controls.Add(this.lblStatusA);
			this.groupBox1.Controls.Add(this.lblRevA);
			this.groupBox1.Location = new System.Drawing.Point(8, 32);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(369, 112);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Control Program \"A\"";
			// 
			// buStopA
			// 
			this.buStopA.Location = new System.Drawing.Point(249, 58);
			this.buStopA.Name = "buStopA";
			this.buStopA.Size = new System.Drawing.Size(106, 43);
			this.buStopA.TabIndex = 4;
			this.buStopA.Text = "Stop Program \"A\"";
			this.buStopA.UseVisualStyleBackColor = true;
			this.buStopA.Click += new System.EventHandler(this.buStopA_Click);
			// 
			// buRunA
			// 
			this.buRunA.Location = new System.Drawing.Point(133, 58);
			this.buRunA.Name = "buRunA";
			this.buRunA.Size = new System.Drawing.Size(106, 43);
			this.buRunA.TabIndex = 3;
			this.buRunA.Text = "Run Program \"A\"";
			this.buRunA.UseVisualStyleBackColor = true;
			this.buRunA.Click += new System.EventHandler(this.buRunA_Click);
			// 
			// buLoadA
			// 
			this.buLoadA.Location = new System.Drawing.Point(17, 58);
			this.buLoadA.Name = "buLoadA";
			this.buLoadA.Size = new System.Drawing.Size(106, 43);
			this.buLoadA.TabIndex = 2;
			this.buLoadA.Text = "Load Program \"A\"";
			this.buLoadA.UseVisualStyleBackColor = true;
			this.buLoadA.Click += new System.EventHandler(this.buLoadA_Click);
			// 
			// lblStatusA
			// 
			this.lblStatusA.AutoSize = true;
			this.lblStatusA.Location = new System.Drawing.Point(30, 36);
			this.lblStatusA.Name = "lblStatusA";
			this.lblStatusA.Size = new System.Drawing.Size(117, 13);
			this.lblStatusA.TabIndex = 1;
			this.lblStatusA.Text = "Loaded but not running";
			// 
			// lblRevA
			// 
			this.lblRevA.AutoSize = true;
			this.lblRevA.Location = new System.Drawing.Point(30, 17);
			this.lblRevA.Name = "lblRevA";
			this.lblRevA.Size = new System.Drawing.Size(105, 13);
			this.lblRevA.TabIndex = 0;
			this.lblRevA.Text = "Program \"A\" revision";
			// 
			// buStopB
			// 
			this.buStopB.Location = new System.Drawing.Point(249, 58);
			this.buStopB.Name = "buStopB";
			this.buStopB.Size = new System.Drawing.Size(106, 43);
			this.buStopB.TabIndex = 4;
			this.buStopB.Text = "Stop Program \"B\"";
			this.buStopB.UseVisualStyleBackColor = true;
			this.buStopB.Click += new System.EventHandler(this.buStopB_Click);
			// 
			// buRunB
			// 
			this.buRunB.Location = new System.Drawing.Point(133, 58);
			this.buRunB.Name = "buRunB";
			this.buRunB.Size = new System.Drawing.Size(106, 43);
			this.buRunB.TabIndex = 3;
			this.buRunB.Text = "Run Program \"B\"";
			this.buRunB.UseVisualStyleBackColor = true;
			this.buRunB.Click += new System.EventHandler(this.buRunB_Click);
			// 
			// buLoadB
			// 
			this.buLoadB.Location = new System.Drawing.Point(17, 58);
			this.buLoadB.Name = "buLoadB";
			this.buLoadB.Size = new System.Drawing.Size(106, 43);
			this.buLoadB.TabIndex = 2;
			this.buLoadB.Text = "Load Program \"B\"";
			this.buLoadB.UseVisualStyleBackColor = true;
			this.buLoadB.Click += new System.EventHandler(this.buLoadB_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.buStopB);
			this.groupBox2.Controls.Add(this.buRunB);
			this.groupBox2.Controls.Add(this.buLoadB);
			this.groupBox2.Controls.Add(this.lblStatusB);
			this.groupBox2.Controls.Add(this.lblRevB);
			this.groupBox2.Location = new System.Drawing.Point(9, 156);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(369, 114);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Control Program \"B\"";
			// 
			// lblStatusB
			// 
			this.lblStatusB.AutoSize = true;
			this.lblStatusB.Location = new System.Drawing.Point(30, 36);
			this.lblStatusB.Name = "lblStatusB";
			this.lblStatusB.Size = new System.Drawing.Size(117, 13);
			this.lblStatusB.TabIndex = 1;
			this.lblStatusB.Text = "Loaded but not running";
			// 
			// lblRevB
			// 
			this.lblRevB.AutoSize = true;
			this.lblRevB.Location = new System.Drawing.Point(30, 17);
			this.lblRevB.Name = "lblRevB";
			this.lblRevB.Size = new System.Drawing.Size(105, 13);
			this.lblRevB.TabIndex = 0;
			this.lblRevB.Text = "Program \"B\" revision";
			// 
			// buClose
			// 
			this.buClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buClose.Location = new System.Drawing.Point(161, 281);
			this.buClose.Name = "buClose";
			this.buClose.Size = new System.Drawing.Size(68, 38);
			this.buClose.TabIndex = 3;
			this.buClose.Text = "Close";
			this.buClose.UseVisualStyleBackColor = true;
			// 
			// lblDisabled
			// 
			this.lblDisabled.CausesValidation = false;
			this.lblDisabled.ForeColor = System.Drawing.Color.Red;
			this.lblDisabled.Location = new System.Drawing.Point(251, 278);
			this.lblDisabled.Name = "lblDisabled";
			this.lblDisabled.Size = new System.Drawing.Size(126, 42);
			this.lblDisabled.TabIndex = 4;
			this.lblDisabled.Text = "***Function Disabled***\r\nby SENTINEL Key \r\nPermissions";
			this.lblDisabled.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblDisabled.Visible = false;
			// 
			// buttonHelp
			// 
			this.buttonHelp.Location = new System.Drawing.Point(302, 8);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 26);
			this.buttonHelp.TabIndex = 5;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// DlgLoadRunProgram
			// 
			this.AcceptButton = this.buClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(386, 328);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.lblDisabled);
			this.Controls.Add(this.buClose);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblRevPC);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgLoadRunProgram";
			this.Text = "Load or Run Program";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DlgLoadRunProgram_HelpRequested);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buStopA_Click(object sender, System.EventArgs e) {
			// Update() repaints the label right away, because the calls that follow block the UI
			// thread and no paint message would be processed until they finish.
			lblStatusA.Text = "Stopping Control Program A . . .";
			lblStatusA.Update();
			// Both Stop buttons call the same StopLL with no program argument.
			Module1.StopLL();
			// The fixed one-second pause on the UI thread gives the controller time to change
			// state before Update_AB_Dlg reads it again.
			System.Threading.Thread.Sleep( 1000 );
			Update_AB_Dlg();
			Module1.LLFormEnableEditMonitorModeConfiguration();
		}

		private void buStopB_Click(object sender, System.EventArgs e) {
			lblStatusB.Text = "Stopping Control Program B . . .";
			lblStatusB.Update();
			Module1.StopLL();
			System.Threading.Thread.Sleep( 1000 );
			Update_AB_Dlg();
			Module1.LLFormEnableEditMonitorModeConfiguration();
		}

		private void buLoadA_Click(object sender, System.EventArgs e) {
			// Nothing happens unless PrepareToLoad returns true. The argument to LoadLL selects
			// the target slot: 1 for A here, 2 for B in the next handler.
			if ( Module1.PrepareToLoad() ) {
				// Both Load buttons are disabled during the blocking load so that a second load
				// cannot be started. The refresh afterwards re-enables them according to the new
				// status.
				buLoadA.Enabled = buLoadB.Enabled = false;
				lblStatusA.Text = "Loading PC program to Control Program A . . .";
				lblStatusA.Update();
				Module1.LoadLL( 1 );
				System.Threading.Thread.Sleep( 1000 );
				Update_AB_Dlg();
				Module1.LLFormEnableEditMonitorModeConfiguration();
			}
		}

		private void buLoadB_Click(object sender, System.EventArgs e) {
			if ( Module1.PrepareToLoad() ) {
				buLoadA.Enabled = buLoadB.Enabled = false;
				lblStatusB.Text = "Loading PC program to Control Program B . . .";
				lblStatusB.Update();
				Module1.LoadLL( 2 );
				System.Threading.Thread.Sleep( 1000 );
				Update_AB_Dlg();
				Module1.LLFormEnableEditMonitorModeConfiguration();
			}
		}

		/// <summary>
		/// The caution prompt appears only when program B is running. A QueryUser result of 0
		/// cancels. Any other result, or B not running, falls through to the else branch and runs
		/// A.
		/// </summary>
		private void buRunA_Click(object sender, System.EventArgs e) {
			if ( ( ( Module1.usStatusPgmB == (ushort)Module1.OBC_CTL_STATUS.CTL_RUNNING )
				&& ( Module1.QueryUser( "CAUTION:  Program B is currently running on the control.  "
				+ "Consider any and all consequences pertaining to changing this program before running it.  "
				+ "No responsibility is assumed or implied by Obtanix Governor Company for damage to the "
				+ "engine, turbine, or other type of prime mover or possible personal injury or loss of life due "
				+ "to an on-line change.\n\n"
				+ "Do you still want to run program A?", "Run Pgm A" ) == 0 ) ) ) {
				// no action
			}
			else {
				// Both Run buttons are disabled until the refresh recomputes them.
				buRunA.Enabled = buRunB.Enabled = false;
				lblStatusA.Text = "Starting to run Control Program A . . .";
				lblStatusA.Update();
				Module1.RunLL( 1 );
				System.Threading.Thread.Sleep( 1000 );
				Update_AB_Dlg();
				Module1.LLFormEnableEditMonitorModeConfiguration();
			}
		}

		/// <summary>
		/// Mirrors buRunA_Click with the roles reversed: the prompt appears when A is running, and
		/// RunLL is called with 2.
		/// </summary>
		private void buRunB_Click(object sender, System.EventArgs e) {
			if ( ( ( Module1.usStatusPgmA == (ushort)Module1.OBC_CTL_STATUS.CTL_RUNNING )
				&& ( Module1.QueryUser( "CAUTION:  Program A is currently running on the control.  "
				+ "Consider any and all consequences pertaining to changing this program before running it.  "
				+ "No responsibility is assumed or implied by Obtanix Governor Company for damage to the "
				+ "engine, turbine, or other type of prime mover or possible personal injury or loss of life due "
				+ "to an on-line change.\n\n"
				+ "Do you still want to run program B?", "Run Pgm B" ) == 0 ) ) ) {
				// no action
			}
			else {
				buRunA.Enabled = buRunB.Enabled = false;
				lblStatusB.Text = "Starting to run Control Program B . . .";
				lblStatusB.Update();
				Module1.RunLL( 2 );
				System.Threading.Thread.Sleep( 1000 );
				Update_AB_Dlg();
				Module1.LLFormEnableEditMonitorModeConfiguration();
			}
		}

		// This is the function that gets called by the framework/OS when the
		// user types F1 or clicks on the help button.  It brings up the help file.
		private void DlgLoadRunProgram_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
			// Opens the LoadRunStop topic in the help file that the main form's help provider
			// uses. The Help button below opens the same topic.
			System.Windows.Forms.Help.ShowHelp( this, LLForm.pLLForm.llHelpProvider.HelpNamespace,
				LLHelp.LoadRunStop() );
		}

		// This function is the "Help" Button Callback which brings up the help file.
		private void buttonHelp_Click(object sender, System.EventArgs e) {
			System.Windows.Forms.Help.ShowHelp( this, LLForm.pLLForm.llHelpProvider.HelpNamespace,
				LLHelp.LoadRunStop() );
		}
	}
}
