/*
 * Checks and draws a ladder-logic program kept in the shared LLData.pLLData store. MarkOutputSet
 * records each instruction's output as set and its other operands as used, and it queues repeat
 * writes in the DlgCCErrors list. FindUsedUnsetValRec then scans every value table for a record
 * that is read but never written. Drawing walks rungs and instruction chains through the scrio_
 * screen calls and stops at getNumDisplayRows, with each highlight closed by pop_colors. The
 * AddAll helpers fill instruction-dialog combo boxes from the same tables; mw tables are indexed
 * from 1 and ll tables from 0.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

partial class Module1
{
    /// <summary>
    /// Cdecl bindings to the C runtime string functions; every argument is a raw pointer to a
    /// null-terminated byte string, so the caller must keep the memory pinned for the length of the
    /// call.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "strcpy_s", SetLastError=true, CallingConvention=CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int strcpy_s(sbyte* p0, uint p1, sbyte* p2);
    [DllImport("msvcrt.dll", EntryPoint = "strlen", SetLastError=true, CallingConvention=CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe uint strlen(sbyte* p0);
    [DllImport("msvcrt.dll", EntryPoint = "_strupr_s", SetLastError=true, CallingConvention=CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int _strupr_s(sbyte* p0, uint p1);
    /// <summary>
    /// Returns the first value record that is marked used but has set state 0, or null if there is
    /// none. The search order is mw bool, mw real, mw int, then ll bool, real, int, timer and
    /// counter, so an mw match always wins over an ll match.
    /// </summary>
    internal static val_rec FindUsedUnsetValRec()
    {
        val_rec val_rec;
        int i;
        val_rec suffixRec;
        // mw tables run from index 1 to Cnt inclusive, so slot 0 is never examined; the ll loops
        // below run from 0 to Cnt-1 instead.
        for (i = 1; i <= LLData.pLLData.mw_b_Cnt; i++)
        {
            val_rec = LLData.pLLData.mw_b_ValRecs[i];
            if (val_rec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
            {
                return val_rec;
            }
        }
        for (i = 1; i <= LLData.pLLData.mw_r_Cnt; i++)
        {
            val_rec = LLData.pLLData.mw_r_ValRecs[i];
            if (val_rec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
            {
                return val_rec;
            }
        }
        for (i = 1; i <= LLData.pLLData.mw_i_Cnt; i++)
        {
            val_rec = LLData.pLLData.mw_i_ValRecs[i];
            // An int record with any nonzero set state is skipped whole, and so are its suffix
            // records.
            if (val_rec.get_set() != (int)Program.Ladder.ValRec.Clear)
                continue;
            // When an unset int record has suffix records, only the suffixes are tested and the
            // parent's own used flag is ignored; a record without suffixes is tested directly.
            if (val_rec.hasNextSuffixValRec())
            {
                for (suffixRec = val_rec.getNextSuffixValRec(); suffixRec != null; suffixRec = suffixRec.getNextSuffixValRec())
                {
                    if (suffixRec.get_used() && suffixRec.get_set() == (int)Program.Ladder.ValRec.Clear)
                    {
                        return suffixRec;
                    }
                }
            }
            else if (val_rec.get_used())
            {
                return val_rec;
            }
        }
        for (i = 0; i < LLData.pLLData.ll_b_Cnt; i++)
        {
            val_rec = LLData.pLLData.ll_b_ValRecs[i];
            if (val_rec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
            {
                return val_rec;
            }
        }
        for (i = 0; i < LLData.pLLData.ll_r_Cnt; i++)
        {
            val_rec = LLData.pLLData.ll_r_ValRecs[i];
            if (val_rec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
            {
                return val_rec;
            }
        }
        for (i = 0; i < LLData.pLLData.ll_i_Cnt; i++)
        {
            val_rec = LLData.pLLData.ll_i_ValRecs[i];
            if (val_rec.get_set() != (int)Program.Ladder.ValRec.Clear)
                continue;
            if (val_rec.hasNextSuffixValRec())
            {
                for (suffixRec = val_rec.getNextSuffixValRec(); suffixRec != null; suffixRec = suffixRec.getNextSuffixValRec())
                {
                    if (suffixRec.get_used() && suffixRec.get_set() == (int)Program.Ladder.ValRec.Clear)
                    {
                        return suffixRec;
                    }
                }
            }
            else if (val_rec.get_used())
            {
                return val_rec;
            }
        }
        for (i = 0; i < LLData.pLLData.ll_t_Cnt; i++)
        {
            val_rec = LLData.pLLData.ll_t_ValRecs[i];
            // Timer and counter records are tested on their own first, and then their suffix
            // chains are walked.
            if (val_rec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
            {
                return val_rec;
            }
            if (val_rec.hasNextSuffixValRec())
            {
                suffixRec = val_rec.getNextSuffixValRec();
                while (suffixRec != null)
                {
                    if (suffixRec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
                    {
                        return suffixRec;
                    }
                    suffixRec = suffixRec.getNextSuffixValRec();
                }
            }
        }
        for (i = 0; i < LLData.pLLData.ll_c_Cnt; i++)
        {
            val_rec = LLData.pLLData.ll_c_ValRecs[i];
            if (val_rec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
            {
                return val_rec;
            }
            if (val_rec.hasNextSuffixValRec())
            {
                suffixRec = val_rec.getNextSuffixValRec();
                while (suffixRec != null)
                {
                    if (suffixRec.get_used() && val_rec.get_set() == (int)Program.Ladder.ValRec.Clear)
                    {
                        return suffixRec;
                    }
                    suffixRec = suffixRec.getNextSuffixValRec();
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Gives an array-type 1, 2 or 3 record a dn_index in its rate group and appends it to that
    /// group's list. A record whose dn_index is not -1 is left alone, so calling this twice on the
    /// same record neither counts it twice nor links it twice.
    /// </summary>
    internal static void incr_dn_array_cnt(val_rec pValRec)
    {
        if (pValRec != null && pValRec.get_dn_index() == -1)
        {
            if (pValRec.get_array_type() == (int)Program.Ladder.ArrayData.Mr_b_array || pValRec.get_array_type() == (int)Program.Ladder.ArrayData.Mr_r_array || pValRec.get_array_type() == (int)Program.Ladder.ArrayData.Mr_i_array)
            {
                int r_group = pValRec.get_r_group();
                // r_group indexes the theComp_dn_mov_* arrays, so values outside 0..8 are reported
                // and the record is left with dn_index -1.
                if (r_group < 0 || r_group > 8)
                {
                    SystemError_Message(string.Format("incr_dn_array_cnt FaultTolerant: Invalid Rategroup (RNone - RMAX) setting {0} for {1}", r_group, pValRec.get_ArrayName()));
                }
                else
                {
                    // The counter is raised before it is stored, so the first record in a group
                    // gets index 1, the second gets 2, and so on.
                    LLData.pLLData.theComp_dn_mov_cnt[r_group] = LLData.pLLData.theComp_dn_mov_cnt[r_group] + 1;
                    pValRec.set_dn_index(LLData.pLLData.theComp_dn_mov_cnt[r_group]);
                    // root and last form a singly linked list through set_dn_mov_next. An empty
                    // group starts with both pointing at the new record, and later records are
                    // hung after last.
                    if (LLData.pLLData.theComp_dn_mov_root[r_group] == null)
                    {
                        LLData.pLLData.theComp_dn_mov_root[r_group] = pValRec;
                        LLData.pLLData.theComp_dn_mov_last[r_group] = pValRec;
                    }
                    else
                    {
                        LLData.pLLData.theComp_dn_mov_last[r_group].set_dn_mov_next(pValRec);
                        LLData.pLLData.theComp_dn_mov_last[r_group] = pValRec;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Sets the used flag on operands from startValnum upward until hasInstValRec fails. In
    /// fault-tolerant mode it also gives each operand a dn index.
    /// </summary>
    internal static void MarkInstValRecsUsed(clsInstruction inst, int startValnum)
    {
        for (int valnum = startValnum; inst.hasInstValRec(valnum); valnum++)
        {
            inst.getInstValRec(valnum).set_used(true);
            if (LLisFaultTolerant())
            {
                incr_dn_array_cnt(inst.getInstValRec(valnum));
            }
        }
    }
    /// <summary>
    /// Records a write to operand 0 of the instruction and returns false if that write conflicts
    /// with an earlier one; the conflict is also added to the warning list. Types 14 and 21 are
    /// accepted without touching any record.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool MarkOutputSet(clsInstruction inst)
    {
        val_rec pValRec;
        bool result;
        if (inst.getInst_type() == InstrTyp.RESET || inst.getInst_type() == InstrTyp.CLEAR)
        {
            result = true;
        }
        else
        {
            pValRec = inst.getInstValRec(0);
            int setState = pValRec.get_set();
            // Records of array type 12 skip every conflict check and always reach set_set(1)
            // below.
            if (pValRec.get_array_type() != (int)Program.Ladder.ArrayData.Ll_c_array)
            {
                // Types 6 and 7 are a pair that may each write the same record once. Trace: state
                // 0 goes to 2 on a type 6, and a later type 7 moves it to 4. A second type 6 then
                // sees 4 and warns. A record already at state 1 warns for either type.
                if (inst.getInst_type() == (int)LLData.inst.latch)
                {
                    if (setState == (int)Program.Ladder.ValRec.Used)
                    {
                        AddMultSetWarning(pValRec);
                        result = false;
                    }
                    else
                    {
                        if (setState == (int)Program.Ladder.ValRec.Update || setState == (int)Program.Ladder.ValRec.Set)
                        {
                            AddMultSetWarning(pValRec);
                            result = false;
                        }
                        else if (setState == (int)Program.Ladder.ValRec.Unset)
                        {
                            pValRec.set_set((int)Program.Ladder.ValRec.Update);
                            result = true;
                        }
                        else
                        {
                            pValRec.set_set((int)Program.Ladder.ValRec.Set);
                            result = true;
                        }
                    }
                    // This return, and the one after the type-7 branch, leave before
                    // MarkInstValRecsUsed, so the other operands of type-6 and type-7 instructions
                    // are not marked used here.
                    return result;
                }
                else if (inst.getInst_type() == (int)LLData.inst.unlatch)
                {
                    if (setState == (int)Program.Ladder.ValRec.Used)
                    {
                        AddMultSetWarning(pValRec);
                        result = false;
                    }
                    else
                    {
                        if (setState == (int)Program.Ladder.ValRec.Update || setState == (int)Program.Ladder.ValRec.Unset)
                        {
                            AddMultSetWarning(pValRec);
                            result = false;
                        }
                        else if (setState == (int)Program.Ladder.ValRec.Set)
                        {
                            pValRec.set_set((int)Program.Ladder.ValRec.Update);
                            result = true;
                        }
                        else
                        {
                            pValRec.set_set((int)Program.Ladder.ValRec.Unset);
                            result = true;
                        }
                    }
                    return result;
                }
                else
                {
                    // Any other instruction type needs state 0. A record already written in any
                    // way is reported and left unchanged, and the operands are not marked.
                    if (setState != (int)Program.Ladder.ValRec.Clear)
                    {
                        AddMultSetWarning(pValRec);
                        result = false;
                        return result;
                    }
                }
            }
            pValRec.set_set((int)Program.Ladder.ValRec.Used);
            // Starts at 1 because operand 0 is the output that was just set.
            MarkInstValRecsUsed(inst, 1);
            result = true;
        }
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CheckInstValRecs(clsInstruction inst)
    {
        for (int valnum = 0; inst.hasInstValRec(valnum); valnum++)
        {
            if (inst.getInstValRec(valnum).get_array_type() == (int)Program.Ladder.ArrayData.Unused_array)
            {
                Error_Message(string.Format("{0} is an error!", inst.get_Entry(valnum)));
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Copies a null-terminated name into a buffer of 80 bytes. strcpy_s returns a nonzero error
    /// code instead of writing past the end when the source and its terminator are longer.
    /// </summary>
    internal static unsafe int CopyName(d.cf* _Dest, sbyte* _Source)
    {
        return Module1.strcpy_s((sbyte*)_Dest, 0x50u, _Source);
    }
    /// <summary>
    /// Converts a name to uppercase in place within the same 80-byte limit and returns the
    /// _strupr_s error code.
    /// </summary>
    internal static unsafe int UpperName(d.cf* _String)
    {
        return Module1._strupr_s((sbyte*)_String, 0x50u);
    }
    /// <summary>
    /// Draws one full-width frame row at column 1: type 1 is the titled top rail, 2 the end rail, 3
    /// a rail row crossed by a rung line, 4 a row with side rails only, and 5 a divider. Any other
    /// type moves the cursor and draws nothing.
    /// </summary>
    internal static void DrawRailRow(int type, int row, int nColumns)
    {
        string text;
        Module1.goto_col_row(1, row);
        int leftFill;
        switch (type)
        {
            case 1:
                text = string.Format("(OBTANIX LADDER LOGIC PROGRAM v{0})", "2.10.02");
                // The title is centred against the minimum form width, not nColumns; the right
                // fill takes up the rest. For example, with 80 columns "(LAST RUNG)" (11 chars)
                // gets (80-11)/2-1 = 33 on the left and 80-(33+11)-2 = 34 on the right.
                leftFill = (Module1.getMIN_FORM_COLUMNS() - text.Length) / 2 - 1;
                Module1.scrio_RAIL_BEGIN_LEFT();
                Module1.scrio_RUNG_RAIL_BORDER(leftFill);
                Module1.scrio_putString(text);
                Module1.scrio_RUNG_RAIL_BORDER(nColumns - (leftFill + text.Length) - 2);
                Module1.scrio_RAIL_BEGIN_RIGHT();
                break;
            case 2:
                text = "(LAST RUNG)";
                leftFill = (Module1.getMIN_FORM_COLUMNS() - text.Length) / 2 - 1;
                Module1.scrio_RAIL_END_LEFT();
                Module1.scrio_RUNG_RAIL_BORDER(leftFill);
                Module1.scrio_putString(text);
                Module1.scrio_RUNG_RAIL_BORDER(nColumns - (leftFill + text.Length) - 2);
                Module1.scrio_RAIL_END_RIGHT();
                break;
            case 3:
                Module1.scrio_RAIL_NEW_LEFT();
                Module1.scrio_RUNG(nColumns - 2);
                Module1.scrio_RAIL_NEW_RIGHT();
                break;
            case 4:
                Module1.scrio_RAIL_ONLY_LEFT();
                Module1.scrio_putchfill(' ', nColumns - 2);
                Module1.scrio_RAIL_ONLY_RIGHT();
                break;
            case 5:
                Module1.scrio_DIV_205(nColumns);
                break;
        }
    }
    /// <summary>
    /// Draws a prompt on a rung line starting at col. first_char 84 adds a T-down joint and 72 an
    /// H-left joint first; any other value adds no joint. Rows below the display are skipped.
    /// </summary>
    internal static unsafe void DrawPromptRung(int first_char, int row, int col, int last_col, sbyte* prompt, [MarshalAs(UnmanagedType.U1)] bool bIsBool, [MarshalAs(UnmanagedType.U1)] bool val)
    {
        bool bOn = true;
        int promptLen;
        if (row > Module1.getNumDisplayRows())
        {
            return;
        }
        Module1.goto_col_row(col, row);
        if (first_char == 84)
        {
            Module1.scrio_RUNG_TDOWN();
        }
        if (first_char == 72)
        {
            Module1.scrio_RUNG_HLEFT();
        }
        Module1.scrio_RUNG(1);
        col = col + 2;
        if (prompt != null)
        {
            promptLen = (int)Module1.strlen(prompt);
            // The prompt is shown in reverse video only while monitoring and when val is true.
            // Either color choice is undone by the pop_colors call after the text.
            if (Module1.IsMonitoring() && val == bOn)
            {
                Module1.reverse_video();
            }
            else
            {
                Module1.same_colors();
            }
            Module1.scrio_putstrn(prompt, promptLen);
            col = col + promptLen;
            Module1.pop_colors();
        }
        else
        {
            promptLen = 0;
        }
        int width;
        // The fill after the prompt is the larger of 6 minus the prompt length and the space left
        // to last_col. For example, a 4-char prompt at col 10 ends at 16, and with last_col 30 the
        // fill is max(2, 14) = 14.
        if (6 - promptLen > last_col - col)
        {
            width = 6 - promptLen;
        }
        else
        {
            width = last_col - col;
        }
        promptLen = width;
        // Boolean prompts run the rung line to a new-rung right rail; other prompts pad with
        // blanks and end on a bare rail.
        if (bIsBool)
        {
            Module1.scrio_RUNG(promptLen);
            Module1.scrio_RAIL_NEW_RIGHT();
            return;
        }
        Module1.scrio_putchfill(' ', promptLen);
        Module1.scrio_RAIL_ONLY_RIGHT();
    }
    /// <summary>
    /// Draws a prompt line and then a value line under column lf_side, padding each to rt_side with
    /// at least one blank. row is advanced once per line even when that line falls below the
    /// display, so the caller's row count stays in step with the layout.
    /// </summary>
    internal static unsafe void DrawPromptValue(int lf_side, int* row, int rt_side, string prompt, string value)
    {
        int col = lf_side;
        *row = *row + 1;
        if (*row <= Module1.getNumDisplayRows())
        {
            Module1.goto_col_row(col, *row);
            Module1.scrio_RUNG_DOWNONLY();
            col++;
            if (prompt.Length > 0)
            {
                Module1.scrio_putString(prompt);
                col = col + prompt.Length;
                int promptFill;
                if (1 > rt_side - col)
                {
                    promptFill = 1;
                }
                else
                {
                    promptFill = rt_side - col;
                }
                Module1.scrio_putchfill(' ', promptFill);
                col = col + promptFill;
            }
        }
        *row = *row + 1;
        if (*row > Module1.getNumDisplayRows())
        {
            return;
        }
        col = lf_side;
        Module1.goto_col_row(col, *row);
        Module1.scrio_RUNG_DOWNONLY();
        Module1.scrio_putch(' ');
        col = col + 2;
        Module1.scrio_putString(value);
        col = col + value.Length;
        int valueFill;
        if (1 > rt_side - col)
        {
            valueFill = 1;
        }
        else
        {
            valueFill = rt_side - col;
        }
        Module1.scrio_putchfill(' ', valueFill);
        col += valueFill;
    }
    /// <summary>
    /// For a record of array type 10, sets the low four bits of the 4-byte entry in ll_b_Vals at
    /// array_index. Records of any other type are left alone.
    /// </summary>
    internal static unsafe void SetBoolValFlags(val_rec pValRec)
    {
        if (pValRec.get_array_type() == 10)
        {
            sbyte* ptr = (sbyte*)((void*)((nint)LLData.pLLData.ll_b_Vals + pValRec.get_array_index() * 4));
            *(int*)ptr |= 15;
        }
    }
    /// <summary>
    /// Picks the branch joint to draw at the cursor. For type-1 instructions the choice depends on
    /// the level and on the up and down links. For other branch instructions it also depends on the
    /// right link, and no character is drawn when no link matches.
    /// </summary>
    internal static void DrawBranchChar(clsInstruction inst)
    {
        bool hasDown = inst.getInst_down() != null;
        bool hasUp = inst.getInst_up() != null;
        bool hasRight = inst.getInst_right() != null;
        if (inst.getInst_type() == (int)LLData.inst.startbranch)
        {
            if (inst.getInst_level() == 1)
            {
                Module1.scrio_RUNG_TDOWN();
            }
            else if (!hasUp)
            {
                Module1.scrio_RUNG_TDOWN();
            }
            else if (hasDown)
            {
                Module1.scrio_RUNG_HLEFT();
            }
            else
            {
                Module1.scrio_RUNG_LLEFT();
            }
        }
        else if (inst.getInst_level() == 1)
        {
            Module1.scrio_RUNG_TDOWN();
        }
        else if (hasUp && hasDown)
        {
            Module1.scrio_RUNG_HRIGHT();
        }
        else if (hasRight)
        {
            Module1.scrio_RUNG_TDOWN();
        }
        else if (hasUp)
        {
            Module1.scrio_RUNG_LRIGHT();
        }
        else if (hasDown)
        {
            Module1.scrio_RUNG_LUPSIDEDOWNBACKWARDS();
        }
    }
    /// <summary>
    /// Draws an instruction and every instruction to its right. For each one, the entry text goes
    /// on its row and the rung line on the next row. That row then gets either a branch joint with
    /// down connectors or, through ass, the instruction's own drawing. A type-1 instruction then
    /// draws its down chain recursively.
    /// </summary>
    internal static void DrawInstChain(rung_rec rung, clsInstruction inst)
    {
        int valOffset = 0;
        for (; inst != null; inst = inst.getInst_right())
        {
            int inst_row = inst.getInst_row();
            // Rows below the display end the whole chain, since instructions further right share
            // the row or sit lower.
            if (inst_row >= Module1.getNumDisplayRows())
            {
                return;
            }
            int inst_col = inst.getInst_col();
            int entryCol = inst_col + inst.getInst_ColValueOffset();
            int curRow = inst.getInst_row();
            int nextRow = inst.getInst_row() + 1;
            int rightCol;
            // The rung line stops one column short of the next instruction; a value of 0 means
            // there is no instruction to the right.
            if (inst.getInst_right() != null)
            {
                rightCol = inst.getInst_right().getInst_col() - 1;
            }
            else
            {
                rightCol = 0;
            }
            if (inst.hasEntry(0))
            {
                Module1.goto_col_row(entryCol, curRow);
                if (inst.instIsSelected())
                {
                    Module1.curinst_colors();
                }
                else
                {
                    Module1.same_colors();
                }
                Module1.scrio_putString(inst.get_Entry(0));
                Module1.pop_colors();
            }
            Module1.goto_col_row(inst_col + 1, nextRow);
            if (rightCol > 0)
            {
                Module1.scrio_RUNG(rightCol - inst_col);
            }
            else if (inst.isOutputInst() && inst.getInst_level() > 1)
            {
                Module1.scrio_RUNG(rung.getRung_length() - 1 - inst_col);
                Module1.scrio_RAIL_NEW_RIGHT();
            }
            curRow = nextRow;
            Module1.goto_col_row(inst_col, curRow);
            nextRow++;
            if (inst.isBranchInst())
            {
                if (inst.instIsSelected())
                {
                    Module1.curinst_colors();
                }
                else
                {
                    Module1.same_colors();
                }
                Module1.DrawBranchChar(inst);
                Module1.pop_colors();
                if (inst.getInst_down() != null)
                {
                    if (nextRow <= Module1.getNumDisplayRows())
                    {
                        curRow = nextRow;
                        Module1.goto_col_row(inst_col, curRow);
                        nextRow++;
                        Module1.scrio_RUNG_DOWNONLY();
                    }
                    // Vertical connectors fill every row from below the joint down to the row of
                    // the linked instruction, stopping at the bottom of the display.
                    while (nextRow <= Module1.getNumDisplayRows() && nextRow <= inst.getInst_down().getInst_row())
                    {
                        Module1.goto_col_row(inst_col, nextRow);
                        nextRow++;
                        Module1.scrio_RUNG_DOWNONLY();
                    }
                }
            }
            else
            {
                Module1.ass(inst, rung, valOffset);
            }
            if (inst.getInst_type() == clsInstruction.INST_SERIES && nextRow <= Module1.getNumDisplayRows())
            {
                Module1.DrawInstChain(rung, inst.getInst_down());
            }
        }
    }
    /// <summary>
    /// Draws num frame rows from row: the second row (row+1) gets the rung line and the others get
    /// bare rails. For example, row 5 and num 3 draws a rail at 5, a rung at 6 and a rail at 7. A
    /// num of 1 draws only a bare rail.
    /// </summary>
    internal static void DrawRungRails(int row, int num, int last_col)
    {
        int endRow = row + num;
        int rungRow = row + 1;
        for (int curRow = row; curRow < endRow && curRow <= Module1.getNumDisplayRows(); curRow++)
        {
            if (curRow == rungRow)
            {
                Module1.DrawRailRow(3, curRow, last_col);
            }
            else
            {
                Module1.DrawRailRow(4, curRow, last_col);
            }
        }
    }
    internal static void align_top_rung()
    {
        // When the cursor is on the first real rung, the top is set to the begin_Rung sentinel so
        // that the program's title rail stays in view.
        if (LLData.pLLData.theScreen.getCur_rung() == LLData.pLLData.begin_Rung.getNext_rung())
        {
            LLData.pLLData.theScreen.setTop_rung(LLData.pLLData.begin_Rung);
        }
        // While a selection is active, moving the current rung also extends the selection to it.
        if (Module1.IsSelecting())
        {
            Module1.UpdateSelRange(LLData.pLLData.theScreen.getCur_rung());
        }
    }
    /// <summary>
    /// Empties and hides the shared warning list. Call it before a check so warnings from an
    /// earlier run do not remain.
    /// </summary>
    internal static void InitCCWarningWnd()
    {
        LL2.DlgCCErrors.getDlgCCErrors().listBox.Items.Clear();
        LL2.DlgCCErrors.getDlgCCErrors().Visible = false;
    }
    /// <summary>
    /// Adds one line naming the record to the warning list without showing the window; a null
    /// record adds nothing.
    /// </summary>
    internal static void AddMultSetWarning(val_rec pValRec)
    {
        if (pValRec != null)
        {
            LL2.DlgCCErrors.getDlgCCErrors().listBox.Items.Add(string.Format("{0} was set more than once", Module1.MakeCBNameString(pValRec)));
        }
    }
    internal static void ShowMultSetWarningWnd()
    {
        LL2.DlgCCErrors.getDlgCCErrors().Visible = true;
    }
    internal static void CloseMultSetWarningWnd()
    {
        LL2.DlgCCErrors.Close();
    }
    /// <summary>
    /// Shows a modal prompt prefilled from szStr. Cancel returns false and leaves szStr unchanged.
    /// Any other result copies the edited text back into szStr and returns true only if it is not
    /// empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetInputStr(sbyte* szStr, sbyte* szPrompt)
    {
        LL2.DlgGetInputString dlgGetInputString = null;
        dlgGetInputString = new LL2.DlgGetInputString();
        dlgGetInputString.setPrompt(szPrompt);
        dlgGetInputString.setStringValue(szStr);
        bool result;
        if (dlgGetInputString.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
        {
            result = false;
        }
        else
        {
            dlgGetInputString.getStringValue(szStr);
            if (*szStr != 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        dlgGetInputString.Dispose();
        return result;
    }
    /// <summary>
    /// Shows the search dialog with the current text and the two search options. The dialog result
    /// is not checked, so the text and both options are copied back however the dialog closes. The
    /// method returns true when the text is not empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetSearchStr(sbyte* szSearch)
    {
        LL2.DlgGetSearchString dlgGetSearchString = null;
        dlgGetSearchString = new LL2.DlgGetSearchString();
        dlgGetSearchString.setStringValue(szSearch);
        dlgGetSearchString.setCheckComments(Module1.getCheckComments());
        dlgGetSearchString.setMatchWholeString(Module1.getMatchWholeString());
        dlgGetSearchString.ShowDialog();
        dlgGetSearchString.getStringValue(szSearch);
        Module1.setCheckComments(dlgGetSearchString.getCheckComments());
        Module1.setMatchWholeString(dlgGetSearchString.getMatchWholeString());
        dlgGetSearchString.Dispose();
        bool result;
        if (*szSearch != 0)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TuneConstantOnly()
    {
        return Module1.bTuneConstantOnly;
    }
    internal static void setTuneConstantOnly([MarshalAs(UnmanagedType.U1)] bool b)
    {
        Module1.bTuneConstantOnly = b;
    }
    /// <summary>
    /// Calls func on every instruction of every rung between the begin_Rung and end_Rung sentinels,
    /// excluding both. bStopTraverse is cleared at the start, and it is read only between rungs, so
    /// setting it ends the walk after the current rung is done.
    /// </summary>
    internal static unsafe void TraverseAllInsts(delegate*<clsInstruction, void> func)
    {
        rung_rec rung_rec;
        Module1.bStopTraverse = false;
        for (rung_rec = LLData.pLLData.begin_Rung.getNext_rung(); rung_rec != null && !(rung_rec == LLData.pLLData.end_Rung); rung_rec = rung_rec.getNext_rung())
        {
            if (rung_rec.getRung_firstinst() != null)
            {
                Module1.TraverseInstChain(rung_rec.getRung_firstinst(), func);
            }
            if (Module1.bStopTraverse)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Same walk as the one-argument overload; p2 and p3 are passed unchanged to TraverseInstChain.
    /// </summary>
    internal static unsafe void TraverseAllInsts(delegate*<clsInstruction, int, int, void> func, int p2, int p3)
    {
        rung_rec rung_rec;
        Module1.bStopTraverse = false;
        for (rung_rec = LLData.pLLData.begin_Rung.getNext_rung(); rung_rec != null && !(rung_rec == LLData.pLLData.end_Rung); rung_rec = rung_rec.getNext_rung())
        {
            if (rung_rec.getRung_firstinst() != null)
            {
                Module1.TraverseInstChain(rung_rec.getRung_firstinst(), func, p2, p3);
            }
            if (Module1.bStopTraverse)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Same walk again; p2, p3 and p4 are passed unchanged to TraverseInstChain.
    /// </summary>
    internal static unsafe void TraverseAllInsts(delegate*<clsInstruction, int, int, string, void> func, int p2, int p3, string p4)
    {
        rung_rec rung_rec;
        Module1.bStopTraverse = false;
        for (rung_rec = LLData.pLLData.begin_Rung.getNext_rung(); rung_rec != null && !(rung_rec == LLData.pLLData.end_Rung); rung_rec = rung_rec.getNext_rung())
        {
            if (rung_rec.getRung_firstinst() != null)
            {
                Module1.TraverseInstChain(rung_rec.getRung_firstinst(), func, p2, p3, p4);
            }
            if (Module1.bStopTraverse)
            {
                break;
            }
        }
    }
    internal static string MakeCBNameString(val_rec pValRec)
    {
        string name;
        string moeName = null;
        string displayName = null;
        name = null;
        moeName = pValRec.get_MoeName();
        displayName = pValRec.get_DisplayName();
        if (moeName == null)
        {
            moeName = pValRec.get_ArrayName();
        }
        if (displayName != null)
        {
            name = string.Format("{0}  @{1}", displayName, moeName);
            if (name.Length > 0xff)
            {
                name = moeName;
            }
        }
        else
        {
            name = moeName;
        }
        string result;
        if (name.Length == 0)
        {
            result = null;
        }
        else
        {
            result = name;
        }
        return result;
    }
    internal static string MakeCBSuffixNameString(val_rec pValRec, string suffix)
    {
        string moeName = null;
        string name;
        string displayName = null;
        name = null;
        moeName = pValRec.get_MoeName();
        displayName = pValRec.get_DisplayName();
        if (moeName == null)
        {
            moeName = pValRec.get_ArrayName();
        }
        if (displayName != null)
        {
            name = string.Format("{0}:{2}  @{1}:{2}", displayName, moeName, suffix);
            if (name.Length > 0xff)
            {
                name = string.Format("{0}:{1}", moeName, suffix);
            }
        }
        else
        {
            name = string.Format("{0}:{1}", moeName, suffix);
        }
        return name;
    }
    /// <summary>
    /// Adds w_cnt consecutive records, starting at index ulI1, to parameter iParam. A record is
    /// added when bAddSet is true and its set state is nonzero, or when bAddUnSet is true and its
    /// state is 0. Both flags true adds every record; both false adds none.
    /// </summary>
    internal static void AddVals(LL2.DlgInstrValues dlg, int iParam, val_rec[] ValRecs, uint ulI1, uint w_cnt, [MarshalAs(UnmanagedType.U1)] bool bAddSet, [MarshalAs(UnmanagedType.U1)] bool bAddUnSet)
    {
        uint i1 = ulI1;
        for (uint count = 0u; count < w_cnt; count++)
        {
            if ((bAddSet && ValRecs[(int)i1].get_set() != (int)Program.Ladder.ValRec.Clear) || (bAddUnSet && ValRecs[(int)i1].get_set() == (int)Program.Ladder.ValRec.Clear))
            {
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBNameString(ValRecs[(int)i1]), ValRecs[(int)i1]);
            }
            i1 += 1u;
        }
    }
    /// <summary>
    /// Unlike AddVals, the bound endIndex is an end index and not a count, so the loop covers ulI1
    /// to endIndex-1; this matches AddVals only when ulI1 is 0. The filter tests the parent record.
    /// Each match adds three items, dn, rg and on, with the matching suffix record as item data.
    /// </summary>
    internal static void AddBoolSuffixVals(LL2.DlgInstrValues dlg, int iParam, val_rec[] ValRecs, uint ulI1, uint endIndex, [MarshalAs(UnmanagedType.U1)] bool bAddSet, [MarshalAs(UnmanagedType.U1)] bool bAddUnSet)
    {
        for (uint i1 = ulI1; i1 < endIndex; i1++)
        {
            if ((bAddSet && ValRecs[(int)i1].get_set() != (int)Program.Ladder.ValRec.Clear) || (bAddUnSet && ValRecs[(int)i1].get_set() == (int)Program.Ladder.ValRec.Clear))
            {
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBSuffixNameString(ValRecs[(int)i1], "dn"), Module1.find_suffix_val_rec(ValRecs[(int)i1], "dn"));
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBSuffixNameString(ValRecs[(int)i1], "rg"), Module1.find_suffix_val_rec(ValRecs[(int)i1], "rg"));
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBSuffixNameString(ValRecs[(int)i1], "on"), Module1.find_suffix_val_rec(ValRecs[(int)i1], "on"));
            }
        }
    }
    /// <summary>
    /// Same end-index loop and parent filter as AddBoolSuffixVals, adding the tar, cur and rem
    /// suffix records.
    /// </summary>
    internal static void AddIntSuffixVals(LL2.DlgInstrValues dlg, int iParam, val_rec[] ValRecs, uint ulI1, uint endIndex, [MarshalAs(UnmanagedType.U1)] bool bAddSet, [MarshalAs(UnmanagedType.U1)] bool bAddUnSet)
    {
        for (uint i1 = ulI1; i1 < endIndex; i1++)
        {
            if ((bAddSet && ValRecs[(int)i1].get_set() != (int)Program.Ladder.ValRec.Clear) || (bAddUnSet && ValRecs[(int)i1].get_set() == (int)Program.Ladder.ValRec.Clear))
            {
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBSuffixNameString(ValRecs[(int)i1], "tar"), Module1.find_suffix_val_rec(ValRecs[(int)i1], "tar"));
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBSuffixNameString(ValRecs[(int)i1], "cur"), Module1.find_suffix_val_rec(ValRecs[(int)i1], "cur"));
                dlg.InstrParamAddComboItem(iParam, Module1.MakeCBSuffixNameString(ValRecs[(int)i1], "rem"), Module1.find_suffix_val_rec(ValRecs[(int)i1], "rem"));
            }
        }
    }
    internal static void AddAllSetIntLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_i_ValRecs, 0u, (uint)LLData.pLLData.ll_i_Cnt, true, false);
    }
    internal static void AddAllUnSetIntLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_i_ValRecs, 0u, (uint)LLData.pLLData.ll_i_Cnt, false, true);
    }
    /// <summary>
    /// mw tables start at 1, so with a count of mw_i_Cnt this covers indexes 1 to mw_i_Cnt, the
    /// same range FindUsedUnsetValRec scans.
    /// </summary>
    internal static void AddAllSetIntMWVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.mw_i_ValRecs, 1u, (uint)LLData.pLLData.mw_i_Cnt, true, false);
    }
    internal static void AddAllUnSetIntMWVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.mw_i_ValRecs, 1u, (uint)LLData.pLLData.mw_i_Cnt, false, true);
    }
    internal static void AddAllSetRealLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_r_ValRecs, 0u, (uint)LLData.pLLData.ll_r_Cnt, true, false);
    }
    internal static void AddAllUnSetRealLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_r_ValRecs, 0u, (uint)LLData.pLLData.ll_r_Cnt, false, true);
    }
    internal static void AddAllSetRealMWVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.mw_r_ValRecs, 1u, (uint)LLData.pLLData.mw_r_Cnt, true, false);
    }
    internal static void AddAllUnSetRealMWVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.mw_r_ValRecs, 1u, (uint)LLData.pLLData.mw_r_Cnt, false, true);
    }
    internal static void AddAllSetBoolLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_b_ValRecs, 0u, (uint)LLData.pLLData.ll_b_Cnt, true, false);
    }
    internal static void AddAllUnSetBoolLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_b_ValRecs, 0u, (uint)LLData.pLLData.ll_b_Cnt, false, true);
    }
    internal static void AddAllSetBoolMWVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.mw_b_ValRecs, 1u, (uint)LLData.pLLData.mw_b_Cnt, true, false);
    }
    internal static void AddAllUnSetBoolMWVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.mw_b_ValRecs, 1u, (uint)LLData.pLLData.mw_b_Cnt, false, true);
    }
    internal static void AddAllSetTimerLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_t_ValRecs, 0u, (uint)LLData.pLLData.ll_t_Cnt, true, false);
    }
    internal static void AddAllUnSetTimerLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_t_ValRecs, 0u, (uint)LLData.pLLData.ll_t_Cnt, false, true);
    }
    internal static void AddAllSetCounterLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_c_ValRecs, 0u, (uint)LLData.pLLData.ll_c_Cnt, true, false);
    }
    internal static void AddAllUnSetCounterLLVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddVals(dlg, iParam, LLData.pLLData.ll_c_ValRecs, 0u, (uint)LLData.pLLData.ll_c_Cnt, false, true);
    }
    /// <summary>
    /// Passes the ll bool table and its count to AddNextUnSetLLVal and returns its string
    /// unchanged; the four wrappers below do the same for the int, real, timer and counter tables.
    /// </summary>
    internal static string AddNextUnSetLLBoolVal(LL2.DlgInstrValues dlg, int iParam)
    {
        return Module1.AddNextUnSetLLVal(dlg, iParam, LLData.pLLData.ll_b_ValRecs, LLData.pLLData.ll_b_Cnt);
    }
    internal static string AddNextUnSetLLIntVal(LL2.DlgInstrValues dlg, int iParam)
    {
        return Module1.AddNextUnSetLLVal(dlg, iParam, LLData.pLLData.ll_i_ValRecs, LLData.pLLData.ll_i_Cnt);
    }
    internal static string AddNextUnSetLLRealVal(LL2.DlgInstrValues dlg, int iParam)
    {
        return Module1.AddNextUnSetLLVal(dlg, iParam, LLData.pLLData.ll_r_ValRecs, LLData.pLLData.ll_r_Cnt);
    }
    internal static string AddNextUnSetLLTimerVal(LL2.DlgInstrValues dlg, int iParam)
    {
        return Module1.AddNextUnSetLLVal(dlg, iParam, LLData.pLLData.ll_t_ValRecs, LLData.pLLData.ll_t_Cnt);
    }
    internal static string AddNextUnSetLLCounterVal(LL2.DlgInstrValues dlg, int iParam)
    {
        return Module1.AddNextUnSetLLVal(dlg, iParam, LLData.pLLData.ll_c_ValRecs, LLData.pLLData.ll_c_Cnt);
    }
    /// <summary>
    /// Lists the tar, cur and rem suffixes of the ll timer records whose own set state is nonzero.
    /// </summary>
    internal static void AddAllSetIntTimerLLSuffixVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddIntSuffixVals(dlg, iParam, LLData.pLLData.ll_t_ValRecs, 0u, (uint)LLData.pLLData.ll_t_Cnt, true, false);
    }
    internal static void AddAllUnSetIntTimerLLSuffixVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddIntSuffixVals(dlg, iParam, LLData.pLLData.ll_t_ValRecs, 0u, (uint)LLData.pLLData.ll_t_Cnt, false, true);
    }
    /// <summary>
    /// Lists the dn, rg and on suffixes of the ll counter records whose own set state is nonzero.
    /// </summary>
    internal static void AddAllSetBoolCounterLLSuffixVals(LL2.DlgInstrValues dlg, int iParam)
    {
        Module1.AddBoolSuffixVals(dlg, iParam, LLData.pLLData.ll_c_ValRecs, 0u, (uint)LLData.pLLData.ll_c_Cnt, true, false);
    }
}
