/*
 * A modal Windows Forms dialog that edits a controller's Ethernet link: remote IP address, port,
 * timeout in seconds and request retry count. A caller fills it through the set methods, shows it,
 * and on an OK result reads the values back through the get methods. The port, timeout and retries
 * are held both in fields and in text boxes. The set methods write both, while the OK handler
 * reparses the text boxes into the fields. The IP address lives only in its text box.
 */
namespace LL2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class DlgPortConfig : Form
    {
        private Button buttonHelp;
        /// <summary>
        /// Last accepted port. The OK handler only stores values from 1 to 65535, but setPortNumber
        /// takes any uint.
        /// </summary>
        private uint portnum;
        private int timeout;
        private int reqRetries;
        private Button buttonOK;
        private Button buttonCancel;
        private Label label1;
        private Label lblAppTimeStamp;
        private TextBox tbRemoteIPAddr;
        private TextBox tbPortNum;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox tbReqRetries;
        private Label label7;
        private TextBox tbTimeOut;
        private ErrorProvider errorProvider;
        private IContainer components;

        /// <summary>
        /// If InitializeComponent throws, the finally block disposes the partly built form before
        /// the exception propagates. flag marks that construction finished normally.
        /// </summary>
        public DlgPortConfig()
        {
            bool flag = false;
            try
            {
                this.InitializeComponent();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the component container, which also owns the ErrorProvider created with it in
        /// InitializeComponent.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                IDisposable disposable = this.components;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// The Help button and F1 (through HelpRequested) open the same topic from the main form's
        /// help file.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, LLForm.pLLForm.llHelpProvider.HelpNamespace, LLHelp.PortConfiguration());
        }

        /// <summary>
        /// Checks all four fields in one pass, so every bad field shows its error icon at once.
        /// DialogResult is set to OK only when none failed, and that closes the modal dialog.
        /// Otherwise the form stays open, because the OK button itself carries no DialogResult.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            bool flag = false;
            // Clears earlier errors so that fields corrected since the last try lose their icon.
            this.errorProvider.SetError(this.tbRemoteIPAddr, "");
            this.errorProvider.SetError(this.tbPortNum, "");
            this.errorProvider.SetError(this.tbTimeOut, "");
            this.errorProvider.SetError(this.tbReqRetries, "");
            // The address is only checked for being blank or the all-zero default. Its format is
            // not parsed.
            if ((this.tbRemoteIPAddr.Text == "") || (this.tbRemoteIPAddr.Text == "0.0.0.0"))
            {
                this.errorProvider.SetError(this.tbRemoteIPAddr, "Must specify a valid nnn.nnn.nnn.nnn IP Address");
                flag = true;
            }
            try
            {
                // Convert.ToUInt16 throws for empty text, non-digits or values above 65535 (for
                // example "70000"), which lands in the catch. "0" parses but is rejected below.
                ushort num = Convert.ToUInt16(this.tbPortNum.Text);
                if (num > 0)
                {
                    this.portnum = num;
                }
                else
                {
                    this.errorProvider.SetError(this.tbPortNum, "Must be a non-zero 16-bit unsigned integer value");
                    flag = true;
                }
            }
            catch (Exception)
            {
                this.errorProvider.SetError(this.tbPortNum, "Must be a non-zero 16-bit unsigned integer value");
                flag = true;
            }
            try
            {
                // Negative numbers parse but fail the check below: "-1" sets the error, while "0"
                // is accepted.
                int num2 = Convert.ToInt32(this.tbTimeOut.Text);
                if (num2 >= 0)
                {
                    this.timeout = num2;
                }
                else
                {
                    this.errorProvider.SetError(this.tbTimeOut, "Must be a non-negative integer value");
                    flag = true;
                }
            }
            catch (Exception)
            {
                this.errorProvider.SetError(this.tbTimeOut, "Must be a non-negative integer value");
                flag = true;
            }
            try
            {
                int num3 = Convert.ToInt32(this.tbReqRetries.Text);
                if (num3 >= 0)
                {
                    this.reqRetries = num3;
                }
                else
                {
                    this.errorProvider.SetError(this.tbReqRetries, "Must be a non-negative integer value");
                    flag = true;
                }
            }
            catch (Exception)
            {
                this.errorProvider.SetError(this.tbReqRetries, "Must be a non-negative integer value");
                flag = true;
            }
            if (!flag)
            {
                base.DialogResult = DialogResult.OK;
            }
        }

        private void DlgPortConfig_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, LLForm.pLLForm.llHelpProvider.HelpNamespace, LLHelp.PortConfiguration());
        }

        /// <summary>
        /// Called with true from Dispose(). It frees the component container first, and the finally
        /// block still lets Form release its resources if that throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Builds the layout. The ErrorProvider is tied to the components container so it is
        /// disposed with it. OK is the AcceptButton, so Enter runs validation. Cancel is the
        /// CancelButton with DialogResult.Cancel, so Escape closes the dialog without validating.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = null;
            this.components = new System.ComponentModel.Container();
            manager = new ComponentResourceManager(typeof(DlgPortConfig));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.label1 = new Label();
            this.lblAppTimeStamp = new Label();
            this.tbRemoteIPAddr = new TextBox();
            this.tbPortNum = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.errorProvider = new ErrorProvider(this.components);
            this.label6 = new Label();
            this.tbTimeOut = new TextBox();
            this.label7 = new Label();
            this.tbReqRetries = new TextBox();
            this.buttonHelp = new Button();
            ((ISupportInitialize)this.errorProvider).BeginInit();
            base.SuspendLayout();
            this.buttonOK.Location = new Point(0x1b, 200);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(60, 30);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(0x71, 200);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(60, 30);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(1, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x7f, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Application Time Stamp:  ";
            this.lblAppTimeStamp.AutoSize = true;
            this.lblAppTimeStamp.Location = new Point(0x7e, 7);
            this.lblAppTimeStamp.Name = "lblAppTimeStamp";
            this.lblAppTimeStamp.Size = new Size(15, 13);
            this.lblAppTimeStamp.TabIndex = 3;
            this.lblAppTimeStamp.Text = "ts";
            this.tbRemoteIPAddr.Location = new Point(0x8d, 0x25);
            this.tbRemoteIPAddr.Name = "tbRemoteIPAddr";
            this.tbRemoteIPAddr.Size = new Size(0x5d, 20);
            this.tbRemoteIPAddr.TabIndex = 4;
            this.tbRemoteIPAddr.Text = "0.0.0.0";
            this.tbPortNum.Location = new Point(0x8d, 0x4c);
            this.tbPortNum.Name = "tbPortNum";
            this.tbPortNum.Size = new Size(0x5d, 20);
            this.tbPortNum.TabIndex = 5;
            this.tbPortNum.Text = "0";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x2a, 40);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x62, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Remote IP Address";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0x23, 0x4f);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x6a, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Remote Port Number";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(0x76, 0x3a);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x70, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "e.g.  nnn.nnn.nnn.nnn";
            this.label5.AutoSize = true;
            this.label5.Location = new Point(0x76, 0x63);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x67, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "e.g.   (1024 - 65535)";
            this.errorProvider.ContainerControl = this;
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0x59, 0x87);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x60, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "TimeOut (seconds)";
            this.tbTimeOut.Location = new Point(0xba, 0x84);
            this.tbTimeOut.Name = "tbTimeOut";
            this.tbTimeOut.Size = new Size(0x30, 20);
            this.tbTimeOut.TabIndex = 11;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(0x65, 0xa1);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x53, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Request Retries";
            this.tbReqRetries.Location = new Point(0xba, 0x9e);
            this.tbReqRetries.Name = "tbReqRetries";
            this.tbReqRetries.Size = new Size(0x30, 20);
            this.tbReqRetries.TabIndex = 13;
            this.buttonHelp.Location = new Point(0xca, 200);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new Size(0x3c, 30);
            this.buttonHelp.TabIndex = 14;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new EventHandler(this.buttonHelp_Click);
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(0x124, 0xf8);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.tbReqRetries);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.tbTimeOut);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbPortNum);
            this.Controls.Add(this.tbRemoteIPAddr);
            this.Controls.Add(this.lblAppTimeStamp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon) manager.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgPortConfig";
            this.Text = "Ethernet Port Configuration";
            this.HelpRequested += new HelpEventHandler(this.DlgPortConfig_HelpRequested);
            ((ISupportInitialize)this.errorProvider).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public uint getPortNumber()
        {
            return this.portnum;
        }

        public int getPortTimeOut()
        {
            return this.timeout;
        }

        public int getReqRetries()
        {
            return this.reqRetries;
        }

        /// <summary>
        /// Returns the text box contents exactly as typed; nothing is trimmed or checked here.
        /// </summary>
        public string getRemoteIPAddr()
        {
            return this.tbRemoteIPAddr.Text;
        }

        public void setControlApplicationTimeStampLabel(string ts)
        {
            this.lblAppTimeStamp.Text = ts;
        }

        /// <summary>
        /// Writes both the field and the text box, so the getter returns this value if the dialog
        /// is cancelled, and OK reparses the same text.
        /// </summary>
        public void setPortNumber(uint pn)
        {
            this.portnum = pn;
            this.tbPortNum.Text = Convert.ToString(pn);
        }

        public void setPortTimeOut(int tout)
        {
            this.timeout = tout;
            this.tbTimeOut.Text = Convert.ToString(tout);
        }

        public void setReqRetries(int retries)
        {
            this.reqRetries = retries;
            this.tbReqRetries.Text = Convert.ToString(retries);
        }

        public void setRemoteIPAddr(string rmtaddr)
        {
            this.tbRemoteIPAddr.Text = rmtaddr;
        }
    }
}
