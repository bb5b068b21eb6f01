/*
 * Describes six comparison box instructions, equal, not equal, less, greater, less-or-equal and
 * greater-or-equal, type codes 26 to 31. One class serves them all. Slot 0 holds the result record
 * and slots 1 and 2 the two compared operands. Unlike the bitwise types, the result is offered
 * boolean values rather than integers, and no bit/hex display is used. The dialog lists all six
 * codes so the user can change the comparison in place.
 */
using System.Windows.Forms;
using LL2;
using System.Runtime.InteropServices;

public class inst_eq_ne_lt_gt_le_ge : clsInstruction
{
	protected val_rec pValRec0;
	protected val_rec pValRec1;
	protected val_rec pValRec2;

	public inst_eq_ne_lt_gt_le_ge(int instype)
	{
		setInst_type(instype);

		// Three parameters: the result plus two operands.
		setNumInstrAndParams(3);

		this.pValRec0 = null;
		this.pValRec1 = null;
		this.pValRec2 = null;

		set_instr_rowheight();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool restoreFromInstrClone()
	{
		inst_eq_ne_lt_gt_le_ge clone = null;

		if (base.restoreFromInstrClone() == false)
		{
			return false;
		}

		// The cast assumes the clone was made from this same class; the three slot references are
		// then shared with the clone, not copied deeply.
		clone = (inst_eq_ne_lt_gt_le_ge) this.instClone;

		this.pValRec0 = clone.pValRec0;
		this.pValRec1 = clone.pValRec1;
		this.pValRec2 = clone.pValRec2;

		return true;
	}

	public override val_rec getInstValRec(int iParam)
	{
		val_rec this_val_rec = null;

		if (iParam == 0)
		{
			this_val_rec = this.pValRec0;
		}
		else if (iParam == 1)
		{
			this_val_rec = this.pValRec1;
		}
		else if (iParam == 2)
		{
			this_val_rec = this.pValRec2;
		}
		else
		{
			// Any index beyond the three slots, or negative, returns null.
			this_val_rec = null;
		}

		return this_val_rec;
	}

	public override void setInstValRec(int iParam, val_rec p)
	{
		if (iParam == 0)
		{
			this.pValRec0 = p;
		}

		if (iParam == 1)
		{
			this.pValRec1 = p;
		}

		if (iParam == 2)
		{
			this.pValRec2 = p;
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
		// False here, unlike the bitwise and masked-move types, since the output is a boolean
		// result.
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool isBranchInst()
	{
		return false;
	}

	public override string getInstrName(int instype)
	{
		string ret;

		if (instype == 26)
		{
			ret = "EQUAL";
		}
		else if (instype == 27)
		{
			ret = "NOT EQUAL";
		}
		else if (instype == 28)
		{
			ret = "LESS THAN";
		}
		else if (instype == 29)
		{
			ret = "GREATER THAN";
		}
		else if (instype == 30)
		{
			ret = "LESS EQUAL";
		}
		else if (instype == 31)
		{
			ret = "GREATER EQUAL";
		}
		else
		{
			ret = "InstrName Error";
		}

		return ret;
	}

	public override string getInstrSymbol(int instype)
	{
		string ret;

		if (instype == 26)
		{
			ret = "(EQU)";
		}
		else if (instype == 27)
		{
			ret = "(NEQ)";
		}
		else if (instype == 28)
		{
			ret = "(LT)";
		}
		else if (instype == 29)
		{
			ret = "(GT)";
		}
		else if (instype == 30)
		{
			ret = "(LEQ)";
		}
		else if (instype == 31)
		{
			ret = "(GEQ)";
		}
		else
		{
			ret = "InstrSymbol Error";
		}

		return ret;
	}

	public override int getInstrSymbolLength()
	{
		// Computed from the current type's symbol: 26 "(EQU)" gives 5, 28 "(LT)" gives 4, 30
		// "(LEQ)" gives 5. An unknown type measures "InstrSymbol Error" and gets 17.
		return getInstrSymbol(this.type).Length;
	}


	public override int getInst_ColValueOffset()
	{
		return 2;
	}


	//row (column 0) display prompt:
	public override string getDisplayPrompt()
	{
		return inst_Prompts.p.sPrompt_display;
	}

	public override string getOperPrompt(int iParam)
	{
		string p = "";

		if (iParam == 1)
		{
			p = inst_Prompts.p.sPrompt_oper1;
		}
		else if (iParam == 2)
		{
			p = inst_Prompts.p.sPrompt_oper2;
		}
		else
		{
			p = "";
		}

		return p;
	}

	public override int getOperPromptIndex(int iParam)
	{

		int poi = 0;

		if (iParam == 1)
		{
			// Same pairing as the bitwise binary types: operand 1 gets 4, operand 2 gets 5, and
			// everything else gets 0.
			poi = 4;
		}
		else if (iParam == 2)
		{
			poi = 5;
		}
		else
		{
			poi = 0;
		}

		return poi;
	}


	protected override void FillInstrTypeCombo(DlgInstrValues dlg)
	{
		dlg.InstrTypeAddComboItem(getInstrName(26), 26);
		dlg.InstrTypeAddComboItem(getInstrName(27), 27);
		dlg.InstrTypeAddComboItem(getInstrName(28), 28);
		dlg.InstrTypeAddComboItem(getInstrName(29), 29);
		dlg.InstrTypeAddComboItem(getInstrName(30), 30);
		dlg.InstrTypeAddComboItem(getInstrName(31), 31);
	}

	protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
	{
		string sSel = "";

		// Boolean candidates fill the list, and the next unset boolean's text is kept as the
		// default choice for the result slot.
		Module1.AddAllUnSetBoolMWVals(dlg, 0);
		sSel = Module1.AddNextUnSetLLBoolVal(dlg, 0);

		// The short-circuit means an existing instruction first tries to keep its current value;
		// only a new one, or a negative result, falls back to the default.
		if ((bNewVal == true) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
		{
			dlg.InstrParamSetSelected(0, sSel);
		}

	}

}
