/*
 * One value of the ladder: the table it lives in (array type and index), its names (the array
 * name the ladder shows, an optional display name and the moe name of a motion value), its bit
 * number (md_type), the set/used state the completeness check keeps, and the links that chain its
 * suffix records ("T[0]:cur") and the down-move list of its rate group.
 */
using System;

public class val_rec
{
	private byte array_type;
	private int array_index;
	private byte md_type;
	private string ArrayName;
	private string DisplayName;
	private bool bUseDisplayName;
	private string MoeName;
	private string SuffixStr;
	private int set;
	private bool used;
	private int dn_index;
	private val_rec dn_mov_next;
	private int r_group;
	private val_rec next_suffix;
	private val_rec suffix_parent;

	public val_rec()
	{
		array_type = (byte)Program.Ladder.ArrayData.Noarray;
		array_index = 0;
		md_type = 0;
		ArrayName = null;
		DisplayName = null;
		bUseDisplayName = false;
		MoeName = null;
		SuffixStr = null;
		set = (int)Program.Ladder.ValRec.Clear;
		used = false;
		dn_index = -1;
		dn_mov_next = null;
		r_group = 0;
		next_suffix = null;
		suffix_parent = null;
	}

	public byte get_array_type() { return array_type; }
	public void set_array_type(byte t) { array_type = t; }
	public int get_array_index() { return array_index; }
	public void set_array_index(int i) { array_index = i; }
	public byte get_md_type() { return md_type; }
	public void set_md_type(byte t) { md_type = t; }
	public string get_ArrayName() { return ArrayName; }
	public void set_ArrayName(string s) { ArrayName = s; }
	public bool hasArrayName() { return ArrayName != null; }
	public string get_DisplayName() { return DisplayName; }
	public void set_DisplayName(string s) { DisplayName = s; }
	public bool hasDisplayName() { return DisplayName != null && DisplayName.Length > 0; }
	public bool useDisplayName() { return bUseDisplayName; }
	public void set_useDisplayName(bool b) { bUseDisplayName = b; }
	public string get_MoeName() { return MoeName; }
	public void set_MoeName(string s) { MoeName = s; }
	public bool hasMoeName() { return MoeName != null && MoeName.Length > 0; }
	public string get_SuffixStr() { return SuffixStr; }
	public void set_SuffixStr(string s) { SuffixStr = s; }
	public bool hasSuffixStr() { return SuffixStr != null && SuffixStr.Length > 0; }
	public int get_set() { return set; }
	public void set_set(int s) { set = s; }
	public bool get_used() { return used; }
	public void set_used(bool b) { used = b; }
	public int get_dn_index() { return dn_index; }
	public void set_dn_index(int i) { dn_index = i; }
	public void set_dn_mov_next(val_rec p) { dn_mov_next = p; }
	public int get_r_group() { return r_group; }
	public void set_r_group(int g) { r_group = g; }
	public bool hasNextSuffixValRec() { return next_suffix != null; }
	public val_rec getNextSuffixValRec() { return next_suffix; }
	public void setNextSuffixValRec(val_rec p) { next_suffix = p; }
	public void setSuffixParentValRec(val_rec p) { suffix_parent = p; }

	/// <summary>
	/// The text an instruction shows for this value: the display name when the record is set to
	/// use one, else the array name.
	/// </summary>
	public string get_ValRecEntry()
	{
		if (bUseDisplayName && hasDisplayName()) return DisplayName;
		return (ArrayName != null) ? ArrayName : "";
	}

	/// <summary>
	/// Exchanges only the array names, as SwapConstantNames needs when two constants trade slots.
	/// </summary>
	public static void swap_array_names(val_rec a, val_rec b)
	{
		string s = a.ArrayName;
		a.ArrayName = b.ArrayName;
		b.ArrayName = s;
	}
}
