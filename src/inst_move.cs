/*
 * Describes the move box instruction, type code 33. Slot 0 holds the destination record and slot 1
 * the source operand. Unlike the other types here, its output list takes both real and integer
 * values. A real value is preferred as the default when nothing current can be kept. The dialog
 * lists only this one type.
 */
using System.Windows.Forms;
using LL2;
using System.Runtime.InteropServices;


public class inst_move : clsInstruction
{
	//DECLARATIONS:
	protected val_rec pValRec0;
	protected val_rec pValRec1;

	//---------------------------------------------------------------------------
	public inst_move(int instype)
	{
		setInst_type(instype);

		// Two parameters: destination and source operand.
		setNumInstrAndParams(2);

		this.pValRec0 = null;
		this.pValRec1 = null;

		set_instr_rowheight();
	}

	//---------------------------------------------------------------------------
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool restoreFromInstrClone()
	{
		inst_move clone = null;

		//restore base class first:
		if (base.restoreFromInstrClone() == false)
		{
			return false;
		}

		// Requires the clone to be an inst_move; both slot references are then shared with it.
		clone = (inst_move) this.instClone;

		this.pValRec0 = clone.pValRec0;
		this.pValRec1 = clone.pValRec1;

		return true;
	}

	//---------------------------------------------------------------------------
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
			// Indices other than 0 and 1 yield null.
			this_val_rec = null;
		}

		return this_val_rec;
	}

	//---------------------------------------------------------------------------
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

	//---------------------------------------------------------------------------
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

		if (instype == 33)
		{
			ret = "MOVE";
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

		if (instype == 33)
		{
			ret = "(MOV)";
		}
		else
		{
			ret = "InstrSymbol Error";
		}

		return ret;
	}

	public override int getInstrSymbolLength()
	{
		// Fixed at 5, the length of "(MOV)".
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
		dlg.InstrTypeAddComboItem(getInstrName(33), 33);
	}

	protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
	{
		string sSel = "";

		// Real candidates are added before integer ones, so they come first in the list.
		Module1.AddAllUnSetRealMWVals(dlg, 0);
		Module1.AddAllUnSetIntMWVals(dlg, 0);
		// Only the next unset real is kept as the default. The next unset integer is added to the
		// list, but its returned text is discarded, so it is never selected by default.
		sSel = Module1.AddNextUnSetLLRealVal(dlg, 0);
		Module1.AddNextUnSetLLIntVal(dlg, 0);

		// An existing instruction keeps its current value when that call succeeds; a new one, or a
		// negative return, selects the real default in slot 0.
		if ((bNewVal == true) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
		{
			dlg.InstrParamSetSelected(0, sSel);
		}

	}

}
