/*
 * The modal search dialog: the text to look for, "Check comments" and "Match whole string", and
 * OK/Cancel. Module1.GetSearchStr fills it through the set methods and reads it back through the
 * get methods whatever the result, so after Cancel getStringValue gives an empty text, which
 * ends the search.
 */
namespace LL2
{
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    public class DlgGetSearchString : Form
    {
        private Label label1;
        private TextBox tbSearch;
        private CheckBox cbCheckComments;
        private CheckBox cbMatchWholeString;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// Builds the layout in code; AcceptButton and CancelButton let Enter and Esc close the
        /// dialog with the same DialogResult values the two buttons carry, and CenterParent places
        /// it over its owner.
        /// </summary>
        public DlgGetSearchString()
        {
            this.label1 = new Label();
            this.tbSearch = new TextBox();
            this.cbCheckComments = new CheckBox();
            this.cbMatchWholeString = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Text = "Find what:";
            this.tbSearch.Location = new Point(80, 12);
            // MaxLength 255 matches the 255-byte cap in getStringValue, so typed text reaches the
            // caller whole unless Encoding.Default needs more than one byte for some character.
            this.tbSearch.MaxLength = 255;
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.Size = new Size(200, 20);
            this.tbSearch.TabIndex = 0;
            this.cbCheckComments.AutoSize = true;
            this.cbCheckComments.Location = new Point(80, 42);
            this.cbCheckComments.Name = "cbCheckComments";
            this.cbCheckComments.TabIndex = 1;
            this.cbCheckComments.Text = "Check comments";
            this.cbMatchWholeString.AutoSize = true;
            this.cbMatchWholeString.Location = new Point(80, 66);
            this.cbMatchWholeString.Name = "cbMatchWholeString";
            this.cbMatchWholeString.TabIndex = 2;
            this.cbMatchWholeString.Text = "Match whole string";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(80, 98);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(60, 30);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(160, 98);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(60, 30);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(300, 140);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbSearch);
            this.Controls.Add(this.cbCheckComments);
            this.Controls.Add(this.cbMatchWholeString);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgGetSearchString";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Search";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public unsafe void setStringValue(sbyte* s)
        {
            // Reads the caller's bytes up to the first zero byte, so s must be terminated.
            this.tbSearch.Text = new string(s);
        }

        /// <summary>
        /// Writes at most 255 bytes and the terminator, so s needs 256 bytes.
        /// </summary>
        public unsafe void getStringValue(sbyte* s)
        {
            // DialogResult is checked here rather than the text box, so the typed text stays in
            // tbSearch after Cancel but is never handed back; the text goes out as
            // Encoding.Default bytes.
            byte[] bytes = Encoding.Default.GetBytes(base.DialogResult == DialogResult.Cancel ? "" : this.tbSearch.Text);
            // Longer byte runs are cut: 260 bytes give n = 255, so bytes 0 to 254 are copied and
            // the zero lands in s[255]; an empty text gives n = 0 and only s[0] = 0 is written.
            int n = Math.Min(bytes.Length, 255);
            for (int i = 0; i < n; i++)
            {
                // The cast keeps the bit pattern, so bytes above 127 arrive as negative sbyte
                // values.
                s[i] = (sbyte)bytes[i];
            }
            s[n] = 0;
        }

        /// <summary>
        /// The two options live only in the check boxes: the caller sets them before showing the
        /// dialog and reads them afterwards, and nothing here remembers them from one instance to
        /// the next.
        /// </summary>
        public void setCheckComments(bool b)
        {
            this.cbCheckComments.Checked = b;
        }

        /// <summary>
        /// Unlike getStringValue, this reads the box even after Cancel, so a cancelled dialog still
        /// reports whatever state the box was left in.
        /// </summary>
        public bool getCheckComments()
        {
            return this.cbCheckComments.Checked;
        }

        public void setMatchWholeString(bool b)
        {
            this.cbMatchWholeString.Checked = b;
        }

        public bool getMatchWholeString()
        {
            return this.cbMatchWholeString.Checked;
        }
    }
}
