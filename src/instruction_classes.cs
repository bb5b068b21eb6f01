/*
 * Implements four clsInstruction subclasses, each holding a fixed number of val_rec operand slots
 * and answering fixed queries about how the instruction is drawn and edited, plus small linked
 * records for rungs and their terms. Each constructor records the instruction type, declares the
 * slot count with setNumInstrAndParams and then calls set_instr_rowheight, in that order. Operand
 * slots are reached only by index through getInstValRec and setInstValRec, which termtype also
 * uses to read a node's values. restoreFromInstrClone lets the base class succeed first and only
 * then copies the clone's slots back. The dialog hooks add type choices and pick a default value
 * for slot 0, whose kind (bool, int or real) differs per class.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Four-slot box instruction: slot 0 is the one FillInstrValueCombo picks a default for, and slots
/// 1 to 3 carry the two operands and the mask, going by the prompts returned for indices 1, 2 and
/// 3.
/// </summary>
public class inst_compare_masked : clsInstruction
{
    /// <summary>
    /// Slots 0 to 3, each null until setInstValRec fills it; the index-to-field mapping must stay
    /// the same in getInstValRec, setInstValRec and restoreFromInstrClone.
    /// </summary>
    protected val_rec pValRec0;
    protected val_rec pValRec1;
    protected val_rec pValRec2;
    protected val_rec pValRec3;

    public inst_compare_masked(int instype)
    {
        setInst_type(instype);
        // Four slots, matching the four pValRec fields; getInstValRec answers any index beyond
        // them with null.
        this.setNumInstrAndParams(4);
        pValRec0 = null;
        pValRec1 = null;
        pValRec2 = null;
        pValRec3 = null;
        this.set_instr_rowheight();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        inst_compare_masked inst;

        // If the base restore fails, the slots are left untouched and false goes back to the
        // caller.
        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // The cast assumes the clone was made from an inst_compare_masked; any other type held in
        // instClone throws InvalidCastException here.
        inst = (inst_compare_masked)instClone;

        // All four slots are taken from the clone, so a slot set since the clone was made reverts,
        // back to null if the clone had none.
        pValRec0 = inst.pValRec0;
        pValRec1 = inst.pValRec1;
        pValRec2 = inst.pValRec2;
        pValRec3 = inst.pValRec3;

        return true;
    }

    //
    // Param getters & setters for each specific class
    //
    public override val_rec getInstValRec(int iParam)
    {
        val_rec functionReturnValue = null;

        // Indexes outside 0 to 3, including negative ones, fall to the final branch and give null,
        // so callers have to test the result for null.
        if (iParam == 0)
        {
            functionReturnValue = pValRec0;
        }
        else if (iParam == 1)
        {
            functionReturnValue = pValRec1;
        }
        else if (iParam == 2)
        {
            functionReturnValue = pValRec2;
        }
        else if (iParam == 3)
        {
            functionReturnValue = pValRec3;
        }
        else
        {
            functionReturnValue = null;
        }

        return functionReturnValue;
    }

    public override void setInstValRec(int iParam, val_rec p)
    {
        // Separate ifs rather than else-if; at most one matches, and an index outside 0 to 3 is
        // ignored without error.
        if (iParam == 0)
        {
            pValRec0 = p;
        }

        if (iParam == 1)
        {
            pValRec1 = p;
        }

        if (iParam == 2)
        {
            pValRec2 = p;
        }

        if (iParam == 3)
        {
            pValRec3 = p;
        }
    }

    //
    // Info getters
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBoxInst()
    {
        // Compare masked is drawn as a box and counted as an output, is none of the normal, timer,
        // counter or branch kinds, and uses bit/hex display.
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isOutputInst()
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isNormalInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isTimerInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isCounterInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBitHexDisplayInst()
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBranchInst()
    {
        return false;
    }

    public override string getInstrName(int instype)
    {
        string functionReturnValue;

        // Only Compare_Masked is named; any other type code returns the fixed error text instead
        // of throwing.
        if (instype == (int)en_INST_TYPES.Compare_Masked)
        {
            functionReturnValue = "COMPARE MASKED";
        }
        else
        {
            functionReturnValue = "InstrName Error";
        }

        return functionReturnValue;
    }

    public override string getInstrSymbol(int instype)
    {
        string functionReturnValue;

        if (instype == (int)en_INST_TYPES.Compare_Masked)
        {
            functionReturnValue = "(CM)";
        }
        else
        {
            functionReturnValue = "InstrSymbol Error";
        }

        return functionReturnValue;
    }

    public override int getInstrSymbolLength()
    {
        // Four characters, the length of "(CM)"; this length takes no type code, so it has to fit
        // every symbol the class returns.
        return 4;
    }

    public override int getInst_ColValueOffset()
    {
        return 2;
    }

    public override string getDisplayPrompt()
    {
        // No display prompt here, unlike the shift and LSS/HSS classes, which return
        // sPrompt_display.
        return inst_Prompts.p.sBlank;
    }

    public override string getOperPrompt(int iParam)
    {
        string functionReturnValue;

        // Index 0 gets no operand prompt; 1 and 2 take the operand prompts and 3 the mask prompt,
        // and any other index returns an empty string.
        if (iParam == 1)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_oper1;
        }
        else if (iParam == 2)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_oper2;
        }
        else if (iParam == 3)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_mask;
        }
        else
        {
            functionReturnValue = "";
        }

        return functionReturnValue;
    }

    public override int getOperPromptIndex(int iParam)
    {
        int functionReturnValue;

        // Pairs with getOperPrompt index for index: 1 gives 4, 2 gives 5, 3 gives 6 and others 0;
        // inst_lss_hss returns the same 4 and 5 for the same two operand prompts, so the number
        // follows the prompt rather than the class.
        if (iParam == 1)
        {
            functionReturnValue = 4;
        }
        else if (iParam == 2)
        {
            functionReturnValue = 5;
        }
        else if (iParam == 3)
        {
            functionReturnValue = 6;
        }
        else
        {
            functionReturnValue = 0;
        }

        return functionReturnValue;
    }

    protected override void FillInstrTypeCombo(LL2.DlgInstrValues dlg)
    {
        // A single type goes into the dialog's type combo, keyed by its enum value so a selection
        // maps back to Compare_Masked.
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.Compare_Masked), (int)en_INST_TYPES.Compare_Masked);
    }

    protected override void FillInstrValueCombo(LL2.DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        string NextStr = null;
        int ret_val = 0;

        // Both calls fill the list for slot 0 with boolean choices; AddNextUnSetLLBoolVal also
        // returns the entry kept as the default.
        Module1.AddAllUnSetBoolMWVals(dlg, 0);
        NextStr = Module1.AddNextUnSetLLBoolVal(dlg, 0);

        // With bNewVal true the || short-circuits and AddAndSelectCurInstVal is never called;
        // otherwise a negative return from it falls back to the default. Example: editing an
        // existing instruction whose value can't be selected (return -1) still ends with NextStr
        // selected in slot 0.
        if (bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0)
        {
            dlg.InstrParamSetSelected(0, NextStr);
        }
    }
}

/// <summary>
/// Three-slot box instruction shared by four type codes, shift and wrap in either direction; the
/// type passed to the constructor picks the name and symbol, while slots, prompts and display
/// traits are the same for all four.
/// </summary>
public class inst_shift_wrap_left_right : clsInstruction
{
    protected val_rec pValRec0;
    protected val_rec pValRec1;
    protected val_rec pValRec2;

    public inst_shift_wrap_left_right(int instype)
    {
        setInst_type(instype);
        // Three slots, one fewer than compare masked: slot 0 plus the operand and the shift value
        // prompted for at indices 1 and 2.
        this.setNumInstrAndParams(3);
        pValRec0 = null;
        pValRec1 = null;
        pValRec2 = null;
        this.set_instr_rowheight();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        inst_shift_wrap_left_right inst;

        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // Same cast rule as the other classes: instClone must be an inst_shift_wrap_left_right or
        // this throws.
        inst = (inst_shift_wrap_left_right)instClone;

        // Only slots 0 to 2 are restored; this class has no slot 3.
        pValRec0 = inst.pValRec0;
        pValRec1 = inst.pValRec1;
        pValRec2 = inst.pValRec2;

        return true;
    }

    public override val_rec getInstValRec(int iParam)
    {
        val_rec functionReturnValue = null;

        // Index 3 and up returns null, so termtype.getNodeIN3ValRec on a shift node yields null.
        if (iParam == 0)
        {
            functionReturnValue = pValRec0;
        }
        else if (iParam == 1)
        {
            functionReturnValue = pValRec1;
        }
        else if (iParam == 2)
        {
            functionReturnValue = pValRec2;
        }
        else
        {
            functionReturnValue = null;
        }

        return functionReturnValue;
    }

    public override void setInstValRec(int iParam, val_rec p)
    {
        // Indexes other than 0 to 2 are dropped silently.
        if (iParam == 0)
        {
            pValRec0 = p;
        }

        if (iParam == 1)
        {
            pValRec1 = p;
        }

        if (iParam == 2)
        {
            pValRec2 = p;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBoxInst()
    {
        // Same traits as compare masked: box, output and bit/hex display are true, the rest false.
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isOutputInst()
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isNormalInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isTimerInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isCounterInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBitHexDisplayInst()
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBranchInst()
    {
        return false;
    }

    public override string getInstrName(int instype)
    {
        string functionReturnValue;

        // Each of the four type codes gets its own name; a code outside these four returns the
        // error text.
        if (instype == (int)en_INST_TYPES.Left_Shift)
        {
            functionReturnValue = "SHIFT LEFT";
        }
        else if (instype == (int)en_INST_TYPES.Right_Shift)
        {
            functionReturnValue = "SHIFT RIGHT";
        }
        else if (instype == (int)en_INST_TYPES.Left_Wrap)
        {
            functionReturnValue = "WRAP LEFT";
        }
        else if (instype == (int)en_INST_TYPES.Right_Wrap)
        {
            functionReturnValue = "WRAP RIGHT";
        }
        else
        {
            functionReturnValue = "InstrName Error";
        }

        return functionReturnValue;
    }

    public override string getInstrSymbol(int instype)
    {
        string functionReturnValue;

        // Symbols follow the same order as getInstrName; all four are four characters long, which
        // the fixed symbol length relies on.
        if (instype == (int)en_INST_TYPES.Left_Shift)
        {
            functionReturnValue = "(SL)";
        }
        else if (instype == (int)en_INST_TYPES.Right_Shift)
        {
            functionReturnValue = "(SR)";
        }
        else if (instype == (int)en_INST_TYPES.Left_Wrap)
        {
            functionReturnValue = "(WL)";
        }
        else if (instype == (int)en_INST_TYPES.Right_Wrap)
        {
            functionReturnValue = "(WR)";
        }
        else
        {
            functionReturnValue = "InstrSymbol Error";
        }

        return functionReturnValue;
    }

    public override int getInstrSymbolLength()
    {
        return 4;
    }

    public override int getInst_ColValueOffset()
    {
        return 2;
    }

    public override string getDisplayPrompt()
    {
        // Unlike compare masked, the shift instructions return a display prompt.
        return inst_Prompts.p.sPrompt_display;
    }

    public override string getOperPrompt(int iParam)
    {
        string functionReturnValue;

        // Index 1 takes the operand prompt and 2 the shift prompt; 0 and anything else get an
        // empty string.
        if (iParam == 1)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_oper;
        }
        else if (iParam == 2)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_shift;
        }
        else
        {
            functionReturnValue = "";
        }

        return functionReturnValue;
    }

    public override int getOperPromptIndex(int iParam)
    {
        int functionReturnValue;

        // 1 gives 3 and 2 gives 9, matched to the two prompts above; any other index gives 0.
        if (iParam == 1)
        {
            functionReturnValue = 3;
        }
        else if (iParam == 2)
        {
            functionReturnValue = 9;
        }
        else
        {
            functionReturnValue = 0;
        }

        return functionReturnValue;
    }

    protected override void FillInstrTypeCombo(LL2.DlgInstrValues dlg)
    {
        // All four variants are added, each keyed by its own enum value, in shift-left,
        // shift-right, wrap-left, wrap-right order.
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.Left_Shift), (int)en_INST_TYPES.Left_Shift);
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.Right_Shift), (int)en_INST_TYPES.Right_Shift);
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.Left_Wrap), (int)en_INST_TYPES.Left_Wrap);
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.Right_Wrap), (int)en_INST_TYPES.Right_Wrap);
    }

    protected override void FillInstrValueCombo(LL2.DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        string NextStr = null;
        int ret_val = 0;

        // Integer choices are offered for slot 0 here, where compare masked offers boolean ones
        // and LSS/HSS real ones; the default is chosen by the same rule.
        Module1.AddAllUnSetIntMWVals(dlg, 0);
        NextStr = Module1.AddNextUnSetLLIntVal(dlg, 0);

        if (bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0)
        {
            dlg.InstrParamSetSelected(0, NextStr);
        }
    }
}

/// <summary>
/// Three-slot box instruction for the CLSS and CHSS type codes, shown as LSS and HSS; it differs
/// from the shift class in its prompts, in not using bit/hex display and in offering real values
/// for slot 0.
/// </summary>
public class inst_lss_hss : clsInstruction
{
    protected val_rec pValRec0;
    protected val_rec pValRec1;
    protected val_rec pValRec2;

    public inst_lss_hss(int instype)
    {
        setInst_type(instype);
        // Three slots: slot 0 plus the two operands prompted for at indices 1 and 2.
        this.setNumInstrAndParams(3);
        pValRec0 = null;
        pValRec1 = null;
        pValRec2 = null;
        this.set_instr_rowheight();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        inst_lss_hss inst;

        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // The cast throws if instClone holds any class other than inst_lss_hss.
        inst = (inst_lss_hss)instClone;

        pValRec0 = inst.pValRec0;
        pValRec1 = inst.pValRec1;
        pValRec2 = inst.pValRec2;

        return true;
    }

    public override val_rec getInstValRec(int iParam)
    {
        val_rec functionReturnValue = null;

        // Indexes outside 0 to 2 give null.
        if (iParam == 0)
        {
            functionReturnValue = pValRec0;
        }
        else if (iParam == 1)
        {
            functionReturnValue = pValRec1;
        }
        else if (iParam == 2)
        {
            functionReturnValue = pValRec2;
        }
        else
        {
            functionReturnValue = null;
        }

        return functionReturnValue;
    }

    public override void setInstValRec(int iParam, val_rec p)
    {
        if (iParam == 0)
        {
            pValRec0 = p;
        }

        if (iParam == 1)
        {
            pValRec1 = p;
        }

        if (iParam == 2)
        {
            pValRec2 = p;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBoxInst()
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isOutputInst()
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isNormalInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isTimerInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isCounterInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBitHexDisplayInst()
    {
        // False here, unlike the other two box classes, which both report bit/hex display.
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBranchInst()
    {
        return false;
    }

    public override string getInstrName(int instype)
    {
        string functionReturnValue;

        // CLSS maps to "LSS" and CHSS to "HSS"; any other code returns the error text.
        if (instype == (int)en_INST_TYPES.CLSS)
        {
            functionReturnValue = "LSS";
        }
        else if (instype == (int)en_INST_TYPES.CHSS)
        {
            functionReturnValue = "HSS";
        }
        else
        {
            functionReturnValue = "InstrName Error";
        }

        return functionReturnValue;
    }

    public override string getInstrSymbol(int instype)
    {
        string functionReturnValue;

        if (instype == (int)en_INST_TYPES.CLSS)
        {
            functionReturnValue = "(LSS)";
        }
        else if (instype == (int)en_INST_TYPES.CHSS)
        {
            functionReturnValue = "(HSS)";
        }
        else
        {
            functionReturnValue = "InstrSymbol Error";
        }

        return functionReturnValue;
    }

    public override int getInstrSymbolLength()
    {
        // Five characters, the length of both "(LSS)" and "(HSS)", one more than the other box
        // classes.
        return 5;
    }

    public override int getInst_ColValueOffset()
    {
        return 2;
    }

    public override string getDisplayPrompt()
    {
        return inst_Prompts.p.sPrompt_display;
    }

    public override string getOperPrompt(int iParam)
    {
        string functionReturnValue;

        if (iParam == 1)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_oper1;
        }
        else if (iParam == 2)
        {
            functionReturnValue = inst_Prompts.p.sPrompt_oper2;
        }
        else
        {
            functionReturnValue = "";
        }

        return functionReturnValue;
    }

    public override int getOperPromptIndex(int iParam)
    {
        int functionReturnValue;

        // Same 4 and 5 as compare masked for the same operand prompts; this class has no index 3,
        // so it gives 0 like any other index.
        if (iParam == 1)
        {
            functionReturnValue = 4;
        }
        else if (iParam == 2)
        {
            functionReturnValue = 5;
        }
        else
        {
            functionReturnValue = 0;
        }

        return functionReturnValue;
    }

    protected override void FillInstrTypeCombo(LL2.DlgInstrValues dlg)
    {
        // Both variants are offered, each keyed by its enum value.
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.CLSS), (int)en_INST_TYPES.CLSS);
        dlg.InstrTypeAddComboItem(this.getInstrName((int)en_INST_TYPES.CHSS), (int)en_INST_TYPES.CHSS);
    }

    protected override void FillInstrValueCombo(LL2.DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        string NextStr = null;
        int ret_val = 0;

        // Real-valued choices for slot 0; otherwise the default is picked as in the other classes.
        Module1.AddAllUnSetRealMWVals(dlg, 0);
        NextStr = Module1.AddNextUnSetLLRealVal(dlg, 0);

        if (bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0)
        {
            dlg.InstrParamSetSelected(0, NextStr);
        }
    }
}

/// <summary>
/// Marker instruction with no operand slots, identified by isBranchInst; one class serves whatever
/// type code is passed in, and it adds nothing to the dialog.
/// </summary>
public class inst_begin_end_branch : clsInstruction
{
    public inst_begin_end_branch(int instype)
    {
        setInst_type(instype);
        // Zero slots, so the class has no pValRec fields and the slot methods below take no action
        // for any index.
        this.setNumInstrAndParams(0);
        this.set_instr_rowheight();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        inst_begin_end_branch inst = null;

        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // The cast still throws if instClone holds another class, but nothing is copied because
        // there are no slots.
        inst = (inst_begin_end_branch)instClone;

        return true;
    }

    public override val_rec getInstValRec(int iParam)
    {
        // Always null for any index, so termtype accessors on a branch node return null rather
        // than throwing.
        return null;
    }

    /// <summary>
    /// Ignores every write; there is no field to store a value in.
    /// </summary>
    public override void setInstValRec(int iParam, val_rec p)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBoxInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isOutputInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isNormalInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isTimerInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isCounterInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBitHexDisplayInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBranchInst()
    {
        // The only true trait; box, output, normal, timer, counter and bit/hex display are all
        // false.
        return true;
    }

    public override string getInstrName(int instype)
    {
        // Name and symbol ignore the type code and always return the error texts.
        return "InstrName Error";
    }

    public override string getInstrSymbol(int instype)
    {
        return "InstrSymbol Error";
    }

    public override int getInstrSymbolLength()
    {
        // Symbol length 1 and column offset 0, against 4 or 5 and 2 for the box classes.
        return 1;
    }

    public override int getInst_ColValueOffset()
    {
        return 0;
    }

    public override string getDisplayPrompt()
    {
        // Both prompts are sBlank for every index, and the prompt index is always 0.
        return inst_Prompts.p.sBlank;
    }

    public override string getOperPrompt(int iParam)
    {
        return inst_Prompts.p.sBlank;
    }

    public override int getOperPromptIndex(int iParam)
    {
        return 0;
    }

    /// <summary>
    /// Both dialog hooks are empty, so a branch adds no type choices and selects no value.
    /// </summary>
    protected override void FillInstrTypeCombo(LL2.DlgInstrValues dlg)
    {
    }

    protected override void FillInstrValueCombo(LL2.DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
    }
}

/// <summary>
/// Singly linked record pairing a val_rec with a raw sbyte pointer and an int size; records chain
/// through next, and the last one has next null.
/// </summary>
public class x_ref
{
    public val_rec val;
    public int strsz;
    /// <summary>
    /// A pointer field, so this class and its constructor build only with unsafe code enabled; it
    /// starts null and nothing in this class allocates or frees it.
    /// </summary>
    public unsafe sbyte* szRungs;
    public x_ref next;

    public unsafe x_ref()
    {
        val = null;
        strsz = 0;
        szRungs = null;
        next = null;
    }
}

/// <summary>
/// Term node that wraps one clsInstruction and links onward through two separate references, andp
/// and orp, so terms can fan out instead of forming a single list.
/// </summary>
public class termtype
{
    public int code;
    public clsInstruction node;
    public int index;
    public termtype andp;
    public termtype orp;

    public termtype()
    {
        code = 0;
        node = null;
        index = 0;
        andp = null;
        orp = null;
    }

    /// <summary>
    /// The accessors read fixed slots through getInstValRec: VALUE is slot 0, IN1 to IN3 are slots
    /// 1 to 3. node is dereferenced directly, so a term whose node is null throws
    /// NullReferenceException.
    /// </summary>
    public val_rec getNodeVALUEValRec()
    {
        return node.getInstValRec(0);
    }

    /// <summary>
    /// TAR reads slot 1, the same slot as IN1, so both return the same val_rec for any node.
    /// </summary>
    public val_rec getNodeTARValRec()
    {
        return node.getInstValRec(1);
    }

    public val_rec getNodeIN1ValRec()
    {
        return node.getInstValRec(1);
    }

    public val_rec getNodeIN2ValRec()
    {
        return node.getInstValRec(2);
    }

    /// <summary>
    /// On the three-slot classes slot 3 is out of range and this returns null; of the classes here,
    /// only compare masked has a slot 3.
    /// </summary>
    public val_rec getNodeIN3ValRec()
    {
        return node.getInstValRec(3);
    }
}

/// <summary>
/// Rung record holding two term chains, terms and outputs, and a next link to the following rung;
/// the links start null and temp starts at 0.
/// </summary>
public class rung_type
{
    public termtype terms;
    public termtype outputs;
    public rung_type next;
    public int temp;

    public rung_type()
    {
        terms = null;
        outputs = null;
        next = null;
        temp = 0;
    }
}

/// <summary>
/// Record pairing a current term with a current instruction node, chained to further records
/// through next; all fields start null.
/// </summary>
public class term_env
{
    public termtype cur_term;
    public clsInstruction cur_node;
    public term_env next;

    public term_env()
    {
        cur_term = null;
        cur_node = null;
        next = null;
    }
}
