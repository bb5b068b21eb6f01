/*
 * Static helpers that forward text and ladder-glyph drawing, dialogs, error messages and stored
 * settings to the single form held in LLForm.pLLForm, and read ladder state from LLData.pLLData;
 * every forwarder dereferences that instance, so it must exist before any call. The rest works on
 * the ladder itself. axu searches an instruction tree for a name, and axw clears lock bits on
 * every rung. ayq splits a rung's instruction tree into output terms, appended by ayp, and other
 * instructions pushed on a term_env stack by ayj, which ayk pops and ayl searches. ayh, ayi and
 * aym build AND chains (andp) and OR chains (orp) of terms, aye and ayg free them, and ayy counts
 * a finished rung list to size the ladder and load tables.
 */
using System;
using System.Runtime.InteropServices;

using LL2;





using System.Windows.Forms;

partial class Module1
{
    unsafe internal static void LockColor([MarshalAs(UnmanagedType.U1)] bool bLockedTrue)
    {
        LLForm.pLLForm.LockColor(bLockedTrue);
    }

    unsafe internal static void entry_colors()
    {
        LLForm.pLLForm.entry_colors();
    }

    unsafe internal static void monitor_highlight_colors()
    {
        LLForm.pLLForm.monitor_highlight_colors();
    }

    unsafe internal static void MonitorWarningColors()
    {
        LLForm.pLLForm.MonitorWarningColors();
    }

    unsafe internal static void foot_colors()
    {
        LLForm.pLLForm.foot_colors();
    }

    /// <summary>
    /// The scrio_ helpers all write through the same form, so the text and glyph calls share the
    /// form's current cursor position and the order of calls decides the screen layout.
    /// </summary>
    unsafe internal static void scrio_clrscr()
    {
        LLForm.pLLForm.clrscr();
    }

    unsafe internal static void scrio_clrline()
    {
        LLForm.pLLForm.clrline();
    }

    /* Put up exactly n characters from a null-terminated ASCII array s at the current cursor position */
    unsafe internal static void scrio_putstrn(sbyte* s, int n)
    {
        LLForm.pLLForm.putstrn(s, n);
    }

    /* Put up a null-terminated ASCII array s at the current cursor position */
    unsafe internal static void scrio_putstr(sbyte* s)
    {
        // strlen counts bytes up to the terminator, so the whole string is drawn without the
        // terminator itself.
        LLForm.pLLForm.putstrn(s, (int)strlen(s));
    }

    /* Put up exactly n characters from a null-terminated unicode array s at the current cursor position */
    unsafe internal static void scrio_putsn(char* s, int n)
    {
        LLForm.pLLForm.putsn(s, n);
    }

    /* Put up a null-terminated unicode array s at the current cursor position */
    unsafe internal static void scrio_puts(char* s)
    {
        // wcslen counts UTF-16 characters up to the terminating zero, so the whole wide string is
        // drawn without it.
        LLForm.pLLForm.putsn(s, (int)(wcslen(s)));
    }

    unsafe internal static void scrio_putStringn(string s, int n)
    {
	    LLForm.pLLForm.putStringn(s, n);
    }

    unsafe internal static void scrio_putString(string s)
    {
	    // s.Length is read here, so a null string throws NullReferenceException before the form is
	    // reached.
	    LLForm.pLLForm.putStringn(s, s.Length);
    }

    unsafe internal static void scrio_putch([MarshalAs(UnmanagedType.U2)]char c)
    {
        LLForm.pLLForm.putch(c);
    }

    unsafe internal static void scrio_putchfill([MarshalAs(UnmanagedType.U2)]char c, int n)
    {
        LLForm.pLLForm.putchfill(c, n);
    }

    /// <summary>
    /// Each RAIL and RUNG helper below forwards to the form's matching put_ method and passes any
    /// count unchanged, so the meaning of n is decided by the form.
    /// </summary>
    unsafe internal static void scrio_RAIL_BEGIN_LEFT()
    {
        LLForm.pLLForm.put_RAIL_BEGIN_LEFT();
    }

    unsafe internal static void scrio_RAIL_BEGIN_RIGHT()
    {
        LLForm.pLLForm.put_RAIL_BEGIN_RIGHT();
    }

    unsafe internal static void scrio_RAIL_END_LEFT()
    {
        LLForm.pLLForm.put_RAIL_END_LEFT();
    }

    unsafe internal static void scrio_RAIL_END_RIGHT()
    {
        LLForm.pLLForm.put_RAIL_END_RIGHT();
    }

    unsafe internal static void scrio_RAIL_NEW_LEFT()
    {
        LLForm.pLLForm.put_RAIL_NEW_LEFT();
    }

