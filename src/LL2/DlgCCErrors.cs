/*
 * The one modeless window that lists the warnings of the completeness check. Module1 empties and
 * hides it (InitCCWarningWnd), adds a line per record set more than once (AddMultSetWarning) and
 * shows it (ShowMultSetWarningWnd). Closing it disposes it; getDlgCCErrors then builds a new one.
 */
namespace LL2
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class DlgCCErrors : Form
    {
        public ListBox listBox;
        private static DlgCCErrors theDlgCCErrors;

        public DlgCCErrors()
        {
            this.listBox = new ListBox();
            this.listBox.Dock = DockStyle.Fill;
            this.listBox.IntegralHeight = false;
            this.listBox.Name = "listBox";
            this.ClientSize = new Size(420, 200);
            this.Controls.Add(this.listBox);
            this.MinimizeBox = false;
            this.Name = "DlgCCErrors";
            this.ShowInTaskbar = false;
            this.Text = "Completeness Check Warnings";
            if (LLForm.pLLForm != null)
            {
                this.Owner = LLForm.pLLForm;
            }
        }

        public static DlgCCErrors getDlgCCErrors()
        {
            if (theDlgCCErrors == null || theDlgCCErrors.IsDisposed)
            {
                theDlgCCErrors = new DlgCCErrors();
            }
            return theDlgCCErrors;
        }

        public static new void Close()
        {
            if (theDlgCCErrors != null)
            {
                theDlgCCErrors.Dispose();
                theDlgCCErrors = null;
            }
        }
    }
}
