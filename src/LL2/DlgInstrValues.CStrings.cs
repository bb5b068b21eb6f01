/*
 * The C-string forms of reading a slot's text: the typed text and the selected entry's prompt are
 * copied into the caller's buffers through Module1.StringToASCIIZ.
 */
using System;

namespace LL2
{
    public partial class DlgInstrValues
    {
        public string InstrParamGetSelectedString(int n)
        {
            string newString = null;
            string origString = null;
            InstrParamGetSelected(n, ref newString, ref origString);
            return (newString != null) ? newString : "";
        }

        unsafe public val_rec InstrParamGetSelected(int n, SByte* s, SByte* orig)
        {
            string newString = null;
            string origString = null;
            val_rec pValRec = InstrParamGetSelected(n, ref newString, ref origString);
            if (s != null) Module1.StringToASCIIZ((newString != null) ? newString : "", s);
            if (orig != null) Module1.StringToASCIIZ((origString != null) ? origString : "", orig);
            return pValRec;
        }
    }
}
