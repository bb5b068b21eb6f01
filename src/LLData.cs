/*
 * Holds the editor's program model. Rungs form a doubly linked list through prev/next, and each
 * rung owns a grid of instructions reached from its first instruction by right and down links.
 * Cloning a rung copies its numeric fields and comment, then copies its instructions in three
 * passes over the same traversal: create a clone for every instruction, wire each clone's four
 * links to the neighbours' clones, then collect the start clone while clearing every temporary
 * clone pointer. screen_rec tracks the current position and the visible top-to-bottom range, and
 * undelete_rec keeps one removed rung for restoring. LLData is the single shared root holding the
 * rung list ends, the screen, the undelete record and the monitor memory areas, and it forwards
 * editing, display and monitoring to Module1.
 */
using System;

public partial class rung_rec
{
	/// <summary>
	/// A value of -1 marks a comment rung; isCommentRung tests for exactly that value.
	/// </summary>
	private int rung_num;
	private int rung_row;
	private int rung_rowcnt;
	private int rung_length;
    private Boolean rung_selected;
	/// <summary>
	/// Unmanaged comment text owned by this rung; setCommentString frees any earlier copy before
	/// storing a new duplicate.
	/// </summary>
	unsafe private sbyte* comm_str;
    private clsInstruction rung_firstinst;    
	private clsInstruction save_dis_inst;
	/// <summary>
	/// Links into the rung list; a rung built by createRungClone leaves both null until the caller
	/// links it in.
	/// </summary>
	private rung_rec prev_rung;
	private rung_rec next_rung;


    //
    // a null constructor that does some basic initialization;
    // the member data gets filled in by createRungClone
    public unsafe rung_rec()
    {
        rung_num = 0;
    	rung_row = 0;
    	rung_rowcnt = 0;
    	rung_length = 0;
    	rung_selected = false;
        comm_str = null;
        rung_firstinst = null;
        save_dis_inst = null;
        prev_rung =  null;
        next_rung = null;
    }


