/*
 * [edit] Placeholder: the dialog that asks for one line of text.
 */
using System;
using System.Windows.Forms;

namespace LL2
{
    public class DlgGetInputString : Form
    {
        public unsafe void setPrompt(sbyte* s) { throw new NotImplementedException("[edit]"); }
        public unsafe void setStringValue(sbyte* s) { throw new NotImplementedException("[edit]"); }
        public unsafe void getStringValue(sbyte* s) { throw new NotImplementedException("[edit]"); }
    }
}
