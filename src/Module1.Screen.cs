/*
 * The value tables and the drawing of the ladder on the form's text screen. InitLLdata builds the
 * rung list and the mr, mw, ll and constant tables (each a val_rec array beside an unmanaged value
 * buffer; the mw tables are indexed from 1, the others from 0). setup_col_row_values lays out one
 * rung with the level, column and row helpers of Module1.cs; display_rung draws it from its rails
 * and instruction chain, and display_screen draws the rungs from the top rung down, with the title
 * rail above the first rung and "(LAST RUNG)" below the last. aqs is the hit test behind the
 * mouse: it maps a screen column and row to the instruction drawn there.
 */
using System;
using System.Runtime.InteropServices;

partial class Module1
{
    internal static void setIsAnyRungSelected(bool b) { ahh = b; }

    /// <summary>
    /// Sizes of the value tables. Names are the location and type letters get_arraytype reads
    /// with the index in brackets, e.g. "LB[3]" is ll boolean 3 and "WI[1]" mw integer 1.
    /// </summary>
    internal const int MR_CNT = 64, MW_CNT = 32, LL_B_CNT = 256, LL_CNT = 64, LL_TC_CNT = 32, CONS_CNT = 128;

    /// <summary>
    /// Frees an earlier value buffer and returns a new zeroed one of size bytes.
    /// </summary>
    internal static unsafe void* AllocVals(void* old, int size)
    {
        if (old != null) Marshal.FreeHGlobal(new IntPtr(old));
        byte* p = (byte*)Marshal.AllocHGlobal(size).ToPointer();
        for (int i = 0; i < size; i++) p[i] = 0;
        return p;
    }