    //-----------------------------------------------------------------
    public void cloneAllInstInList(clsInstruction inst, Boolean createDeepConstants)
    {
        // A null instruction ends a row or a branch, so the recursion stops there.
        if (inst == null) return;

        // Post-order walk: the rest of the row to the right is handled first, and for a series
        // instruction the branch below it, before this instruction itself; down links are followed
        // only from series instructions.
        cloneAllInstInList(inst.getInst_right(), createDeepConstants);
        if (inst.getInst_type() == clsInstruction.INST_SERIES)
        {
            cloneAllInstInList(inst.getInst_down(),createDeepConstants);
        }
        // The clone is stored on the original instruction, which is how linkAllClonedInst and
        // getClonedInstList find it later through getInst_Clone.
        inst.createInstrClone(createDeepConstants);
    }
    /// <summary>
    /// Must run after cloneAllInstInList has given every visited instruction a clone, and before
    /// getClonedInstList clears those clones.
    /// </summary>
    public void linkAllClonedInst(clsInstruction inst)
    {
        if (inst == null) return;

        linkAllClonedInst(inst.getInst_right());
        if (inst.getInst_type() == clsInstruction.INST_SERIES)
        {
            linkAllClonedInst(inst.getInst_down());
        }
        // Each original link is mapped to the neighbour's clone, so the copy keeps the same shape
        // but never points back into the original rung; a null link stays null.
        inst.getInst_Clone().setInst_up( inst.getInst_up() != null ? inst.getInst_up().getInst_Clone() : null);
        inst.getInst_Clone().setInst_down( inst.getInst_down() != null ? inst.getInst_down().getInst_Clone() : null);
        inst.getInst_Clone().setInst_left( inst.getInst_left() != null ? inst.getInst_left().getInst_Clone() : null);
        inst.getInst_Clone().setInst_right( inst.getInst_right() != null ? inst.getInst_right().getInst_Clone() : null);
    }
    /// <summary>
    /// The recursive calls' return values are discarded; they only clear the clone pointer on every
    /// visited instruction, so only the top-level result, the clone of inst, is used.
    /// </summary>
    public clsInstruction getClonedInstList(clsInstruction inst)
    {
        clsInstruction rval = null;
        if (inst == null) return (rval);
        getClonedInstList(inst.getInst_right());
        if (inst.getInst_type() == clsInstruction.INST_SERIES)
        {
            getClonedInstList(inst.getInst_down());
        }
        rval = inst.getInst_Clone();
        // The clone is read before the pointer is cleared; clearing leaves the originals with no
        // clone attached, ready for a later clone.
        inst.setInst_Clone(null);

        return (rval);
    }
    /// <summary>
    /// Runs the three passes in order over the same traversal. For example, with row A-B where B is
    /// a series instruction with C below it, pass one creates C', B' and A'. Pass two sets
    /// A'.right=B', B'.left=A', B'.down=C' and C'.up=B'. Pass three returns A' and clears all three
    /// clone pointers. A null start returns null.
    /// </summary>
    public clsInstruction createInstListClone(clsInstruction startInst, Boolean createDeepConstants)
    {
        clsInstruction rval = null;
        if (startInst == null) return (rval); 
        
        cloneAllInstInList(startInst, createDeepConstants);
        linkAllClonedInst(startInst);
        rval = getClonedInstList(startInst);
        return (rval);
    }
    //
    //******************************************************************
    // here's a helper function that creates instr clones of all
    //       instructions in a rung, copies all passed in data members
    //       over and returns the rung
	public rung_rec createRungClone()
	{
		// Same as createRungClone(false).
		return createRungClone(false);
	}
   /// <summary>
   /// Selection, the saved display instruction and prev/next keep the constructor defaults, so the
   /// clone starts unselected and outside the rung list.
   /// </summary>
   public unsafe rung_rec createRungClone(Boolean createDeepConstants)	
	{
		rung_rec clonedRung = null;

		//init the rung_rec
		clonedRung = new rung_rec();

		//copy the data elements
        clonedRung.rung_num    = rung_num;
		clonedRung.rung_row    = rung_row;
		clonedRung.rung_rowcnt = rung_rowcnt;
		clonedRung.rung_length = rung_length;
		// The comment goes through setCommentString, so the clone owns its own duplicate rather
		// than sharing this rung's pointer.
		if (hasCommentString()) {
			clonedRung.setCommentString(getCommentString());
		}

		// A rung with no first instruction yields a clone whose instruction list is null.
		clonedRung.setRung_firstinst(createInstListClone(getRung_firstinst(),createDeepConstants));

		return (clonedRung);
	}
	
	//
	//*******************************************************************
	public unsafe Boolean hasCommentString() { return (comm_str!=null);	}	
	/// <summary>
	/// Frees any existing copy first, then keeps a fresh duplicate of s, so the caller still owns
	/// s.
	/// </summary>
	public unsafe void setCommentString(sbyte* s)
	{
		if (comm_str!=null) Module1.free((void *) comm_str);
		comm_str = Module1._strdup(s);
	}
	/// <summary>
	/// isCommentRungNum applies the same -1 test to a bare rung number.
	/// </summary>
	public Boolean isCommentRung() { return (rung_num == -1); }
	public Boolean isCommentRungNum(int n) { return (n == -1); }


        public int getRung_num() {return rung_num;}
	    public void setRung_num(int r) {rung_num = r;}
	    public int getRung_row() {return rung_row;}
	    public void setRung_row(int r) {rung_row = r;}
	    public int getRung_rowcnt() {return rung_rowcnt;}
	    public void setRung_rowcnt(int rc) {rung_rowcnt = rc;}
	    public int getRung_length() {return rung_length;}
	    public void setRung_length(int len) {rung_length = len;}
        public Boolean getRung_isSelected() { return (rung_selected); }
	    public void setRung_isSelected(Boolean b) {rung_selected = b;}
		public void setRung_unSelectAll() { }
		public clsInstruction getRung_firstinst() { return (rung_firstinst); }
	    public void setRung_firstinst(clsInstruction p) {rung_firstinst = p;}
	    public clsInstruction getRung_saveDisplayInst() {return save_dis_inst;}
	    public void setRung_saveDisplayInst(clsInstruction p) {save_dis_inst = p;}
	    public rung_rec getPrev_rung() {return prev_rung;}
	    public void setPrev_rung(rung_rec p) {prev_rung = p;}
	    public rung_rec getNext_rung() {return next_rung;}
	    public void setNext_rung(rung_rec p) {next_rung = p;}
}