    unsafe internal static void scrio_RAIL_NEW_RIGHT()
    {
        LLForm.pLLForm.put_RAIL_NEW_RIGHT();
    }

    unsafe internal static void scrio_RAIL_ONLY_LEFT()
    {
        LLForm.pLLForm.put_RAIL_ONLY_LEFT();
    }

    unsafe internal static void scrio_RAIL_ONLY_RIGHT()
    {
        LLForm.pLLForm.put_RAIL_ONLY_RIGHT();
    }

    unsafe internal static void scrio_RUNG_TDOWN()
    {
        LLForm.pLLForm.put_RUNG_TDOWN();
    }

    unsafe internal static void scrio_RUNG_DOWNONLY()
    {
        LLForm.pLLForm.put_RUNG_DOWNONLY();
    }

    unsafe internal static void scrio_RUNG_HLEFT()
    {
        LLForm.pLLForm.put_RUNG_HLEFT();
    }

    unsafe internal static void scrio_RUNG_HRIGHT()
    {
        LLForm.pLLForm.put_RUNG_HRIGHT();
    }

    unsafe internal static void scrio_RUNG_LLEFT()
    {
        LLForm.pLLForm.put_RUNG_LLEFT();
    }

    unsafe internal static void scrio_RUNG_LRIGHT()
    {
        LLForm.pLLForm.put_RUNG_LRIGHT();
    }

    unsafe internal static void scrio_RUNG_LUPSIDEDOWNBACKWARDS()
    {
        LLForm.pLLForm.put_RUNG_LUPSIDEDOWNBACKWARDS();
    }

    unsafe internal static void scrio_RUNG(int n)
    {
        LLForm.pLLForm.put_RUNG(n);
    }

    unsafe internal static void scrio_RUNG_RAIL_BORDER(int n)
    {
        LLForm.pLLForm.put_RUNG_RAIL_BORDER(n);
    }

    unsafe internal static void scrio_DIV_205(int n)
    {
        LLForm.pLLForm.put_DIV_205(n);
    }

    unsafe internal static int QueryUser(String msg, String title)
    {
        // The form's answer is returned unchanged, so callers compare against whatever codes the
        // form's QueryUser produces.
        return LLForm.pLLForm.QueryUser(msg, title);
    }

    unsafe internal static int QueryUser(sbyte* szQuery, sbyte* szTitle)
    {
        // Raw pointers go straight to the form, so both strings must stay null-terminated and
        // valid for the whole call.
        return LLForm.pLLForm.QueryUser(szQuery, szTitle);
    }

    unsafe internal static void TellUser(String msg, String title)
    {
        LLForm.pLLForm.TellUser(msg, title);
    }

    unsafe internal static void TellUser(sbyte* szMsg, sbyte* szTitle)
    {
        LLForm.pLLForm.TellUser(szMsg, szTitle);
    }

    unsafe internal static void Error_Message(String message)
    {
        LLForm.pLLForm.Error_Message(message);
    }

    unsafe internal static void Error_Message(char* message)
    {
        // new string(char*) copies UTF-16 characters up to the first zero, so the caller's buffer
        // may be reused as soon as this returns.
        LLForm.pLLForm.Error_Message(new string(message));
    }

    unsafe internal static void Error_Message(sbyte* message)
    {
        // new string(sbyte*) copies bytes up to the first zero and decodes them with the system
        // default ANSI code page.
        LLForm.pLLForm.Error_Message(new string(message));
    }

    unsafe internal static void error_message(sbyte* message)
    {
        // Lower-case spelling with the same behaviour as Error_Message(sbyte*), so callers written
        // in either style reach the same dialog.
        LLForm.pLLForm.Error_Message(new string(message));
    }

    unsafe internal static void SystemError_Message(String message)
    {
        LLForm.pLLForm.SystemError_Message(message);
    }

    unsafe internal static void systemerror_message(sbyte* message)
    {
        LLForm.pLLForm.SystemError_Message(new string(message));
    }

    unsafe internal static sbyte* StringToASCIIZ(System.String S, sbyte* buff)
    {
        // The caller's buffer and the form's result pointer are passed through, so the buffer must
        // be large enough for the form's conversion.
        return LLForm.pLLForm.StringToASCIIZ(S, buff);
    }

    unsafe internal static sbyte* StringToASCIIZ(System.String S)
    {
        return LLForm.pLLForm.StringToASCIIZ(S);
    }

    unsafe internal static System.String getRmtAddr()
    {
        return LLForm.pLLForm.portconfigRmtAddr;
    }

    unsafe internal static void setRmtAddr(System.String ipaddr)
    {
        LLForm.pLLForm.portconfigRmtAddr = ipaddr;
    }

