/*
 * A box instruction with up to four operand slots, whose count comes from Module1.NumInstParams
 * for its type. It reports itself as both a box and an output instruction. Its display offset and
 * operand prompts come from virtual calls, so subclasses that override isBoxInst or
 * getOperPromptIndex change them. Filling the dialog combos is left to clsInstruction.
 */
using System.Runtime.InteropServices;
using LL2;

public class inst_rec : clsInstruction
{
    protected val_rec pValRec0;
    protected val_rec pValRec1;
    protected val_rec pValRec2;
    protected val_rec pValRec3;

    /// <summary>
    /// All slots start empty. set_instr_rowheight runs last, after the type and parameter count are
    /// set.
    /// </summary>
    public inst_rec(int instype)
    {
        this.setInst_type(instype);
        this.setNumInstrAndParams(Module1.NumInstParams(instype));
        this.pValRec0 = null;
        this.pValRec1 = null;
        this.pValRec2 = null;
        this.pValRec3 = null;
        this.set_instr_rowheight();
    }

    /// <summary>
    /// The base restore runs first. Only if it succeeds are the four slot references taken from
    /// instClone, which must be an inst_rec or the cast throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        inst_rec clone = null;
        bool success;
        if (!base.restoreFromInstrClone())
        {
            success = false;
        }
        else
        {
            clone = (inst_rec) this.instClone;
            this.pValRec0 = clone.pValRec0;
            this.pValRec1 = clone.pValRec1;
            this.pValRec2 = clone.pValRec2;
            this.pValRec3 = clone.pValRec3;
            success = true;
        }
        return success;
    }

    /// <summary>
    /// Indexes outside 0 to 3 return null rather than throwing.
    /// </summary>
    public override val_rec getInstValRec(int iParam)
    {
        val_rec v;
        switch (iParam)
        {
        case 0:
            v = this.pValRec0;
            break;
        case 1:
            v = this.pValRec1;
            break;
        case 2:
            v = this.pValRec2;
            break;
        case 3:
            v = this.pValRec3;
            break;
        default:
            v = null;
            break;
        }
        return v;
    }

    /// <summary>
    /// Indexes outside 0 to 3 are silently ignored.
    /// </summary>
    public override void setInstValRec(int iParam, val_rec p)
    {
        switch (iParam)
        {
        case 0:
            this.pValRec0 = p;
            break;
        case 1:
            this.pValRec1 = p;
            break;
        case 2:
            this.pValRec2 = p;
            break;
        case 3:
            this.pValRec3 = p;
            break;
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
    public override bool isBranchInst()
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

    /// <summary>
    /// Uses the length of the current type's symbol, so the display width follows the symbol text.
    /// </summary>
    public override int getInstrSymbolLength()
    {
        return this.getInstrSymbol().Length;
    }

    /// <summary>
    /// Goes through the virtual isBoxInst. It gives 2 here, since this class returns true, but 0
    /// for any subclass that overrides it to return false.
    /// </summary>
    public override int getInst_ColValueOffset()
    {
        int num;
        if (this.isBoxInst())
        {
            num = 2;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Maps the parameter index to a prompt-table index through getOperPromptIndex, then looks that
    /// up in the shared inst_Prompts table.
    /// </summary>
    public override string getOperPrompt(int iParam)
    {
        return inst_Prompts.p.getPrompt(this.getOperPromptIndex(iParam));
    }

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        base.FillInstrTypeCombo(dlg);
    }

    protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        base.FillInstrValueCombo(dlg, bNewVal);
    }

    protected override void SetupAllParamCombos(DlgInstrValues dlg)
    {
        base.SetupAllParamCombos(dlg);
    }
}