public class screen_rec
{
	private Boolean redraw;        /* 1 if we need to re-draw the screen right away */
	private clsInstruction cur_inst;      /* current instruction */
	private rung_rec cur_rung;       /* current rung */
	/// <summary>
	/// Together with bottom_rung this bounds the visible range that showsRung walks.
	/// </summary>
	private rung_rec top_rung; /* top rung on the screen */
	private rung_rec bottom_rung; /* bottom rung on the screen */

	public screen_rec()
	{
		redraw = false;
		cur_inst = null;
		cur_rung = null;
		top_rung = null;
		bottom_rung = null;
	}
	//
	//***************************
	public Boolean showsRung(rung_rec rung)
	{
	 	// Walks forward from top_rung and stops at the list end, at rung, or at bottom_rung,
	 	// whichever comes first. If rung is bottom_rung itself, the rung test matches there and
	 	// the result is true. If rung lies below bottom_rung, the walk stops at bottom_rung and
	 	// the result is false.
	 	rung_rec tr;
		for(tr = top_rung;
	    	tr != null && tr != rung && tr != bottom_rung;
	    	tr = tr.getNext_rung()) { }
		// A null tr means top_rung was null or the list ended without meeting rung.
		return (tr != null && tr==rung);
	}

	//
	//***************************
	public Boolean getRedraw() { return (redraw);	}
	public void setRedraw(Boolean b) { redraw = b; }
	public clsInstruction getCur_inst() {return cur_inst;}
	public void setCur_inst(clsInstruction p) {cur_inst = p;}
	public rung_rec getCur_rung() {return cur_rung;}
	public void setCur_rung(rung_rec p) {cur_rung = p;}
	public rung_rec getTop_rung() {return top_rung;}
	public void setTop_rung(rung_rec p) {top_rung = p;}
	public rung_rec getBottom_rung() {return bottom_rung;}
	public void setBottom_rung(rung_rec p) {bottom_rung = p;}
}


public class undelete_rec
{
    private rung_rec undeleteRung;    /* rung out for undelete */
    private rung_rec restoreAtRung;   /* restore rung to this point */
    private Boolean restoreReplace;  /* to be replaced (TRUE) or after this rung (FALSE) */

	/// <summary>
	/// The undelete menu command is disabled at once, so it matches the empty record.
	/// </summary>
	public undelete_rec()
	{
    	undeleteRung = null;
    	restoreAtRung = null;
    	restoreReplace = false;
		Module1.LLFormEnableUndeleteMenuCmd(false);
	}
	//
	//*******************************
	public Boolean hasUndeleteRung() { return (undeleteRung!=null); }
	public rung_rec get_UndeleteRung() {return undeleteRung; }
	public void set_UndeleteRung(rung_rec rung,rung_rec restorerung, Boolean replace)
	{
	    // Only one rung is kept: a previously held rung is deallocated when replaced, including
	    // when clear_UndeleteRung passes null.
	    if (undeleteRung != null) Module1.deallocate_rung(undeleteRung);
	    undeleteRung = rung;
	    restoreAtRung = restorerung;
	    restoreReplace = replace;
		// The menu command is enabled exactly when a rung is held.
		Module1.LLFormEnableUndeleteMenuCmd(undeleteRung!=null);
	}
    /// <summary>
    /// Returns false when nothing is held, otherwise true after restoring.
    /// </summary>
    public Boolean restore_UndeleteRung() 
	{
	    rung_rec r;
	    if (undeleteRung == null) return (false);
	    // In append mode the rung goes back after restoreAtRung and the record empties, so a
	    // second restore returns false.
	    if (!restoreReplace) {
	        Module1.append_after_rung(restoreAtRung,undeleteRung.isCommentRung(),undeleteRung);
	        Module1.MakeRungShow(undeleteRung);
	        undeleteRung = null;
	        restoreAtRung = null;
	        restoreReplace = false;
	    } else {
	        // In replace mode, whatever replace_rung returns becomes the held rung, and
	        // restoreAtRung becomes the rung just put back. Another restore therefore calls
	        // replace_rung on the same pair the other way round.
	        r = Module1.replace_rung(restoreAtRung,undeleteRung);
	        Module1.MakeRungShow(undeleteRung);
	        restoreAtRung = undeleteRung;
	        undeleteRung = r;
	        restoreReplace = true;
	    }
		// After a replace, the menu stays enabled only if replace_rung returned a rung.
		Module1.LLFormEnableUndeleteMenuCmd(undeleteRung!=null);
		return (true);
	}