    //////////////////////////////////////////////////////////////////
    // InitLLdata()
    //
    // Builds an empty ladder: the rung list with one rung, and every
    // value table with unnamed constants and zero values.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void InitLLdata()
    {
        LLData l = LLData.pLLData;

        init_rung_list();

        l.mr_b_Cnt = l.mr_r_Cnt = l.mr_i_Cnt = MR_CNT;
        l.mr_b_ValRecs = alloc_val_rec_array(MR_CNT, (byte)Program.Ladder.ArrayData.Mr_b_array, 0, "RB");
        l.mr_r_ValRecs = alloc_val_rec_array(MR_CNT, (byte)Program.Ladder.ArrayData.Mr_r_array, 0, "RR");
        l.mr_i_ValRecs = alloc_val_rec_array(MR_CNT, (byte)Program.Ladder.ArrayData.Mr_i_array, 0, "RI");
        l.mr_b_Vals = (int*)AllocVals(l.mr_b_Vals, MR_CNT * 4);
        l.mr_r_Vals = (float*)AllocVals(l.mr_r_Vals, MR_CNT * 4);
        l.mr_i_Vals = (int*)AllocVals(l.mr_i_Vals, MR_CNT * 4);

        // The mw tables run from 1 through Cnt, so they hold Cnt+1 records.
        l.mw_b_Cnt = l.mw_r_Cnt = l.mw_i_Cnt = MW_CNT;
        l.mw_b_ValRecs = alloc_val_rec_array(MW_CNT + 1, (byte)Program.Ladder.ArrayData.Mw_b_array, 0, "WB");
        l.mw_r_ValRecs = alloc_val_rec_array(MW_CNT + 1, (byte)Program.Ladder.ArrayData.Mw_r_array, 0, "WR");
        l.mw_i_ValRecs = alloc_val_rec_array(MW_CNT + 1, (byte)Program.Ladder.ArrayData.Mw_i_array, 0, "WI");
        l.mw_b_Vals = (int*)AllocVals(l.mw_b_Vals, (MW_CNT + 1) * 4);
        l.mw_r_Vals = (float*)AllocVals(l.mw_r_Vals, (MW_CNT + 1) * 4);
        l.mw_i_Vals = (int*)AllocVals(l.mw_i_Vals, (MW_CNT + 1) * 4);

        l.ll_b_Cnt = LL_B_CNT;
        l.ll_r_Cnt = l.ll_i_Cnt = LL_CNT;
        l.ll_t_Cnt = l.ll_c_Cnt = LL_TC_CNT;
        l.ll_b_ValRecs = alloc_val_rec_array(LL_B_CNT, (byte)Program.Ladder.ArrayData.Ll_b_array, 0, "LB");
        l.ll_r_ValRecs = alloc_val_rec_array(LL_CNT, (byte)Program.Ladder.ArrayData.Ll_r_array, 0, "LR");
        l.ll_i_ValRecs = alloc_val_rec_array(LL_CNT, (byte)Program.Ladder.ArrayData.Ll_i_array, 0, "LI");
        l.ll_t_ValRecs = alloc_val_rec_array(LL_TC_CNT, (byte)Program.Ladder.ArrayData.Ll_t_array, 0, "LT");
        l.ll_c_ValRecs = alloc_val_rec_array(LL_TC_CNT, (byte)Program.Ladder.ArrayData.Ll_c_array, 0, "LC");
        l.ll_b_Vals = (int*)AllocVals(l.ll_b_Vals, LL_B_CNT * 4);
        l.ll_r_Vals = (float*)AllocVals(l.ll_r_Vals, LL_CNT * 4);
        l.ll_i_Vals = (int*)AllocVals(l.ll_i_Vals, LL_CNT * 4);
        l.ll_t_Vals = (timer_rec*)AllocVals(l.ll_t_Vals, LL_TC_CNT * sizeof(timer_rec));
        l.ll_c_Vals = (counter_rec*)AllocVals(l.ll_c_Vals, LL_TC_CNT * sizeof(counter_rec));

        // Constants have no name until an instruction takes one; the time and count constants
        // pair by index with the ll timers and counters (setup_time_or_count_cons).
        l.cons_b_Cnt = l.cons_r_Cnt = l.cons_i_Cnt = CONS_CNT;
        l.cons_t_Cnt = l.cons_c_Cnt = LL_TC_CNT;
        l.cons_b_ValRecs = alloc_val_rec_array(CONS_CNT, (byte)Program.Ladder.ArrayData.Cons_b_array, 0, null);
        l.cons_r_ValRecs = alloc_val_rec_array(CONS_CNT, (byte)Program.Ladder.ArrayData.Cons_r_array, 0, null);
        l.cons_i_ValRecs = alloc_val_rec_array(CONS_CNT, (byte)Program.Ladder.ArrayData.Cons_i_array, 0, null);
        l.cons_t_ValRecs = alloc_val_rec_array(LL_TC_CNT, (byte)Program.Ladder.ArrayData.Cons_t_array, 0, null);
        l.cons_c_ValRecs = alloc_val_rec_array(LL_TC_CNT, (byte)Program.Ladder.ArrayData.Cons_c_array, 0, null);
        l.cons_b_Vals = (int*)AllocVals(l.cons_b_Vals, CONS_CNT * 4);
        l.cons_r_Vals = (float*)AllocVals(l.cons_r_Vals, CONS_CNT * 4);
        l.cons_i_Vals = (int*)AllocVals(l.cons_i_Vals, CONS_CNT * 4);
        l.cons_t_Vals = (time_rec*)AllocVals(l.cons_t_Vals, LL_TC_CNT * sizeof(time_rec));
        l.cons_c_Vals = (int*)AllocVals(l.cons_c_Vals, LL_TC_CNT * 4);
    }

    //////////////////////////////////////////////////////////////////
    // LLInitScreenAndDisplay()
    //
    // Allows drawing from now on and draws the whole screen
    //////////////////////////////////////////////////////////////////
    internal static void LLInitScreenAndDisplay()
    {
        ahe = true;
        normal_colors();
        scrio_clrscr();
        RedrawScreen();
    }

    //////////////////////////////////////////////////////////////////
    // display_screen()
    //
    // Draws the rungs from the top rung down to the last display row.
    // The title rail stands above the first rung, "(LAST RUNG)" below
    // the last one; the last rung drawn whole, or else the first one
    // drawn, becomes the bottom rung, so a rung cut off or added below
    // it counts as off the screen.
    //////////////////////////////////////////////////////////////////
    internal static void display_screen(bool bClearRung)
    {
        int row = 1;
        int nRows = getNumDisplayRows();
        rung_rec r = LLData.pLLData.theScreen.getTop_rung();

        normal_colors();
        if (bClearRung || LLData.pLLData.theScreen.getRedraw())
        {
            scrio_clrscr();
        }
        if (r == LLData.pLLData.begin_Rung)
        {
            DrawRailRow(1, row, getNumDisplayColumns());
            row++;
            r = r.getNext_rung();
        }
        LLData.pLLData.theScreen.setBottom_rung(r);
        while (r != null && row <= nRows)
        {
            if (r == LLData.pLLData.end_Rung)
            {
                r.setRung_row(row);
                DrawRailRow(2, row, getNumDisplayColumns());
                break;
            }
            int rows = display_rung(r, row, bClearRung);
            if (row + rows - 1 <= nRows)
            {
                LLData.pLLData.theScreen.setBottom_rung(r);
            }
            row += rows;
            r = r.getNext_rung();
        }
        UpdateScrollRange();
    }

