/*
 * Describes the masked move box instruction, type code 34. Slot 0 is the destination, slot 1 the
 * source operand and slot 2 the mask, each with its own prompt and index. Values show in bit/hex
 * form like the bitwise types. The output is offered integer values only, and the dialog lists
 * just this one type.
 */
using System.Windows.Forms;
using LL2;
using System.Runtime.InteropServices;

public class inst_move_masked : clsInstruction
{
	protected val_rec pValRec0;
	protected val_rec pValRec1;
	protected val_rec pValRec2;

	//---------------------------------------------------------------------------
	public inst_move_masked(int instype)
	{
		setInst_type(instype);

		// Three parameters: destination, source operand and mask.
		setNumInstrAndParams(3);

		this.pValRec0 = null;
		this.pValRec1 = null;
		this.pValRec2 = null;

		set_instr_rowheight();
	}

	//---------------------------------------------------------------------------
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool restoreFromInstrClone()
	{
		inst_move_masked clone = null;

		//restore base class first:
		if (base.restoreFromInstrClone() == false)
		{
			return false;
		}

		// The cast needs the clone to be an inst_move_masked; all three slot references are then
		// taken from it.
		clone = (inst_move_masked) this.instClone;

		this.pValRec0 = clone.pValRec0;
		this.pValRec1 = clone.pValRec1;
		this.pValRec2 = clone.pValRec2;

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
		else if (iParam == 2)
		{
			this_val_rec = this.pValRec2;
		}
		else
		{
			this_val_rec = null;
		}

		return this_val_rec;
	}

	//---------------------------------------------------------------------------
	public override void setInstValRec(int iParam, val_rec p)
	{
		// Each index is tested on its own; an index outside 0 to 2 changes nothing.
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
		// True, matching the bitwise types, since a mask acts on bit patterns.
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

		if (instype == 34)
		{
			ret = "MOVE MASKED";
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

		if (instype == 34)
		{
			ret = "(MM)";
		}
		else
		{
			ret = "InstrSymbol Error";
		}

		return ret;
	}

	public override int getInstrSymbolLength()
	{
		// Fixed at 4, the length of "(MM)".
		return 4;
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
		else if (iParam == 2)
		{
			p = inst_Prompts.p.sPrompt_mask;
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
		else if (iParam == 2)
		{
			// The mask slot gets index 6, the operand 3; the output slot and other indices get 0.
			poi = 6;
		}
		else
		{
			poi = 0;
		}

		return poi;
	}


	protected override void FillInstrTypeCombo(DlgInstrValues dlg)
	{
		dlg.InstrTypeAddComboItem(getInstrName(34), 34);
	}

	protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
	{
		string sSel = "";

		// Integer candidates only, as for the bitwise types; the next unset integer's text becomes
		// the default.
		Module1.AddAllUnSetIntMWVals(dlg, 0);
		sSel = Module1.AddNextUnSetLLIntVal(dlg, 0);

		// Because || short-circuits, only an existing instruction tries its current value first. A
		// new instruction, or a negative return, selects the default in slot 0.
		if ((bNewVal == true) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
		{
			dlg.InstrParamSetSelected(0, sSel);
		}

	}
}//end of inst_move_masked