	/// <summary>
	/// Going through set_UndeleteRung deallocates any held rung and disables the menu command.
	/// </summary>
	public void clear_UndeleteRung() {
	    set_UndeleteRung(null,null,false);
	}

}


public partial class LLData
{
	
	// This is the one and only LLData object
	public static LLData pLLData;

	
	/****************************************** MOTION AXIS MEMORY AREAS */
	
	/* MOTION AXIS READ ADR'S */
	
	public int mr_b_Cnt;
	public int mr_r_Cnt;
	public int mr_i_Cnt;
	
		/* MOTION AXIS WRITE ADR'S */

    public int mw_b_Cnt;
    public int mw_r_Cnt;
    public int mw_i_Cnt;

	/*******************************************************************/

    public int ll_b_Cnt;
    /// <summary>
    /// The constructor sets every count in all four areas to zero.
    /// </summary>
    public int ll_r_Cnt;
    public int ll_i_Cnt;
    public int ll_t_Cnt;
    public int ll_c_Cnt;
 
	
    public int cons_b_Cnt;
    public int cons_r_Cnt;
    public int cons_i_Cnt;
    public int cons_t_Cnt;
    public int cons_c_Cnt;
	

	

	/* mr memory area */
    public unsafe int* mr_b_Vals;
	/// <summary>
	/// Each area pairs an unmanaged value buffer of ints, floats or records with a val_rec array
	/// per letter; the constructor leaves both null.
	/// </summary>
	public val_rec[] mr_b_ValRecs;

	////////////////////////////////////////////////////
    public unsafe float* mr_r_Vals;
    public val_rec[] mr_r_ValRecs;
	////////////////////////////////////////////////////
    public unsafe int* mr_i_Vals;
	public val_rec[] mr_i_ValRecs;
    public unsafe int* mr_t_Vals;
	public val_rec[] mr_t_ValRecs;


	/* mw memory area */
    public unsafe int* mw_b_Vals;
    public val_rec[] mw_b_ValRecs;
	////////////////////////////////////////////////////
    public unsafe float* mw_r_Vals;
    public val_rec[] mw_r_ValRecs;
	////////////////////////////////////////////////////
    public unsafe int* mw_i_Vals;
    public val_rec[] mw_i_ValRecs;


	/* ll memory area */
    public unsafe int* ll_b_Vals;
    public val_rec[] ll_b_ValRecs;
	////////////////////////////////////////////////////
    public unsafe float* ll_r_Vals;
    public val_rec[] ll_r_ValRecs;
	////////////////////////////////////////////////////
    public unsafe int* ll_i_Vals;
    public val_rec[] ll_i_ValRecs;
    /// <summary>
    /// In the ll area, t and c buffers hold timer_rec and counter_rec structures rather than plain
    /// numbers.
    /// </summary>
    public unsafe timer_rec* ll_t_Vals;
    public val_rec[] ll_t_ValRecs;
    public unsafe counter_rec* ll_c_Vals;
    public val_rec[] ll_c_ValRecs;


