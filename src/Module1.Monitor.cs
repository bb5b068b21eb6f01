/*
 * Monitor mode, the value pages, tuning constants and locking booleans. Monitoring
 * reads the controller's memory at the addresses GetValueAddress gives (ReadCtrlMem of the link)
 * into the program's own value tables, which the drawing code shows while IsMonitoring() holds:
 * a timer calls MonitorUpdate, which sends the tuned constants that wait in theMonitorConsDatas,
 * rebuilds the list of values on screen (BuildMonitorUpdateList), reads them and redraws the
 * ladder, or the value page the window shows instead. An ll boolean keeps its value in the low
 * four bits and its lock in the bits of 0x000F0000; a lock is written to the controller in the
 * same word.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LL2;

partial class Module1
{
    /// <summary>
    /// Drives MonitorUpdate every MONITOR_TICK_MS while monitoring; it stops itself once
    /// ExitMonitorMode has cleared IsMonitoring().
    /// </summary>
    internal static Timer monitorTimer;
    internal const int MONITOR_TICK_MS = 500;
    internal const int LOCK_BITS = 0x000F0000, VALUE_BITS = 0x0000000F;
    /// <summary>
    /// Set by a read of the controller that failed during one update; bInMonitorUpdate keeps the
    /// timer from running an update again while a message box of the link is open.
    /// </summary>
    internal static bool bMonitorReadFailed, bInMonitorUpdate;

    //////////////////////////////////////////////////////////////////
    // EnterMonitorMode()
    //
    // Reads the controller's status and addresses, leaves edit mode and
    // starts the periodic update of the values on screen
    //////////////////////////////////////////////////////////////////
    internal static void EnterMonitorMode()
    {
        if (MonitorModePermission() == false)
        {
            TellUser("SENTINEL key providing permission for monitor mode not available.", "Permission Denied");
            return;
        }

        // The link has already told the user why the controller could not be reached.
        if (GetCtrlPgmRdyInfo() == false)
        {
            ExitMonitorMode(true);
            return;
        }

        // The running program is monitored; with none running, A unless only B is loaded.
        if (usStatusPgmB == (ushort)OBC_CTL_STATUS.CTL_RUNNING || usStatusPgmB == (ushort)OBC_CTL_STATUS.CTL_SIMULATING
            || (usStatusPgmA == (ushort)OBC_CTL_STATUS.CTL_NOT_LOAD && usStatusPgmB != (ushort)OBC_CTL_STATUS.CTL_NOT_LOAD
                && usStatusPgmA != (ushort)OBC_CTL_STATUS.CTL_RUNNING))
        {
            SelectAddresses(2);
        }
        else
        {
            SelectAddresses(1);
        }

        ExitEditMode();
        InitConsData();
        setIsMonitoring(true);
        LLFormEnableEditMonitorModeConfiguration();
        // The permission check starts its interval now.
        tk = GetTickCount();
        RedrawScreen();
        MonitorUpdate();

        if (monitorTimer == null)
        {
            monitorTimer = new Timer();
            monitorTimer.Interval = MONITOR_TICK_MS;
            monitorTimer.Tick += new EventHandler(OnMonitorTimer);
        }
        if (IsMonitoring())
        {
            monitorTimer.Start();
        }
    }

    internal static void OnMonitorTimer(object sender, EventArgs e)
    {
        MonitorUpdate();
    }

    //////////////////////////////////////////////////////////////////
    // MonitorUpdate()
    //
    // One tick of monitoring: sends the pending constants, reads the
    // values on screen from the controller and redraws them
    //////////////////////////////////////////////////////////////////
    internal static void MonitorUpdate()
    {
        if (IsMonitoring() == false)
        {
            if (monitorTimer != null)
            {
                monitorTimer.Stop();
            }
            return;
        }
        // Nothing is redrawn under the tune dialog; its constants are sent after it closes.
        if (bInMonitorUpdate || TuneConstantOnly())
        {
            return;
        }
        bInMonitorUpdate = true;
        try
        {
            if (PeriodicallyCheckPermission() == false)
            {
                return;
            }
            bMonitorReadFailed = false;
            BuildMonitorUpdateList(1);
            if (LLForm.pLLForm.IsShowingValuePage())
            {
                // The value page reads its own values.
                LLForm.pLLForm.ShowValuePage(false);
            }
            else
            {
                for (int i = 0; i < LLData.pLLData.monitor_update_cnt; i++)
                {
                    ReadValRec(LLData.pLLData.monitor_update_array[i]);
                }
                if (bMonitorReadFailed == false)
                {
                    display_screen(false);
                }
            }
            if (bMonitorReadFailed)
            {
                ExitMonitorMode(true);
            }
        }
        finally
        {
            bInMonitorUpdate = false;
        }
    }

    //////////////////////////////////////////////////////////////////
    // GetValueBuffer()
    //
    // Where the program keeps the value the controller holds at the
    // address lAddr of pValRec, and how many bytes of it monitoring reads:
    // a timer or counter without a suffix reads its first four words
    // (done, on, running, current), with a suffix only that word.
    //////////////////////////////////////////////////////////////////
    internal static unsafe byte* GetValueBuffer(val_rec pValRec, int lAddr, int* iLen)
    {
        LLData l = LLData.pLLData;
        int i = pValRec.get_array_index();
        *iLen = 4;
        switch (pValRec.get_array_type())
        {
            case (int)Program.Ladder.ArrayData.Mr_b_array: return (byte*)(l.mr_b_Vals + i);
            case (int)Program.Ladder.ArrayData.Mr_r_array: return (byte*)(l.mr_r_Vals + i);
            case (int)Program.Ladder.ArrayData.Mr_i_array: return (byte*)(l.mr_i_Vals + i);
            case (int)Program.Ladder.ArrayData.Mw_b_array: return (byte*)(l.mw_b_Vals + i);
            case (int)Program.Ladder.ArrayData.Mw_r_array: return (byte*)(l.mw_r_Vals + i);
            case (int)Program.Ladder.ArrayData.Mw_i_array: return (byte*)(l.mw_i_Vals + i);
            case (int)Program.Ladder.ArrayData.Ll_r_array: return (byte*)(l.ll_r_Vals + i);
            case (int)Program.Ladder.ArrayData.Ll_i_array: return (byte*)(l.ll_i_Vals + i);
            case (int)Program.Ladder.ArrayData.Ll_b_array: return (byte*)(l.ll_b_Vals + i);
            case (int)Program.Ladder.ArrayData.Ll_t_array:
                if (lAddr == (int)oo + i * 32) *iLen = 16;
                return (byte*)(l.ll_t_Vals + i) + (lAddr - ((int)oo + i * 32));
            case (int)Program.Ladder.ArrayData.Ll_c_array:
                if (lAddr == (int)om + i * 20) *iLen = 16;
                return (byte*)(l.ll_c_Vals + i) + (lAddr - ((int)om + i * 20));
            case (int)Program.Ladder.ArrayData.Cons_r_array: return (byte*)(l.cons_r_Vals + i);
            case (int)Program.Ladder.ArrayData.Cons_i_array: return (byte*)(l.cons_i_Vals + i);
            case (int)Program.Ladder.ArrayData.Cons_b_array: return (byte*)(l.cons_b_Vals + i);
            case (int)Program.Ladder.ArrayData.Cons_t_array:
                *iLen = Math.Min(getTimerByteSize(), sizeof(time_rec));
                return (byte*)(l.cons_t_Vals + i);
            case (int)Program.Ladder.ArrayData.Cons_c_array: return (byte*)(l.cons_c_Vals + i);
        }
        return null;
    }

    //////////////////////////////////////////////////////////////////
    // ReadValRec() / WriteValRec()
    //
    // Copy one value between the controller and the value tables.
    // A value with no address is left alone; after one failed read the
    // update reads nothing more.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool ReadValRec(val_rec pValRec)
    {
        int lAddr = 0;
        int iLen = 0;
        byte* buf;
        if (bMonitorReadFailed || pValRec == null || GetValueAddress(pValRec, &lAddr) != 0
            || (buf = GetValueBuffer(pValRec, lAddr, &iLen)) == null)
        {
            return false;
        }
        if (ReadCtrlMem((uint)lAddr, buf, iLen) == false)
        {
            bMonitorReadFailed = true;
            return false;
        }
        return true;
    }

    internal static unsafe bool WriteValRec(val_rec pValRec)
    {
        int lAddr = 0;
        int iLen = 0;
        byte* buf;
        if (GetValueAddress(pValRec, &lAddr) != 0 || (buf = GetValueBuffer(pValRec, lAddr, &iLen)) == null)
        {
            return false;
        }
        return WriteCtrlMem((uint)lAddr, buf, iLen);
    }

    //////////////////////////////////////////////////////////////////
    // The value pages
    //
    // Each lists numlines values of one table from position first_i on:
    // the title on the first row, then a name and a value a row. *iTotal
    // is the number of values the table offers, *last_i the position of
    // the last one shown; false when there is nothing to show. A new
    // page clears the screen, a refresh writes the rows again. While
    // monitoring, the values are read from the controller first.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool monitor_ll_val(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal)
    {
        int arraytype = get_arraytype((sbyte)'l', type);
        if (arraytype == (int)Program.Ladder.ArrayData.Ll_t_array || arraytype == (int)Program.Ladder.ArrayData.Ll_c_array)
        {
            arraytype = (int)Program.Ladder.ArrayData.Noarray;
        }
        return ShowMonitorPage(arraytype, "LADDER", bNewPage, numlines, first_i, last_i, iTotal);
    }

    internal static unsafe bool monitor_ll_t_or_c(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal)
    {
        int arraytype = get_arraytype((sbyte)'l', type);
        if (arraytype != (int)Program.Ladder.ArrayData.Ll_t_array && arraytype != (int)Program.Ladder.ArrayData.Ll_c_array)
        {
            arraytype = (int)Program.Ladder.ArrayData.Noarray;
        }
        return ShowMonitorPage(arraytype, "LADDER", bNewPage, numlines, first_i, last_i, iTotal);
    }

    internal static unsafe bool monitor_moe_read_val(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal)
    {
        return ShowMonitorPage(get_arraytype((sbyte)'r', type), "MOTION READ", bNewPage, numlines, first_i, last_i, iTotal);
    }

    internal static unsafe bool monitor_moe_write_val(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal)
    {
        return ShowMonitorPage(get_arraytype((sbyte)'w', type), "MOTION WRITE", bNewPage, numlines, first_i, last_i, iTotal);
    }

    /// <summary>
    /// The values a page of the table offers, in table order: every ll value, the mr values that
    /// have a moe name and the mw values 1 through Cnt (the rules of IsValidArrayIndex).
    /// </summary>
    internal static List<val_rec> GetPageValRecs(int arraytype)
    {
        List<val_rec> vals = new List<val_rec>();
        val_rec[] tbl = GetValRecTable(arraytype);
        for (int i = 0; tbl != null && i < tbl.Length; i++)
        {
            if (IsValidArrayIndex(arraytype, i))
            {
                vals.Add(tbl[i]);
            }
        }
        return vals;
    }

    /// <summary>
    /// The text of a value on a page: ON or OFF (and LOCKED) for a boolean, the number of an
    /// integer or real, the done, on and running bits and the current value of a timer or counter.
    /// </summary>
    internal static unsafe string GetPageValueText(val_rec pValRec)
    {
        int type = pValRec.get_array_type();
        int idx = pValRec.get_array_index();
        int i_val = 0;
        float r_val = 0;
        bool b_val = false;
        bool locked = false;
        if (GetBoolValue(type, idx, &b_val, &locked))
        {
            return (b_val ? "ON" : "OFF") + (locked ? "  LOCKED" : "");
        }
        if (GetIntValue(type, idx, &i_val))
        {
            return i_val.ToString();
        }
        if (GetRealValue(type, idx, &r_val))
        {
            return r_val.ToString("G7");
        }
        int* rec = (type == (int)Program.Ladder.ArrayData.Ll_t_array) ? (int*)(LLData.pLLData.ll_t_Vals + idx) : (int*)(LLData.pLLData.ll_c_Vals + idx);
        return string.Format("DN {0}  ON {1}  RG {2}  CUR {3}", rec[0] & 1, rec[1] & 1, rec[2] & 1, rec[3]);
    }

    internal static unsafe bool ShowMonitorPage(int arraytype, string area, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal)
    {
        List<val_rec> vals = GetPageValRecs(arraytype);
        string[] kinds = { "", "BOOLEANS", "REALS", "INTEGERS", "", "BOOLEANS", "REALS", "INTEGERS", "REALS", "INTEGERS", "BOOLEANS", "TIMERS", "COUNTERS" };
        int nCols = getNumDisplayColumns();
        int n;

        *iTotal = vals.Count;
        *last_i = first_i;
        if (first_i < 0 || first_i >= vals.Count)
        {
            return false;
        }
        // The first row holds the title.
        numlines = Math.Max(numlines - 1, 1);
        for (n = 0; n < numlines && first_i + n < vals.Count; n++)
        {
            if (IsMonitoring())
            {
                ReadValRec(vals[first_i + n]);
            }
        }
        *last_i = first_i + n - 1;

        normal_colors();
        if (bNewPage)
        {
            scrio_clrscr();
        }
        goto_col_row(1, 1);
        monitor_highlight_colors();
        scrio_putString(string.Format(" {0} {1}  {2}-{3} of {4}   (Page Up/Down, Esc: ladder)", area, kinds[arraytype], first_i + 1, *last_i + 1, vals.Count).PadRight(nCols));
        pop_colors();
        for (n = 0; first_i + n <= *last_i; n++)
        {
            val_rec p = vals[first_i + n];
            bool b_val = false;
            bool locked = false;
            goto_col_row(1, n + 2);
            scrio_putString(string.Format("  {0,-30} ", MakeCBNameString(p)));
            if (GetBoolValue(p.get_array_type(), p.get_array_index(), &b_val, &locked) && locked)
            {
                LockColor(b_val);
            }
            else
            {
                same_colors();
            }
            string text = GetPageValueText(p);
            scrio_putString(text);
            pop_colors();
            scrio_putchfill(' ', Math.Max(nCols - 33 - text.Length, 0));
        }
        return true;
    }

    //////////////////////////////////////////////////////////////////
    // do_bool_lock_menu()
    //
    // Locks the current instruction's ll boolean on ('T') or off ('F'),
    // or unlocks it ('U'), in the controller
    //////////////////////////////////////////////////////////////////
    internal static unsafe void do_bool_lock_menu(sbyte ch)
    {
        clsInstruction inst = LLData.pLLData.theScreen.getCur_inst();
        if (IsMonitoring() == false)
        {
            return;
        }
        if (LockValuePermission() == false)
        {
            TellUser("SENTINEL key providing permission to lock values not available.", "Permission Denied");
            return;
        }
        if (inst == null || !inst.hasInstValRec(0) || inst.getInstValRec(0).get_array_type() != (byte)Program.Ladder.ArrayData.Ll_b_array)
        {
            TellUser("Only an instruction of an LL boolean can be locked.", "Lock");
            return;
        }
        val_rec pValRec = inst.getInstValRec(0);
        int* b_val = LLData.pLLData.ll_b_Vals + pValRec.get_array_index();
        if (ch == 'T')
        {
            *b_val = LOCK_BITS | VALUE_BITS;
        }
        else if (ch == 'F')
        {
            *b_val = LOCK_BITS;
        }
        else if (ch == 'U')
        {
            *b_val &= ~LOCK_BITS;
        }
        else
        {
            return;
        }
        if (WriteValRec(pValRec) == false)
        {
            ExitMonitorMode(true);
            return;
        }
        setAnyInstructionLocked(any_inst_locked());
        LLFormEnableEditMonitorModeConfiguration();
        display_screen(false);
    }

    //////////////////////////////////////////////////////////////////
    // axv()
    //
    // Clears the lock bits of the ll booleans of an instruction tree,
    // in the controller too while monitoring
    //////////////////////////////////////////////////////////////////
    internal static unsafe void axv(clsInstruction inst)
    {
        for (; inst != null; inst = inst.getInst_right())
        {
            if (inst.hasInstValRec(0) && inst.getInstValRec(0).get_array_type() == (byte)Program.Ladder.ArrayData.Ll_b_array)
            {
                int* b_val = LLData.pLLData.ll_b_Vals + inst.getInstValRec(0).get_array_index();
                if ((*b_val & LOCK_BITS) != 0)
                {
                    *b_val &= ~LOCK_BITS;
                    if (IsMonitoring() && WriteValRec(inst.getInstValRec(0)) == false)
                    {
                        ExitMonitorMode(true);
                    }
                }
            }
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
            {
                axv(inst.getInst_down());
            }
        }
    }

    //////////////////////////////////////////////////////////////////
    // avs()
    //
    // Writes a tuned constant to the controller
    //////////////////////////////////////////////////////////////////
    internal static void avs(val_rec pValRec)
    {
        // The ladder's constant has changed, whether or not the controller takes it.
        setTunedSomeConstantsSinceSave(true);
        WriteValRec(pValRec);
    }

    //////////////////////////////////////////////////////////////////
    // atc()
    //
    // The periodic permission check of monitor mode: without permission
    // monitoring ends
    //////////////////////////////////////////////////////////////////
    internal static bool atc()
    {
        if (MonitorModePermission())
        {
            return true;
        }
        TellUser("SENTINEL key providing permission for monitor mode no longer available.", "Permission Denied");
        ExitMonitorMode(true);
        return false;
    }
}
