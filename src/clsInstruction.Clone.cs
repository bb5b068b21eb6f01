/*
 * The clone every edit starts from, and the operand list hooks of the instruction dialog. A clone
 * is a new instruction of the same type from InstructionFactory with the same fields, links and
 * operand records; with createDeepConstants a real, integer or boolean constant gets a slot of its
 * own holding the same value and text, so a copied rung does not share constants with the
 * original.
 */
using System;
using System.Runtime.InteropServices;

using LL2;

public abstract partial class clsInstruction
{
    /// <summary>
    /// Type 1 starts a branch; the clone and layout walks follow down links only from it.
    /// </summary>
    public const int INST_SERIES = 1;

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool createInstrClone([MarshalAs(UnmanagedType.U1)] bool createDeepConstants)
    {
        deleteInstrClone();
        clsInstruction c = InstructionFactory(type);
        c.type = type;
        c.row = row;
        c.col = col;
        c.rowheight = rowheight;
        c.i_num = i_num;
        c.level = level;
        c.touched = touched;
        c.is_output_branch = is_output_branch;
        c.numInstrAndParams = numInstrAndParams;
        c.lf = lf;
        c.rt = rt;
        c.up = up;
        c.dn = dn;
        for (int i = 0; i < numInstrAndParams; i++)
        {
            val_rec v = getInstValRec(i);
            if (createDeepConstants && v != null)
            {
                val_rec n = null;
                int idx = v.get_array_index();
                switch (v.get_array_type())
                {
                    case (int)Program.Ladder.ArrayData.Cons_r_array:
                        if ((n = Module1.GetUnusedRealConstant()) != null)
                            LLData.pLLData.cons_r_Vals[n.get_array_index()] = LLData.pLLData.cons_r_Vals[idx];
                        break;
                    case (int)Program.Ladder.ArrayData.Cons_i_array:
                        if ((n = Module1.GetUnusedIntConstant()) != null)
                            LLData.pLLData.cons_i_Vals[n.get_array_index()] = LLData.pLLData.cons_i_Vals[idx];
                        break;
                    case (int)Program.Ladder.ArrayData.Cons_b_array:
                        if ((n = Module1.GetUnusedBoolConstant()) != null)
                            LLData.pLLData.cons_b_Vals[n.get_array_index()] = LLData.pLLData.cons_b_Vals[idx];
                        break;
                }
                if (n != null)
                {
                    n.set_ArrayName(v.get_ArrayName());
                    v = n;
                }
            }
            c.setInstValRec(i, v);
        }
        instClone = c;
        return true;
    }

    /// <summary>
    /// The base list, used by the contacts and inst_rec: every value the slot 0 specification
    /// allows, as for a parameter, plus the unset ll booleans, so a contact can read a value no
    /// output sets yet. A new instruction starts on the first entry.
    /// </summary>
    protected virtual void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        FillParamCombo(dlg, 0, Module1.getMRTypeTest(this, 0));
        if (isOperEditBoolAllowed(0))
        {
            Module1.AddAllUnSetBoolLLVals(dlg, 0);
        }
        if ((bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0) && dlg.InstrParamGetCount(0) > 0)
        {
            dlg.InstrParamSetSelected(0, 0);
        }
    }

    /// <summary>
    /// Lists the values a slot may name: the mr values that pass the mrTypeTest of getMRTypeTest,
    /// then the set mw and ll values (with the timer and counter suffixes) of each kind the slot's
    /// specification allows. Constants are typed, not listed.
    /// </summary>
    protected virtual void FillParamCombo(DlgInstrValues dlg, int iParam, int mrTypeTest)
    {
        Module1.AddMRVals(dlg, iParam, mrTypeTest);
        if (isOperEditIntAllowed(iParam) || isOperEditMaskAllowed(iParam))
        {
            Module1.AddAllSetIntMWVals(dlg, iParam);
            Module1.AddAllSetIntLLVals(dlg, iParam);
            Module1.AddAllSetIntTimerLLSuffixVals(dlg, iParam);
        }
        if (isOperEditRealAllowed(iParam))
        {
            Module1.AddAllSetRealMWVals(dlg, iParam);
            Module1.AddAllSetRealLLVals(dlg, iParam);
        }
        if (isOperEditBoolAllowed(iParam))
        {
            Module1.AddAllSetBoolMWVals(dlg, iParam);
            Module1.AddAllSetBoolLLVals(dlg, iParam);
            Module1.AddAllSetBoolTimerLLSuffixVals(dlg, iParam);
            Module1.AddAllSetBoolCounterLLSuffixVals(dlg, iParam);
        }
    }

    /// <summary>
    /// A picked value shows its display name and its use-display-name setting; entries with no
    /// record yet (suffixes not made) leave both as they are.
    /// </summary>
    public virtual void DlgOnInstrValueSelectedIndexChanged(DlgInstrValues dlg)
    {
        val_rec p = dlg.InstrParamGetSelected(0);
        if (p != null)
        {
            dlg.SetDisplayName(p.hasDisplayName() ? p.get_DisplayName() : "");
            dlg.setUseDisplayNameCheckBox(p.useDisplayName());
        }
    }
}