	/* cons memory area */
    public unsafe int* cons_b_Vals;
    public val_rec[] cons_b_ValRecs;
	////////////////////////////////////////////////////
    public unsafe float* cons_r_Vals;
    public val_rec[] cons_r_ValRecs;
	////////////////////////////////////////////////////
    public unsafe int* cons_i_Vals;
    public val_rec[] cons_i_ValRecs;
    /// <summary>
    /// In the cons area, t uses time_rec while c holds plain ints.
    /// </summary>
    public unsafe time_rec* cons_t_Vals;
    public val_rec[] cons_t_ValRecs;
    public unsafe int* cons_c_Vals;
    public val_rec[] cons_c_ValRecs;

	/// <summary>
	/// Ends of the rung list that rung_rec prev/next links chain together.
	/// </summary>
	public rung_rec begin_Rung;
	public rung_rec end_Rung;
	public clsInstruction last_added_Inst;	/* last added instruction */
	public screen_rec theScreen;
	public undelete_rec theUndeleteRec;

	public rung_rec theSelectStart;

	/// <summary>
	/// The numeric values match the integer codes returned by Module1.completeness_check, which
	/// completeness_check maps back to this enum.
	/// </summary>
	public enum CompletionCheckStatus { COMPLETENESS_CHECK_HAS_WARNINGS = 2, COMPLETENESS_CHECK_FAIL = 1, COMPLETENESS_CHECK_OK = 0 }

    public rung_rec theLastUpdateRung;
    /// <summary>
    /// Fixed at 400 slots by the constructor; monitor_update_cnt starts at zero alongside it.
    /// </summary>
    public val_rec[] monitor_update_array;
	public int monitor_update_cnt;
	public val_rec[] theMonitorConsDatas;
	/* these are needed in order to be able to add straight at the end of the list */
    public int[] theComp_dn_mov_cnt;
    public val_rec[] theComp_dn_mov_root;
    public val_rec[] theComp_dn_mov_last;

	public clsNameLookupTable NameLookupTable;


	public unsafe LLData()
	{
		// Assigned first, so pLLData already refers to this object while the screen and undelete
		// records are built below.
		pLLData = this;
		NameLookupTable = new clsNameLookupTable();
        new inst_Prompts();

        mr_i_Cnt = 0;
    	mr_r_Cnt = 0;
    	mr_b_Cnt = 0;
    	mw_i_Cnt = 0;
    	mw_r_Cnt = 0;
    	mw_b_Cnt = 0;
    	ll_c_Cnt = 0;
    	ll_t_Cnt = 0;
    	ll_i_Cnt = 0;
    	ll_r_Cnt = 0;
    	ll_b_Cnt = 0;
    	cons_c_Cnt = 0;
    	cons_t_Cnt = 0;
    	cons_i_Cnt = 0;
    	cons_r_Cnt = 0;
    	cons_b_Cnt = 0;
    	mr_b_Vals = null;
    	mr_r_Vals = null;
    	mr_i_Vals = null;
    	mr_t_Vals = null;
    	mr_b_ValRecs = null;
    	mr_r_ValRecs = null;
    	mr_i_ValRecs = null;
    	mr_t_ValRecs = null;
    	mw_b_Vals = null;
    	mw_r_Vals = null;
    	mw_i_Vals = null;
    	mw_b_ValRecs = null;
    	mw_r_ValRecs = null;
    	mw_i_ValRecs = null;
    	ll_b_Vals = null;
    	ll_r_Vals = null;
    	ll_i_Vals = null;
    	ll_t_Vals = null;
    	ll_c_Vals = null;
    	ll_b_ValRecs = null;
    	ll_r_ValRecs = null;
    	ll_i_ValRecs = null;
    	ll_t_ValRecs = null;
    	ll_c_ValRecs = null;
    	cons_b_Vals = null;
    	cons_r_Vals = null;
    	cons_i_Vals = null;
    	cons_t_Vals = null;
    	cons_c_Vals = null;
    	cons_b_ValRecs = null;
    	cons_r_ValRecs = null;
    	cons_i_ValRecs = null;
    	cons_t_ValRecs = null;
    	cons_c_ValRecs = null;
    	theScreen = new screen_rec();
        // The undelete_rec constructor calls Module1 to disable the undelete menu command.
        theUndeleteRec = new undelete_rec();


		theSelectStart = null;
		theLastUpdateRung = null;
        monitor_update_array = new val_rec[400];
    	monitor_update_cnt = 0;
        theMonitorConsDatas = new val_rec[10];


        theComp_dn_mov_cnt = new int[9];
        theComp_dn_mov_root = new val_rec[9];
        theComp_dn_mov_last = new val_rec[9];
		
	}

