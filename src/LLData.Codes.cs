/*
 * Codes LLData names for the rest of the program: the branch and latch instruction types, and the
 * output kinds that edit_constant is told (given as the ArrayData code of the ll table written).
 */
public partial class LLData
{
	public enum inst { startbranch = 1, endbranch = 2, latch = 6, unlatch = 7 }

	public enum num { Int_LL_DATA = 9, Bool_LL_DATA = 10, Count_LL_DATA = 12 }
}

public partial class rung_rec
{
	public unsafe sbyte* getCommentString() { return comm_str; }
}
