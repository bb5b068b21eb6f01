/*
 * [check] Placeholder: the list of completeness check warnings.
 */
using System;
using System.Windows.Forms;

namespace LL2
{
    public class DlgCCErrors : Form
    {
        public ListBox listBox = new ListBox();
        public static DlgCCErrors getDlgCCErrors() { throw new NotImplementedException("[check]"); }
        public static new void Close() { throw new NotImplementedException("[check]"); }
    }
}
