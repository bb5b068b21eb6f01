/*
 * Holds the static editing, layout, monitoring and permission routines shared across the editor,
 * all working on the single rung list and screen state in LLData.pLLData and calling out to the
 * single LLForm.pLLForm window. Rungs form a linked list bracketed by the begin_Rung and end_Rung
 * markers; selection, scrolling, layout and cross-reference passes walk that list, and
 * instructions inside a rung are walked recursively through their right and down links. Monitoring
 * works in steps: BuildMonitorUpdateList gathers the val_recs of the rungs on screen into
 * monitor_update_array, and the Get*Value helpers read their current values from the typed value
 * arrays. Edit and other permissions all go through SentinelPermission, and entering edit mode is
 * refused when it denies the request.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using LL2;

partial class Module1
{

//////////////
/// MODULE1.C

	//////////////////////////////////////////////////////////////////
	// UnselectAll()
	//
	// Unselects all Rungs and turns off the setting "any rung selected"
	//////////////////////////////////////////////////////////////////
	internal static void UnselectAll()
	{
		// Rungs are only redrawn while bDisplayRung is true, meaning the walk is between the
		// screen's top and bottom rungs, so rungs off screen have their flag cleared but are not
		// painted.
		rung_rec r = null;
		bool bDisplayRung = false;

		// When the top of the screen is the begin marker, the first real rung is already visible,
		// so redrawing starts at once.
		if (LLData.pLLData.theScreen.getTop_rung() == LLData.pLLData.begin_Rung)
		{
			bDisplayRung = true;
		}

		// Unselect all rungs
		for (r = LLData.pLLData.begin_Rung.getNext_rung();
			r != null && r != LLData.pLLData.end_Rung; r = r.getNext_rung())
		{
			// The flag turns on before the selection test, so the top rung itself is redrawn.
			if (r == LLData.pLLData.theScreen.getTop_rung())
			{
				bDisplayRung = true;
			}

			if (r.getRung_isSelected() == true)
			{
				r.setRung_isSelected(false);
				if (bDisplayRung == true)
				{
					display_rung(r, r.getRung_row(), true);
				}
			}

			// The flag turns off only after the bottom rung has been handled, so the bottom rung
			// is still redrawn.
			if (r == LLData.pLLData.theScreen.getBottom_rung())
			{
				bDisplayRung = false;
			}
		}


		EnableCopyCutMenuCmd(false);
		// Clears the global selection flag even when no rung was selected, so later copy, cut and
		// select logic starts from a known state.
		setIsAnyRungSelected(false); // yes, this is necessary
	}


	//////////////////////////////////////////////////////////////////
	// NumInstParams()
	//
	// Returns the number of parameters an instruction can have
	//////////////////////////////////////////////////////////////////
	internal static int NumInstParams(int type)
	{
		// Maps an instruction type code to its parameter count (0 to 4); any type not listed,
		// including negatives, gives 0.
		int temp;

		switch(type)
		{
		case (int)LLData.inst.startbranch:
		case (int)LLData.inst.endbranch:
			temp=0;
			break;

		case 3:
		case 4:
		case 5:
		case (int)LLData.inst.latch:
		case (int)LLData.inst.unlatch:
		case 8:
		case InstrTyp.RESET:
		case InstrTyp.CLEAR:
			temp=1;
			break;

		case InstrTyp.TRUE_TIMER:
		case InstrTyp.FALSE_TIMER:
		case InstrTyp.ACCUM_TIMER:
		case InstrTyp.COUNT_UP:
		case InstrTyp.COUNT_DOWN:
		case InstrTyp.NEGATE:
		case InstrTyp.SQUARE_ROOT:
		case 25:
		case 33:
			temp=2;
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
			temp=3;
			break;

		case 32:
		case (int)en_INST_TYPES.Compare_Masked:
			temp=4;
			break;
		default:
			temp=0;
			break;
		}
		return(temp);
	}


    //////////////////////////////////////////////////////////////////
    // CountRungs()
    //
    // Counts the number of rungs in the ladder logic
    //////////////////////////////////////////////////////////////////
    internal static int CountRungs()
    {
            // Counts only the real rungs between the begin and end markers, so an empty program
            // gives 0.
            rung_rec r = null;
            int iNumRungs = 0;

            for (r = LLData.pLLData.begin_Rung.getNext_rung();
                    r!=null && r != LLData.pLLData.end_Rung; r = r.getNext_rung())
            {
                    iNumRungs++;
            }
        return iNumRungs;
    }

    //////////////////////////////////////////////////////////////////
    // UpdateScrollPos()
    //
    // Updates the position of the scroll bar on the form
    //////////////////////////////////////////////////////////////////
    internal static void UpdateScrollPos()
    {
            // Picks a 1-based position: 1 when the begin marker is at the top, the full range when
            // the current rung is the last real rung, or otherwise the index of the top rung.
            // Example: with the third real rung at the top, the loop adds 1 twice and vPos is 3.
            // If the top rung is never found, vPos ends at the rung count plus 1.
            rung_rec r = null;
            
            int vPos;           
            if (LLData.pLLData.theScreen.getTop_rung() == LLData.pLLData.begin_Rung)
            {
                    vPos=1;
            }
            else if (LLData.pLLData.theScreen.getCur_rung() != null &&
                    LLData.pLLData.theScreen.getCur_rung().getNext_rung() == LLData.pLLData.end_Rung)
            {
                    // m_iScrollRange must already be set by UpdateScrollRange; it holds the rung
                    // count from the last range update.
                    vPos=m_iScrollRange;
            }
            else
            {
                    vPos=1;
                    for (r = LLData.pLLData.begin_Rung.getNext_rung();
                            r != null && r != LLData.pLLData.end_Rung; r = r.getNext_rung())
                    {
                            if (r == LLData.pLLData.theScreen.getTop_rung())
                            {
                                    break;
                            }

                            vPos++;
                    }				
            }

            setVScrollPos(vPos);            
    }

    //////////////////////////////////////////////////////////////////
    // UpdateScrollRange()
    //
    // Updates the range of the scroll bar on the form
    //////////////////////////////////////////////////////////////////
    internal static void UpdateScrollRange()
    {
            // The range is stored before UpdateScrollPos runs, because the position logic reads
            // m_iScrollRange for the last-rung case.
            m_iScrollRange = CountRungs();

            setVScrollRange(m_iScrollRange);

            UpdateScrollPos();
    }

    // Calls the console beep to make a tone
    internal static void llBeep()
    {
        System.Console.Beep();        
    }
    
    //////////////////////////////////////////////////////////////////
    // EnablePaste()
    //
    // Signals the form to Enable/Disable the Paste menu command
    //////////////////////////////////////////////////////////////////
    internal static void EnablePaste(bool bEnable)
    {
    }

    //////////////////////////////////////////////////////////////////
    // EnableCopyCutMenuCmd()
    //
    // Signals the form to Enable/Disable the Copy/Cut menu command
    //////////////////////////////////////////////////////////////////
    internal static void EnableCopyCutMenuCmd(bool bEnable)
    {            
    }


    //////////////////////////////////////////////////////////////////
    // EnterEditMode()
    //
    // Returns the program to edit mode
    //////////////////////////////////////////////////////////////////
    internal static void EnterEditMode()
    {

	    // When permission is refused, edit mode is switched off and the form is still
	    // reconfigured, so the menus match the refused state.
	    if (EditModePermission() == false)
	    {
		    TellUser("SENTINEL key providing permission for edit mode not available.", "Permission Denied");
		    setEditMode(false);
            LLFormEnableEditMonitorModeConfiguration();
		    return;
	    }

	    setEditMode(true);
        LLFormEnableEditMonitorModeConfiguration();
    }

    //////////////////////////////////////////////////////////////////
    // ExitEditMode()
    //
    // Exits out of the edit mode
    //////////////////////////////////////////////////////////////////
    internal static void ExitEditMode()
    {
	    setEditMode(false);
    }

    //////////////////////////////////////////////////////////////////
    // ExitMonitorMode()
    //
    // Exits out of the monitor mode and goes to the edit mode
    // bRedraw signals if the screen is to be redrawn
    //////////////////////////////////////////////////////////////////
    internal static void ExitMonitorMode(bool bRedraw)
    {
	    // The port is closed and monitoring cleared before EnterEditMode, so the permission check
	    // and form reconfiguration run with monitoring already off.
	    CarefullyClosePort();			
	    setIsMonitoring(false);
	    EnterEditMode();

	    if (bRedraw == true)
	    {
		RedrawScreen();
	    }
    }

    //////////////////////////////////////////////////////////////////
    // LLCleanupAndReset()
    //
    // Closes the port and clears out all pertinant data
    //////////////////////////////////////////////////////////////////
    internal static void LLCleanupAndReset()
    {
            // close down comm port
            ClosePort();

            // Clears the name table and the undelete buffer, so names and deleted rungs from the
            // previous document can't leak into the next one.
            initNameLookupTable();

            LLData.pLLData.theUndeleteRec.clear_UndeleteRung();

            setIsMonitoring(false);
    }

    //////////////////////////////////////////////////////////////////
    // LLInitBeginningApp()
    //
    // Initializes the data associated with the beginning
    // of the app.
    // Typically used when a new document is opened
    //////////////////////////////////////////////////////////////////
    internal static void LLInitBeginningApp()
    {
        // Order matters: old state is cleared first, InitLLdata then rebuilds the rung list, and
        // only after that can the cursor be placed on the first real rung.
        LLCleanupAndReset();

    	InitLLdata();

        LLData.pLLData.theScreen.setCur_rung(LLData.pLLData.begin_Rung.getNext_rung());
        LLData.pLLData.theScreen.setCur_inst(null);
        // Setting the begin marker as the top rung makes UpdateScrollPos report position 1.
        LLData.pLLData.theScreen.setTop_rung(LLData.pLLData.begin_Rung);

        // bInitSentinel always returns true, so this message is never shown as the code stands.
        if (bInitSentinel() == false)
        {   // Sentinel cool not initialize. Notify user
            TellUser("Unable to Initialize Rainbow Sentinel key.", "Rainbow Sentinel Error");
        }
    }


    //////////////////////////////////////////////////////////////////
    // main()
    //
    // Entry point for the application
    //////////////////////////////////////////////////////////////////
    [STAThread]
    internal static int main(string[] args)
    {
        // The form's message loop runs until the window closes; the return value is always 0.
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new LLForm());
        return(0);
	}

	// Adds a valrec to the monitor update array unless it is already there
	internal static void AddMonitorUpdateVal(val_rec pValRec)
	{
		// Null val_recs are ignored, so instructions with no value record add nothing.
		if (pValRec == null)
		{
			return;
		}

		// A linear scan keeps each val_rec in the array at most once, even when several
		// instructions on screen share it.
		for (int i = 0; i < LLData.pLLData.monitor_update_cnt; i++)
		{
			if (LLData.pLLData.monitor_update_array[i] == pValRec)
			{
				return;
			}
		}

		// monitor_update_cnt is both the entry count and the next free slot.
		LLData.pLLData.monitor_update_array[LLData.pLLData.monitor_update_cnt] = pValRec;
		LLData.pLLData.monitor_update_cnt++;
	}

	// Returns the part after the second '.' if the string holds exactly
	// three dots, otherwise the whole string
	internal static unsafe sbyte* GetAddressTail(sbyte* szStr)
	{
		// Walks the whole null-terminated string counting dots and remembers the position just
		// past the second one. Example: "a.b.c.d" has three dots, so the result points at "c.d";
		// "a.b.c" has two, so the whole string is returned. A null input returns null.
		sbyte* startchar = null;
		sbyte* p;
		int i = 0;
		sbyte* t;
		if (szStr == null)
		{
			t = szStr;
		}
		else
		{
			for (p = szStr; *p != 0; p++)
			{
				if (*p == '.')
				{
					i++;
					if (i == 2)
					{
						startchar = (p+1);
					}
				}
			}

			if (i == 3)
			{
				t = startchar;
			}
			else
			{
				t = szStr;
			}
		}
		return t;
	}

	// Collects the valrecs of the displayed instructions for monitoring
	internal static void CollectInstMonitorVals(rung_rec rung, clsInstruction inst)
	{
		// Recursion stops at a null link or at an instruction whose row is at or below the number
		// of display rows, so only visible instructions are collected.
		if ((inst == null) || (inst.getInst_row() >= getNumDisplayRows()))
		{
			return;
		}

		// The right chain is collected before this instruction's own value, then the down chain,
		// which is followed only for type 1 (INST_SERIES) instructions.
		CollectInstMonitorVals(rung, inst.getInst_right());
		// Branch instructions carry no value to monitor, so only non-branch instructions add their
		// val_recs: the instruction's own and those of its operands.
		if (inst.isBranchInst() == false)
		{
			for (int i = 0; i < inst.getNumInstrAndParams(); i++)
			{
				AddMonitorUpdateVal(inst.getInstValRec(i));
			}
		}

		if (inst.getInst_type() == clsInstruction.INST_SERIES)
		{
			CollectInstMonitorVals(rung, inst.getInst_down());
		}
	}

	// Collects the valrecs of a rung for monitoring and returns its row count
	internal static int CollectRungMonitorVals(rung_rec rung)
	{
		if (rung.getRung_firstinst() != null)
		{
			CollectInstMonitorVals(rung, rung.getRung_firstinst());
		}
		// The rung's row count is returned so BuildMonitorUpdateList can advance its screen row
		// past this rung.
		return rung.getRung_rowcnt();
	}

	internal static void InitConsData()
	{
		// Empties all 10 pending-constant slots.
		for (int i = 0; i < 10; i++)
		{
			LLData.pLLData.theMonitorConsDatas[i] = null;
		}
	}

	internal static void PrepareToSendConsData(val_rec pValRec)
	{
		// Puts the val_rec in the first empty slot; when all 10 slots are full, the value is
		// dropped without any notice.
		for (int i = 0; i < 10; i++)
		{
			if (LLData.pLLData.theMonitorConsDatas[i] == null)
			{
				LLData.pLLData.theMonitorConsDatas[i] = pValRec;
				break;
			}
		}
	}

	// Sends the pending constant data while monitoring is paused
	internal static void SendPendingConsData()
	{
		// Slots are filled from index 0 with no gaps, so an empty first slot means nothing is
		// pending.
		if (LLData.pLLData.theMonitorConsDatas[0] == null)
		{
			return;
		}

		// Monitoring is switched off while the queued values are passed to avs and back on
		// afterwards, even if it was not on before the call.
		setIsMonitoring(false);
		for (int i = 0; i < 10; i++)
		{
			if (LLData.pLLData.theMonitorConsDatas[i] != null)
			{
				avs(LLData.pLLData.theMonitorConsDatas[i]);
				LLData.pLLData.theMonitorConsDatas[i] = null;
			}
			else
			{
				// The first empty slot ends the queue, since slots are filled in order.
				break;
			}
		}
		setIsMonitoring(true);
	}

	// Rebuilds the list of valrecs to update while monitoring
	internal static void BuildMonitorUpdateList(int screen_row)
	{
		rung_rec p;
		// Pending constants are sent before the list is rebuilt.
		SendPendingConsData();
		// Resetting the count empties the list; old entries stay in the array but are overwritten.
		LLData.pLLData.monitor_update_cnt = 0;
		p = LLData.pLLData.theScreen.getTop_rung();
		// Rungs are added while their starting row is within display rows plus 6. Example: with 20
		// display rows, screen_row starting at 0 and rungs of 3 rows each, rungs start at rows 0,
		// 3, up to 24, and the walk stops when screen_row reaches 27.
		while ((p != null) && (screen_row <= (getNumDisplayRows()+6)))
		{
			screen_row = (screen_row+CollectRungMonitorVals(p));
			p = p.getNext_rung();
		}
	}

	internal static unsafe bool get_timer_bool_out(val_rec pValRec, sbyte ch)
	{
		// Reads one status bit from the timer record at the val_rec's array index; ch picks which
		// field is tested, and the low bit of that field gives the result.
		timer_rec* tmr = null;
		if (pValRec != null)
		{
			int arraytype = pValRec.get_array_type();
			int arrayindex = pValRec.get_array_index();
			if (arraytype == (int)Program.Ladder.ArrayData.Ll_t_array) { tmr = (LLData.pLLData.ll_t_Vals + arrayindex); }

			// Any ch other than 68, 82 or 79 gives false.
			if (ch == 68) { if ((tmr->status & 1) != 0) { return true; } }
			else if (ch == 82) { if ((tmr->int_state & 1) != 0) { return true; } }
			else if (ch == 79) { if ((tmr->progress & 1) != 0) { return true; } }
			else { return false; }
		}
		return false;
	}

	internal static unsafe bool get_counter_bool_out(val_rec pValRec, sbyte ch)
	{
		// Same as get_timer_bool_out, but reads a counter record from ll_c_Vals, taken only when
		// the array type is 12 (Ll_c_array).
		counter_rec* tmr = null;
		if (pValRec != null)
		{
			int arraytype = pValRec.get_array_type();
			int arrayindex = pValRec.get_array_index();
			if (arraytype == (int)Program.Ladder.ArrayData.Ll_c_array) { tmr = (LLData.pLLData.ll_c_Vals + arrayindex); }

			if (ch == 68) { if ((tmr->status & 1) != 0) { return true; } }
			else if (ch == 82) { if ((tmr->int_state & 1) != 0) { return true; } }
			else if (ch == 79) { if ((tmr->progress & 1) != 0) { return true; } }
			else { return false; }
		}
		return false;
	}

	/// <summary>
	/// Copies the integer at arrayindex from the array chosen by arraytype into *i_val; for an
	/// unknown type it returns false and leaves *i_val unchanged. The index is not range checked
	/// here.
	/// </summary>
	internal static unsafe bool GetIntValue(int arraytype, int arrayindex, int* i_val)
	{
		if (arraytype == (int)Program.Ladder.ArrayData.Mr_i_array) { i_val[0] = LLData.pLLData.mr_i_Vals[arrayindex]; return(true); }
		else if (arraytype == (int)Program.Ladder.ArrayData.Mw_i_array) { i_val[0] = LLData.pLLData.mw_i_Vals[arrayindex]; return(true); }
		else if (arraytype == (int)Program.Ladder.ArrayData.Ll_i_array) { i_val[0] = LLData.pLLData.ll_i_Vals[arrayindex]; return(true); }
		else if (arraytype == (int)Program.Ladder.ArrayData.Cons_i_array) { i_val[0] = LLData.pLLData.cons_i_Vals[arrayindex]; return(true); }
		else { return(false); }
	}

	/// <summary>
	/// Same scheme as GetIntValue for float arrays, with its own set of type codes.
	/// </summary>
	internal static unsafe bool GetRealValue(int arraytype, int arrayindex, float* r_val)
	{
		if (arraytype == (int)Program.Ladder.ArrayData.Mr_r_array) { r_val[0] = LLData.pLLData.mr_r_Vals[arrayindex]; return(true); }
		else if (arraytype == (int)Program.Ladder.ArrayData.Mw_r_array) { r_val[0] = LLData.pLLData.mw_r_Vals[arrayindex]; return(true); }
		else if (arraytype == (int)Program.Ladder.ArrayData.Ll_r_array) { r_val[0] = LLData.pLLData.ll_r_Vals[arrayindex]; return(true); }
		else if (arraytype == (int)Program.Ladder.ArrayData.Cons_r_array) { r_val[0] = LLData.pLLData.cons_r_Vals[arrayindex]; return (true); }
		else { return (false); }
	}

	/// <summary>
	/// Reports a boolean value and whether it is locked; locked is cleared first, so only type 10
	/// (Ll_b_array) can set it. For an unknown type, false is returned and IsTrue is left unwritten.
	/// </summary>
	internal static unsafe bool GetBoolValue(int arraytype, int arrayindex, bool* IsTrue, bool* locked)
	{
		int b_val=0;
		locked[0] = false;
		switch(arraytype)
		{
		case (int)Program.Ladder.ArrayData.Mr_b_array:
			b_val = LLData.pLLData.mr_b_Vals[arrayindex];
			break;
		case (int)Program.Ladder.ArrayData.Mw_b_array:
			b_val = LLData.pLLData.mw_b_Vals[arrayindex];
			break;
		case (int)Program.Ladder.ArrayData.Ll_b_array:
			b_val = LLData.pLLData.ll_b_Vals[arrayindex];
			// Any bit of the LOCK_BITS mask (983040) marks an ll_b_Vals entry as locked.
			if ((b_val & LOCK_BITS) != 0) { locked[0] = true; } else { locked[0] = false; }
			break;
		case (int)Program.Ladder.ArrayData.Cons_b_array:
			b_val = LLData.pLLData.cons_b_Vals[arrayindex];
			break;
		default:
			return false;
		}

		// The value counts as true when any of its low four bits (mask VALUE_BITS, 15) is set.
		if ((b_val & VALUE_BITS) != 0) { IsTrue[0] = true; } else { IsTrue[0] = false; }
		return true;
	}

	/// <summary>
	/// Selects bit mdtype (0 to 31) of ival. The result is the masked value, not 0 or 1. Example:
	/// mdtype 3 with ival 12 writes 8, so callers must test for nonzero. Bit 31 uses int.MinValue,
	/// so a set bit gives a negative value. Any other mdtype writes 0 and returns false.
	/// </summary>
	internal static unsafe bool GetIntBit(int mdtype, int ival, int* b_val)
	{
		switch(mdtype)
		{
		case 0:
			b_val[0] = (ival & 1); return true;
		case 1:
			b_val[0] = (ival & 2); return true;
		case 2:
			b_val[0] = (ival & 4); return true;
		case 3:
			b_val[0] = (ival & 8); return true;
		case 4:
			b_val[0] = (ival & 16); return true;
		case 5:
			b_val[0] = (ival & 32); return true;
		case 6:
			b_val[0] = (ival & 64); return true;
		case 7:
			b_val[0] = (ival & 128); return true;
		case 8:
			b_val[0] = (ival & 256); return true;
		case 9:
			b_val[0] = (ival & 512); return true;
		case 10:
			b_val[0] = (ival & 1024); return true;
		case 11:
			b_val[0] = (ival & 2048); return true;
		case 12:
			b_val[0] = (ival & 4096); return true;
		case 13:
			b_val[0] = (ival & 8192); return true;
		case 14:
			b_val[0] = (ival & 16384); return true;
		case 15:
			b_val[0] = (ival & 32768); return true;
		case 16:
			b_val[0] = (ival & 65536); return true;
		case 17:
			b_val[0] = (ival & 131072); return true;
		case 18:
			b_val[0] = (ival & 262144); return true;
		case 19:
			b_val[0] = (ival & 524288); return true;
		case 20:
			b_val[0] = (ival & 1048576); return true;
		case 21:
			b_val[0] = (ival & 2097152); return true;
		case 22:
			b_val[0] = (ival & 4194304); return true;
		case 23:
			b_val[0] = (ival & 8388608); return true;
		case 24:
			b_val[0] = (ival & 16777216); return true;
		case 25:
			b_val[0] = (ival & 33554432); return true;
		case 26:
			b_val[0] = (ival & 67108864); return true;
		case 27:
			b_val[0] = (ival & 134217728); return true;
		case 28:
			b_val[0] = (ival & 268435456); return true;
		case 29:
			b_val[0] = (ival & 536870912); return true;
		case 30:
			b_val[0] = (ival & 1073741824); return true;
		case 31:
			b_val[0] = (ival & int.MinValue); return true;
		default:
			b_val[0] = 0; return false;
		}
	}

	internal static void MarkInstValRecUsed(clsInstruction inst)
	{
		// Only val_recs of array type 10 (Ll_b_array) are marked as used.
		if ((inst.hasInstValRec(0) == true) && (inst.getInstValRec(0).get_array_type() == (byte)Program.Ladder.ArrayData.Ll_b_array))
		{
			inst.getInstValRec(0).set_used(true);
		}
	}

	internal static unsafe void MarkAllUsedValRecs()
    {
        // init_set_used runs before the traversal, then TraverseAllInsts calls MarkInstValRecUsed
        // on each instruction.
        init_set_used();
        TraverseAllInsts(&MarkInstValRecUsed);
    }


/////////////////
/// LAC_BASE.C Routines
    
	// Initializes the name lookup table
	internal static void initNameLookupTable()
	{
		// The functions below pass straight through to NameLookupTable, with string and
		// null-terminated sbyte* overloads that return its result unchanged.
		LLData.pLLData.NameLookupTable.initNameLookupTable();
	}

	//////////////////////////////////////////////////////////////////
	//
	// Retrieves a ValRec by name.
	// Returns NULL if not found
	//
	//////////////////////////////////////////////////////////////////
	internal static val_rec findValRecByName(String s)
	{
		return (LLData.pLLData.NameLookupTable.findValRecByName(s));
    }

	//////////////////////////////////////////////////////////////////
	//
	// Retrieves a ValRec by name.
	// Returns NULL if not found
	//
	//////////////////////////////////////////////////////////////////
	internal static unsafe val_rec findValRecByName(sbyte* s)
    {
	    return (LLData.pLLData.NameLookupTable.findValRecByName(s));
    }

	//////////////////////////////////////////////////////////////////
	//
	// Retrieves a ValRec by list number.
	// Returns NULL if not found
	//
	//////////////////////////////////////////////////////////////////
	internal static val_rec findNthValRec(int n)
    {
	    return (LLData.pLLData.NameLookupTable.findNthValRec(n));	
    }

	//////////////////////////////////////////////////////////////////
	//
	// Retrieves the next ValRec by name
	// Returns NULL if list is empty
	//
	//////////////////////////////////////////////////////////////////
	internal static val_rec findNextValRec()
    {
	    return (LLData.pLLData.NameLookupTable.findNextValRec());	
    }

	//////////////////////////////////////////////////////////////////
	//
	// Retrieves a ValRec by type and list number. Returns NULL if not found.
	//
	//////////////////////////////////////////////////////////////////
	internal static val_rec findNthValRecByType(sbyte type, int n)
    {
	return (LLData.pLLData.NameLookupTable.findNthValRecByType(type,n));	
    }

	//////////////////////////////////////////////////////////////////
	//
	// Retrieves the next ValRec by type. Returns NULL if list is empty
	//
	//////////////////////////////////////////////////////////////////
	internal static val_rec findNextValRecByType(sbyte type)
    {
	    return (LLData.pLLData.NameLookupTable.findNextValRecByType(type));	
    }

	//////////////////////////////////////////////////////////////////
	//
	// Adds the association of a name with a valrec.
	// Returns TRUE if succeeds.
	//
	//////////////////////////////////////////////////////////////////
	internal static bool addValRecLookupName(val_rec vrec, String s)
	{
        return (LLData.pLLData.NameLookupTable.addValRecLookupName(vrec,s));
	}

	//////////////////////////////////////////////////////////////////
	//
	// Adds the association of a name with a valrec.
	// Returns TRUE if succeeds.
	//
	//////////////////////////////////////////////////////////////////
	internal static unsafe bool addValRecLookupName(val_rec vrec, sbyte* s)
	{
	    return (LLData.pLLData.NameLookupTable.addValRecLookupName(vrec,s));
    }

	//////////////////////////////////////////////////////////////////
	//
	// Remove the association of a name with a valrec.
	// Returns TRUE if succeeds.
	//
	//////////////////////////////////////////////////////////////////
	internal static bool removeValRecLookupName(String s)
    {
        return (LLData.pLLData.NameLookupTable.removeValRecLookupName(s));	
    }

	//////////////////////////////////////////////////////////////////
	//
	// Remove the association of a name with a valrec
	// Returns TRUE if successful.
	//
	//////////////////////////////////////////////////////////////////
	internal static unsafe bool removeValRecLookupName(sbyte* s)
    {
        return (LLData.pLLData.NameLookupTable.removeValRecLookupName(s));	
    }
 
    internal static IList getLookupNameList()
    {
        return (LLData.pLLData.NameLookupTable.getLookupNameList());
    }

    ///////
    /// LL_ETHER.C

//////////////////////////////////////////////////////////////////
// EtherSend()
//
// Sends the specified amount of data from the Ethernet buffer
//////////////////////////////////////////////////////////////////
internal static unsafe int EtherSend(uint nSocket, sbyte* szPacket, int iStrLen)
{
	// Sends iStrLen bytes from szPacket with flags 0 and returns whatever send returns.
	return send(nSocket, szPacket, iStrLen, 0);
}

//////////////
/// MODULE1.C Routines

	//////////////////////////////////////////////////////////////////
	// bInitSentinel()
	//
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool bInitSentinel()
	{
		// Always returns true.
		return true;
    }

	//////////////////////////////////////////////////////////////////
	// SentinelPermission()
	//
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool SentinelPermission(ushort wFuncCode)
	{
		// Returns true for every function code, so every permission check built on it passes.
		return true;
	}

	//////////////////////////////////////////////////////////////////
	// MonitorModePermission()
	//
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool MonitorModePermission()
	{
		// If no license required for edit mode, go ahead and proceed
		return (true);
    }

	//////////////////////////////////////////////////////////////////
	// EditModePermission()
	//
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool EditModePermission()
	{
		// Edit mode asks for function code 1.
		if (SentinelPermission(1))
		{
			// If Sentinel key with edit permission, then go ahead and proceed
			return (true);
		} else
		{
			// If no Sentinel key with edit permission, do not proceed.
			return (false);
		}
	}

	//////////////////////////////////////////////////////////////////
	// TuneConstantPermission()
	//
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool TuneConstantPermission()
	{
		// Constant tuning asks for function code 8.
		if (SentinelPermission(8))
		{
			// If Sentinel key with edit permission, then go ahead and proceed
			return (true);
		} else
		{
			// If no Sentinel key with edit permission, do not proceed.
			return (false);
		}
	}

	//////////////////////////////////////////////////////////////////
	// LoadProgramPermission()
	//
	// Returns true or false. LE version must return false.
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool LoadProgramPermission()
	{
		// Load, swap and run/stop all ask for the same function code 4.
		if (SentinelPermission(4))
		{
			// If Sentinel key with edit permission, then go ahead and proceed
			return (true);
		} else
		{
			// If no Sentinel key with edit permission, do not proceed.
			return (false);
		}
	}

	//////////////////////////////////////////////////////////////////
	// SwapProgramPermission()
	//
	// Returns true or false. LE version must return false.
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool SwapProgramPermission()
	{
		if (SentinelPermission(4))
		{
			// If Sentinel key with edit permission, then go ahead and proceed
			return (true);
		} else
		{
			// If no Sentinel key with edit permission, do not proceed.
			return (false);
		}
	}

	//////////////////////////////////////////////////////////////////
	// RunStopProgramPermission()
	//
	// Returns true or false. LE version must return false.
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool RunStopProgramPermission()
	{
		if (SentinelPermission(4))
		{
			// If Sentinel key with edit permission, then go ahead and proceed
			return (true);
		} else
		{
			// If no Sentinel key with edit permission, do not proceed.
			return (false);
		}
	}

	//////////////////////////////////////////////////////////////////
	// LockValuePermission()
	//
	// Returns true or false. LE version must return false.
	// Currently stubbed since we don't link to the Sentinel code yet
	//////////////////////////////////////////////////////////////////
	internal static bool LockValuePermission()
	{
		// Locking values asks for function code 16.
		if (SentinelPermission(16))
		{
			// If Sentinel key with edit permission, then go ahead and proceed
			return (true);
		} else
		{
			// If no Sentinel key with edit permission, do not proceed.
			return (false);
		}
	}


	//////////////////////////////////////////////////////////////////
	// GetNewXref()
	//
	// Constructs an x_ref structure and returns a pointer to it
	//////////////////////////////////////////////////////////////////
	internal static unsafe x_ref GetNewXref(val_rec val)
	{
		x_ref new_xref;
		// The new node holds the given val_rec, no link, and a 21-byte rung string buffer
		// allocated through @new and started as an empty string; free_collected_xrefs later
		// deletes that buffer.
		new_xref = new x_ref();
		if (new_xref == null)
		{
			SystemError_Message("Out of memory in GetNewXref()");
			return null;
		}
		new_xref.val = val;
		new_xref.next = null;
		new_xref.strsz = 20 + 1;
		new_xref.szRungs = (sbyte*)@new((uint)new_xref.strsz);
		new_xref.szRungs[0] = 0;
		return(new_xref);
	}

	//////////////////////////////////////////////////////////////////
	// FreeAllXrefLists()
	//
	// Frees up all lists particular to cross referencing
	//////////////////////////////////////////////////////////////////
	internal static void FreeAllXrefLists()
	{
		awi();
    }


	//////////////////////////////////////////////////////////////////
	// compare_vals()
	//
	// Compares two valrecs.
	// Returns true if val1 comes after val2, otherwise false.
	//////////////////////////////////////////////////////////////////
	internal static bool compare_vals(val_rec val1, val_rec val2)
	{
		// Sort order: records with a display name come first, then records with a moe name, then
		// the rest by array name, with names compared by string.Compare within each group.
		// Example: val1 with a display name and val2 without gives false, since val1 sorts before
		// val2. Equal names also give false.
		if (val1.hasDisplayName())
		{
			if (!val2.hasDisplayName())
			{
				return (false);
			} else
			{
				return (string.Compare(val1.get_DisplayName() , val2.get_DisplayName()) > 0 ?  true : false);
			}
		} else if (val2.hasDisplayName())
		{
			return (true);
		} else if (val1.hasMoeName())
		{
			if (!val2.hasMoeName())
			{
				return (false);
			} else
			{
				return (string.Compare(val1.get_MoeName() , val2.get_MoeName()) > 0 ? true : false);
			}
		} else if (val2.hasMoeName())
		{
			return (true);
		} else
		{
			return (string.Compare(val1.get_ArrayName(), val2.get_ArrayName()) > 0 ? true : false);
		}
    }

	//////////////////////////////////////////////////////////////////
	// adjust_col_val()
	//
	// Recursive function.  Will adjust the column values by the
	// adj_amt variable.
	//////////////////////////////////////////////////////////////////
	internal static void adjust_col_val(clsInstruction inst, int adj_amt)
	{
		// Shifts this instruction and everything reachable through its right and down links by
		// adj_amt columns.
		if (inst == null) { return; }

		// The touched flag keeps an instruction reached through both a right and a down path from
		// being shifted twice; callers must clear it afterwards with mark_as_untouched.
		if (inst.getInst_touched() == false)
		{   // not being touched...go ahead and adjust the column	
			inst.setInst_col(inst.getInst_col()+adj_amt);
			inst.setInst_touched(true);
		}

		// adjust the right side of instructions
		adjust_col_val(inst.getInst_right(), adj_amt);

		// adjust the bottom side of instructions
		adjust_col_val(inst.getInst_down(), adj_amt);
	}

	//////////////////////////////////////////////////////////////////
	// compare_cols()
	//
	// Recursive function.  Given the first instruction of a rung and
	// a valid instruction, examine columns and adjust anything that
	// falls on a special boundary.
	//////////////////////////////////////////////////////////////////
	internal static void compare_cols(clsInstruction first_inst, clsInstruction inst)
	{
		if (inst == null) { return; }

		// The instruction spans columns old_col_val to new_col_val, and it is tested against three
		// boundaries at ana, (ana*2)+1 and (ana*3)+2.
		int old_col_val = inst.getInst_col();
		int new_col_val = old_col_val + inst.getInst_colwidth();

		// now check and see if this instruction falls on any special boundary
		int adj_amt = 0;
		// Example with ana 10: an instruction at column 9 with width 3 reaches column 12, which
		// satisfies 9 <= 12 and 12 >= 10, so adj_amt is 21 - 9 = 12 and it moves to column 21.
		if (old_col_val <= (ana + 2) &&
				new_col_val >= ana)
		{
			adj_amt = (ana + 11) - old_col_val;
		}

		// Each later boundary test overwrites adj_amt, so when more than one matches, the furthest
		// boundary wins.
		if (old_col_val <= ((ana*2) + 3) &&
				new_col_val >= ((ana*2) + 1))
		{
			adj_amt = ((ana*2) + 12) - old_col_val;
		}

		if (old_col_val <= ((ana*3) + 4) &&
				new_col_val >= ((ana*3) + 2))
		{
			adj_amt = ((ana*3) + 13) - old_col_val;
		}

		if (adj_amt > 0)
		{
			// Shifting moves this instruction and everything after or below it, then every touched
			// flag in the rung is cleared so the next shift can move them again.
			adjust_col_val(inst, adj_amt);
			mark_as_untouched(first_inst);
		}

		// Continue to call this function for the right of instructions
		compare_cols(first_inst, inst.getInst_right());

		// check out the objects below
		if (inst.getInst_type() == clsInstruction.INST_SERIES)
		{
			// Only type 1 (INST_SERIES) instructions have their down chain checked here.
			compare_cols(first_inst, inst.getInst_down());
		}
	}

	//////////////////////////////////////////////////////////////////
	// academical_rounding()
	//////////////////////////////////////////////////////////////////
	internal static int academical_rounding(int col)
	{
		// Rounds a column up to the next boundary. Example with ana 10: columns 0 to 9 give 10, 11
		// to 20 give 21, 22 to 31 give 32, and any other value, negatives included, gives
		// (ana*4)+3, which is 43.
		if (col >= 0 &&
			col < ana)
		{
			return (ana);
		}

		if (col > ana &&
			col < ((ana*2) + 1))
		{
			return ((ana*2)+1);
		}

		if (col > ((ana*2)+1) &&
			col < ((ana*3) + 2))
		{
			return ((ana*3) + 2);
		}

		return ((ana*4) + 3);
	}


	//////////////////////////////////////////////////////////////////
	// determine_greatest_col()
	//////////////////////////////////////////////////////////////////
	internal static unsafe void determine_greatest_col(clsInstruction inst, int* greatest_col)
	{
		if (inst == null) { return; }

		// Keeps the largest col+colwidth across the rung in *greatest_col; the caller must set a
		// starting value before the first call.
		int new_col = inst.getInst_col() + inst.getInst_colwidth();

		// compare the col values		
		if (new_col > greatest_col[0])
		{
			greatest_col[0]=new_col;
		}


		// Continue to call this function for the right of instructions
		determine_greatest_col(inst.getInst_right(), greatest_col);
		
		// check out the objects below
		if (inst.getInst_type() == clsInstruction.INST_SERIES)
		{
			determine_greatest_col(inst.getInst_down(), greatest_col);
		}

	}

	//////////////////////////////////////////////////////////////////
	// IsStringComment()
	//////////////////////////////////////////////////////////////////
	internal static unsafe bool IsStringComment(sbyte* szLine)
	{
		// True when the line holds only spaces and '#' characters; an empty line also counts as a
		// comment.
		int i = 0;

		for (;i < strlen(szLine);i++)
		{
			if ( ((szLine[i] != ' ') && (szLine[i] != '#')))
			{
				return false;
			}
		}
		return true;
	}


	//////////////////////////////////////////////////////////////////
	// update_all_rungs()
	//////////////////////////////////////////////////////////////////
	internal static void update_all_rungs()
	{
		rung_rec r = null;
		// Sets the display width to amp before rebuilding every rung's columns and rows starting
		// from row 0.
		setNumDisplayColumns(amp);

		for (r = LLData.pLLData.begin_Rung.getNext_rung();
			r != null && r != LLData.pLLData.end_Rung; r = r.getNext_rung())
		{
			setup_col_row_values(r, 0);
		}
    }

	//////////////////////////////////////////////////////////////////
	// calc_num_bad_comments()
	//////////////////////////////////////////////////////////////////
	internal static unsafe void calc_num_bad_comments(rung_rec* rung)
    {
        // must be a comment rung, not a totally blank one
		while((*rung).isCommentRung())
		{
			// Each comment rung in the run gets axg when anc is 1 or axe(true) when anc is at
			// least amz, then axb.
			if ( anc == 1)
			{
				axg(); // kill trailing
			} else if (anc >= amz)
			{
				axe(true); // fold
			}

			axb(*rung);

			// Moves the caller's rung pointer forward through the run of comment rungs.
			rung[0] = (*rung).getNext_rung();
        }

		// Leaves the caller's pointer on the rung just before the first non-comment rung, so a
		// loop that steps forward next lands on that rung.
		rung[0] = (*rung).getPrev_rung();
	}


	//////////////////////////////////////////////////////////////////
	// FindValRecIn_X_Ref_List()
    //
	// Given a list and a valrec, will return a pointer to the struct and pPrev will
	// point to the structure right before.  If not found, NULL is returned.
    //
	// This method should ALWAYS be called with a pPrev pointer since we will
	// never want to find the head of a list.
	//////////////////////////////////////////////////////////////////
	internal static unsafe x_ref FindValRecIn_X_Ref_List(x_ref pFirst, x_ref* pPrev, val_rec val)
    {
		// The list is kept sorted by compare_vals and starts with a head node that holds no value,
		// so the search starts at pFirst.next and *pPrev starts at the head.
		x_ref pTheStruct;

		pPrev[0] = pFirst;
		for (pTheStruct = pFirst.next;
			pTheStruct != null; pTheStruct = pTheStruct.next)
		{
			// The search stops early at the first entry that sorts after val, and *pPrev is then
			// the node after which val belongs. Example: in a list A, C, looking for B returns
			// null with *pPrev on A.
			if (val == pTheStruct.val)
			{   // found it
				return (pTheStruct);
			} else if (compare_vals(pTheStruct.val, val) == true) // greater than
			{
				return (null);
			}

			pPrev[0] = pTheStruct;
		}

		// if we are here, it wasn't found
		return (null);
    }

	//////////////////////////////////////////////////////////////////
	// free_collected_xrefs()
	//////////////////////////////////////////////////////////////////
	internal static unsafe void free_collected_xrefs(x_ref xref)
	{

		// Free rung string
		if (xref.szRungs != null)
		{
			// The rung string is deleted first, then the node is disposed only if it implements
			// IDisposable.
			delete(xref.szRungs);
		}
        
		// Free struct
        IDisposable disposable = xref as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
        }
        	
    }


	//////////////////////////////////////////////////////////////////
	// is_need_xref()
	//
	// Returns true if the val belongs in the x_ref struct list
	//////////////////////////////////////////////////////////////////
	internal static bool is_need_xref(val_rec pValRec)
	{
		if (pValRec != null)
		{
			// The two ranges together accept array types 1 through 12 (Mr_b_array through Ll_c_array);
			// any other type or a null val_rec gives false.
			if ((pValRec.get_array_type() >= (byte)Program.Ladder.ArrayData.Mr_b_array && pValRec.get_array_type() <= (byte)Program.Ladder.ArrayData.Mw_i_array) ||
				(pValRec.get_array_type() >= (byte)Program.Ladder.ArrayData.Ll_r_array && pValRec.get_array_type() <= (byte)Program.Ladder.ArrayData.Ll_c_array))
			{
				return (true);
			}
		}

		return (false);
    }
	
	//////////////////////////////////////////////////////////////////
	// GetNumEntries()
	//////////////////////////////////////////////////////////////////
	internal static unsafe int GetNumEntries(x_ref xref)
	{
		// Each entry takes 22 characters of the rung string. Example: a 44-character string gives
		// 2 entries.
		return ((int) (strlen(xref.szRungs) / (2 * 11)));
	}

	//////////////////////////////////////////////////////////////////
	// collect_xrefs()
	//////////////////////////////////////////////////////////////////
	internal static unsafe void collect_xrefs()
	{
		x_ref head = null;
		rung_rec r;
		x_ref node;

		// A head node with no value or buffer starts the sorted list that axm fills, one call per
		// rung that has instructions, with that rung's number.
		head = new x_ref();
		head.val = null;
		head.strsz = 0;
		head.szRungs = null;
		head.next = null;

		for(r = LLData.pLLData.begin_Rung.getNext_rung(); r != null; r = r.getNext_rung())
		{
			if (r.getRung_firstinst() != null)
			{
				axm(head, r.getRung_firstinst(), r.getRung_num());
			}
		}


		// Each real node is passed to axp, then the node before it is freed; on the first pass
		// this frees the head.
		for (node = head.next; node != null; node = node.next)
		{
			axp(node);
			free_collected_xrefs(head);
			head = node;
        }            
    }

    internal static unsafe int CopyToBuffer(d.ec* _Dest, sbyte* _Source)
    {
        // The destination is written as a fixed 628-byte buffer.
        return (strcpy_s((sbyte*)_Dest, 628, _Source));
    }

    internal static unsafe int AppendToBuffer(d.ag* _Dest, sbyte* _Source)
    {
        // The destination is appended as a fixed 256-byte buffer.
        return (strcat_s((sbyte*)_Dest, 256, _Source));
    }

	internal static int getMIN_FORM_COLUMNS()
    {
        return(60);
    }

	internal static int getMIN_FORM_LINES()
    {
        return(15);
    }

	internal static int getSCRIO_MAX_COLS()
    {
        // for some reason it is set to 256...don't know why..so I'll get a constant
        // for the rpc version
        return(256);
    }

	internal static int getSCRIO_MAX_ROWS()
    {
        return(128);
    }

//// Calling method on the LLForm object

    internal static void LLFormEnableEditMonitorModeConfiguration()
    {
        // The wrappers from here on call the single LLForm.pLLForm instance, so they can only be
        // used once the form has been created.
        LLForm.pLLForm.EnableEditMonitorModeConfiguration();
    }

    internal static void LLFormEnableUndeleteMenuCmd(bool bEnable)
    {
        LLForm.pLLForm.EnableUndeleteMenuCmd(bEnable);
    }


    internal static unsafe void LLFormUpdateStatusBar(sbyte* message)
    {
        // Converts the null-terminated sbyte string to a managed string before passing it to the
        // status bar.
        LLForm.pLLForm.UpdateStatusBar(new string(message));
    }

    internal static void SaveLL()
    {
        LLForm.pLLForm.SaveLL();
    }


    internal static void setVScrollPos(int vPos)
    {
        LLForm.pLLForm.setFormVScrollPos(vPos);
    }

    /// <summary>
    /// Calls setFormVScrollRange(0, iScrollRange).
    /// iScrollRange is the scroll range maximum. The scroll range minimum is 0.
    /// </summary>
    /// <param name="iScrollRange">The scroll range maximum.</param>
    internal static void setVScrollRange(int iScrollRange)
    {
        LLForm.pLLForm.setFormVScrollRange(0, iScrollRange);
    }

    internal static bool FormIsMinimized()
    {
        return (LLForm.pLLForm.FormIsMinimized());
    }

////    
//// Calling methods on the llScreenObj for LLForm 
    
    // Set desired text color for llprintline
	internal static void set_colors(int a)
    {
        // The color helpers pass straight to the form's screen color state used while drawing
        // lines.
        LLForm.pLLForm.set_colors(a);
    }

	// Remove color settings
	internal static void pop_colors()
    {
        LLForm.pLLForm.pop_colors();
    }

	// Colors for special context
	internal static void same_colors()
    {
        LLForm.pLLForm.same_colors();
    }

	internal static void normal_colors()
    {
        LLForm.pLLForm.normal_colors();
    }

	internal static void selected_colors()
    {
        LLForm.pLLForm.selected_colors();
    }

	internal static void curinst_colors()
    {
        LLForm.pLLForm.curinst_colors();
    }

	internal static void reverse_video()
    {
        LLForm.pLLForm.reverse_video();
    }


}
