/*
 * Describes the compare-limits box instruction, type code 32, which has four slots. Slot 0 is the
 * boolean output, slot 1 the operand, slot 2 the high limit and slot 3 the low limit, each with
 * its own prompt and index. The row's column 0 prompt is blank rather than the display prompt used
 * by the other box types. The dialog offers only this code, plus boolean candidates for the
 * output.
 */
using System.Windows.Forms;
using LL2;
using System.Runtime.InteropServices;

public class inst_compare_limits : clsInstruction
{
	//DECLARATIONS:
	protected val_rec pValRec0;
	protected val_rec pValRec1;
	protected val_rec pValRec2;
	protected val_rec pValRec3;

	public inst_compare_limits(int instype)
	{
		setInst_type(instype);

		// Four parameters: output, operand, high limit, low limit.
		setNumInstrAndParams(4);

		this.pValRec0 = null;
		this.pValRec1 = null;
		this.pValRec2 = null;
		this.pValRec3 = null;

		set_instr_rowheight();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool restoreFromInstrClone()
	{
		inst_compare_limits clone = null;

		if (base.restoreFromInstrClone() == false)
		{
			return false;
		}

		// The clone must be an inst_compare_limits for the cast; all four references are then
		// taken from it.
		clone = (inst_compare_limits) this.instClone;

		this.pValRec0 = clone.pValRec0;
		this.pValRec1 = clone.pValRec1;
		this.pValRec2 = clone.pValRec2;
		this.pValRec3 = clone.pValRec3;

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
		else if (iParam == 3)
		{
			this_val_rec = this.pValRec3;
		}
		else
		{
			// Only indices 0 to 3 map to a slot; anything else gives null.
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

		if (iParam == 3)
		{
			this.pValRec3 = p;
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

		if (instype == 32)
		{
			ret = "COMPARE LIMITS";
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

		if (instype == 32)
		{
			ret = "(CL)";
		}
		else
		{
			ret = "InstrSymbol Error";
		}

		return ret;
	}

	public override int getInstrSymbolLength()
	{
		// Fixed at 4, the length of "(CL)".
		return 4;
	}

	public override int getInst_ColValueOffset()
	{
		return 2;
	}

	//row (column 0) display prompt:
	public override string getDisplayPrompt()
	{
		// Blank prompt for column 0, where the other types here use sPrompt_display.
		return inst_Prompts.p.sBlank;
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
			p = inst_Prompts.p.sPrompt_hi_lim;
		}
		else if (iParam == 3)
		{
			p = inst_Prompts.p.sPrompt_lo_lim;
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

		// Operand gets 3, high limit 7 and low limit 8, matching the prompts above; slot 0 and
		// other indices give 0.
		if (iParam == 1)
		{
			poi = 3;
		}
		else if (iParam == 2)
		{
			poi = 7;
		}
		else if (iParam == 3)
		{
			poi = 8;
		}
		else
		{
			poi = 0;
		}

		return poi;
	}

	protected override void FillInstrTypeCombo(DlgInstrValues dlg)
	{
		dlg.InstrTypeAddComboItem(getInstrName(32), 32);
	}

	protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
	{
		string sSel = "";

		// Unset boolean values go in first. The next unset boolean becomes the default text, which
		// is then used when the instruction is new.
		Module1.AddAllUnSetBoolMWVals(dlg, 0);
		sSel = Module1.AddNextUnSetLLBoolVal(dlg, 0);

		// The current value is only tried for an existing instruction. A negative return from that
		// try also falls back to the default.
		if ((bNewVal == true) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
		{
			dlg.InstrParamSetSelected(0, sSel);
		}

	}

}