    unsafe internal static sbyte* getszRmtAddr()
    {
        LLForm form = LLForm.pLLForm;

        // The address is converted again on every call from the form's current value, so a later
        // setRmtAddr is reflected in the next call's result.
        return form.StringToASCIIZ(form.portconfigRmtAddr);
    }

    unsafe internal static void setszRmtAddr(sbyte* ipaddr)
    {
        // The unmanaged text is copied into a managed string first, so the stored address does not
        // depend on the caller's buffer.
        setRmtAddr(new string(ipaddr));
    }

    unsafe internal static UInt32 getNetPort()
    {
        return LLForm.pLLForm.portconfigNetPort;
    }

    unsafe internal static void setNetPort(UInt32 portnum)
    {
        LLForm.pLLForm.portconfigNetPort = portnum;
    }

    unsafe internal static int getTimeOut()
    {
        return LLForm.pLLForm.portconfigTimeOut;
    }

    unsafe internal static void setTimeOut(UInt32 to)
    {
        // The unsigned value is narrowed to the form's int field with a plain cast.
        LLForm.pLLForm.portconfigTimeOut = (int)to;
    }

    unsafe internal static int getRequestRetries()
    {
        return LLForm.pLLForm.portconfigRequestRetries;
    }

    unsafe internal static void setRequestRetries(UInt32 rt)
    {
        LLForm.pLLForm.portconfigRequestRetries = (int)rt;
    }

    unsafe internal static bool getCheckComments()
    {
        return LLForm.pLLForm.llformGetCheckComments();
    }

    unsafe internal static void setCheckComments([MarshalAs(UnmanagedType.U1)] bool val)
    {
        LLForm.pLLForm.llformSetCheckComments(val);
    }

    unsafe internal static bool getMatchWholeString()
    {
        return LLForm.pLLForm.llformGetMatchWholeString();
    }

    unsafe internal static void setMatchWholeString([MarshalAs(UnmanagedType.U1)] bool val)
    {
        LLForm.pLLForm.llformSetMatchWholeString(val);
    }

    unsafe internal static bool getPageBreaksInPrintFile()
    {
        return LLForm.pLLForm.llformGetPageBreaksInPrintFile();
    }

    unsafe internal static System.String getControlApplicationDateStamp()
    {
        return LLForm.pLLForm.controlApplicationDateStamp;
    }

    unsafe internal static void setControlApplicationDateStamp(String ts)
    {
        LLForm.pLLForm.controlApplicationDateStamp = ts;
    }

    unsafe internal static byte* getszControlApplicationDateStamp()
    {
        // The form's sbyte* result is reinterpreted as byte*; the bytes are the same and only the
        // pointer type changes.
        return (byte*)(LLForm.pLLForm.StringToASCIIZ(getControlApplicationDateStamp()));
    }

    unsafe internal static void setszControlApplicationDateStamp(sbyte* ts)
    {
        setControlApplicationDateStamp(new string(ts));
    }

    unsafe internal static int getNumDisplayRows()
    {
        return LLForm.pLLForm.getNumDisplayRows();
    }

    unsafe internal static int getNumDisplayColumns()
    {
        return LLForm.pLLForm.getNumDisplayColumns();
    }

    unsafe internal static void setNumDisplayRows(int nrows)
    {
        LLForm.pLLForm.setNumDisplayRows(nrows);
    }

    unsafe internal static void setNumDisplayColumns(int ncols)
    {
        LLForm.pLLForm.setNumDisplayColumns(ncols);
    }

    unsafe internal static bool IsMonitoring()
    {
        return LLForm.pLLForm.IsMonitoring();
    }

    unsafe internal static void setIsMonitoring([MarshalAs(UnmanagedType.U1)] bool b)
    {
        LLForm.pLLForm.setIsMonitoring(b);
    }

    unsafe internal static bool IsEditMode()
    {
        return LLForm.pLLForm.IsEditMode();
    }

    unsafe internal static void setEditMode([MarshalAs(UnmanagedType.U1)] bool b)
    {
        LLForm.pLLForm.setEditMode(b);
    }

    unsafe internal static bool TunedSomeConstantsSinceSave()
    {
        return LLForm.pLLForm.TunedSomeConstantsSinceSave();
    }

    unsafe internal static void setTunedSomeConstantsSinceSave([MarshalAs(UnmanagedType.U1)] bool b)
    {
        LLForm.pLLForm.setTunedSomeConstantsSinceSave(b);
    }

    unsafe internal static bool AnyInstructionLocked()
    {
        return LLForm.pLLForm.AnyInstructionLocked();
    }

    unsafe internal static void setAnyInstructionLocked([MarshalAs(UnmanagedType.U1)] bool b)
    {
        LLForm.pLLForm.setAnyInstructionLocked(b);
    }

