/*
 * Entry point and the shared codes of the editor. Main hands over to Module1.main. Ladder.ArrayData
 * numbers the value tables as GetIntValue, GetRealValue, GetBoolValue and GetValueAddress read them
 * (mr 1-3, mw 5-7, ll 8-12, constants 13-17), and Ladder.ValRec gives the set/used states that
 * init_set_used and MarkOutputSet store in each val_rec.
 */
using System;

public class Program
{
	[STAThread]
	public static int Main(string[] args)
	{
		return Module1.main(args);
	}

	public class Ladder
	{
		public enum ArrayData : byte
		{
			Noarray = 0,
			Mr_b_array = 1, Mr_r_array = 2, Mr_i_array = 3,
			Mw_b_array = 5, Mw_r_array = 6, Mw_i_array = 7,
			Ll_r_array = 8, Ll_i_array = 9, Ll_b_array = 10, Ll_t_array = 11, Ll_c_array = 12,
			Cons_r_array = 13, Cons_i_array = 14, Cons_b_array = 15, Cons_t_array = 16, Cons_c_array = 17,
			Unused_array = 255
		}

		public enum ValRec { Clear = 0, Used = 1, Set = 2, Unset = 3, Update = 4 }
	}
}

public static class AL2Const1
{
	public const bool TRUE = true;
	public const bool FALSE = false;
}

/// <summary>
/// Instruction type numbers as InstructionFactory maps them to the classes in
/// inst_timer_counter_arithmetic.cs.
/// </summary>
public static class InstrTyp
{
	public const int TRUE_TIMER = 9;
	public const int FALSE_TIMER = 10;
	public const int ACCUM_TIMER = 11;
	public const int COUNT_UP = 12;
	public const int COUNT_DOWN = 13;
	public const int RESET = 14;
	public const int ADD = 15;
	public const int SUBTRACT = 16;
	public const int MULTIPLY = 17;
	public const int DIVIDE = 18;
	public const int NEGATE = 19;
	public const int SQUARE_ROOT = 20;
	public const int CLEAR = 21;
}

public enum en_INST_TYPES
{
	Compare_Masked = 35,
	Left_Shift = 36, Right_Shift = 37, Left_Wrap = 38, Right_Wrap = 39,
	CLSS = 40, CHSS = 41
}

public enum registerType { ParentW = 1, ChildW = 2, ChildChild = 3 }

/// <summary>
/// Slots of an Addresses block, in the order SelectAddresses and StoreAddresses copy them; the
/// load revision is the tenth.
/// </summary>
public enum AddrIdx { REV = 9 }
