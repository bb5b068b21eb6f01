/*
 * A one-shot output instruction, type 8, with one operand slot. It is an output, not a box, draws
 * "(OSH)" and has blank prompts. Its name and symbol ignore the type argument. The value dialog
 * builds its operand list like a relay coil's, but without latched candidates.
 */
using System.Runtime.InteropServices;
using LL2;

public class inst_one_shot : clsInstruction
{
    protected val_rec pValRec0;

    /// <summary>
    /// Always one operand, whatever type is passed in.
    /// </summary>
    public inst_one_shot(int instype)
    {
        this.setInst_type(instype);
        this.setNumInstrAndParams(1);
        this.pValRec0 = null;
        this.set_instr_rowheight();
    }

    /// <summary>
    /// Copies slot 0 from instClone only after the base restore succeeds. instClone must be an
    /// inst_one_shot or the cast throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        bool success;
        inst_one_shot clone = null;
        if (!base.restoreFromInstrClone())
        {
            success = false;
        }
        else
        {
            clone = (inst_one_shot) this.instClone;
            this.pValRec0 = clone.pValRec0;
            success = true;
        }
        return success;
    }

    /// <summary>
    /// Only index 0 exists. Other indexes return null here and are ignored by setInstValRec.
    /// </summary>
    public override val_rec getInstValRec(int iParam)
    {
        val_rec v;
        if (iParam == 0)
        {
            v = this.pValRec0;
        }
        else
        {
            v = null;
        }
        return v;
    }

    public override void setInstValRec(int iParam, val_rec p)
    {
        if (iParam == 0)
        {
            this.pValRec0 = p;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBoxInst()
    {
        return false;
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
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isBranchInst()
    {
        return false;
    }

    /// <summary>
    /// Returns the same name for every type argument, so no error string can come from here.
    /// </summary>
    public override string getInstrName(int instype)
    {
        return "ONE_SHOT";
    }

    public override string getInstrSymbol(int instype)
    {
        return "(OSH)";
    }

    /// <summary>
    /// Fixed at 5, the width of "(OSH)".
    /// </summary>
    public override int getInstrSymbolLength()
    {
        return 5;
    }

    public override int getInst_ColValueOffset()
    {
        return 0;
    }

    public override string getDisplayPrompt()
    {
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
    /// The type combo has only the entry for type 8, so a one-shot cannot be switched to another
    /// type from it.
    /// </summary>
    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        dlg.InstrTypeAddComboItem(this.getInstrName(8), 8);
    }

    /// <summary>
    /// Adds the unset boolean values, then the next unset value. That value is selected when the
    /// instruction is new or when its current value is not found (a negative result).
    /// </summary>
    protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        string nextVal = null;
        Module1.AddAllUnSetBoolMWVals(dlg, 0);
        nextVal = Module1.AddNextUnSetLLBoolVal(dlg, 0);
        if ((bNewVal) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
        {
            dlg.InstrParamSetSelected(0, nextVal);
        }
    }
}