    //////////////////////////////////////////////////////////////////
    // display_rung()
    //
    // Lays out a rung at screen_row and draws it; returns its rows.
    // A selected rung is drawn in the selection colours, and the
    // current rung without a current instruction shows its left rail
    // in the cursor colours.
    //////////////////////////////////////////////////////////////////
    internal static int display_rung(rung_rec rung, int screen_row, bool bClearRung)
    {
        int nRows = getNumDisplayRows();

        setup_col_row_values(rung, screen_row);
        if (screen_row < 1 || screen_row > nRows)
        {
            return (rung.getRung_rowcnt());
        }
        if (rung.getRung_isSelected())
        {
            selected_colors();
        }
        else
        {
            same_colors();
        }
        if (bClearRung)
        {
            for (int row = screen_row; row < screen_row + rung.getRung_rowcnt() && row <= nRows; row++)
            {
                goto_col_row(1, row);
                scrio_clrline();
            }
        }
        if (rung.isCommentRung())
        {
            DrawRailRow(4, screen_row, rung.getRung_length());
            goto_col_row(3, screen_row);
            if (rung.hasCommentString())
            {
                unsafe
                {
                    string comment = new string(rung.getCommentString());
                    scrio_putStringn(comment, Math.Max(0, Math.Min(comment.Length, rung.getRung_length() - 4)));
                }
            }
        }
        else
        {
            DrawRungRails(screen_row, rung.getRung_rowcnt(), rung.getRung_length());
            DrawInstChain(rung, rung.getRung_firstinst());
        }
        if (rung == LLData.pLLData.theScreen.getCur_rung() && LLData.pLLData.theScreen.getCur_inst() == null)
        {
            curinst_colors();
            if (rung.isCommentRung())
            {
                goto_col_row(1, screen_row);
                scrio_RAIL_ONLY_LEFT();
            }
            else if (screen_row + 1 <= nRows)
            {
                goto_col_row(1, screen_row + 1);
                scrio_RAIL_NEW_LEFT();
            }
            pop_colors();
        }
        pop_colors();
        return (rung.getRung_rowcnt());
    }

    //////////////////////////////////////////////////////////////////
    // setup_col_row_values()
    //
    // Gives every instruction of the rung its level, column and row:
    // levels from the branch nesting, pushed down until no joined leg
    // or box output overlaps; columns along each chain, the ends of a
    // branch aligned, and the outputs lined up against the right rail;
    // rows three per level from the rung's row.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void setup_col_row_values(rung_rec rung, int row)
    {
        clsInstruction first = rung.getRung_firstinst();
        bool adjusted;
        int last_start_col = 0;
        int len = 0;
        int last_col;

        rung.setRung_row(row);
        rung.setRung_length(getNumDisplayColumns());
        if (rung.isCommentRung())
        {
            rung.setRung_rowcnt(1);
            return;
        }
        rung.setRung_rowcnt(3);
        if (first == null)
        {
            return;
        }

        SetLevels(first, 1);
        do
        {
            adjusted = false;
            AdjustLevelsFromRight(first, &adjusted);
            AdjustBranchLevels(first, &adjusted);
            AdjustOutputs(first, &adjusted);
        } while (adjusted);

        SetBranchColumns(first, 2);
        while (AlignAllBranchColumns(first))
        {
        }
        // Outputs stand in one column, as far right as the widest of them allows.
        find_greatest_first_col(first, &last_start_col, &len);
        last_col = getNumDisplayColumns() - len - 1;
        if (last_col < last_start_col)
        {
            last_col = last_start_col;
        }
        adjust_output_cols(first, last_col);
        if (last_col + len + 1 > rung.getRung_length())
        {
            rung.setRung_length(last_col + len + 1);
        }

        SetInstructionRows(rung, first, row);
    }

