/*
 * [edit] Placeholder: adding, branching, editing and validating instructions and comments.
 */
using System;
using LL2;

partial class Module1
{
    internal static bool append_inst(int type, bool interactive) { throw new NotImplementedException("[edit]"); }
    internal static bool insert_inst(int type, bool interactive) { throw new NotImplementedException("[edit]"); }
    internal static void branch_dn(int type) { throw new NotImplementedException("[edit]"); }
    internal static void process_branch_case(bool curInstSelectedExactly, bool insertToTheLeft) { throw new NotImplementedException("[edit]"); }
    internal static bool EditCurInst() { throw new NotImplementedException("[edit]"); }
    internal static bool edit_comment(rung_rec pRung) { throw new NotImplementedException("[edit]"); }
    internal static bool gblValidateInstrField(DlgInstrValues dlg, clsInstruction inst) { throw new NotImplementedException("[edit]"); }
    internal static bool gblValidateParamField(DlgInstrValues dlg, clsInstruction inst, int iParam) { throw new NotImplementedException("[edit]"); }
    internal static int getMRTypeTest(clsInstruction inst, int iParam) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool atm(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool atn(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool ato(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool atp(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool atq(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool atr(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg) { throw new NotImplementedException("[edit]"); }
    internal static unsafe bool bIsConstant(sbyte* szEntry) { throw new NotImplementedException("[edit]"); }
    internal static bool UpdateDisplayNm(val_rec pValRec, string s, bool bUseDisplayName, bool bInteractive) { throw new NotImplementedException("[edit]"); }
}
