/*
 * Records shared with the controller and the C runtime. The byte offsets that SecondsToTimeRec,
 * ConvertEntriesToAddresses and SelectAddresses use fix three layouts: a time_rec is 8 bytes
 * (days as a short at offset 6), an entry two ints and an Addresses slot one 4-byte value. d holds
 * the fixed C string buffers, k the handle block of the module start-up code and f its
 * language-support types.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct time_rec
{
	[FieldOffset(0)] public sbyte time_base;
	[FieldOffset(1)] public sbyte hour;
	[FieldOffset(2)] public sbyte min;
	[FieldOffset(3)] public sbyte sec;
	[FieldOffset(4)] public sbyte hund;
	[FieldOffset(6)] public short ticks;
}

/// <summary>
/// The first four fields are the done, on, running and current words in the order GetValueAddress
/// gives their controller addresses (offsets 0, 4, 8 and 12 of a 32-byte record).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct timer_rec
{
	public int status;
	public int progress;
	public int int_state;
	public int pfn_acc;
	public int tm_pre;
	public int pfn_acc_ms;
	public int pfn_acc_secs;
	public time_rec tm_pre_time_rec;
	public time_rec pfn_acc_time_rec;
}

/// <summary>
/// Done, on, running and current count first, as GetValueAddress lays out a 20-byte record.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct counter_rec
{
	public int status;
	public int progress;
	public int int_state;
	public int counter;
	public int count_max;
	public int count_mask;
	public int mask_mode;
	public int rolling_count;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct entry
{
	public int value;
	public int refcount;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct Addresses
{
	public uint value;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct k
{
	public int handle;
}

/// <summary>
/// A C FILE as ImportRungs receives it: the stream the rungs are read from.
/// </summary>
public struct _iobuf
{
	public int handle;
}

public static class d
{
	[StructLayout(LayoutKind.Sequential, Size = 80)] public struct cf { }
	[StructLayout(LayoutKind.Sequential, Size = 256)] public struct ag { }
	[StructLayout(LayoutKind.Sequential, Size = 628)] public struct ec { }
	[StructLayout(LayoutKind.Sequential, Size = 10)] public struct cr { }
}

public static class f
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct LanguageSupport { }
	public class ThisModule { }
}
