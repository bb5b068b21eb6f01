/*
 * A contact instruction covering two types, 3 (NORM OPEN) and 4 (NORM CLOSED), each with a single
 * operand slot. It classes itself as a normal instruction, neither a box nor an output, and shows
 * blank prompts. The name and symbol are picked by type number. The type combo offers both types,
 * so an existing contact can be switched between open and closed.
 */
using System.Runtime.InteropServices;
using LL2;

public class inst_normally_open_or_closed : clsInstruction
{
    protected val_rec pValRec0;

    /// <summary>
    /// Always one operand, whatever type is passed in.
    /// </summary>
    public inst_normally_open_or_closed(int instype)
    {
        this.setInst_type(instype);
        this.setNumInstrAndParams(1);
        this.pValRec0 = null;
        this.set_instr_rowheight();
    }

    /// <summary>
    /// Copies slot 0 from instClone only after the base restore succeeds. instClone must be this
    /// class or the cast throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        bool success;
        inst_normally_open_or_closed clone = null;
        if (!base.restoreFromInstrClone())
        {
            success = false;
        }
        else
        {
            clone = (inst_normally_open_or_closed) this.instClone;
            this.pValRec0 = clone.pValRec0;
            success = true;
        }
        return success;
    }

    /// <summary>
    /// Only parameter 0 exists. Any other index gives null, and setInstValRec ignores it.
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
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool isNormalInst()
    {
        return true;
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
    /// Any type other than 3 or 4 yields an error string instead of throwing.
    /// </summary>
    public override string getInstrName(int instype)
    {
        string str;
        if (instype == 3)
        {
            str = "NORM OPEN";
        }
        else if (instype == 4)
        {
            str = "NORM CLOSED";
        }
        else
        {
            str = "InstrName Error";
        }
        return str;
    }

    /// <summary>
    /// Both symbols are three characters wide, which matches the fixed length returned by
    /// getInstrSymbolLength.
    /// </summary>
    public override string getInstrSymbol(int instype)
    {
        string str;
        if (instype == 3)
        {
            str = "┤ ├";
        }
        else if (instype == 4)
        {
            str = "┤/├";
        }
        else
        {
            str = "InstrSymbol Error";
        }
        return str;
    }

    /// <summary>
    /// Fixed at 3, the width of both contact symbols. It does not follow the length of the error
    /// string.
    /// </summary>
    public override int getInstrSymbolLength()
    {
        return 3;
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

    /// <summary>
    /// Every parameter maps to prompt index 0.
    /// </summary>
    public override int getOperPromptIndex(int iParam)
    {
        return 0;
    }

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // Both entries are added whatever this instruction's current type is.
        dlg.InstrTypeAddComboItem(this.getInstrName(3), 3);
        dlg.InstrTypeAddComboItem(this.getInstrName(4), 4);
    }
}
