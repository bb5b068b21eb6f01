/*
 * Describes the single-operand bitwise NOT box instruction, type code 25. Slot 0 is the output
 * value record and slot 1 the operand. Name and symbol answer only for code 25. The dialog is
 * offered just that one type, plus integer candidates for the output, with the next unset one
 * chosen by default.
 */
using System.Windows.Forms;
using LL2;
using System.Runtime.InteropServices;

public class inst_bitwise_not : clsInstruction
{
	protected val_rec pValRec0;
	protected val_rec pValRec1;

	public inst_bitwise_not(int instype)
	{
		setInst_type(instype);

		// Two parameters: the output and one operand.
		setNumInstrAndParams(2);

		this.pValRec0 = null;
		this.pValRec1 = null;

		set_instr_rowheight();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool restoreFromInstrClone()
	{
		inst_bitwise_not clone = null;

		// A failed base restore returns false with both slots unchanged; on success both
		// references are taken from the clone, which must be an inst_bitwise_not or the cast
		// throws.
		if (base.restoreFromInstrClone() == false)
		{
			return false;
		}

		clone = (inst_bitwise_not) this.instClone;

		this.pValRec0 = clone.pValRec0;
		this.pValRec1 = clone.pValRec1;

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
		else
		{
			this_val_rec = null;
		}

		return this_val_rec;
	}

	/// <summary>
	/// Indices other than 0 and 1 are ignored, and getInstValRec returns null for them.
	/// </summary>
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
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool isBranchInst()
	{
		return false;
	}

	public override string getInstrName(int instype)
	{
		string ret;

		if (instype == 25)
		{
			ret = "BITWISE NOT";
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

		if (instype == 25)
		{
			ret = "(NOT)";
		}
		else
		{
			ret = "InstrSymbol Error";
		}

		return ret;
	}

	public override int getInstrSymbolLength()
	{
		// Fixed at 5, the length of "(NOT)"; it stays 5 even when the type is not 25 and the error
		// symbol is shown.
		return 5;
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
			p = inst_Prompts.p.sPrompt_oper;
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
			// Only the operand slot gets an index, 3; the output slot gets 0 and an empty prompt.
			poi = 3;
		}
		else
		{
			poi = 0;
		}

		return poi;
	}


	protected override void FillInstrTypeCombo(DlgInstrValues dlg)
	{
		dlg.InstrTypeAddComboItem(getInstrName(25), 25);
	}


	protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
	{
		string sSel = "";

		Module1.AddAllUnSetIntMWVals(dlg, 0);
		sSel = Module1.AddNextUnSetLLIntVal(dlg, 0);

		// For an existing instruction the current value is tried first; only a new instruction, or
		// a negative result from that attempt, selects the next unset integer found above.
		if ((bNewVal == true) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
		{
			dlg.InstrParamSetSelected(0, sSel);
		}

	}

}
