/*
 * The operand prompts the instruction boxes show, and getPrompt, which maps the index that
 * getOperPromptIndex gives to the same text as the matching getOperPrompt: 1 current, 2 target,
 * 3 operand, 4 and 5 the first and second operand, 6 mask, 7 and 8 the high and low limit, 9 the
 * shift count and 10 the display prompt; 0 and any other index give the blank prompt.
 */
public class inst_Prompts
{
	public static inst_Prompts p;

	public string sBlank = "";
	public string sPrompt_cur = "CUR:";
	public string sPrompt_targ = "TAR:";
	public string sPrompt_oper = "OPR:";
	public string sPrompt_oper1 = "OP1:";
	public string sPrompt_oper2 = "OP2:";
	public string sPrompt_mask = "MSK:";
	public string sPrompt_hi_lim = "HI:";
	public string sPrompt_lo_lim = "LO:";
	public string sPrompt_shift = "SHF:";
	public string sPrompt_display = "DSP:";

	public inst_Prompts()
	{
		p = this;
	}

	public string getPrompt(int index)
	{
		switch (index)
		{
			case 1: return sPrompt_cur;
			case 2: return sPrompt_targ;
			case 3: return sPrompt_oper;
			case 4: return sPrompt_oper1;
			case 5: return sPrompt_oper2;
			case 6: return sPrompt_mask;
			case 7: return sPrompt_hi_lim;
			case 8: return sPrompt_lo_lim;
			case 9: return sPrompt_shift;
			case 10: return sPrompt_display;
		}
		return sBlank;
	}
}
