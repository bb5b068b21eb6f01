/*
 * Describes the bitwise AND, OR and exclusive-OR box instructions, type codes 22 to 24, to the
 * ladder editor. One class serves all three codes, and the stored type picks the name and symbol.
 * Slot 0 holds the output value record, and slots 1 and 2 hold the two operands, each with its own
 * prompt. The edit dialog gets all three codes, so the user can switch among them, plus integer
 * candidates for the output.
 */
using System.Windows.Forms;
using LL2;
using System.Runtime.InteropServices;

public class inst_bitwise_and_or_xor : clsInstruction
{
	//DECLARATIONS:
	/// <summary>
	/// Slot records: index 0 is the output, 1 and 2 the operands; all start null until
	/// setInstValRec fills them.
	/// </summary>
	protected val_rec pValRec0;
	protected val_rec pValRec1;
	protected val_rec pValRec2;

	public inst_bitwise_and_or_xor(int instype)
	{
		setInst_type(instype);

		setNumInstrAndParams(3);

		this.pValRec0 = null;
		this.pValRec1 = null;
		this.pValRec2 = null;

		set_instr_rowheight();
	}

	/// <summary>
	/// If the base restore fails, false is returned and the slots keep their values. Otherwise the
	/// cast needs the clone to be this same class. Only references are copied, so the clone and
	/// this instance end up sharing the same record objects.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool restoreFromInstrClone()
	{
		inst_bitwise_and_or_xor clone = null;

		if (base.restoreFromInstrClone() == false)
		{
			return false;
		}

		clone = (inst_bitwise_and_or_xor) this.instClone;

		this.pValRec0 = clone.pValRec0;
		this.pValRec1 = clone.pValRec1;
		this.pValRec2 = clone.pValRec2;

		return true;
	}

	/// <summary>
	/// Indices outside 0 to 2, such as 3 or -1, yield null rather than an error.
	/// </summary>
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

		if (instype == 22)
		{
			ret = "BITWISE AND";
		}
		else if (instype == 23)
		{
			ret = "BITWISE OR";
		}
		else if (instype == 24)
		{
			ret = "BITWISE EXCL OR";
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

		if (instype == 22)
		{
			ret = "(AND)";
		}
		else if (instype == 23)
		{
			ret = "(OR)";
		}
		else if (instype == 24)
		{
			ret = "(XOR)";
		}
		else
		{
			ret = "InstrSymbol Error";
		}

		return ret;
	}

	public override int getInstrSymbolLength()
	{
		// Measured from the symbol of the stored type: type 22 gives "(AND)", length 5, and type
		// 23 gives "(OR)", length 4. An unknown type measures the error text, giving 17.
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

	/// <summary>
	/// Slot 1 maps to 4 and slot 2 to 5, the same slots that get prompts in getOperPrompt; slot 0
	/// and any other index give 0.
	/// </summary>
	public override int getOperPromptIndex(int iParam)
	{

		int poi = 0;

		if (iParam == 1)
		{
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
		dlg.InstrTypeAddComboItem(getInstrName(22), 22);
		dlg.InstrTypeAddComboItem(getInstrName(23), 23);
		dlg.InstrTypeAddComboItem(getInstrName(24), 24);
	}

	protected override void FillInstrValueCombo(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
	{
		string sSel = "";

		Module1.AddAllUnSetIntMWVals(dlg, 0);
		sSel = Module1.AddNextUnSetLLIntVal(dlg, 0);

		// sSel holds the next unset integer value, added just above after all unset ones. Because
		// || short-circuits, the current value is added and selected only for an existing
		// instruction. A new instruction, or a negative result from that call, selects sSel in
		// slot 0.
		if ((bNewVal == true) || (Module1.AddAndSelectCurInstVal(dlg) < 0))
		{
			dlg.InstrParamSetSelected(0, sSel);
		}

	}

}
