/*
 * Finds value records by the name the user types. Names are kept sorted and compared without
 * regard to case; findNth/findNext walk the sorted list, optionally only the records of one array
 * type, and the sbyte* overloads take the same names as C strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class clsNameLookupTable
{
	private SortedList<string, val_rec> names;
	private int next_index;

	public clsNameLookupTable()
	{
		initNameLookupTable();
	}

	public void initNameLookupTable()
	{
		names = new SortedList<string, val_rec>(StringComparer.OrdinalIgnoreCase);
		next_index = 0;
	}

	public val_rec findValRecByName(string s)
	{
		val_rec val;
		if (s == null || !names.TryGetValue(s, out val)) return null;
		return val;
	}

	public unsafe val_rec findValRecByName(sbyte* s)
	{
		return findValRecByName(new string(s));
	}

	public val_rec findNthValRec(int n)
	{
		next_index = n;
		return findNextValRec();
	}

	public val_rec findNextValRec()
	{
		if (next_index < 0 || next_index >= names.Count) return null;
		return names.Values[next_index++];
	}

	/// <summary>
	/// The nth (from 0) record of the given array type in name order.
	/// </summary>
	public val_rec findNthValRecByType(sbyte type, int n)
	{
		next_index = 0;
		val_rec val;
		do
		{
			val = findNextValRecByType(type);
		} while (val != null && n-- > 0);
		return val;
	}

	public val_rec findNextValRecByType(sbyte type)
	{
		while (next_index >= 0 && next_index < names.Count)
		{
			val_rec val = names.Values[next_index++];
			if (val.get_array_type() == (byte)type) return val;
		}
		return null;
	}

	/// <summary>
	/// False when the name is empty or already names a record.
	/// </summary>
	public bool addValRecLookupName(val_rec vrec, string s)
	{
		if (vrec == null || s == null || s.Length == 0 || names.ContainsKey(s)) return false;
		names.Add(s, vrec);
		return true;
	}

	public unsafe bool addValRecLookupName(val_rec vrec, sbyte* s)
	{
		return addValRecLookupName(vrec, new string(s));
	}

	public bool removeValRecLookupName(string s)
	{
		return s != null && names.Remove(s);
	}

	public unsafe bool removeValRecLookupName(sbyte* s)
	{
		return removeValRecLookupName(new string(s));
	}

	public IList getLookupNameList()
	{
		return new List<string>(names.Keys);
	}
}
