/*
 * A modal dialog that asks for one line of text, such as the comment of a comment rung. The caller
 * sets the prompt and the starting text as null-terminated signed-byte strings and reads the
 * edited text back into its own buffer; OK closes with DialogResult.OK (Enter maps to it) and
 * Cancel with DialogResult.Cancel (Esc maps to it).
 */
using System;
using System.Windows.Forms;

namespace LL2
{
    public class DlgGetInputString : Form
    {
        private System.Windows.Forms.Label lblPrompt;
        private System.Windows.Forms.TextBox tbValue;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        public DlgGetInputString()
        {
            InitializeComponent();
        }

        unsafe public void setPrompt(SByte* s)
        {
            lblPrompt.Text = new string(s);
        }

        unsafe public void setStringValue(SByte* s)
        {
            tbValue.Text = new string(s);
        }

        /// <summary>
        /// Copies the text into the caller's buffer through Module1.StringToASCIIZ; the textbox
        /// takes at most 255 characters, so a 256-byte buffer always holds it.
        /// </summary>
        unsafe public void getStringValue(SByte* s)
        {
            Module1.StringToASCIIZ(tbValue.Text, s);
        }

        void InitializeComponent()
        {
            this.lblPrompt = new System.Windows.Forms.Label();
            this.tbValue = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblPrompt.AutoSize = true;
            this.lblPrompt.Location = new System.Drawing.Point(8, 10);
            this.lblPrompt.Name = "lblPrompt";
            this.tbValue.Location = new System.Drawing.Point(8, 30);
            this.tbValue.MaxLength = 255;
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(500, 20);
            this.tbValue.TabIndex = 0;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(368, 60);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 26);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(448, 60);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(518, 96);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgGetInputString";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter Text";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