	//
	//****************************************************************
	public Boolean SelectInstAtColRow(uint col, uint row, Boolean bDblClk)
	{
		// This and the wrappers below forward their arguments unchanged to Module1 and keep no
		// state of their own.
		return Module1.SelectInstAtColRow(col, row, bDblClk);
	}
	unsafe public Boolean SelectInstNearColRow(uint col, uint row, Boolean* foundExactLocation)
    {
        return Module1.SelectInstNearColRow(col, row, foundExactLocation);
    }
    public Boolean SelectRungAtRow(uint row)
	{
		return Module1.SelectRungAtRow(row);
	}

	//
	//****************************************************************
	public CompletionCheckStatus completeness_check()
	{
		// This initial value is always overwritten by the mapping below.
		CompletionCheckStatus rval = CompletionCheckStatus.COMPLETENESS_CHECK_HAS_WARNINGS;
		int res = Module1.completeness_check();
		// Code 0 maps to OK and 2 to warnings; 1 and any other code, for example -5, map to FAIL.
		if (res==(int)CompletionCheckStatus.COMPLETENESS_CHECK_OK) rval = CompletionCheckStatus.COMPLETENESS_CHECK_OK;
		else if (res==(int)CompletionCheckStatus.COMPLETENESS_CHECK_HAS_WARNINGS) rval = CompletionCheckStatus.COMPLETENESS_CHECK_HAS_WARNINGS;
		else rval = CompletionCheckStatus.COMPLETENESS_CHECK_FAIL;
		return (rval);
	}

    //
    //*****************************************************************/
    public Boolean EditCurInst()
    {
        return (Module1.EditCurInst());
    }


    //
    //*****************************************************************
    public void align_top_rung()
    {
       Module1.align_top_rung();
    }

    //
    //*****************************************************************
    public void display_screen(Boolean bClearRung) { Module1.display_screen(bClearRung); }

    // ***************************************************
    public int display_rung(rung_rec rung, int screen_row, Boolean bClearRung)
    {
        return (Module1.display_rung(rung, screen_row, bClearRung));
    }


    public void RedrawScreen() { Module1.RedrawScreen(); }
    public void SetAppChanged() { Module1.SetAppChanged(); }
    public void UpdateScrollRange() { Module1.UpdateScrollRange(); }
    public void ScrollGotoNthRung(int iNum) { Module1.ScrollGotoNthRung(iNum); }
    public int CountRungs() { return Module1.CountRungs(); }



    //
    /****************************************************************/
    public Boolean append_inst(int type, Boolean interactive)
    {
        return (Module1.append_inst(type, interactive)); 
    }


    //
	/**************************************************************/
    public Boolean insert_inst(int type, Boolean interactive)
	{
        return (Module1.insert_inst(type, interactive));
	}
	
    //
    //*****************************************
    public rung_rec append_after_rung(rung_rec rung, Boolean comment, rung_rec existing_rung)
    {
        return (Module1.append_after_rung(rung, comment, existing_rung));
    }


    //
    //*****************************************
    public rung_rec append_rung(Boolean comment)
    {
        return (Module1.append_rung(comment));
    }

