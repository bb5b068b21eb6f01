/*
 * A coil output instruction for three types: 5 (RELAY), 6 (LATCH) and 7 (UNLATCH), each with one
 * operand. It is an output but not a box, and it displays a five-character symbol with blank
 * prompts. When the value dialog opens, FillInstrValueCombo builds the operand list from Module1
 * helpers, adds extra candidates for latch and unlatch, and picks a default.
 */
using System.Runtime.InteropServices;
using LL2;

public class inst_relay_latch_unlatch : clsInstruction
{
    protected val_rec pValRec0;

    public inst_relay_latch_unlatch(int instype)
    {
        this.setInst_type(instype);
        this.setNumInstrAndParams(1);
        this.pValRec0 = null;
        this.set_instr_rowheight();
    }

    /// <summary>
    /// Copies slot 0 from instClone only after the base restore succeeds. The cast throws if
    /// instClone is of another class.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool restoreFromInstrClone()
    {
        bool success;
        inst_relay_latch_unlatch clone = null;
        if (!base.restoreFromInstrClone())
        {
            success = false;
        }
        else
        {
            clone = (inst_relay_latch_unlatch) this.instClone;
            this.pValRec0 = clone.pValRec0;
            success = true;
        }
        return success;
    }

    /// <summary>
    /// Only index 0 is stored. Other indexes read as null and are ignored by setInstValRec.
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
    /// Types other than 5, 6 or 7 give an error string rather than throwing.
    /// </summary>
    public override string getInstrName(int instype)
    {
        string str;
        if (instype == 5)
        {
            str = "RELAY";
        }
        else if (instype == (int)LLData.inst.latch)
        {
            str = "LATCH";
        }
        else if (instype == (int)LLData.inst.unlatch)
        {
            str = "UNLATCH";
        }
        else
        {
            str = "InstrName Error";
        }
        return str;
    }

    public override string getInstrSymbol(int instype)
    {
        string str;
        if (instype == 5)
        {
            str = "(REL)";
        }
        else if (instype == (int)LLData.inst.latch)
        {
            str = "(LAT)";
        }
        else if (instype == (int)LLData.inst.unlatch)
        {
            str = "(UNL)";
        }
        else
        {
            str = "InstrSymbol Error";
        }
        return str;
    }

    /// <summary>
    /// Fixed at 5, matching "(REL)", "(LAT)" and "(UNL)".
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
    /// Offers all three coil types, so one can be changed into another.
    /// </summary>
    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        dlg.InstrTypeAddComboItem(this.getInstrName(5), 5);
        dlg.InstrTypeAddComboItem(this.getInstrName((int)LLData.inst.latch), (int)LLData.inst.latch);
        dlg.InstrTypeAddComboItem(this.getInstrName((int)LLData.inst.unlatch), (int)LLData.inst.unlatch);
    }

    /// <summary>
    /// Lists unset boolean values first. LATCH (type 6) and UNLATCH (type 7) then add extra
    /// candidates through AddUnMatchedLatchedVals, with ValRec.Unset (3) and ValRec.Set (2)
    /// respectively. RELAY adds none.
    /// </summary>
    protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        string nextVal = null;
        Module1.AddAllUnSetBoolMWVals(dlg, 0);
        if (this.type == (int)LLData.inst.latch)
        {
            Module1.AddUnMatchedLatchedVals(dlg, 0, (int)Program.Ladder.ValRec.Unset);
        }
        if (this.type == (int)LLData.inst.unlatch)
        {
            Module1.AddUnMatchedLatchedVals(dlg, 0, (int)Program.Ladder.ValRec.Set);
        }
        // The next unset value is added to the list and kept as the fallback choice.
        nextVal = Module1.AddNextUnSetLLBoolVal(dlg, 0);
        // For a new instruction, or when the current operand is not found in the list (a negative
        // result), the fallback is selected. Otherwise the current value stays selected. Because
        // of short-circuiting, AddAndSelectCurInstVal runs only when bNewVal is false.
        if ((bNewVal) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
        {
            dlg.InstrParamSetSelected(0, nextVal);
        }
    }
}
