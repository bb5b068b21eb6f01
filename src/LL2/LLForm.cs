/*
 * The main window. Placeholder of the [build] issue: every member the code calls is declared
 * with its signature; the [screen] issue writes the window itself.
 */
using System;
using System.Windows.Forms;

namespace LL2
{
    public class LLForm : Form
    {
        public static LLForm pLLForm;
        public HelpProvider llHelpProvider = new HelpProvider();
        public string portconfigRmtAddr;
        public uint portconfigNetPort;
        public int portconfigTimeOut;
        public int portconfigRequestRetries;
        public string controlApplicationDateStamp;

        public bool AnyInstructionLocked() { throw new NotImplementedException("[screen]"); }
        public bool AppChangedSinceMonRev() { throw new NotImplementedException("[screen]"); }
        public bool AppChangedSinceSave() { throw new NotImplementedException("[screen]"); }
        public void EnableEditMonitorModeConfiguration() { throw new NotImplementedException("[screen]"); }
        public void EnableUndeleteMenuCmd(bool bEnable) { throw new NotImplementedException("[screen]"); }
        public void Error_Message(string message) { throw new NotImplementedException("[screen]"); }
        public bool FormIsMinimized() { throw new NotImplementedException("[screen]"); }
        public bool IsEditMode() { throw new NotImplementedException("[screen]"); }
        public bool IsMonitoring() { throw new NotImplementedException("[screen]"); }
        public void LockColor(bool bLockedTrue) { throw new NotImplementedException("[screen]"); }
        public void MonitorWarningColors() { throw new NotImplementedException("[screen]"); }
        public int QueryUser(string msg, string title) { throw new NotImplementedException("[screen]"); }
        public unsafe int QueryUser(sbyte* szQuery, sbyte* szTitle) { throw new NotImplementedException("[screen]"); }
        public int RunTries() { throw new NotImplementedException("[screen]"); }
        public void SaveLL() { throw new NotImplementedException("[files]"); }
        public unsafe sbyte* StringToASCIIZ(string S, sbyte* buff) { throw new NotImplementedException("[screen]"); }
        public unsafe sbyte* StringToASCIIZ(string S) { throw new NotImplementedException("[screen]"); }
        public void SystemError_Message(string message) { throw new NotImplementedException("[screen]"); }
        public void TellUser(string msg, string title) { throw new NotImplementedException("[screen]"); }
        public unsafe void TellUser(sbyte* szMsg, sbyte* szTitle) { throw new NotImplementedException("[screen]"); }
        public bool TunedSomeConstantsSinceSave() { throw new NotImplementedException("[screen]"); }
        public void UpdateStatusBar(string message) { throw new NotImplementedException("[screen]"); }
        public void clrline() { throw new NotImplementedException("[screen]"); }
        public void clrscr() { throw new NotImplementedException("[screen]"); }
        public void curinst_colors() { throw new NotImplementedException("[screen]"); }
        public void entry_colors() { throw new NotImplementedException("[screen]"); }
        public void foot_colors() { throw new NotImplementedException("[screen]"); }
        public int getNumDisplayColumns() { throw new NotImplementedException("[screen]"); }
        public int getNumDisplayRows() { throw new NotImplementedException("[screen]"); }
        public void gotorc(int row, int col) { throw new NotImplementedException("[screen]"); }
        public bool llformGetCheckComments() { throw new NotImplementedException("[screen]"); }
        public bool llformGetMatchWholeString() { throw new NotImplementedException("[screen]"); }
        public bool llformGetPageBreaksInPrintFile() { throw new NotImplementedException("[screen]"); }
        public void llformSetCheckComments(bool val) { throw new NotImplementedException("[screen]"); }
        public void llformSetMatchWholeString(bool val) { throw new NotImplementedException("[screen]"); }
        public void monitor_highlight_colors() { throw new NotImplementedException("[screen]"); }
        public void normal_colors() { throw new NotImplementedException("[screen]"); }
        public void pop_colors() { throw new NotImplementedException("[screen]"); }
        public void putStringn(string s, int n) { throw new NotImplementedException("[screen]"); }
        public void put_DIV_205(int n) { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_BEGIN_LEFT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_BEGIN_RIGHT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_END_LEFT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_END_RIGHT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_NEW_LEFT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_NEW_RIGHT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_ONLY_LEFT() { throw new NotImplementedException("[screen]"); }
        public void put_RAIL_ONLY_RIGHT() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG(int n) { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_DOWNONLY() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_HLEFT() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_HRIGHT() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_LLEFT() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_LRIGHT() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_LUPSIDEDOWNBACKWARDS() { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_RAIL_BORDER(int n) { throw new NotImplementedException("[screen]"); }
        public void put_RUNG_TDOWN() { throw new NotImplementedException("[screen]"); }
        public void putch(char c) { throw new NotImplementedException("[screen]"); }
        public void putchfill(char c, int n) { throw new NotImplementedException("[screen]"); }
        public unsafe void putsn(char* s, int n) { throw new NotImplementedException("[screen]"); }
        public unsafe void putstrn(sbyte* s, int n) { throw new NotImplementedException("[screen]"); }
        public void reverse_video() { throw new NotImplementedException("[screen]"); }
        public void same_colors() { throw new NotImplementedException("[screen]"); }
        public void selected_colors() { throw new NotImplementedException("[screen]"); }
        public void setAnyInstructionLocked(bool b) { throw new NotImplementedException("[screen]"); }
        public void setAppChangedSinceMonRev(bool b) { throw new NotImplementedException("[screen]"); }
        public void setAppChangedSinceSave(bool b) { throw new NotImplementedException("[screen]"); }
        public void setEditMode(bool b) { throw new NotImplementedException("[screen]"); }
        public void setFormVScrollPos(int vPos) { throw new NotImplementedException("[screen]"); }
        public void setFormVScrollRange(int min, int max) { throw new NotImplementedException("[screen]"); }
        public void setIsMonitoring(bool b) { throw new NotImplementedException("[screen]"); }
        public void setNumDisplayColumns(int ncols) { throw new NotImplementedException("[screen]"); }
        public void setNumDisplayRows(int nrows) { throw new NotImplementedException("[screen]"); }
        public void setRunTries(int n) { throw new NotImplementedException("[screen]"); }
        public void setTunedSomeConstantsSinceSave(bool b) { throw new NotImplementedException("[screen]"); }
        public void set_colors(int a) { throw new NotImplementedException("[screen]"); }
    }
}