    /// <summary>
    /// Aligns every joined end of a branch (type 2 with an up link) in the rung and its legs;
    /// true when a column moved, so the caller repeats until all stand still.
    /// </summary>
    internal static bool AlignAllBranchColumns(clsInstruction inst)
    {
        bool moved = false;
        for (; inst != null; inst = inst.getInst_right())
        {
            if (inst.getInst_type() == (int)LLData.inst.endbranch && inst.getInst_up() != null && AlignBranchColumns(inst))
            {
                moved = true;
            }
            if (inst.getInst_type() == clsInstruction.INST_SERIES && AlignAllBranchColumns(inst.getInst_down()))
            {
                moved = true;
            }
        }
        return moved;
    }

    //////////////////////////////////////////////////////////////////
    // aqo()  (adjust one output)
    //
    // A box output is drawn from the top row of its rung down over
    // ceil(rowheight/3) levels, so the leg of the branch it stands in
    // must start below it.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void aqo(clsInstruction inst, bool* adjusted)
    {
        int max_level = 0;
        clsInstruction left;

        if (!inst.isBoxInst())
        {
            return;
        }
        FindMaxLevel(inst, &max_level);
        // A leg closed by an end of branch (type 2) to the left of the box ends before it.
        for (left = inst.getInst_left(); left != null && left.getInst_type() != (int)LLData.inst.endbranch; left = left.getInst_left())
        {
            if (left.getInst_type() == (int)LLData.inst.startbranch && left.getInst_down() != null)
            {
                if (left.getInst_down().getInst_level() <= max_level)
                {
                    RaiseLevels(left.getInst_down(), max_level + 1);
                    *adjusted = true;
                }
                return;
            }
        }
    }

    //////////////////////////////////////////////////////////////////
    // ass()  (draw one instruction)
    //
    // Draws the instruction's symbol at its rung line. A box also runs
    // its rung line to the right rail and lists its prompts and values
    // down its left side, closed by a bottom line. While monitoring,
    // a true value is shown in reverse video and a locked one in the
    // lock colour.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void ass(clsInstruction inst, rung_rec rung, int valOffset)
    {
        int col = inst.getInst_col();
        int row = inst.getInst_row() + 1;
        bool bLocked = false;
        bool bOn = IsMonitoring() && inst.hasInstValRec(0) && GetValRecBool(inst.getInstValRec(0), &bLocked);
        sbyte* buff = stackalloc sbyte[80];

        if (inst.isBoxInst())
        {
            DrawPromptRung(84, row, col, rung.getRung_length(), StringToASCIIZ(inst.getInstrSymbol(), buff), true, bOn);
            int rt_side = col + inst.getInst_colwidth();
            int last = 3;
            while (last > 0 && !inst.hasOperPrompt(last))
            {
                last--;
            }
            if (inst.hasDisplayPrompt())
            {
                DrawPromptValue(col, &row, rt_side, inst.getDisplayPrompt(), GetValRecText(inst, 0));
            }
            for (int iParam = 1; iParam <= last; iParam++)
            {
                DrawPromptValue(col, &row, rt_side, inst.getOperPrompt(iParam), GetValRecText(inst, iParam));
            }
            if (row + 1 <= getNumDisplayRows())
            {
                goto_col_row(col, row + 1);
                scrio_RUNG_LLEFT();
                scrio_RUNG(rt_side - col - 1);
            }
            col += 2;
            row = inst.getInst_row() + 1;
            if (!inst.instIsSelected() && !bLocked)
            {
                return;
            }
        }
        goto_col_row(col, row);
        if (inst.instIsSelected())
        {
            curinst_colors();
        }
        else if (bLocked)
        {
            LockColor(bOn);
        }
        else if (bOn)
        {
            reverse_video();
        }
        else
        {
            same_colors();
        }
        scrio_putString(inst.getInstrSymbol());
        pop_colors();
    }

    /// <summary>
    /// The operand's text in a box: its name, and while monitoring " = " and its value.
    /// </summary>
    internal static unsafe string GetValRecText(clsInstruction inst, int iParam)
    {
        if (!inst.hasEntry(iParam))
        {
            return "";
        }
        val_rec v = inst.getInstValRec(iParam);
        int type = v.get_array_type();
        int idx = v.get_array_index();
        int i_val = 0;
        float r_val = 0;
        bool b_val = false, locked = false;
        if (!IsMonitoring())
        {
            return inst.get_Entry(iParam);
        }
        if (GetIntValue(type, idx, &i_val))
        {
            return inst.get_Entry(iParam) + " = " + i_val;
        }
        if (GetRealValue(type, idx, &r_val))
        {
            return inst.get_Entry(iParam) + " = " + r_val;
        }
        if (GetBoolValue(type, idx, &b_val, &locked))
        {
            return inst.get_Entry(iParam) + " = " + (b_val ? 1 : 0);
        }
        if (type == (int)Program.Ladder.ArrayData.Ll_t_array)
        {
            return inst.get_Entry(iParam) + " = " + LLData.pLLData.ll_t_Vals[idx].pfn_acc;
        }
        if (type == (int)Program.Ladder.ArrayData.Ll_c_array)
        {
            return inst.get_Entry(iParam) + " = " + LLData.pLLData.ll_c_Vals[idx].counter;
        }
        return inst.get_Entry(iParam);
    }

