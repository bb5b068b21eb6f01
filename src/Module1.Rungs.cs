/*
 * Keeps a ladder program as a doubly linked list of rungs between the sentinel rungs begin_Rung
 * and end_Rung, where each rung owns a grid of instructions linked left, right, up and down. Rung
 * routines link, unlink, replace and free rungs, then call renumber_rungs so the non-comment rungs
 * stay numbered in a row, and update the screen's current and top rung. Instruction deletion picks
 * a routine by instruction type; each one detaches the instruction's neighbours, re-joins or
 * prunes the grid, frees the instruction and returns the instruction the cursor should land on.
 * Output checking clears every touched flag, marks the outputs a walk reaches, and deletes outputs
 * left untouched, reporting through a Boolean pointer. The remaining routines move the cursor
 * between rungs and keep the rungs between theSelectStart and the current rung marked as selected.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using LL2;

unsafe partial class Module1
{

  

    /// <summary>
    /// True for the type values 2 and 3 and false for every other value, including zero and
    /// negatives; the result is marshalled as a one-byte Boolean.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean isType2or3(int type)
    {

        switch (type)
        {
            case (int)Program.Ladder.ArrayData.Mr_r_array:
            case (int)Program.Ladder.ArrayData.Mr_i_array:
                {
                    return (true);
                }
            default:
                {
                    return (false);
                }
        }//switch (type)

    }//isType2or3()



    /// <summary>
    /// True only for the type values 1 and 3; e.g. 2 gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean isType1or3(int type)
    {

        switch (type)
        {
            case (int)Program.Ladder.ArrayData.Mr_b_array:
            case (int)Program.Ladder.ArrayData.Mr_i_array:
                {
                    return (true);
                }
            default:
                {
                    return (false);
                }
        }//switch (type)

    }//isType1or3()



    /// <summary>
    /// True for any type from 1 to 4 whatever the case order; e.g. 5 or 0 gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean isType1to4(int type)
    {

        switch (type)
        {
            case 1:
            case 3:
            case 2:
            case 4:
                {
                    return (true);
                }
            default:
                {
                    return (false);
                }
        }//switch (type)

    }//isType1to4()



    /// <summary>
    /// Ignores its argument and returns false for every value, so no type matches.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean isNoType(int type)
    {
        return (false);
    }//isNoType()



    // If the user is in the process of editing ONLY the display name then the
    // instruction parameters need to be updated as soon as possible.
    internal static void gblValidateDisplayNameField(DlgInstrValues dlg, clsInstruction inst)
    {
        // When TuneConstantOnly reports true, the display name is left as it is and the dialog is
        // not read.
        if (TuneConstantOnly())
        {
            return;
        }

        // Only value record 0 gets the name; an instruction without that record is skipped with no
        // change, and the final true argument is passed on to UpdateDisplayNm.
        if (inst.hasInstValRec(0))
        {
            UpdateDisplayNm( inst.getInstValRec(0), 
                             dlg.GetDisplayName(), dlg.getUseDisplayNameCheckBox(),
                             true); 
        }

    }//gblValidateDisplayNameField()



    /// <summary>
    /// Reports the ahg flag, which StartSelect sets to true and StopSelect sets to false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean IsSelecting()
    {

        return (ahg);
    }//IsSelecting()



    /// <summary>
    /// Both flags are set together, so a check against the last monitor revision and a check
    /// against the last save each see the edit.
    /// </summary>
    internal static void SetAppChanged()
    {
        setAppChangedSinceMonRev(AL2Const1.TRUE);
        setAppChangedSinceSave(AL2Const1.TRUE);
    }

    /// <summary>
    /// Repaints only when ahe is true and the form is not minimized; otherwise nothing at all
    /// changes.
    /// </summary>
    internal static void RedrawScreen()
    {
        if (!(ahe && !FormIsMinimized()))
        {
            return;
        }

        // The redraw flag is on only for the repaint and the cursor placement, then it is turned
        // off again so later drawing calls are not forced to repaint.
        LLData.pLLData.theScreen.setRedraw(AL2Const1.TRUE);
        display_screen(AL2Const1.TRUE);
        // Puts the cursor back on the screen's current instruction and rung once the repaint has
        // cleared it.
        MakeCurInst(LLData.pLLData.theScreen.getCur_inst(), LLData.pLLData.theScreen.getCur_rung());
        LLData.pLLData.theScreen.setRedraw(AL2Const1.FALSE);

    }//RedrawScreen()



    // renumber the rest of the rungs.
    internal static void renumber_rungs(rung_rec rung)
    {
        // A null rung returns at once, so callers may pass a rung's predecessor without checking
        // it.
        int num;

        if (rung == null)
            return;


        // Backs up over comment rungs to a numbered rung whose own number seeds the count; this
        // loop relies on a non-comment rung existing before any comment rung, which begin_Rung
        // provides.
        while (rung.isCommentRung() == true)
            rung = rung.getPrev_rung();


        // Worked case: rungs numbered 4, a comment rung, then 7 come out as 4, the comment rung,
        // then 5, because the start rung keeps 4 and only non-comment rungs take and raise the
        // counter.
        num = rung.getRung_num();


        // The walk stops before end_Rung, so the sentinel is never renumbered; comment rungs keep
        // the -1 they got when they were linked.
        while (rung != null && rung != LLData.pLLData.end_Rung)
        {
            if (rung.isCommentRung() != true)
            {
                rung.setRung_num(num);
                num++;
            }

            rung = rung.getNext_rung();
        }//while

    }//renumber_rungs()



    /// <summary>
    /// Links a rung right after prev_rung, reusing existing_rung when one is given so a rung that
    /// was taken out can be put back with its instructions, and returns the linked rung.
    /// </summary>
    internal static rung_rec link_new_rung( rung_rec prev_rung, 
                                  [MarshalAs(UnmanagedType.U1)] Boolean bCommentRung, 
                                  rung_rec existing_rung)
    {
        rung_rec new_rung = null;     // Rung to be added.
        rung_rec next_rung = null;
 

        // A given existing_rung keeps its own contents; only its links, row count and number are
        // overwritten below.
        new_rung = existing_rung;
        if (new_rung == null)
        {
            new_rung = new rung_rec();
            if (new_rung == null)
            {
                SystemError_Message("Alloc_Rung_rec failed: Out of Memory");
                exit(253);
            }//if()
        }//if()


        // Allocate and set rung header.
        next_rung = (prev_rung == null ? null : prev_rung.getNext_rung());


        // The new rung is wired both ways before the neighbours point at it, so the list is whole
        // again after the next two lines.
        new_rung.setPrev_rung( prev_rung);
        new_rung.setNext_rung( next_rung);

        // With a null prev_rung, as when begin_Rung is made, the new rung starts a list and there
        // is no neighbour to update.
        if (prev_rung != null) prev_rung.setNext_rung ( new_rung);
        if (next_rung != null) next_rung.setPrev_rung ( new_rung);


        // Comment rungs get number -1 and one row; renumber_rungs skips them, so the numbers of
        // the rungs around them do not change.
        if (bCommentRung == AL2Const1.TRUE)
        {
            new_rung.setRung_num( -1);
            new_rung.setRung_rowcnt(1);
        }
        else
        {
            // Other rungs get three rows, and renumbering from prev_rung gives the new rung
            // prev_rung's number plus one and pushes every later rung up by one; e.g. adding after
            // rung 3 makes the old rung 4 into rung 5.
            new_rung.setRung_rowcnt(3);

            if (prev_rung != null)
            {
                renumber_rungs(prev_rung);
            }//if()
        }//if()-else


        return (new_rung);

    }//link_new_rung()



    /// <summary>
    /// Builds one value record with index 0; mdtype is narrowed to Byte before it is stored.
    /// </summary>
    internal static val_rec alloc_val_rec(Byte arraytype, Int32 mdtype, String arrayname)
    {
        val_rec rec = null;	/* ptr to val_rec	*/

        rec = new val_rec();
        rec.set_array_type( arraytype);
        rec.set_array_index( 0);
        rec.set_md_type( (Byte)mdtype);
        rec.set_ArrayName( arrayname);

        return rec;
    }



    /**********************************************************************/
    /*   																  */
    /*    	alloc_val_rec_array										      */
    /*   																  */
    /**********************************************************************/
    internal static val_rec[] alloc_val_rec_array( Int32 cnt, Byte arraytype, Int32 mdtype, String arrayname)
    {
        // Builds cnt value records whose index is their position in the array; a cnt of zero gives
        // an empty array and a negative cnt makes the array creation throw.
        Int32 i;
        val_rec[] sp = null;	/* ptr to val_rec[]	*/

        sp = new val_rec[cnt];

        for (i = 0; i < cnt; i++)
        {
            sp[i] = new val_rec();
            sp[i].set_array_type( arraytype);
            sp[i].set_array_index( i);
            sp[i].set_md_type( (Byte)mdtype);
            // With a name given, each element is named with its index in brackets, e.g. "T" gives
            // "T[0]", "T[1]", "T[2]"; with a null name the element names are left unset.
            if (arrayname != null) {
                sp[i].set_ArrayName( String.Format("{0}[{1}]", arrayname, i));
            };
        }//for()

  
        return sp;

    }



    /// <summary>
    /// Frees a whole instruction subtree after its children: first the right chain, then the down
    /// chain of a type 1 instruction, then the instruction itself; up and left links are never
    /// followed, so each instruction is reached by one path only.
    /// </summary>
    internal static void free_inst_tree( clsInstruction inst)
    {
        if (inst == null)
            return;


        free_inst_tree(inst.getInst_right());

        if (inst.getInst_type() == clsInstruction.INST_SERIES)
            free_inst_tree(inst.getInst_down());


        clsInstruction.freeInst(inst);

    }//free_inst_tree()






    /**********************************************************************/
    /*   																  */
    /*    	deallocate_rung											      */
    /*   																  */
    /**********************************************************************/
    internal static void deallocate_rung( rung_rec rung)
    {
        // Frees the rung's instructions and disposes the rung if it supports IDisposable, but does
        // not unlink it, so callers unlink first, as free_rung and delete_all_rungs do.
        if (rung == null)
            return;


        free_inst_tree( rung.getRung_firstinst());

        if ( rung is IDisposable) ( rung as IDisposable).Dispose();

    }



    /**********************************************************************/
    /*   																  */
    /*    replace_rung 			    								      */
    /*   																  */
    /**********************************************************************/
    internal static rung_rec replace_rung( rung_rec currung, rung_rec newrung)
    {
        // Puts newrung in currung's place in the list and returns the detached currung, which the
        // caller then keeps or frees; if either argument is null it returns null and changes
        // nothing.
        rung_rec prev_rung;
        rung_rec nxt_rung;


        prev_rung = null;
        nxt_rung = null;


        if ((currung == null) || (newrung == null))
        {
            return null;
        }//if()


        // Split away the rung to be deleted
        prev_rung = currung.getPrev_rung();
        nxt_rung = currung.getNext_rung();


        // The old rung's links are cleared so it no longer points into the list once it is handed
        // back.
        currung.setPrev_rung( null);
        currung.setNext_rung( null);


        if (prev_rung != null) prev_rung.setNext_rung( newrung);
        if (nxt_rung != null) nxt_rung.setPrev_rung( newrung);


        newrung.setPrev_rung( prev_rung);
        newrung.setNext_rung( nxt_rung);

        // Renumbering from the predecessor gives newrung its number; a comment newrung keeps
        // whatever number it already has.
        if (prev_rung != null) renumber_rungs(prev_rung);


        return (currung);

    }//replace_rung()



    /// <summary>
    /// Removes a rung and returns its predecessor, which delete_all_rungs uses to walk the list
    /// backwards; a null rung returns null.
    /// </summary>
    internal static rung_rec unlink_rung( rung_rec rung)
    {
        rung_rec prev_rung;
        rung_rec nxt_rung;


        prev_rung = null;
        nxt_rung = null;


        if (rung == null)
        {
            return (null);
        }//if()


        // Split away the rung to be deleted.
        prev_rung = rung.getPrev_rung();
        nxt_rung = rung.getNext_rung();

        // Joins the neighbours to each other before renumbering, so the walk from prev_rung goes
        // straight to the old next rung.
        if (prev_rung != null) prev_rung.setNext_rung ( nxt_rung);
        if (nxt_rung != null) nxt_rung.setPrev_rung ( prev_rung);

        // Later rungs close the gap: with rungs 3, 4 and 5, removing 4 makes the old 5 into 4.
        if (prev_rung != null) renumber_rungs(prev_rung);



        // The removed rung keeps no links, so freeing it or linking it again cannot touch the
        // list.
        rung.setPrev_rung( null);
        rung.setNext_rung( null);


        return (prev_rung);
    }



    /// <summary>
    /// Takes a rung out of the list, moves the screen's top and current rung off it and returns its
    /// predecessor; the sentinels are refused with a null result, and the rung is not freed here.
    /// </summary>
    internal static rung_rec delete_rung( rung_rec rung, [MarshalAs(UnmanagedType.U1)] Boolean bInteractive)
    {
        rung_rec nxt_rung = null;
        rung_rec prev_rung = null;

        nxt_rung = null;

        if ((rung == LLData.pLLData.begin_Rung) || (rung == LLData.pLLData.end_Rung))
        {
            return (null);
        }//if()-else


        prev_rung = rung.getPrev_rung();
        nxt_rung = rung.getNext_rung();

        // Removing the first real rung sets top_rung back to begin_Rung.
        if (prev_rung == LLData.pLLData.begin_Rung)
        {
            LLData.pLLData.theScreen.setTop_rung( LLData.pLLData.begin_Rung);
        }//if()

        // If the rung was at the top of the screen, the top moves on to the next rung so the
        // screen never shows a removed rung.
        if (rung == LLData.pLLData.theScreen.getTop_rung())
        {
            LLData.pLLData.theScreen.setTop_rung( nxt_rung);
        }//if()


        // Remove it from the list.
        prev_rung = unlink_rung( rung);


        // If there is an empty list insert a rung.
        if ((prev_rung == LLData.pLLData.begin_Rung) && (nxt_rung == LLData.pLLData.end_Rung))
        {
            // When the only real rung goes, a new empty three-row rung is linked after begin_Rung,
            // so the list always keeps an editable rung between the sentinels and the cursor has
            // somewhere to go.
            nxt_rung = link_new_rung( LLData.pLLData.begin_Rung, AL2Const1.FALSE, null);
        }//if()else if()


        // If we deleted the last rung, use previous.
        else if (nxt_rung == LLData.pLLData.end_Rung)
        {
            // Removing the last real rung puts the cursor on the rung before it, since the next
            // rung is end_Rung.
            nxt_rung = prev_rung;
        }//else if()


        // Move to a new rung if necessary.
        LLData.pLLData.theScreen.setCur_rung( nxt_rung);
        // The cursor instruction comes from the instruction the new current rung saved by
        // save_screen_cur_inst, which may be null.
        LLData.pLLData.theScreen.setCur_inst( nxt_rung.getRung_saveDisplayInst());


        // Scroll range and top-rung alignment are updated only for interactive deletes, so batch
        // deletes skip the screen work.
        if (bInteractive == AL2Const1.TRUE)
        {
            UpdateScrollRange();
            align_top_rung();
        }//if()

        return (prev_rung);
    }



    /**********************************************************************/
    /*   																  */
    /*    free_rung to remove from list and deallocate it especially  	  */
    /*   																  */
    /**********************************************************************/
    internal static void free_rung( rung_rec rung, [MarshalAs(UnmanagedType.U1)] Boolean bInteractive)
    {
        // Null does nothing; otherwise the rung is unlinked and the screen moved off it before its
        // memory is freed, and that order keeps the list and the screen from pointing at a freed
        // rung.
        if (rung == null)
            return;
 

        delete_rung( rung, bInteractive);
        deallocate_rung( rung);
    }



    /**********************************************************************/
    /*   																  */
    /*    delete_all_rungs															  */
    /*   																  */
    /**********************************************************************/
    internal static void delete_all_rungs([MarshalAs(UnmanagedType.U1)] Boolean bInteractive)
    {
        // Frees every rung between the sentinels and leaves begin_Rung and end_Rung linked to each
        // other.
        rung_rec rung = null;
        rung_rec unlinked_rung = null;


        // Starts from the last real rung; unlink_rung hands back the predecessor, so the loop
        // walks backwards and ends when it reaches begin_Rung.
        rung = LLData.pLLData.end_Rung.getPrev_rung();
        while (rung != LLData.pLLData.begin_Rung)
        {
            // The rung is kept in unlinked_rung because unlink_rung returns its predecessor, and the
            // rung must still be freed after it is unlinked.
            unlinked_rung = rung;
            rung = unlink_rung( rung);
            deallocate_rung( unlinked_rung);
        }//while()


        // With no real rungs left, the cursor rests on begin_Rung with no instruction.
        LLData.pLLData.theScreen.setCur_rung( LLData.pLLData.begin_Rung);
        LLData.pLLData.theScreen.setCur_inst( null);

    }//delete_all_rungs()



    /**********************************************************************/
    /*   																  */
    /*    append_after_rung												  */
    /*   																  */
    /**********************************************************************/
    internal static rung_rec append_after_rung(  rung_rec rung, [MarshalAs(UnmanagedType.U1)] Boolean comment,  rung_rec existing_rung)
    {
        rung_rec new_rung = null;


        // Links the new or reused rung after the given rung, then makes it the current rung with
        // no cursor instruction yet.
        new_rung = link_new_rung( rung, comment, existing_rung);

        LLData.pLLData.theScreen.setCur_rung( new_rung);
        LLData.pLLData.theScreen.setCur_inst( null);

        return (new_rung);
    }



    /**********************************************************************/
    /*   																  */
    /*    append_rung													  */
    /*   																  */
    /**********************************************************************/
    internal static rung_rec append_rung( [MarshalAs(UnmanagedType.U1)] Boolean comment)
    {
        // The new rung goes right after the current rung.
        return append_after_rung( LLData.pLLData.theScreen.getCur_rung(), comment, null);
    }



    /**********************************************************************/
    /*   																  */
    /*    insert_rung													  */
    /*   																  */
    /**********************************************************************/
    internal static rung_rec insert_rung([MarshalAs(UnmanagedType.U1)] Boolean comment)
    {
        // Inserting before the current rung is done by appending after its predecessor, so the
        // current rung must have one; begin_Rung always gives real rungs one.
        return append_after_rung( LLData.pLLData.theScreen.getCur_rung().getPrev_rung(), comment, null);
    }



    internal static void save_screen_cur_inst()
    {

        // Stores the cursor instruction in the current rung; delete_rung, MakeCurRung and
        // MakeInstShow later read it back to place the cursor.
        LLData.pLLData.theScreen.getCur_rung().setRung_saveDisplayInst( LLData.pLLData.theScreen.getCur_inst());

    }//save_screen_cur_inst()



    internal static void init_rung_list()
    {
        rung_rec rung = null;


        // Builds a list of begin_Rung, one editable rung and end_Rung; begin_Rung is linked with a
        // null predecessor, so no renumbering happens for it.
        LLData.pLLData.begin_Rung = link_new_rung( null, AL2Const1.FALSE, null);
        // Linking after begin_Rung renumbers from begin_Rung, so the first real rung is numbered
        // one past begin_Rung.
        rung = link_new_rung( LLData.pLLData.begin_Rung, AL2Const1.FALSE, null);
        LLData.pLLData.end_Rung = link_new_rung( rung, AL2Const1.FALSE, null);

        // The end sentinel is cut to one row after being linked as a normal three-row rung.
        LLData.pLLData.end_Rung.setRung_rowcnt(1);


        return;
    }//init_rung_list()



    internal static void mark_as_untouched(clsInstruction inst)
    {

        // Clears the touched flag along the right chain one step at a time and recurses into the
        // down chain of each type 1 instruction, so the whole subtree is cleared before outputs
        // are marked again.
        while (inst != null)
        {

            inst.setInst_touched( AL2Const1.FALSE);


            if (inst.getInst_type() == clsInstruction.INST_SERIES)
                mark_as_untouched(inst.getInst_down());


            inst = inst.getInst_right();

        }//while

    }//mark_as_untouched()



    /// <summary>
    /// Searches from inst for the first instruction whose level is at most the given level; each
    /// output met on the way is marked touched and ends that path.
    /// </summary>
    internal static clsInstruction find_row_level_inst( clsInstruction inst, Int32 level)
    {
        clsInstruction down_inst = null;


        if (inst == null)
        {
            return (null);
        }//if()


        // An output marks itself touched and returns null, so the search goes on along other paths
        // rather than past the output.
        if (inst.isOutputInst() == true)
        {
            inst.setInst_touched( AL2Const1.TRUE);
            return (null);
        }//if()


        // The level test comes after the output test, so an output is never returned even when its
        // level qualifies.
        if (inst.getInst_level() <= level)
        {
            return (inst);
        }//if()


        down_inst = null;

        // Columns use different rules than Rows. work the columns first.

        if (inst.getInst_type() == clsInstruction.INST_SERIES)
            down_inst = find_column_level_inst( inst, inst.getInst_level());


        // A match found by walking a type 1 instruction's down chain wins over the right and up
        // paths.
        if (down_inst != null)
        {
            return (down_inst);
        }//if()


        // Otherwise the right chain is searched first, and the instruction above only when nothing
        // matched to the right.
        down_inst = find_row_level_inst(inst.getInst_right(), level);

        if (down_inst == null)
        {
            down_inst = find_row_level_inst(inst.getInst_up(), level);
        }//if()


        return (down_inst);

    }//find_row_level_inst()



    /// <summary>
    /// For a type 1 instruction, goes to the bottom of its down chain and then climbs back up,
    /// searching to the right of each instruction on the way, until a match is found or the start
    /// instruction is reached again; inst must not be null, and the start instruction's own right
    /// side is not searched here.
    /// </summary>
    internal static clsInstruction find_column_level_inst( clsInstruction inst, Int32 level)
    {
        clsInstruction start_inst = null;
        clsInstruction element_ptr = null;


        start_inst = inst;
        // A type 1 instruction with nothing below it returns null at once.
        inst = inst.getInst_down();
        if (inst == null)
        {
            return (null);
        }//if()


        // Find the bottom, stop at NIL.
        while (inst.getInst_down() != null)
        {
            inst = inst.getInst_down();
        }//while()


        // Once at the bottom do right else up.
        element_ptr = null;
        // Example: start A with B below it and C below B searches C's right, then B's right, and
        // stops when the climb reaches A.
        while ((inst != start_inst) && (element_ptr == null))
        {
            element_ptr = find_row_level_inst(inst.getInst_right(), level);
            inst = inst.getInst_up();
        }//while()

        return (element_ptr);

    }//find_column_level_inst()



    /// <summary>
    /// Walks the rung, marking each output it passes as touched; at a type 1 instruction it jumps
    /// to whatever find_column_level_inst finds with level 1, and otherwise it moves right.
    /// </summary>
    internal static void mark_outputs_touched(clsInstruction inst)
    {

        clsInstruction down_inst = null;


        down_inst = null;


        while (inst != null)
        {
            if (inst.isOutputInst() == true)
            {
                inst.setInst_touched( AL2Const1.TRUE);
            }//if()


            // Columns first.
            down_inst = ((inst.getInst_type() == clsInstruction.INST_SERIES) ? find_column_level_inst(inst, 1) : null);
            // The column search itself also marks the outputs it meets, so outputs reached only
            // through a down chain are marked too.
            if (down_inst != null)
            {
                inst = down_inst;
            }//if()

            // Rows
            else if ((inst.getInst_right() == null) && (inst.getInst_up() == null))
            {
                // This branch runs only when both right and up are null, so inst becomes null and
                // the walk ends.
                inst = inst.getInst_up();
            }//if()
            else
            {
                inst = inst.getInst_right();
            }

        }//while()

    }//mark_outputs_touched()



    /// <summary>
    /// True only for a type 1 instruction with nothing above it; null or any other type gives
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean is_top_column(clsInstruction inst)
    {
        if (inst == null)
        {
            return AL2Const1.FALSE;
        }//if()


        // Return TRUE only if it is an empty column.
        if (inst.getInst_type() != (int)LLData.inst.startbranch)
        {
            return AL2Const1.FALSE;
        }//if()


        // See if the up is nil.
        if (inst.getInst_up() == null)
        {
            return AL2Const1.TRUE;
        }//if()

        return AL2Const1.FALSE;

    }//is_top_column()



    /// <summary>
    /// True only for a type 2 instruction with nothing above it; null or any other type gives
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean is_top_return(clsInstruction inst)
    {
        if (inst == null)
        {
            return AL2Const1.FALSE;
        }//if()


        // Return TRUE only if it is a return.
        if (inst.getInst_type() != (int)LLData.inst.endbranch)
        {
            return AL2Const1.FALSE;
        }//if()


        // See if the up is nil.
        if (inst.getInst_up() == null)
        {
            return AL2Const1.TRUE;
        }//if()

        return AL2Const1.FALSE;

    }//is_top_return()



    /**********************************************************************/
    /*   																  */
    /*    delete_horizontal_inst											  */
    /*   																  */
    /**********************************************************************/
    internal static clsInstruction delete_horizontal_inst(clsInstruction inst)
    {
        clsInstruction right;
        clsInstruction up;
        clsInstruction down;
        clsInstruction nl = null;


        right = null;
        down = null;
        up = null;



        if (inst == null)
        {
            return (null);
        }//if()


        // Cuts the instruction away from all four neighbours without joining them to each other,
        // frees it, and returns the next cursor position.
        nl = inst.getInst_left();
        right = inst.getInst_right();
        up = inst.getInst_up();
        down = inst.getInst_down();

        if (up != null) up.setInst_down( null);
        if (down != null) down.setInst_up( null);
        if (nl != null) nl.setInst_right( null);
        if (right != null) right.setInst_left( null);

        clsInstruction.freeInst(inst);


        // if it is the first instruction move first to the next.
        if (inst == LLData.pLLData.theScreen.getCur_rung().getRung_firstinst())
        {
            // If the removed instruction began the current rung, the rung now starts at its right
            // neighbour, which may be null.
            LLData.pLLData.theScreen.getCur_rung().setRung_firstinst( right);
        }//if()

        // Cursor preference is right, then up, then left, then down; with no neighbours the rung's
        // first instruction is returned, which may be null.
        if (right != null)
        {
            return (right);
        }//if()
        else if (up != null)
        {
            return (up);
        }//else if()
        else if (nl != null)
        {
            return (nl);
        }//else if()
        else if (down != null)
        {
            return (down);
        }//else if()

        return (LLData.pLLData.theScreen.getCur_rung().getRung_firstinst());

    }//delete_horizontal_inst()



    /**********************************************************************/
    /*   																  */
    /*    delete_vertical_inst										      */
    /*   																  */
    /**********************************************************************/
    internal static clsInstruction delete_vertical_inst(clsInstruction inst)
    {
        clsInstruction right;
        clsInstruction up;
        clsInstruction down;
        clsInstruction nl = null;


        right = null;
        up = null;
        down = null;


        if (inst == null)
        {
            return (null);
        }//if()


        nl = inst.getInst_left();
        right = inst.getInst_right();
        up = inst.getInst_up();
        down = inst.getInst_down();

        // Left and right neighbours simply lose their link to the removed instruction.
        if (nl != null) nl.setInst_right( null);
        if (right != null) right.setInst_left( null);


        // Reset left and right preserving up and down.
        if ((down != null) && (up != null))
        {
            // When there is an instruction both above and below, they are joined, so a vertical
            // chain A over X over B becomes A over B.
            down.setInst_up( up);
            up.setInst_down( down);
        }//if()
        else
        {
            // With only one vertical neighbour, that neighbour loses its link and the chain ends
            // there.
            if (up != null) up.setInst_down( null);
            if (down != null) down.setInst_up( null);
        }//else()


        clsInstruction.freeInst(inst);


        if (inst == LLData.pLLData.theScreen.getCur_rung().getRung_firstinst())
        {
            // A removed first instruction hands the start of the rung to its right neighbour.
            LLData.pLLData.theScreen.getCur_rung().setRung_firstinst( right);
        }//if()


        // Cursor preference matches delete_horizontal_inst: right, up, left, down, then the rung's
        // first instruction.
        if (right != null)
        {
            return (right);
        }//if()
        else if (up != null)
        {
            return (up);
        }//else if()
        else if (nl != null)
        {
            return (nl);
        }//else if()
        else if (down != null)
        {
            return (down);
        }//else if()

        return (LLData.pLLData.theScreen.getCur_rung().getRung_firstinst());

    }//delete_vertical_inst()



    /**********************************************************************/
    /*   																  */
    /*    delete_box_inst											      */
    /*   																  */
    /**********************************************************************/
    internal static clsInstruction delete_box_inst(clsInstruction inst)
    {
        clsInstruction right;
        clsInstruction up;
        clsInstruction down;
        clsInstruction nl = null;


        right = null;
        up = null;
        down = null;


        if (inst == null)
        {
            return (null);
        }//if()


        nl = inst.getInst_left();
        right = inst.getInst_right();
        up = inst.getInst_up();
        down = inst.getInst_down();

        // The vertical neighbours lose their links to the removed instruction and are not joined.
        if (up != null) up.setInst_down( null);
        if (down != null) down.setInst_up( null);


        // With neighbours on both sides, they are joined, so a row L, X, R becomes L, R.
        if ((right != null) && (nl != null))
        {
            right.setInst_left( nl);
            nl.setInst_right( right);
        }//if()
        else
        {
            // With a left neighbour only, the row ends at that neighbour; with no left neighbour
            // and X first in the rung, the rung now starts at the right neighbour.
            if (nl != null)
            {
                nl.setInst_right( null);
            }//if()
            else if (inst == LLData.pLLData.theScreen.getCur_rung().getRung_firstinst())
            {
                LLData.pLLData.theScreen.getCur_rung().setRung_firstinst( right);
            }//if()


            if (right != null)
            {
                right.setInst_left( null);
            }//if()

        }//else()


        clsInstruction.freeInst(inst);


        if (inst == LLData.pLLData.theScreen.getCur_rung().getRung_firstinst())
        {
            LLData.pLLData.theScreen.getCur_rung().setRung_firstinst( right);
        }//if()


        // The cursor prefers the instruction above, then left, right and below, and otherwise the
        // rung's first instruction; the up-first order differs from the other delete routines.
        if (up != null)
        {
            return (up);
        }//if()
        else if (nl != null)
        {
            return (nl);
        }//else if()
        else if (right != null)
        {
            return (right);
        }//else if()
        else if (down != null)
        {
            return (down);
        }//else if()

        return (LLData.pLLData.theScreen.getCur_rung().getRung_firstinst());

    }//delete_box_inst()



    /**********************************************************************/
    /*   																  */
    /*    bottom_up_compress					 						      */
    /*   																  */
    /**********************************************************************/
    internal static void bottom_up_compress(clsInstruction inst)
    {
        clsInstruction right;
        clsInstruction up;
        clsInstruction down;
        clsInstruction nl = null;


        right = null;
        up = null;
        down = null;


        // Removes inst together with everything to its right and below it, working after the
        // children; the one exception is a type 2 instruction with neighbours both above and
        // below, which is removed alone and its column joined up.
        if (inst == null)
        {
            return;
        }//if()


        nl = inst.getInst_left();
        right = inst.getInst_right();
        up = inst.getInst_up();
        down = inst.getInst_down();


        // Do not go past nil.
        if (up != null)
        {

            // A type 2 instruction in the middle of a vertical chain goes out by vertical
            // deletion, so the instructions above and below it are joined and nothing to its right
            // is removed.
            if ((down != null) && (inst.getInst_type() == (int)LLData.inst.endbranch))
            {
                delete_vertical_inst(inst);
            }//if()
            else if (is_top_return(up))
            {
                // If your above neighbor is a return collapse that whole structure.
                delete_box_inst( up);
                // When the instruction above is a type 2 at the top of its chain, it is removed as
                // a box first, then the right and down subtrees, then inst.
                bottom_up_compress( right);
                bottom_up_compress( down);
                delete_horizontal_inst( inst);
            }//else if()
            else
            {
                // Subtrees to the right and below are removed before inst itself, so each
                // recursive call runs while inst still holds its neighbour links.
                bottom_up_compress( right);
                bottom_up_compress( down);
                delete_horizontal_inst( inst);
            }//else if()-else

        }//if()
        else
        {
            // With nothing above, the same order applies: right subtree, down subtree, then inst.
            bottom_up_compress( right);
            bottom_up_compress( down);
            delete_horizontal_inst( inst);
        }//else

        return;

    }//bottom_up_compress()



    /**********************************************************************/
    /*   																  */
    /*    right_left_compress				 						      */
    /*   																  */
    /**********************************************************************/
    internal static clsInstruction right_left_compress( clsInstruction inst)
    {
        // Removes a type 1 instruction from its grid and re-joins what is left, returning where
        // the cursor should go, or null when none was chosen.
        clsInstruction next = null;
        clsInstruction nl = null;
        clsInstruction right;
        clsInstruction up;
        clsInstruction down;


        right = null;
        up = null;
        down = null;


        // Should not go past nil.
        if (inst == null)
        {
            return (null);
        }//if()


        next = null;
        nl = inst.getInst_left();
        right = inst.getInst_right();
        up = inst.getInst_up();
        down = inst.getInst_down();


        // inst must be in its own column and have something to its right.

        if ((up != null) && (down == null) && (nl == null) &&
            ( right != null) && (right.getInst_type() == (int)LLData.inst.startbranch) && (right.getInst_up() == null) &&
            ( right.getInst_left() != null) && (right.getInst_down() != null))
        {
                //  A
                // IN->(||)-<
                //      V
                // Make it V
                //     A
                // IN->| -<

                right.getInst_down().setInst_up( inst);
                // Pointing right's neighbours back at inst first lets inst take over right's place
                // in the grid.
                right.getInst_right().setInst_left( inst);


                // inst takes right's right and down links, so the tree below right now hangs from
                // inst.
                inst.setInst_right( right.getInst_right());
                inst.setInst_down( right.getInst_down());


                // right's links are cleared first so delete_horizontal_inst only frees right and
                // does not cut the links inst now owns; right's up is already null by the test
                // above.
                right.setInst_left( null);
                right.setInst_right( null);
                right.setInst_down( null);


                delete_horizontal_inst(right);


                // The cursor stays on inst, which is still in the grid.
                next = inst;
        }//if()


        // Level == 1 is inside a children box.
        else if ((inst.getInst_level() == 1) || ((up == null) && (right != null)))
        {
            // At level 1, or as the first of a row with something to its right, everything below
            // is removed, then inst is taken out as a box so its left and right neighbours are
            // joined; the cursor target is picked before inst is freed.
            bottom_up_compress(down);
            next = ((inst.getInst_right() != null) ? inst.getInst_right() : inst.getInst_left());
            delete_box_inst(inst);
        }//else if()


        // Down is a vertical bar so collapse bar and inst.
        else if ((up != null) && (down != null))
        {
            // With instructions above and below, everything to the right is removed, then the
            // vertical chain is joined past inst, and the cursor goes to the instruction above.
            bottom_up_compress(right);
            next = inst.getInst_up();
            delete_vertical_inst(inst);
        }//else if()


        // Down is a column with a return so remove it.
        else if (up != null)
        {
            // With an instruction above but none below, that instruction is removed as a box first
            // when it is a type 1 at the top of its chain; inst and its right and down subtrees
            // are then removed, and the cursor target stays null unless the box removal set it.
            if (is_top_column(up) == true)
            {
                next = ((up.getInst_left() != null) ? up.getInst_left() : up.getInst_right());
                delete_box_inst(up);
            }//if()
            bottom_up_compress(inst);

        }//else if()


        // Bottum is a horizontal so collapse it.
        else
        {
            // In every other case inst goes out alone with its links cut, and the cursor goes
            // right, or else left.
            next = ((inst.getInst_right() != null) ? inst.getInst_right() : inst.getInst_left());
            delete_horizontal_inst(inst);
        }//if()-else


        return (next);

    }//right_left_compress()



    /**********************************************************************/
    /*   																  */
    /*    bottom_up_return_compress				 					      */
    /*   																  */
    /**********************************************************************/
    internal static clsInstruction bottom_up_return_compress(clsInstruction inst)
    {
        // Removes a type 2 instruction in one of four shapes found from its level and its up, left
        // and down links, and returns the cursor target, or null when no shape matches.
        clsInstruction right;
        clsInstruction up;
        clsInstruction down;
        clsInstruction nl = null;
        Boolean children = AL2Const1.FALSE;
        Boolean doublecross = AL2Const1.FALSE;
        Boolean ret = AL2Const1.FALSE;
        Boolean notee = AL2Const1.FALSE;
        clsInstruction next = null;


        right = null;
        up = null;
        down = null;


        if (inst == null)
        {
            return (null);
        }//if()


        nl = inst.getInst_left();
        right = inst.getInst_right();
        up = inst.getInst_up();
        down = inst.getInst_down();


        // All four shape flags start false; only one of them is set below.
        children = AL2Const1.FALSE;
        doublecross = children;
        ret = doublecross;
        notee = ret;
        next = null;

        // children box return
        if ((inst.getInst_level() == 1) || ((up == null) && (right != null)))
        {
            // The tests run in order and the first match wins; e.g. a level 1 instruction that
            // also has up, left and down neighbours counts as this first case.
            ret = AL2Const1.TRUE;
        }//if()


        // double cross return
        else if ((up != null) && (nl != null) && (down != null))
        {
            // Instructions above, to the left and below match the second case.
            doublecross = AL2Const1.TRUE;
        }//else if()


        // up cross return
        else if ((up != null) && (nl != null) && (down == null))
        {
            // Instructions above and to the left with nothing below match the third case.
            notee = AL2Const1.TRUE;
        }//else if()


        // down cross return
        else if ((up == null) && (nl != null) && (down != null))
        {
            // Nothing above but instructions to the left and below match the fourth case.
            children = AL2Const1.TRUE;
        }//else if()


        if (ret == AL2Const1.TRUE)
        {
            // An instruction below with nothing under it is removed alone first; the cursor value
            // from that call is then replaced by the box deletion's result.
            if ( (down != null) && ( down.getInst_down() == null))
            {
                next = delete_horizontal_inst(down);
            }//if()
            next = delete_box_inst(inst);
        }//if()


        else if (doublecross == AL2Const1.TRUE)
        {
            // In the second case the instruction above is removed as a box when it is a type 2 at
            // the top of its chain, and otherwise only its down link is cut.
            if ( is_top_return(up) == true)
            {
                delete_box_inst(up);
            }//if()
            else
            {
                up.setInst_down( null);
            }//if()

            // inst stays in the grid with no instruction above and becomes the cursor target.
            inst.setInst_up( null);
            next = inst;
        }//else if()


        else if (notee == AL2Const1.TRUE)
        {
            // In the third case a type 2 at the top of the chain above is removed as a box, then
            // inst itself with its links cut.
            if ( is_top_return(up) == true)
            {
                delete_box_inst(up);
            }//if()

            next = delete_horizontal_inst(inst);
        }//else if()


        else if (children == AL2Const1.TRUE)
        {
            // This is what we want.
            next = inst;
        }//else if()


        // If no case matched, e.g. nothing above, to the left or to the right at a level other
        // than 1, nothing is changed and null is returned.
        return (next);

    }//bottom_up_return_compress()



    /**********************************************************************/
    /*   																  */
    /*    delete_inst												      */
    /*   																  */
    /**********************************************************************/
    internal static clsInstruction delete_inst(clsInstruction inst)
    {
        // Removes an instruction from the current rung, using the routine that fits its type, sets
        // the rung back to three rows, and returns the next cursor instruction.
        clsInstruction next_inst;


        next_inst = null;


        if (inst == null)
        {
            return (null);
        }//if()


        // if we delete something return to.
        if (inst.getInst_type() == (int)LLData.inst.startbranch)
        {
            // Type 1 falls back to the rung's first instruction when no cursor target came back,
            // turns the redraw flag on and returns without setting the screen cursor, which the
            // caller does.
            next_inst = right_left_compress(inst);
            if (next_inst == null)
            {
                next_inst = LLData.pLLData.theScreen.getCur_rung().getRung_firstinst();
            }//if()

            LLData.pLLData.theScreen.getCur_rung().setRung_rowcnt(3);
            LLData.pLLData.theScreen.setRedraw(AL2Const1.TRUE);
            return (next_inst);
        }//if()


        if (inst.getInst_type() == (int)LLData.inst.endbranch)
        {
            // Type 2 uses the shape-based removal and puts the cursor on its result.
            next_inst = bottom_up_return_compress(inst);
            LLData.pLLData.theScreen.setCur_inst( next_inst);
            LLData.pLLData.theScreen.getCur_rung().setRung_rowcnt(3);
        }//if()
        else
        {
            // Every other type is removed as a box, and the current rung is drawn at once at its
            // row.
            next_inst = delete_box_inst(inst);
            LLData.pLLData.theScreen.setCur_inst( next_inst);
            LLData.pLLData.theScreen.getCur_rung().setRung_rowcnt(3);
            display_rung( LLData.pLLData.theScreen.getCur_rung(), LLData.pLLData.theScreen.getCur_rung().getRung_row(), AL2Const1.TRUE);
            LLData.pLLData.theScreen.setRedraw(AL2Const1.FALSE);
        }//else


        // Force the cursor to be visible.
        if (LLData.pLLData.theScreen.getCur_inst() == null)
        {
            // A null cursor falls back to the rung's first instruction, which can still be null on
            // an empty rung.
            LLData.pLLData.theScreen.setCur_inst( LLData.pLLData.theScreen.getCur_rung().getRung_firstinst());
        }//if()

        return (next_inst);

    }//delete_inst()



    internal static void delete_cur_inst()
    {
        // The cursor moves to the instruction delete_inst returns.
        LLData.pLLData.theScreen.setCur_inst( delete_inst(LLData.pLLData.theScreen.getCur_inst()));
    }//delete_cur_inst()



    /**********************************************************************/
    /*   																  */
    /*    colLeftOfFirstInst											      */
    /*   																  */
    /**********************************************************************/
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean colLeftOfFirstInst(int col)
    {
        // True only when there is a current rung with a first instruction and col lies left of it;
        // e.g. with the first instruction at column 3, column 2 gives true and column 3 gives
        // false.
        if ((LLData.pLLData.theScreen.getCur_rung() != null) && 
            (LLData.pLLData.theScreen.getCur_rung().getRung_firstinst() != null) && 
            (col < LLData.pLLData.theScreen.getCur_rung().getRung_firstinst().getInst_col()))
        {
            return AL2Const1.TRUE;
        }
        else
        {
            return AL2Const1.FALSE;
        }
    }//colLeftOfFirstInst()



    internal static Int32 getCurRungNumber()
    {

        // A comment rung gives -1, the number link_new_rung gave it.
        return LLData.pLLData.theScreen.getCur_rung().getRung_num();
    }//getCurRungNumber()



    internal static void delete_untouched_outputs( clsInstruction inst, Boolean* deleted)
    {
        // Walks the subtree and deletes the first untouched output met on each path; a deleted
        // output is not walked further, since it has been freed.
        if (inst == null)
            return;

        // Deletion moves the screen cursor and sets *deleted, which must point at valid memory;
        // the flag is only ever set to true here, so the caller clears it first.
        if ((inst.isOutputInst() == true) && (inst.getInst_touched() == AL2Const1.FALSE))
        {
            LLData.pLLData.theScreen.setCur_inst( delete_inst(inst));
            (*deleted) = AL2Const1.TRUE;
        }//if()
        else
        {
            // Other instructions pass the search on to their right chain, and type 1 instructions
            // also to their down chain.
            delete_untouched_outputs( inst.getInst_right(), deleted);


            // Columns can be below this inst as well.
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
                delete_untouched_outputs(inst.getInst_down(), deleted);
        }//else

    }//delete_untouched_outputs()



    internal static void goto_col_row(Int32 col, Int32 row)
    {
        // if the inst we are about to edit is not onscreen change the screen.
        if ( (col >= 1) && (col < getSCRIO_MAX_COLS()) && (row >= 1) && (row < getSCRIO_MAX_ROWS()))
        {
        }//if()
        else
        {
            // Any coordinate outside 1 up to but not including the screen maximum resets both
            // values to 1, 1; e.g. column 0, row 5 becomes 1, 1.
            col = 1;
            row = 1;
        }//if()-else

        // gotorc takes the row first, then the column.
        LLForm.pLLForm.gotorc(row, col);

    }//goto_col_row()



    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean edit_or_delete_inst(clsInstruction inst)
    {

        // An instruction whose first value record has an array name returns true without opening
        // the editor or deleting anything.
        if ( inst.hasInstValRec(0) && inst.getInstValRec(0).hasArrayName())
        {
            // We are currently editing an array element.
            return AL2Const1.TRUE;
        }//if()


        // True from EditInstrFields keeps the instruction and returns true.
        if (inst.EditInstrFields(AL2Const1.TRUE) == AL2Const1.TRUE)
        {
            return AL2Const1.TRUE;
        }//if()
        else
        {
            // Otherwise the screen's current instruction is deleted; whether it is a box
            // instruction is read first, because it is freed by the deletion.
            Boolean wasBoxInst = LLData.pLLData.theScreen.getCur_inst().isBoxInst();
            LLData.pLLData.theScreen.setCur_inst( delete_inst( LLData.pLLData.theScreen.getCur_inst()));

            if (wasBoxInst == AL2Const1.TRUE)
            {
                // Column and row values are set up again only while the rung still has
                // instructions.
                if ( LLData.pLLData.theScreen.getCur_rung().getRung_firstinst() != null)
                {
                    setup_col_row_values( LLData.pLLData.theScreen.getCur_rung(), LLData.pLLData.theScreen.getCur_rung().getRung_row());
                }//if()

                // Only box deletions realign the top rung and repaint the whole screen in normal
                // colours, with redraw on just for that repaint.
                align_top_rung();
                LLData.pLLData.theScreen.setRedraw(AL2Const1.TRUE);
                normal_colors();
                display_screen(AL2Const1.TRUE);
                LLData.pLLData.theScreen.setRedraw(AL2Const1.FALSE);
            }//if()

            // False tells the caller the instruction was deleted.
            return AL2Const1.FALSE;
        }

    }//edit_or_delete_inst()



    /**********************************************************************/
    /*   																  */
    /*    dn_connected												      */
    /*   																  */
    /**********************************************************************/
    [return: MarshalAs(UnmanagedType.U1)]
    internal static Boolean dn_connected(clsInstruction inst, clsInstruction dn_con, Int32* max_level)
    {
        // Follows the grid to the right from inst and reports whether dn_con is reached; when a
        // down chain is walked to its bottom, *max_level is raised to the highest level met and is
        // never lowered.
        clsInstruction parallel = null;


        if (inst == null)
        {
            return AL2Const1.FALSE;
        }//if()


        if (inst == dn_con)
        {
            return AL2Const1.TRUE;
        }//if()


        // A type 1 instruction goes to the bottom of its down chain and continues only from the
        // right side of the bottom instruction.
        if (inst.getInst_type() == (int)LLData.inst.startbranch)
        {
            if (inst.getInst_down() != null)
            {
                parallel = inst;


                while (inst.getInst_down() != null)
                {
                    inst = inst.getInst_down();


                    // Only levels met while going down update *max_level; the start instruction's
                    // own level is not counted.
                    if (inst.getInst_level() > *max_level)
                    {
                        *max_level = inst.getInst_level();
                    }//if()

                }//while()


                if (dn_connected(inst.getInst_right(), dn_con, max_level) != AL2Const1.FALSE)
                {
                    return AL2Const1.TRUE;
                }//if()
                else
                {
                    return AL2Const1.FALSE;
                }//if()-else

            }//if()
            else
            {
                // A type 1 instruction with nothing below it gives false without searching its
                // right side.
                return AL2Const1.FALSE;
            }//if()-else

        }//if()


        else if (inst.getInst_type() == (int)LLData.inst.endbranch)
        {
            // Go to the bottom and check the whole column.
            if (inst.getInst_down() != null)
            {
                // A type 2 instruction with a chain below goes to its bottom, recording levels,
                // then continues to the right.
                while (inst.getInst_down() != null)
                {
                    inst = inst.getInst_down();

                    if (inst.getInst_level() > *max_level)
                    {
                        *max_level = inst.getInst_level();
                    }//if()

                }//while()


                if (dn_connected(inst.getInst_right(), dn_con, max_level) != AL2Const1.FALSE)
                {
                    return AL2Const1.TRUE;
                }//if()
                else
                {
                    return AL2Const1.FALSE;
                }//if()-else

            }//if()


            // Go to the top and check the whole column.
            else if (inst.getInst_up() != null)
            {
                // With a chain above instead, it climbs to the top without recording levels and
                // continues from that instruction's right side.
                while (inst.getInst_up() != null)
                {
                    inst = inst.getInst_up();
                }//while()


                if (dn_connected(inst.getInst_right(), dn_con, max_level) != AL2Const1.FALSE)
                {
                    return AL2Const1.TRUE;
                }//if()
                else
                {
                    return AL2Const1.FALSE;
                }//if()-else

            }//else if()


            // If the up and down are nil move to the next row.
            else if (inst.getInst_right() != null)
            {
                // A type 2 instruction standing alone just continues to the right.
                if (dn_connected(inst.getInst_right(), dn_con, max_level) != AL2Const1.FALSE)
                {
                    return AL2Const1.TRUE;
                }//if()
                else
                {
                    return AL2Const1.FALSE;
                }//if()-else

            }//if()-else


            return AL2Const1.FALSE;
        }//else

        // inst can reveal setarray and others that branch.
        else if (dn_connected(inst.getInst_right(), dn_con, max_level) != AL2Const1.FALSE)
        {
            return AL2Const1.TRUE;
        }//if()

        // Other types continue to the right; reaching the end of a chain without meeting dn_con
        // gives false.
        return AL2Const1.FALSE;

    }



    /// <summary>
    /// Maps an instruction type to a cursor offset: types 1 and 2 give -1, 3 and 4 give 0, 5 to 8
    /// give 1, 9 to 39 give 3, and any other value, including zero, negatives and values above 39,
    /// gives 0.
    /// </summary>
    internal static Int32 CursorOffset(Int32 instype)
    {
        switch (instype)
        {
            case 1:
            case 2:
            {
                // Include the half offset.
                return (-1);
            }
            case 3:
            case 4:
            {
                return (0);
            }
            case 5:
            case 6:
            case 7:
            case 8:
            {
                return (1);
            }
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 31:
            case 32:
            case 33:
            case 34:
            case 35:
            case 36:
            case 37:
            case 38:
            case 39:
            {
                return (3);
            }
            default:
            {
                return (0);
            }
        }//switch (instype)
        

    }//CursorOffset()



    internal static void MakeCurRung( rung_rec pRung)
    {
        // The rung becomes both the current and the top rung, so it is scrolled to the top of the
        // screen.
        LLData.pLLData.theScreen.setCur_rung( pRung);
        LLData.pLLData.theScreen.setTop_rung( pRung);

        // The cursor goes to the instruction the rung saved, or else to its first instruction,
        // which may be null.
        if (pRung.getRung_saveDisplayInst() != null)
        {
            LLData.pLLData.theScreen.setCur_inst( pRung.getRung_saveDisplayInst());
        }//if()
        else
        {
            LLData.pLLData.theScreen.setCur_inst( pRung.getRung_firstinst());
        }//if()


        align_top_rung();
        RedrawScreen();


        // The cursor is placed on the instruction only when not monitoring.
        if (IsMonitoring() != AL2Const1.TRUE)
        {
            MakeCurInst(LLData.pLLData.theScreen.getCur_inst(), pRung);
        }//if()

    }//MakeCurRung()



    internal static void MakeRungShow( rung_rec pRung)
    {
        // A rung already on screen only gets the cursor on its first instruction; one off screen
        // goes through MakeCurRung and is scrolled to the top with its saved instruction.
        if (LLData.pLLData.theScreen.showsRung( pRung) == AL2Const1.TRUE)
        {
            MakeCurInst( pRung.getRung_firstinst(), pRung);
            align_top_rung();
            RedrawScreen();
        }//if()
        else
        {
            MakeCurRung( pRung);
        }//if()-else

    }//MakeRungShow()



    internal static void MakeInstShow( clsInstruction inst, rung_rec pRung)
    {
        if (LLData.pLLData.theScreen.showsRung( pRung) == AL2Const1.TRUE)
        {
            MakeCurInst( inst, pRung);
            align_top_rung();
            RedrawScreen();
        }//if()
        else
        {
            // The instruction is saved in the rung first, so MakeCurRung puts the cursor on it
            // instead of on the first instruction.
            pRung.setRung_saveDisplayInst( inst);
            MakeCurRung( pRung);
        }//if()-else

    }//MakeInstShow()




    /**********************************************************************/
    /*   																  */
    /*    ScrollGotoNthRung											      */
    /*   																  */
    /**********************************************************************/
    internal static void ScrollGotoNthRung(Int32 iNum)
    {
        rung_rec pRung = null;
        Int32 i = 0;


        // Counts from 1 at the first rung after begin_Rung, comment rungs included; e.g. iNum 3
        // selects the third rung, and iNum of 1 or less selects the first.
        pRung = LLData.pLLData.begin_Rung.getNext_rung();

        while ((pRung != null) && (pRung != LLData.pLLData.end_Rung)) 
        {
            i++;

            if (i >= iNum)
            {
                break;
            }//if()

            pRung = pRung.getNext_rung();

        }//while()


        MakeCurRung( pRung);

    }//ScrollGotoNthRung()



    internal static void StartSelect()
    {
        // Anchors the selection at the current rung and marks it selected; theLastUpdateRung is
        // cleared so the next UpdateSelRange call is not skipped.
        ahg = AL2Const1.TRUE;
        LLData.pLLData.theSelectStart = LLData.pLLData.theScreen.getCur_rung();
        LLData.pLLData.theLastUpdateRung = null;
        LLData.pLLData.theScreen.getCur_rung().setRung_isSelected( AL2Const1.TRUE);

        ahh = AL2Const1.TRUE;
        EnableCopyCutMenuCmd(AL2Const1.TRUE);
    }



    internal static void StopSelect()
    {
        // Only the flag and the anchor are cleared; rungs keep their selected marks, and
        // UpdateSelRange does nothing until StartSelect sets a new anchor.
        ahg = AL2Const1.FALSE;
        LLData.pLLData.theSelectStart = null;
    }



    internal static void UpdateSelRange( rung_rec pCurRung)
    {
        // Marks every rung from the anchor to pCurRung, both ends included and in either order, as
        // selected and every other rung as unselected, redrawing a rung only when its mark changes
        // and it lies between the top and bottom rungs on screen.
        rung_rec pRung = null;
        Boolean high = AL2Const1.FALSE;
        Boolean doselect = AL2Const1.FALSE;
        Boolean draw = AL2Const1.FALSE;


        draw = AL2Const1.FALSE;
        doselect = AL2Const1.FALSE;
        high = AL2Const1.FALSE;


        // A repeat call for the same rung returns at once, so moving within one rung costs
        // nothing.
        if (pCurRung == LLData.pLLData.theLastUpdateRung)
        {
            return;
        }//if()


        if (LLData.pLLData.theSelectStart == null)
        {
            return;
        }//if()


        LLData.pLLData.theLastUpdateRung = pCurRung;


        // Drawing starts on at once when the screen's top is begin_Rung; otherwise it starts when
        // the walk reaches the top rung.
        if (LLData.pLLData.theScreen.getTop_rung() == LLData.pLLData.begin_Rung)
        {
            draw = AL2Const1.TRUE;
        }//if()


        pRung = LLData.pLLData.begin_Rung.getNext_rung();

        while ((pRung != null) && (pRung != LLData.pLLData.end_Rung))
        {
            if (pRung == LLData.pLLData.theScreen.getTop_rung())
            {
                draw = AL2Const1.TRUE;
            }//if()


            // If high, highlite every row.
            if (high == AL2Const1.TRUE)
            {
                // Inside the band each rung is selected, and drawn if it is on screen.
                if (pRung.getRung_isSelected() != AL2Const1.TRUE)
                {
                    pRung.setRung_isSelected( AL2Const1.TRUE);

                    if (draw == AL2Const1.TRUE)
                    {
                        display_rung( pRung, pRung.getRung_row(), AL2Const1.TRUE);
                    }//if()
                }//if()


                // The second endpoint met closes the band, so later rungs are not selected.
                if ((pRung == pCurRung) || (pRung == LLData.pLLData.theSelectStart))
                {
                    high = AL2Const1.FALSE;
                }//if()

            }//if()
            else
            {
                // The first endpoint met is selected and opens the band, unless the anchor and the
                // current rung are the same rung, in which case only that rung is selected.
                if ((pRung == pCurRung) || (pRung == LLData.pLLData.theSelectStart))
                {
                    if (pRung.getRung_isSelected() != AL2Const1.TRUE)
                    {
                        pRung.setRung_isSelected( AL2Const1.TRUE);

                        if (draw == AL2Const1.TRUE)
                        {
                            display_rung( pRung, pRung.getRung_row(), AL2Const1.TRUE);
                        }//if()
                    }//if()

                    // Example: anchor rung 2 and current rung 5 leave rung 1 unselected, select 2
                    // and open the band, select 3 and 4, select 5 and close the band, and clear
                    // rung 6 and later.
                    if (pCurRung != LLData.pLLData.theSelectStart)
                    {
                        high = AL2Const1.TRUE;
                    }//if()

                }//if()
                else
                {
                    // Rungs outside the band lose any earlier mark, which clears rungs left over
                    // when the current rung moves back toward the anchor.
                    if (pRung.getRung_isSelected() == true)
                    {

                        pRung.setRung_isSelected( AL2Const1.FALSE);

                        if (draw == AL2Const1.TRUE)
                        {
                            display_rung( pRung, pRung.getRung_row(), AL2Const1.TRUE);
                        }//if()
                    }//if()

                }//else()

            }//if()-else

        // Drawing stops after the screen's bottom rung, but the marks of later rungs are still
        // updated.
        if (pRung == LLData.pLLData.theScreen.getBottom_rung())
        {
            draw = AL2Const1.FALSE;
        }

        pRung = pRung.getNext_rung();

        }//while()

    }//UpdateSelRange()

}
