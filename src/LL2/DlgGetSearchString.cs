/*
 * [check] Placeholder: the search dialog.
 */
using System;
using System.Windows.Forms;

namespace LL2
{
    public class DlgGetSearchString : Form
    {
        public unsafe void setStringValue(sbyte* s) { throw new NotImplementedException("[check]"); }
        public unsafe void getStringValue(sbyte* s) { throw new NotImplementedException("[check]"); }
        public void setCheckComments(bool b) { throw new NotImplementedException("[check]"); }
        public bool getCheckComments() { throw new NotImplementedException("[check]"); }
        public void setMatchWholeString(bool b) { throw new NotImplementedException("[check]"); }
        public bool getMatchWholeString() { throw new NotImplementedException("[check]"); }
    }
}