    //
    //*******************************************************
    public rung_rec insert_rung(Boolean comment) { return (Module1.insert_rung(comment)); }
    //
    //******************************************************
    public void delete_cur_inst()
    {
        Module1.delete_cur_inst();
    }

	/// <summary>
	/// Also reached from undelete_rec when a held rung is replaced or cleared.
	/// </summary>
	public void deallocate_rung(rung_rec rung) { Module1.deallocate_rung(rung); }

	//
    //******************************************************
    public rung_rec delete_rung(rung_rec rung, Boolean bInteractive)
    {
        // Returns whatever Module1.delete_rung returns.
        return Module1.delete_rung(rung, bInteractive);
    }

	public void delete_all_rungs(Boolean bInteractive)
	{
		Module1.delete_all_rungs(bInteractive);
	}

	//
	//*******************************************************
	public void branch_dn(int type) { Module1.branch_dn(type); }

    public int getCurRungNumber()
    {
        return (Module1.getCurRungNumber());
    }  

	//
	//***********************************************
    public Boolean colLeftOfFirstInst(int col) { return (Module1.colLeftOfFirstInst(col)); }
	//
	//***********************************************
    public void save_screen_cur_inst()
    {
        Module1.save_screen_cur_inst();
    }

    //
    //********************************************
    public void process_branch_case(Boolean curInstSelectedExactly, Boolean insertToTheLeft)
    {
        Module1.process_branch_case(curInstSelectedExactly, insertToTheLeft);
    }

    //
    //********************************************
    public Boolean edit_comment(rung_rec pRung)
    {
        return (Module1.edit_comment(pRung));
    }

	public void EnterMonitorMode()
	{
		// Paired with ExitMonitorMode.
		Module1.EnterMonitorMode();
	}
	//
    public void ExitMonitorMode(Boolean bRedraw)
	{
		Module1.ExitMonitorMode(bRedraw);
	}

	//*********************************//
	public void LLCleanupAndReset()
	{
		Module1.LLCleanupAndReset();
	}
	//
	public void LLInitBeginningApp()
	{
		Module1.LLInitBeginningApp();
	}
	//
	public void LLInitScreenAndDisplay()
	{
		Module1.LLInitScreenAndDisplay();
	}


//*******************************//
    unsafe public Boolean monitor_ll_val(sbyte type, Boolean bNewPage, int numlines, int first_i, int* last_i, int* iTotal) 
    {
        // last_i and iTotal are raw pointers passed straight through, so the caller supplies their
        // storage for the duration of the call.
        return (Module1.monitor_ll_val(type, bNewPage, numlines, first_i, last_i, iTotal));
    }

//*******************************//
    unsafe public Boolean monitor_ll_t_or_c(sbyte type, Boolean bNewPage, int numlines, int first_i, int* last_i, int* iTotal) 
    {
        // Same argument contract as monitor_ll_val, for the t and c areas.
        return (Module1.monitor_ll_t_or_c(type, bNewPage, numlines, first_i, last_i, iTotal));
    }

	//----------------------------------------------------------------
    unsafe public Boolean monitor_moe_read_val(sbyte type, Boolean bNewPage, int numlines, int first_i, int* last_i, int* iTotal) 
    {
        return (Module1.monitor_moe_read_val(type, bNewPage, numlines, first_i, last_i, iTotal));
    }


    //----------------------------------------------------------------
    unsafe public Boolean monitor_moe_write_val(sbyte type, Boolean bNewPage, int numlines, int first_i, int* last_i, int* iTotal)
    {
        // Same argument contract as monitor_moe_read_val, for the motion-axis write area.
        return (Module1.monitor_moe_write_val(type, bNewPage, numlines, first_i, last_i, iTotal));
    }

    unsafe public void print_ladder(sbyte* filename)
    {
		// filename is an unmanaged byte string passed through as is.
		Module1.print_ladder(filename);
	}


	//
	//*******************************************
	public void do_bool_lock_menu(sbyte ch)
	{
		// The character ch is forwarded unchanged to Module1.
		Module1.do_bool_lock_menu(ch);
	}
}