    unsafe internal static bool AppChangedSinceMonRev()
    {
        return LLForm.pLLForm.AppChangedSinceMonRev();
    }

    unsafe internal static void setAppChangedSinceMonRev([MarshalAs(UnmanagedType.U1)] bool b)
    {
        LLForm.pLLForm.setAppChangedSinceMonRev(b);
    }

    unsafe internal static bool AppChangedSinceSave()
    {
        return LLForm.pLLForm.AppChangedSinceSave();
    }

    unsafe internal static void setAppChangedSinceSave([MarshalAs(UnmanagedType.U1)] bool b)
    {
        LLForm.pLLForm.setAppChangedSinceSave(b);
    }

    unsafe internal static int RunTries()
    {
        return LLForm.pLLForm.RunTries();
    }

    unsafe internal static void setRunTries(int n)
    {
        LLForm.pLLForm.setRunTries(n);
    }

    /// <summary>
    /// Works out the screen column and row for the cursor at the current instruction and returns
    /// whether that instruction is a box instruction. With no current instruction it uses the
    /// current rung's row and column 10, does not move the cursor and returns false. Otherwise the
    /// row is one below the instruction row, and the column is the instruction column plus
    /// CursorOffset for its type plus its value offset; for example column 20, offset 3 and value
    /// offset 2 give 25.
    /// </summary>
    unsafe internal static bool axt(int* col, int* row)
    {
        clsInstruction ll_s_Cur_Inst = null;

        bool is_box;
        ll_s_Cur_Inst = LLData.pLLData.theScreen.getCur_inst();
        if (ll_s_Cur_Inst == null)
        {
            *row = LLData.pLLData.theScreen.getCur_rung().getRung_row();
            *col = 10;
            is_box = false;
        }
        else
        {
            *row = ll_s_Cur_Inst.getInst_row() + 1;
            *col = ll_s_Cur_Inst.getInst_col() + CursorOffset(ll_s_Cur_Inst.getInst_type());
            *col += ll_s_Cur_Inst.getInst_ColValueOffset();

            // Only this branch moves the cursor; the empty-rung branch just reports a position.
            goto_col_row(*col, *row);

            is_box = ll_s_Cur_Inst.isBoxInst();
        }

        return is_box;
    }

    /// <summary>
    /// Depth-first search that stops at the first instruction whose array, display or moe name
    /// matches; after the current node it tries the right neighbour, then the node below. Only the
    /// candidate names are upper-cased, so searchstring must already be upper case to match. With
    /// bMatchWholeStr true only exact equality counts; otherwise any substring does. found_inst
    /// must be null on entry, because the downward branch is searched only while it is still null.
    /// </summary>
    unsafe internal static void axu(clsInstruction inst, sbyte* searchstring, ref clsInstruction found_inst, [MarshalAs(UnmanagedType.U1)] bool bMatchWholeStr, [MarshalAs(UnmanagedType.U1)] bool bOutputOnly)
    {
        string curstr;
        val_rec val = null;

        string searchStr = null;
        val = null;
        curstr = null;

        /* NULL instruction ends search at this level */
        if (inst == null)
        {
            // Reaching a null link ends this branch, which is the only stop for the right and down
            // recursion.
            return;
        }

        /* Make sure we have a C# string for the search string */
        searchStr = new string(searchstring);
        // With bOutputOnly set, names on non-output instructions are skipped, but the recursion
        // below still visits their right and down links, so outputs deeper in the tree are still
        // found.
        if (!bOutputOnly || inst.isOutputInst() == true)
        {
            /* Do search on all the var name strings */
            for (int vindex = 0; inst.hasInstValRec(vindex) == true; vindex++)
            {
                /* Get next instruction's value record */
                val = inst.getInstValRec(vindex);

                /* if there is one, and it has a variable name, compare it */
                if (val.hasArrayName())
                {
                    curstr = val.get_ArrayName().ToUpper();
                    // Exact equality is tested first; for example the name "MOTOR1" matches the
                    // search "MOTOR" only when bMatchWholeStr is false.
                    if ((String.Compare(curstr, searchStr) == 0) || (bMatchWholeStr == false && curstr.IndexOf(searchStr) >= 0))
                    {
                        found_inst = inst;
                        return;
                    }
                }

                /* Do search on its display name */
                if (val.hasDisplayName())
                {
                    curstr = val.get_DisplayName().ToUpper();
                    if ((String.Compare(curstr, searchStr) == 0) || (bMatchWholeStr == false && curstr.IndexOf(searchStr) >= 0))
                    {

                        found_inst = inst;
                        return;
                    }
                }

                /* Do search on its moe name */
                if (val.hasMoeName())
                {
                    curstr = val.get_MoeName().ToUpper();
                    if ((String.Compare(curstr, searchStr) == 0) || (bMatchWholeStr == false && curstr.IndexOf(searchStr) >= 0))
                    {

                        found_inst = inst;
                        return;
                    }
                }
            }
        }

        /* Search found nothing at this level, go right */
        axu(inst.getInst_right(), searchstring, ref found_inst, bMatchWholeStr, bOutputOnly);
        // A hit in the right subtree returns with found_inst set, which skips this downward
        // search.
        if (found_inst == null)
        {
            /* Go down to next rung */
            axu(inst.getInst_down(), searchstring, ref found_inst, bMatchWholeStr, bOutputOnly);
        }
    }

