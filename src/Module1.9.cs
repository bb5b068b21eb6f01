/*
 * [screen] Placeholder: the value tables, the screen set-up and the drawing and layout of rungs.
 */
using System;

partial class Module1
{
    internal static void setIsAnyRungSelected(bool b) { ahh = b; }
    internal static void InitLLdata() { throw new NotImplementedException("[screen]"); }
    internal static void LLInitScreenAndDisplay() { throw new NotImplementedException("[screen]"); }
    internal static void display_screen(bool bClearRung) { throw new NotImplementedException("[screen]"); }
    internal static int display_rung(rung_rec rung, int screen_row, bool bClearRung) { throw new NotImplementedException("[screen]"); }
    internal static void setup_col_row_values(rung_rec rung, int row) { throw new NotImplementedException("[screen]"); }
    internal static void ass(clsInstruction inst, rung_rec rung, int valOffset) { throw new NotImplementedException("[screen]"); }
    internal static unsafe clsInstruction aqs(clsInstruction inst, int col, int row, bool* foundExactLocation) { throw new NotImplementedException("[screen]"); }
    internal static unsafe void aqo(clsInstruction inst, bool* adjusted) { throw new NotImplementedException("[screen]"); }
    internal static bool SelectInstAtColRow(uint col, uint row, bool bDblClk) { throw new NotImplementedException("[screen]"); }
    internal static unsafe bool SelectInstNearColRow(uint col, uint row, bool* foundExactLocation) { throw new NotImplementedException("[screen]"); }
}