    /// <summary>
    /// The state a contact or coil shows while monitoring: a boolean value, the bit md_type of an
    /// integer, or the dn/rg/on bit of a timer or counter; *locked tells a locked ll boolean.
    /// </summary>
    internal static unsafe bool GetValRecBool(val_rec v, bool* locked)
    {
        bool b_val = false;
        int i_val = 0, bit = 0;
        int type = v.get_array_type();
        sbyte ch = 68;
        *locked = false;
        if (GetBoolValue(type, v.get_array_index(), &b_val, locked))
        {
            return b_val;
        }
        if (GetIntValue(type, v.get_array_index(), &i_val))
        {
            return GetIntBit(v.get_md_type(), i_val, &bit) && bit != 0;
        }
        if (v.hasSuffixStr() && string.Compare(v.get_SuffixStr(), "rg", true) == 0) ch = 82;
        if (v.hasSuffixStr() && string.Compare(v.get_SuffixStr(), "on", true) == 0) ch = 79;
        if (type == (int)Program.Ladder.ArrayData.Ll_t_array)
        {
            return get_timer_bool_out(v, ch);
        }
        return (type == (int)Program.Ladder.ArrayData.Ll_c_array) && get_counter_bool_out(v, ch);
    }

    //////////////////////////////////////////////////////////////////
    // aqs()  (hit test)
    //
    // Returns the instruction of the tree drawn at col, row and sets
    // *foundExactLocation; with no exact hit it returns the nearest
    // instruction whose rows hold that row, or null.
    //////////////////////////////////////////////////////////////////
    internal static unsafe clsInstruction aqs(clsInstruction inst, int col, int row, bool* foundExactLocation)
    {
        clsInstruction nearest = null;
        int distance = int.MaxValue;
        clsInstruction hit = FindHitInst(inst, col, row, ref nearest, ref distance);
        *foundExactLocation = (hit != null);
        return (hit != null) ? hit : nearest;
    }

    internal static unsafe clsInstruction FindHitInst(clsInstruction inst, int col, int row, ref clsInstruction nearest, ref int distance)
    {
        bool onRow = false;
        for (; inst != null; inst = inst.getInst_right())
        {
            if (IsHitOnInstruction(inst, col, row, &onRow, false))
            {
                return inst;
            }
            if (onRow && Math.Abs(inst.getInst_col() - col) < distance)
            {
                distance = Math.Abs(inst.getInst_col() - col);
                nearest = inst;
            }
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
            {
                clsInstruction hit = FindHitInst(inst.getInst_down(), col, row, ref nearest, ref distance);
                if (hit != null)
                {
                    return hit;
                }
            }
        }
        return null;
    }

    //////////////////////////////////////////////////////////////////
    // SelectInstAtColRow()
    //
    // Makes the instruction drawn at col, row current; a double click
    // opens it for editing. False when no instruction is there.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool SelectInstAtColRow(uint col, uint row, bool bDblClk)
    {
        rung_rec pRung = null;
        clsInstruction pInst = null;
        bool exact = false;

        if (!FindInstAtColRow(col, row, ref pRung, ref pInst, &exact) || !exact)
        {
            return false;
        }
        MakeCurInst(pInst, pRung);
        if (bDblClk)
        {
            EditCurInst();
        }
        return true;
    }

    //////////////////////////////////////////////////////////////////
    // SelectInstNearColRow()
    //
    // Makes the instruction at col, row, or else the nearest one on
    // that row, current; *foundExactLocation tells which.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool SelectInstNearColRow(uint col, uint row, bool* foundExactLocation)
    {
        rung_rec pRung = null;
        clsInstruction pInst = null;

        if (!FindInstAtColRow(col, row, ref pRung, ref pInst, foundExactLocation))
        {
            return false;
        }
        MakeCurInst(pInst, pRung);
        return true;
    }
}