    unsafe internal static bool do_search_string([MarshalAs(UnmanagedType.U1)] bool bInvokeDialog)
    {
        // Forwards to the three-argument overload with no search string and no output-only filter.
        return do_search_string(null, false, bInvokeDialog);
    }

    unsafe internal static bool do_search_string(sbyte* SearchStr, [MarshalAs(UnmanagedType.U1)] bool bOutputOnly)
    {
        // Forwards to the three-argument overload with the dialog turned off.
        return do_search_string(SearchStr, bOutputOnly, false);
    }

    /// <summary>
    /// Returns true as soon as any of the first ll_b_Cnt entries of ll_b_Vals has a bit inside mask
    /// LOCK_BITS (0x000F0000) set; a count of zero returns false.
    /// </summary>
    unsafe internal static bool any_inst_locked()
    {
        /* if instruction was locked by user, don't bother */
        for (int i = 0; i < LLData.pLLData.ll_b_Cnt; i++)
        {
            if ((LLData.pLLData.ll_b_Vals[i] & LOCK_BITS) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears locks on every rung by calling axv on each rung's first instruction, then records
    /// that nothing is locked, re-enables the edit, monitor and configuration controls, and
    /// redraws.
    /// </summary>
    unsafe internal static void axw()
    {
        rung_rec curRung = null;

        /* Turn off all the instructions */
        curRung = LLData.pLLData.begin_Rung.getNext_rung();
        // The walk starts after begin_Rung and stops at end_Rung or at a null link, so neither
        // boundary rung is passed to axv.
        while (curRung != null && curRung != LLData.pLLData.end_Rung)
        {
            axv(curRung.getRung_firstinst());
            curRung = curRung.getNext_rung();
        }
        // The flags are updated before display_screen runs, so the redraw already sees the
        // unlocked state.
        setAnyInstructionLocked(false);
        LLFormEnableEditMonitorModeConfiguration();
        bUnlockedSinceScreenDraw = true;
        /* Force redisplay of ladder since some instructions have lost their pw/lock bits */
        display_screen(false);
    }

    unsafe internal static int ayc(sbyte* _String)
    {
        // A fixed buffer size of 256 is passed, so the string and its terminator must fit in 256
        // bytes.
        return _strupr_s(_String, 256);
    }

    unsafe internal static sbyte* strstr(sbyte* _Str, sbyte* _SubStr)
    {
        // Returns whatever azt returns for the two strings.
        return azt(_Str, _SubStr);
    }

    /// <summary>
    /// Allocates one empty term; the callers below link it with andp and orp.
    /// </summary>
    internal static termtype ayd()
    {
        termtype newterm = null;

        newterm = new termtype();
        if (newterm == null)
        {
            SystemError_Message("Out of memory in get_term().");
        }
        return newterm;
    }

    /// <summary>
    /// Frees a term tree by following the andp chain, recursing into each node's orp chain before
    /// the node itself is disposed.
    /// </summary>
    internal static void aye(termtype terms)
    {
        termtype curterm = null;

        /* Start at the top */
        while (terms != null)
        {
            /* Store the current term */
            curterm = terms;

            /* See if there are more terms in this term group */
            terms = terms.andp;

            /* If there are are OR terms, then delete those too */
            if (curterm.orp != null)
            {
                aye(curterm.orp);
            }

            /* Delete the current term, and advance to the next */
            System.IDisposable d = curterm as System.IDisposable;
            if (d != null) d.Dispose();
        }
    }

    /// <summary>
    /// Allocates one empty rung_type for the term conversion.
    /// </summary>
    internal static rung_type ayf()
    {
        rung_type newrung = null;

        newrung = new rung_type();

        if (newrung == null)
        {
            SystemError_Message("Out of memory in get_rung().");

        }
        return newrung;
    }

    /// <summary>
    /// Frees a rung list in order, disposing each rung's terms and outputs trees before the rung
    /// itself; the next link is read first for the same reason as in aye.
    /// </summary>
    internal static void ayg(rung_type rungs)
    {
        rung_type currung = null;

        while (rungs != null)
        {
            currung = rungs;
            rungs = rungs.next;

            aye(currung.terms);
            aye(currung.outputs);

            System.IDisposable d = currung as System.IDisposable;
            if (d != null) d.Dispose();
        }
    }


    /// <summary>
    /// Appends a new term for instnode at the end of term's andp chain, or makes it the head
    /// through the ref when term is null. The index is left at its default, and instnode must not
    /// be null because its type is read.
    /// </summary>
    unsafe internal static void ayh(ref termtype term, clsInstruction instnode)
    {
        termtype curnode = null;

        if (term != null)
        {
            curnode = term;

            while (curnode.andp != null)
            {
                curnode = curnode.andp;
            }

            curnode.andp = ayd();
            curnode = curnode.andp;
        }
        else
        {
            term = ayd();
            curnode = term;
        }

        curnode.node = instnode;
        curnode.code = instnode.getInst_type();
    }

    /// <summary>
    /// Copies only the andp chain of term (code, node and index); orp links are not copied.
    /// lastterm receives the copy's tail so the caller can append after it; for example A then B
    /// gives A' then B' with lastterm set to B'. A null term gives null for both.
    /// </summary>
    unsafe internal static termtype ayi(termtype term, ref termtype lastterm)
    {
        termtype termcopy = null;
        termtype copystart = null;
        if (term == null)
        {
            lastterm = null;
            return null;
        }

        lastterm = ayd();
        copystart = lastterm;

        do
        {
            lastterm.code = term.code;
            lastterm.node = term.node;
            lastterm.index = term.index;

            // A new node is allocated only while the source has another AND link, so the copy has
            // exactly as many nodes as the source chain.
            term = term.andp;
            if (term != null)
            {
                lastterm.andp = ayd();
                lastterm = lastterm.andp;
            }

        } while (term != null);

        return (copystart);
    }

    /// <summary>
    /// Pushes a saved partial term and instruction onto the term_env stack, which is linked through
    /// next with top updated by reference.
    /// </summary>
    unsafe internal static bool ayj(ref term_env top, termtype term, clsInstruction curnode)
    {
        term_env env = null;

        env = new term_env();

        if (env == null)
        {
            SystemError_Message("Out of memory in push_partial_term.");
            return false;
        }

        env.cur_term = term;
        env.cur_node = curnode;
        env.next = top;
        top = env;

        return true;
    }

    /// <summary>
    /// Pops the entry pushed last by ayj into term and curnode; an empty stack returns false and
    /// leaves both untouched.
    /// </summary>
    unsafe internal static bool ayk(ref term_env top, ref termtype term, ref clsInstruction curnode)
    {
        term_env env = null;

        if (top == null)
        {
            return false;
        }

        term = top.cur_term;
        curnode = top.cur_node;
        env = top.next;
        // The popped entry's next link was read before disposal, so the stack stays intact.
        System.IDisposable d = top as System.IDisposable;
        if (d != null) d.Dispose();
        top = env;
        return true;
    }

    /// <summary>
    /// Scans the stack from the top for the entry whose cur_node is instnode and returns its term,
    /// so the most recent push of that instruction wins; with no match it returns null.
    /// </summary>
    internal static termtype ayl(clsInstruction instnode, term_env top)
    {
        /* Walk through list until the node is found being used */
        while (top != null)
        {
            if (top.cur_node == instnode)
            {
                return top.cur_term;
            }
            else
            {
                top = top.next;
            }
        }
        /* shouldn't happen */
        return null;
    }

    /// <summary>
    /// Attaches term at the end of firstterm's orp chain, or makes it the head when firstterm is
    /// null; term's own orp links are kept, so a whole chain is attached at once.
    /// </summary>
    unsafe internal static void aym(ref termtype firstterm, termtype term)
    {
        termtype curnode = null;

        if (firstterm != null)
        {
            curnode = firstterm;

            while (curnode.orp != null)
            {
                curnode = curnode.orp;
            }

            curnode.orp = term;
        }
        else
        {
            firstterm = term;
        }
    }

    /// <summary>
    /// Reports whether instnode or anything reachable from it is an output or an instruction
    /// already flagged as an output branch. The right link is followed only at level above zero,
    /// while the down link is always followed; a null node gives false.
    /// </summary>
    unsafe internal static bool ayn(clsInstruction instnode)
    {
        if (instnode == null)
        {
            return false;
        }

        /* If this is an output, just say so */
        if (instnode.isOutputInst() == true)
        {
            return true;
        }

        /* See if the function just above us is an output */
        if (instnode.getInst_IsOutputBranch() == true)
        {
            return true;
        }

        /* See if it has an output branch on this level */
        if (instnode.getInst_level() > 0 && ayn(instnode.getInst_right()) == true)
        {
            return true;
        }

        /* Go down to the next rung in the output branch */
        return (ayn(instnode.getInst_down()));
    }

    /// <summary>
    /// For an OR instruction (type 1, INST_SERIES), decides whether it leads to an output: the
    /// cached flag first, then a direct output on its right, then outputs below it, then outputs
    /// below its right neighbour.
    /// </summary>
    unsafe internal static bool ayo(clsInstruction instnode)
    {
        /* Return false if we don't have an OR */
        if (instnode == null || instnode.getInst_type() != clsInstruction.INST_SERIES)
        {
            return false;
        }

        /* If we have an OR, see if it has an output branch already */
        if (instnode.getInst_IsOutputBranch() == true)
        {
            return true;
        }

        /* Set the or flag as an internal flag to check faster later */
        if (instnode.getInst_right() != null && instnode.getInst_right().isOutputInst())
        {
            // Only a positive answer is stored with setInst_IsOutputBranch, so a negative one is
            // worked out again on every call.
            instnode.setInst_IsOutputBranch(true);
            return true;
        }

        if (ayn(instnode.getInst_down()))
        {
            instnode.setInst_IsOutputBranch(true);
            return true;
        }

        if (instnode.getInst_right() != null && ayn(instnode.getInst_right().getInst_down()))
        {
            instnode.setInst_IsOutputBranch(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends one output term to the end of rung.outputs, creating the list head when it is empty.
    /// </summary>
    internal static void ayp(rung_type rung, clsInstruction instnode, int tempnum)
    {
        termtype curnode = null;

        curnode = rung.outputs;

        if (curnode != null)
        {
            while (curnode.andp != null)
            {
                curnode = curnode.andp;
            }

            curnode.andp = ayd();
            curnode = curnode.andp;
        }
        else
        {
            curnode = ayd();
            rung.outputs = curnode;
        }

        // A nonzero tempnum stores code 4 with that index and no node; for example tempnum 3 gives
        // code 4 with index 3. Otherwise the instruction's type and node are stored.
        if (tempnum != 0)
        {
            curnode.code = 4;
            curnode.index = tempnum;
        }
        else
        {
            curnode.code = instnode.getInst_type();
            curnode.node = instnode;
        }
    }

    /// <summary>
    /// Sorts one instruction during rung conversion: outputs go into rung.outputs, OR instructions
    /// that lead to outputs are split into their right and down branches, and anything else is
    /// pushed on the stack with no term. Every path returns null, so the results are found only in
    /// rung and stack.
    /// </summary>
    unsafe internal static rung_type ayq(clsInstruction instnode, rung_type rung, ref term_env stack)
    {
        if (instnode == null)
        {
            return (null);
        }

        /* Do the case where we have an output */
        if (instnode.isOutputInst() == true)
        {
            ayp(rung, instnode, 0);
            return (null);
        }

        /* Do the case where we have an OR */
        if (ayo(instnode) == true)
        {
            // The right branch is handled before the down branch, so outputs reached to the right
            // are appended to rung.outputs first.
            ayq(instnode.getInst_right(), rung, ref stack);
            ayq(instnode.getInst_down(), rung, ref stack);
            return (null);
        }

        /* Do the case where we just have a normal instruction */
        ayj(ref stack, null, instnode);
        return (null);
    }

    /// <summary>
    /// Maps rgroup 3 through 8 to a base value that drops by 0x01000000 per step from 0x65000000
    /// and adds dnindex; for example rgroup 4 with dnindex 5 gives 0x64000005. Any other rgroup
    /// returns 0.
    /// </summary>
    internal static int ayt(int rgroup, int dnindex)
    {
        switch(rgroup - 3)
        {
            case 0:
                return (dnindex + 1694498816)/*0x65000000*/;
            case 1:
                return (dnindex + 1677721600)/*0x64000000*/;
            case 2:
                return (dnindex + 1660944384)/*0x63000000*/;
            case 3:
                return (dnindex + 1644167168)/*0x62000000*/;
            case 4:
                return (dnindex + 1627389952)/*0x61000000*/;
            case 5:
                return (dnindex + 1610612736)/*0x60000000*/;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Sets value and refcount to zero in size consecutive entries starting at table; size zero
    /// changes nothing, and the caller must supply at least size entries.
    /// </summary>
    unsafe internal static void ayw(entry* table, int size)
    {
        entry* curent = table;
        for (int i = 0; i < size; i++)
        {
            curent->value = 0;
            curent->refcount = 0;
            curent++;
        }
    }

    /// <summary>
    /// True only when the term has a node whose first value record has array type 3, 7 or 9
    /// (Mr_i_array, Mw_i_array or Ll_i_array) and carries a suffix string; ayy counts such terms
    /// as two table slots instead of one. A term without a node, such as a temporary output from
    /// ayp, gives false.
    /// </summary>
    internal static bool ayx(termtype term)
    {
        val_rec val = null;
        if (term.node != null)
        {
            val = term.node.getInstValRec(0);
            if (val != null)
            {
                switch (val.get_array_type())
                {
                case (byte)Program.Ladder.ArrayData.Mr_i_array:
                case (byte)Program.Ladder.ArrayData.Mw_i_array:
                case (byte)Program.Ladder.ArrayData.Ll_i_array:
                    {
                        if (val.hasSuffixStr() == true)
                        {
                            return true;
                        }

                        break;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the ladder table size and load table size needed for the rung list and writes them
    /// through the two pointers; it returns false, with nothing written, on an unrecognised output
    /// code. Example: one rung with one OR group of two plain terms and one plain output of code 9
    /// gives ladder size 1+3+2+1+1+1 = 9 and load size 1+2+1 = 4.
    /// </summary>
    unsafe internal static bool ayy(rung_type rungs, uint* ll_tbl_sz, uint* load_tbl_sz)
    {
        uint ss = 0;
        uint ld_sz = 0;
        termtype curterm = null;

        rung_type currung = null;
        termtype curoutput;
        termtype andterm;

        andterm = null;
        curoutput = null;
        ss = 0;
        ld_sz = 0;

        /* Leave room for the invariant rail + the SRG */
        ld_sz++;
        ss++;

        /* Count all the instructions... */
        currung = rungs;
        while (currung != null)
        {
            // Every rung takes three ladder slots before its terms are counted.
            ss += 3;
            curterm = currung.terms;
            // The outer loop follows orp to each OR group and the inner loop follows andp through
            // that group's terms, so every condition term is counted once.
            while (curterm != null)
            {
                andterm = curterm;
                while (andterm != null)
                {
                    if (ayx(andterm))
                    {
                        ss += 2;
                    }
                    else
                    {
                        ss += 1;
                    }
                    andterm = andterm.andp;
                }
                curterm = curterm.orp;
            }

            /* Plus the number of instructions we will need for all the outputs */
            ss += 1;
            curoutput = currung.outputs;
            while (curoutput != null)
            {
                if (ayx(curoutput))
                {
                    ss += 2;
                }
                else
                {
                    ss += 1;
                }

                // On top of its one or two slots, an output adds space by its code: some codes add
                // nothing, some add two load slots, and others add one, two or three ladder slots.
                switch (curoutput.code)
                {
                case 4:
                case 5:
                case (int)LLData.inst.latch:
                case (int)LLData.inst.unlatch:
                case 8:
                case InstrTyp.RESET:
                case InstrTyp.CLEAR:
                    break;

                case InstrTyp.TRUE_TIMER:
                case InstrTyp.FALSE_TIMER:
                case InstrTyp.ACCUM_TIMER:
                case InstrTyp.COUNT_UP:
                case InstrTyp.COUNT_DOWN:
                    ld_sz += 2;
                    break;

                case InstrTyp.ADD:
                case InstrTyp.SUBTRACT:
                case InstrTyp.MULTIPLY:
                case InstrTyp.DIVIDE:
                case 22:
                case 23:
                case 24:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 34:
                case (int)en_INST_TYPES.Left_Shift:
                case (int)en_INST_TYPES.Right_Shift:
                case (int)en_INST_TYPES.Left_Wrap:
                case (int)en_INST_TYPES.Right_Wrap:
                case (int)en_INST_TYPES.CLSS:
                case (int)en_INST_TYPES.CHSS:
                    ss += 2;
                    break;

                case InstrTyp.NEGATE:
                case InstrTyp.SQUARE_ROOT:
                case 25:
                case 33:
                    ss += 1;
                    break;

                case 32:
                case (int)en_INST_TYPES.Compare_Masked:
                    ss += 3;
                    break;

                // An unknown code stops the count, so the sizes are written only when every output
                // code is recognised.
                default:
                    SystemError_Message("Unrecognized function type found in GetTblSizes");
                    return false;
                }

                curoutput = curoutput.andp;
            }

            currung = currung.next;
        }

        /* Make room for the initial trailing rail at the end of the ladder instruction table */
        ss++;

    	*ll_tbl_sz = ss;
        // One more load slot is added at the end, to match the one reserved at the start.
        ld_sz++;
    	*load_tbl_sz = ld_sz;
        return true;
    }
}
