/*
 * Defines six ladder-instruction kinds on top of clsInstruction, each keeping its operand records
 * in one to three val_rec slot fields. getInstValRec and setInstValRec address those slots by
 * parameter index, and restoreFromInstrClone copies them back from instClone once the base restore
 * succeeds. Each class reports fixed category flags, maps a type code to a display name and a
 * parenthesized symbol, and gives the column offset and prompt texts shown beside its operands.
 * When the configuration dialog opens, FillInstrTypeCombo lists the type codes the user may pick
 * and FillInstrValueCombo loads candidate values through Module1 helpers, then chooses a default
 * selection. Timers and counters also override ValidateInstrField to write a stored array name
 * back into a blank second field after the base check passes.
 */
using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using LL2;



//===================================================
//
//
//    inst_true_false_accum_timer
//
//===================================================
public class inst_true_false_accum_timer : clsInstruction
{

    /// <summary>
    /// Slot 0 and slot 1 of the two-parameter timer box; both start null and are read and written
    /// only through getInstValRec, setInstValRec and restoreFromInstrClone.
    /// </summary>
    protected val_rec pValRec0;
    protected val_rec pValRec1;

    /// <summary>
    /// One class serves TRUE_TIMER, FALSE_TIMER and ACCUM_TIMER, so instype alone decides which
    /// name and symbol are shown. The type code is stored first, then two parameters are declared,
    /// both slots are emptied, and the row height is set last, after type and parameter count are
    /// in place.
    /// </summary>
    public inst_true_false_accum_timer(int instype)
        : base()  //  clsInstruction constructor
    {

        setInst_type(instype);

        setNumInstrAndParams(2);  // set here for specific instr type

        pValRec0 = null;
        pValRec1 = null;

        set_instr_rowheight();
    }

    //---------------------------------------------------------
    // Note:  InstrRemove() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        VerifyParamBranchLabel() inherited from clsInstruction


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean restoreFromInstrClone()
    {

        inst_true_false_accum_timer instr;

        // The base restore runs first; if it reports failure the method returns false before
        // instClone is read, so both slot fields keep their current values.
        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // The cast expects instClone to hold an inst_true_false_accum_timer; any other type makes
        // it throw InvalidCastException.
        instr = (inst_true_false_accum_timer)instClone;

        pValRec0 = instr.pValRec0;
        pValRec1 = instr.pValRec1;

        return true;
    }


    //=======================================================
    // InstrParams
    //


    public override val_rec getInstValRec(int iParam)
    {

        // Indices 0 and 1 map to the two slots; every other index, negative ones included, yields
        // null instead of an exception.
        if (iParam == 0)
        {
            return (pValRec0);
        }
        else if (iParam == 1)
        {
            return (pValRec1);
        }
        else
        {
            return (null);
        }
    }

    public override void setInstValRec(int iParam, val_rec p)
    {

        // An index other than 0 or 1 matches neither test, so the call is ignored without error
        // and no slot changes.
        if (iParam == 0)
        {
            pValRec0 = p;
        }
        if (iParam == 1)
        {
            pValRec1 = p;
        }
    }


   

    //=======================================================
    // Instr Enums
    //


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBoxInst() 
    { 
        // The flags mark a box-drawn output timer: box, output and timer are true, while normal,
        // counter, bit/hex display and branch are false.
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isOutputInst() 
    { 
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isNormalInst() 
    { 
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isTimerInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isCounterInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBitHexDisplayInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBranchInst()
    {
        return(false);
    }

 

    //=======================================================
    // Instr Catalog Data
    //


    public override String getInstrName(int instype)
    {
        // An unrecognized type code gets an error text instead of an exception, so callers always
        // receive a string.
        if (instype == InstrTyp.TRUE_TIMER) 
        {
            return("TRUE TIMER");
        }
        else if (instype == InstrTyp.FALSE_TIMER) 
        {
            return ("FALSE TIMER");
        }
        else if (instype == InstrTyp.ACCUM_TIMER) 
        {
            return ("ACCUM TIMER");
        }
        else 
        {
            return("InstrName Error");
        }
    }

    public override String getInstrSymbol(int instype)
    {
        // Symbols follow getInstrName's cases one for one; each valid symbol, such as "(TT)", is
        // four characters long.
        if (instype == InstrTyp.TRUE_TIMER)
        {
            return ("(TT)");
        }
        else if (instype == InstrTyp.FALSE_TIMER)
        {
            return ("(FT)");
        }
        else if (instype == InstrTyp.ACCUM_TIMER)
        {
            return ("(AT)");
        }
        else 
        {
            return("InstrSymbol Error");
        }
    }


    //---------------------------------------------
    // getInstrLength  Inherited from clsInstruction
    //

    public override int getInstrSymbolLength()
     {
        // Fixed at 4, the length of every valid symbol here; the error text from getInstrSymbol is
        // longer and is not matched by this value.
        return (4);
    }

    //---------------------------------------------
    // getInstrPictureFilename  Inherited from clsInstruction
    //

    public override int getInst_ColValueOffset()
    {
        return (2);
    }

    public override String getDisplayPrompt()
    {
        // Both prompt methods ignore the parameter index: the display prompt is always the
        // current-value text, and every operand gets the target-value text at prompt index 2.
        return (inst_Prompts.p.sPrompt_cur);
    }

    public override String getOperPrompt(int iParam)
    {
        return (inst_Prompts.p.sPrompt_targ);
    }

    public override int getOperPromptIndex(int iParam)
    {
        return (2);
    }

   

    //===============================================
    // Instr config dialog boxes
    //

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // All three timer kinds are offered, each item carrying its own type code, so the dialog
        // can switch among true, false and accumulating timers.
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.TRUE_TIMER), InstrTyp.TRUE_TIMER);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.FALSE_TIMER), InstrTyp.FALSE_TIMER);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.ACCUM_TIMER), InstrTyp.ACCUM_TIMER);

    }

    protected override void FillInstrValueCombo(DlgInstrValues dlg, Boolean bNewVal)
    {
        String s;
        int i;

        // The string returned here is kept as the fallback selection for an existing timer whose
        // current value cannot be selected.
        s = Module1.AddNextUnSetLLTimerVal(dlg, 0);  // show all next unset timers

        if (bNewVal == true)
        {
            // For a new timer the display-name check box is turned on and the first entry of
            // parameter 0 is selected, whatever s holds; with every timer taken the list is empty.
            dlg.setUseDisplayNameCheckBox(true);
            if (dlg.InstrParamGetCount(0) > 0)
            {
                dlg.InstrParamSetSelected(0, 0);
            }
        }
        else
        {

            // For an existing timer, a negative result from AddAndSelectCurInstVal makes the
            // selection fall back to s; a result of 0 or more keeps the selection that call made.
            if (Module1.AddAndSelectCurInstVal(dlg) < 0)
            {

                dlg.InstrParamSetSelected(0, s);
            }
        }

    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean ValidateInstrField(DlgInstrValues dlg)
    {

        val_rec pValRec;

        // The base check alone decides validity; this override never changes bRes and only adjusts
        // the second field afterwards.
        Boolean bRes = base.ValidateInstrField(dlg);  // call base turns off dialog

        // Turn Off Array Name Field
        if ((bRes == true) && (dlg.InstrParamGetSelectedString(1).Length == 0) && hasInstValRec(1))
        {
            // Reached only when validation passed, the parameter 1 field is empty and
            // hasInstValRec(1) reports a slot; the && chain is evaluated left to right, so the
            // field text is read only once bRes is true.
            pValRec = getInstValRec(1);

            // Null is tested first so hasArrayName is never called on a missing record; only a
            // non-empty array name is copied, e.g. a record whose array name is "T" fills the
            // blank parameter 1 field with "T", while an empty name leaves it blank.
            if (pValRec != null && pValRec.hasArrayName() && pValRec.get_ArrayName().Length > 0)
            {
                dlg.InstrParamSetSelected(1, pValRec.get_ArrayName());
            }
        }

        return bRes;
    }

}



//===================================================
//
//
//    inst_up_down_counter
//
//===================================================
public class inst_up_down_counter  : clsInstruction
{
    /// <summary>
    /// Slot 0 and slot 1 of the counter box, null until set through setInstValRec or restored from
    /// a clone.
    /// </summary>
    protected val_rec pValRec0 ;
    protected val_rec pValRec1;

    /// <summary>
    /// Serves both COUNT_UP and COUNT_DOWN, built in the same order as the timer: type code, two
    /// parameters, empty slots, then row height.
    /// </summary>
    public inst_up_down_counter(int instype)
        : base()  //  clsInstruction constructor
    {
        
        setInst_type(instype);

        setNumInstrAndParams(2);  // set here for specific instr type

        pValRec0 = null;
        pValRec1 = null;

        set_instr_rowheight();
     }

    //---------------------------------------------------------
    // Note:  InstrRemove() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        VerifyParamBranchLabel() inherited from clsInstruction

   
    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean restoreFromInstrClone()
    {

        inst_up_down_counter instr;

        // A failed base restore returns false with both slots untouched.
        if(base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // instClone must be an inst_up_down_counter here, or the cast throws InvalidCastException.
        instr = (inst_up_down_counter)instClone;
        
        pValRec0 = instr.pValRec0 ;
        pValRec1 = instr.pValRec1 ;

        return true;
    }


    //=======================================================
    // InstrParams
    //
    public override val_rec getInstValRec(int iParam)
    {   
        // Only indices 0 and 1 are valid; any other index returns null.
        if (iParam == 0)
        {
            return(pValRec0);
        }
        else if (iParam == 1)
        {
            return(pValRec1);
        }
        else
        {
            return(null);
        }
     }
    
    public override void setInstValRec(int iParam, val_rec p)
    {
        // Out-of-range indices leave both slots unchanged.
        if (iParam == 0) { pValRec0 = p; }

       if (iParam == 1) { pValRec1 = p; }
    }


    //=======================================================
    // Instr Enums
    //


  

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBoxInst()
    {
        // Counter is the only category flag that is true besides box and output; timer, normal,
        // bit/hex display and branch are all false.
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isOutputInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isNormalInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isTimerInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isCounterInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBitHexDisplayInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBranchInst()
    {
        return(false);
    }

    //=======================================================
    // Instr Catalog Data
    //

    
    public override String getInstrName(int instype)
    {
        // Two type codes are recognized; any other code gets the error text.
        if (instype == InstrTyp.COUNT_DOWN) 
        {
            return("COUNT DOWN");
        }
        else if (instype == InstrTyp.COUNT_UP) 
        {
            return("COUNT_UP");
        }
        else 
        {
            return("InstrName Error");
        }
    }

    public override String getInstrSymbol(int instype)
    {

        // Each valid symbol, "(CD)" or "(CU)", is four characters, which matches
        // getInstrSymbolLength.
        if (instype == InstrTyp.COUNT_DOWN)
        {
            return("(CD)");
        }
        else if (instype == InstrTyp.COUNT_UP)
        {
             return("(CU)");
        }
        else 
        {
             return("InstrSymbol Error");
        }
    }

    //---------------------------------------------
    // getInstrLength  Inherited from clsInstruction
    //

    public override int getInstrSymbolLength()
    {
        return(  4  );
    }

    //---------------------------------------------
    // getInstrPictureFilename  Inherited from clsInstruction
    //

    public override int getInst_ColValueOffset()
     {
         return (2);
     }

    public override String getDisplayPrompt()
    {
         // Same prompts as the timer: the current-value display prompt, and the target-value
         // operand prompt at index 2 for every parameter.
         return(inst_Prompts.p.sPrompt_cur);
    }

    public override String getOperPrompt(int iParam)
    {
         return(inst_Prompts.p.sPrompt_targ);
    }

    public override int getOperPromptIndex(int iParam)
    {
        return (2);
    }


    

    //===============================================
    // Instr config dialog boxes
    //   

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // Both directions are listed, as the class serves both.
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.COUNT_UP), InstrTyp.COUNT_UP);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.COUNT_DOWN), InstrTyp.COUNT_DOWN);
    }

    protected override unsafe void FillInstrValueCombo(DlgInstrValues dlg, Boolean bNewVal)
    {

        // add all counters, up/down based on type
        String s;
        int i;

        int iInstrType;

        // type is the instruction's own code held by the base class. COUNT_UP maps to COUNT_DOWN,
        // and every other code, COUNT_DOWN included, maps to COUNT_UP.
        if (type == InstrTyp.COUNT_UP) // count_up
        {
            iInstrType = InstrTyp.COUNT_DOWN;
        }
        else  // count_down
        {
            iInstrType = InstrTyp.COUNT_UP;
        }

        // Module1.AddCountCmds is handed to TraverseAllInsts as the callback, with iInstrType as
        // the code it is given; this happens before the unset counter values are added.
        Module1.TraverseAllInsts(&Module1.AddCountCmds, iInstrType, 0);  // add all insts of other dir


        // s becomes the fallback selection for an existing counter whose current value cannot be
        // selected.
        s = Module1.AddNextUnSetLLCounterVal(dlg, 0);  // add all next unset counter

        if (bNewVal == true)
        {
            // For a new counter the display-name check box is turned on and entry 0 of parameter 0
            // is selected, regardless of s; with every counter taken the list is empty.
            dlg.setUseDisplayNameCheckBox(true);
            if (dlg.InstrParamGetCount(0) > 0)
            {
                dlg.InstrParamSetSelected(0, 0);
            }
        }
        else
        {

            // A negative return from AddAndSelectCurInstVal drops the selection back to s.
            if (Module1.AddAndSelectCurInstVal(dlg) < 0)
            {

                dlg.InstrParamSetSelected(0, s);
            }

        }
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean ValidateInstrField(DlgInstrValues dlg)
    {


        val_rec pValRec;
        // Same array-name handling as the timer: bRes is returned unchanged, and parameter 1 is
        // filled only when it is blank after a passing check.
        Boolean bRes = base.ValidateInstrField(dlg); // call base turns off dialog


        // Turn Off Array Name Field
        if ((bRes == true) && (dlg.InstrParamGetSelectedString(1).Length == 0) && hasInstValRec(1))
        {
            pValRec = getInstValRec(1);

            // Null is tested before the record is used; an empty array name leaves the field
            // blank.
            if (pValRec != null && pValRec.hasArrayName() && pValRec.get_ArrayName().Length > 0)
            {
                dlg.InstrParamSetSelected(1, pValRec.get_ArrayName());
            }
        }

        return bRes;
    }


}


//===================================================
//
//
//    inst_reset
//
//===================================================
public class inst_reset : clsInstruction
{

    /// <summary>
    /// The single operand slot of the reset box.
    /// </summary>
    protected val_rec pValRec0;

    /// <summary>
    /// Only one parameter is declared; the type code is stored, but the name and symbol below never
    /// depend on it.
    /// </summary>
    public inst_reset(int instype)
        : base()  //  clsInstruction constructor
    {

        setInst_type(instype);

        setNumInstrAndParams(1);  // set here for specific instr type

        pValRec0 = null;

        set_instr_rowheight();
    }

    //---------------------------------------------------------
    // Note:  InstrRemove() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        VerifyParamBranchLabel() inherited from clsInstruction


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean restoreFromInstrClone()
    {
        inst_reset instr;

        // A failed base restore returns false before instClone is touched.
        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // The clone must be an inst_reset for this cast to succeed.
        instr = (inst_reset)instClone;

        pValRec0 = instr.pValRec0;
        
        return true;
    }


    //=======================================================
    // InstrParams
    //

    public override val_rec getInstValRec(int iParam)
    {

        // Only index 0 exists; every other index returns null.
        if (iParam == 0)
        {
            return (pValRec0);
        }
        else
        {
            return (null);
        }
    }

    public override void setInstValRec(int iParam, val_rec p)
    {

        // Any index other than 0 is ignored.
        if (iParam == 0)
        {
            pValRec0 = p;
        }
     }




    //=======================================================
    // Instr Enums
    //

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBoxInst()
    {
        // A box output instruction with neither the timer nor the counter flag set, even though
        // its value list is built from timer and counter values.
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isOutputInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isNormalInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isTimerInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isCounterInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBitHexDisplayInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBranchInst()
    {
        return(false);
    }


    //=======================================================
    // Instr Catalog Data
    //


    public override String getInstrName(int instype)
    {
        // "RESET" is returned for every type code, so unlike the other classes this never yields
        // the error text.
        return("RESET");
    }

    public override String getInstrSymbol(int instype)
    {
        // "(RST)" is five characters, matching the 5 from getInstrSymbolLength.
        return("(RST)");
    }
   

    //---------------------------------------------
    // getInstrLength  Inherited from clsInstruction
    //

    public override int getInstrSymbolLength()
    {
        return(5);
    }

    //---------------------------------------------
    // getInstrPictureFilename  Inherited from clsInstruction
    //

    public override int getInst_ColValueOffset()
     {
         // Offset 0 here, against 2 for timers and counters; the prompts below are blank and use
         // prompt index 0 for every parameter.
         return (0);
     }

    public override String getDisplayPrompt()
    {
         return(inst_Prompts.p.sBlank);
    }

    public override String getOperPrompt(int iParam)
    {
         return(inst_Prompts.p.sBlank);
    }

    public override int getOperPromptIndex(int iParam)
    {
        return (0);
    }

 
    //===============================================
    // Instr config dialog boxes
    //

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // Only RESET is offered in the type list.
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.RESET), InstrTyp.RESET);
    }

    protected override void FillInstrValueCombo(DlgInstrValues dlg, Boolean bNewVal)
    {

        // Candidate values for parameter 0 come from AddAllSetTimerLLVals first and
        // AddAllSetCounterLLVals second.
        int i = 0;

        // show all set timer range vals
       
        Module1.AddAllSetTimerLLVals(dlg, 0);  // show all set timers

         // show all set counter range vals
        Module1.AddAllSetCounterLLVals(dlg, 0);  // show all set counters


        // The check box and selection are set only when parameter 0 ends up with exactly one
        // entry, e.g. one timer and no counters gives a count of 1 and entry 0 is chosen; with
        // zero or several entries nothing is preselected here, and bNewVal is never consulted.
        if (dlg.InstrParamGetCount(0) == 1)
        {
            dlg.setUseDisplayNameCheckBox(true);
            dlg.InstrParamSetSelected(0, 0);
        }

    }

}



//===================================================
//
//
//    inst_add_sub_mul_div
//
//===================================================
public class inst_add_sub_mul_div : clsInstruction
{

    /// <summary>
    /// Slots for the three parameters of an arithmetic box; slot 0 pairs with the display prompt
    /// and slots 1 and 2 with the two operand prompts.
    /// </summary>
    protected val_rec pValRec0;
    protected val_rec pValRec1;
    protected val_rec pValRec2;

    /// <summary>
    /// One class serves ADD, SUBTRACT, MULTIPLY and DIVIDE; three parameters are declared before
    /// the row height is set.
    /// </summary>
    public inst_add_sub_mul_div(int instype)
        : base()  //  clsInstruction constructor
    {

        setInst_type(instype);

        setNumInstrAndParams(3);  // set here for specific instr type

        pValRec0 = null;
        pValRec1 = null;
        pValRec2 = null;

        set_instr_rowheight();
    }

    //---------------------------------------------------------
    // Note:  InstrRemove() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        VerifyParamBranchLabel() inherited from clsInstruction


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean restoreFromInstrClone()
    {
        inst_add_sub_mul_div instr;

        // A failed base restore returns false and leaves all three slots as they were.
        if (base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // The cast requires instClone to be an inst_add_sub_mul_div.
        instr = (inst_add_sub_mul_div)instClone;

        pValRec0 = instr.pValRec0;
        pValRec1 = instr.pValRec1;
        pValRec2 = instr.pValRec2;

        return true;
    }


    //=======================================================
    // InstrParams
    //


    public override val_rec getInstValRec(int iParam)
    {
        // Indices 0 to 2 map to the three slots; anything else, 3 included, returns null.
        if (iParam == 0)
        {
            return (pValRec0);
        }
        else if (iParam == 1)
        {
            return (pValRec1);
        }
        else if (iParam == 2)
        {
            return (pValRec2);
        }
        else
        {
            return (null);
        }
     }

    public override void setInstValRec(int iParam, val_rec p)
    {

        // Three independent tests; an index outside 0 to 2 matches none of them and changes
        // nothing.
        if (iParam == 0)
        {
            pValRec0 = p;
        }
        if (iParam == 1)
        {
            pValRec1 = p;
        }
        if (iParam == 2)
        {
            pValRec2 = p;
        }

     }



    //=======================================================
    // Instr Enums
    //

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBoxInst()
    {
        // Only box and output are true; every other category flag is false.
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isOutputInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isNormalInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isTimerInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isCounterInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBitHexDisplayInst()
    {
        return (false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBranchInst()
    {
        return(false);
    }

    //=======================================================
    // Instr Catalog Data
    //


    public override String getInstrName(int instype)
    {
        // Four recognized codes; any other code gets the error text.
        if (instype == InstrTyp.ADD) 
        {
            return("ADD");
        }
        else if (instype == InstrTyp.SUBTRACT) 
        {
            return("SUBTRACT");
        }
        else if (instype == InstrTyp.MULTIPLY) 
        {
            return("MULTIPLY");
        }
        else if (instype == InstrTyp.DIVIDE) 
        { 
            return("DIVIDE");
        }
        else 
        {
            return("InstrName Error");
        }

    }

    public override String getInstrSymbol(int instype)
    {
        // Each valid symbol is five characters, e.g. "(ADD)" or "(DIV)", matching
        // getInstrSymbolLength.
        if (instype == InstrTyp.ADD)
        {
            return("(ADD)");
        }
        else if (instype == InstrTyp.SUBTRACT)
        {
            return ("(SUB)");
        }
        else if (instype == InstrTyp.MULTIPLY)
        {
            return ("(MUL)");
        }
        else if (instype == InstrTyp.DIVIDE)
        {
            return ("(DIV)");
        }
        else 
        {
            return("InstrSymbol Error");
        }
    }

    //---------------------------------------------
    // getInstrLength  Inherited from clsInstruction
    //

    public override int getInstrSymbolLength()
    {
        return(  5  );
    }

    //---------------------------------------------
    // getInstrPictureFilename  Inherited from clsInstruction
    //

    public override int getInst_ColValueOffset()
     {
         return (2);
     }

    public override String getDisplayPrompt()
    {
         // Parameter 0 is described by the display prompt, so getOperPrompt has no case of its own
         // for it.
         return(inst_Prompts.p.sPrompt_display);
    }

    public override String getOperPrompt(int iParam)
    {
        // Parameter 1 gets the first operand prompt and parameter 2 the second; 0 and any other
        // index get an empty string.
        if (iParam == 1)
        {
             return(inst_Prompts.p.sPrompt_oper1);
        }
        else if (iParam == 2)
        {
             return(inst_Prompts.p.sPrompt_oper2);
        }
        else
        {
            return ("");
        }
    }

    public override int getOperPromptIndex(int iParam)
     {
        // Runs parallel to getOperPrompt: parameter 1 gives 4, parameter 2 gives 5, and every
        // other index gives 0.
        if (iParam == 1)
        {
             return(4);
        }
        else if (iParam == 2)
        {
             return(5);
        }
        else
        {
            return (0);
        }
     }


  
    //===============================================
    // Instr config dialog boxes
    //

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {

        // All four arithmetic kinds are offered in the type list, each with its own code.
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.ADD),      InstrTyp.ADD);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.SUBTRACT), InstrTyp.SUBTRACT);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.MULTIPLY), InstrTyp.MULTIPLY);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.DIVIDE),   InstrTyp.DIVIDE);
    }

    protected override void FillInstrValueCombo(DlgInstrValues dlg, Boolean bNewVal)
    {
        String s;
        int i;

        // show all unset, saved ints and multiword int vals
        Module1.AddAllUnSetRealMWVals(dlg, 0);
        // Real multiword values are added before int ones, and the next unset real and int values
        // follow.
        Module1.AddAllUnSetIntMWVals(dlg, 0);

        // show next unset,unsaved real val
        s = Module1.AddNextUnSetLLRealVal(dlg, 0);

        // Only the real value's string is kept in s; this int call's result is discarded, so the
        // fallback selection is always the next unset real value.
        Module1.AddNextUnSetLLIntVal(dlg, 0);  // show next unset,unsaved int val

        // The || short-circuits: for a new instruction AddAndSelectCurInstVal is never called and
        // s is selected at once; for an existing one, s is selected only when that call returns a
        // negative value.
        if (bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0)
        {
            dlg.InstrParamSetSelected(0, s);
        }

    }

 
}


//===================================================
//
//
//    inst_negate_squareroot
//
//===================================================
public class inst_negate_squareroot : clsInstruction 
{
    /// <summary>
    /// Slot 0 pairs with the display prompt and slot 1 with the single operand prompt.
    /// </summary>
    protected val_rec pValRec0 ;
    protected val_rec pValRec1 ;

    /// <summary>
    /// One class serves NEGATE and SQUARE_ROOT; two parameters are declared, both slots emptied,
    /// and the row height is set last.
    /// </summary>
    public inst_negate_squareroot(int instype)
        : base()  //  clsInstruction constructor
    {

        setInst_type(instype);

        setNumInstrAndParams(2);  // set here for specific instr type

        pValRec0 = null;
        pValRec1 = null;

        set_instr_rowheight();
     }

    //---------------------------------------------------------
    // Note:  InstrRemove() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        VerifyParamBranchLabel() inherited from clsInstruction


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean restoreFromInstrClone()
    {

        inst_negate_squareroot instr;

        // A failed base restore returns false before any slot is replaced.
        if(base.restoreFromInstrClone() == false)
        {
            return false;
        }

        // instClone must be an inst_negate_squareroot, or the cast throws.
        instr = (inst_negate_squareroot)instClone;
        
        pValRec0 = instr.pValRec0 ;
        pValRec1 = instr.pValRec1 ;

        return true;
    }


    //=======================================================
    // InstrParams
    //

    
    public override val_rec getInstValRec(int iParam)
    {
        // Indices 0 and 1 map to the slots; any other index returns null.
        if (iParam == 0)
        {
            return(pValRec0);
        }
        else if (iParam == 1)
        {
            return(pValRec1);
        }
        else
        {
            return(null);
        }
     }
    
    public override void setInstValRec(int iParam, val_rec p)
    {
        // Indices other than 0 and 1 are ignored.
        if (iParam == 0) { pValRec0 = p; }
        
        if (iParam == 1) { pValRec1 = p; }
     }



    //=======================================================
    // Instr Enums
    //

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBoxInst()
    {
        // Only box and output are true among the category flags.
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isOutputInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isNormalInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isTimerInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isCounterInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBitHexDisplayInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBranchInst()
    {
        return(false);
    }

    //=======================================================
    // Instr Catalog Data
    //


    public override String getInstrName(int instype)
    {
        // Two recognized codes; any other code gets the error text.
        if (instype == InstrTyp.NEGATE) 
        {
            return("NEGATE");
        }
        else if (instype == InstrTyp.SQUARE_ROOT) 
        {
            return("SQUARE ROOT");
        }
        else 
        {
            return("InstrName Error");
        }
    }

    public override String getInstrSymbol(int instype)
    {
        // "(NEG)" and "(SQR)" are both five characters, matching getInstrSymbolLength.
        if (instype == InstrTyp.NEGATE)
        {
             return("(NEG)");
        }
        else if (instype == InstrTyp.SQUARE_ROOT)
        {
            return ("(SQR)");
        }
        else 
        {
            return("InstrSymbol Error");
        }
    }

    //---------------------------------------------
    // getInstrLength  Inherited from clsInstruction
    //

    public override int getInstrSymbolLength()
    {
        return(  5  );
    }

    //---------------------------------------------
    // getInstrPictureFilename  Inherited from clsInstruction
    //

    public override int getInst_ColValueOffset()
     {
         return (2);
     }

    public override String getDisplayPrompt()
    {
         return(inst_Prompts.p.sPrompt_display);
    }

    public override String getOperPrompt(int iParam)
    {
        // Only parameter 1 has an operand prompt; parameter 0 is described by getDisplayPrompt and
        // every other index gets an empty string.
        if (iParam == 1)
        {
             return(inst_Prompts.p.sPrompt_oper);
        }
        else
        {
            return ("");
        }
    }

    public override int getOperPromptIndex(int iParam)
     {
        // Mirrors getOperPrompt: parameter 1 gives index 3, every other index gives 0.
        if (iParam == 1)
        {
             return(3);
        }
        else
        {
            return (0);
        }
     }



    //===============================================
    // Instr config dialog boxes
    //

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // Both kinds are listed, so the dialog can switch between negate and square root.
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.NEGATE), InstrTyp.NEGATE);
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.SQUARE_ROOT), InstrTyp.SQUARE_ROOT);
    }

    protected override void FillInstrValueCombo(DlgInstrValues dlg, Boolean bNewVal)
    {
        String s;
        int i;

        // show all unset, saved ints and multiword int vals
        Module1.AddAllUnSetRealMWVals(dlg, 0);
        Module1.AddAllUnSetIntMWVals(dlg, 0);


        // show next unset,unsaved real val
        s = Module1.AddNextUnSetLLRealVal(dlg, 0);

        // The int call's result is discarded, so s always holds the next unset real value returned
        // just above.
        Module1.AddNextUnSetLLIntVal(dlg, 0);  // show next unset,unsaved int val
        

        // A new instruction selects s without calling AddAndSelectCurInstVal; an existing one
        // falls back to s only when that call returns a negative value.
        if (bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0)
        {
            dlg.InstrParamSetSelected(0, s);
        }

    }

  
}



//===================================================
//
//
//    inst_clear 
//
//===================================================
public class inst_clear : clsInstruction
{
    /// <summary>
    /// The single slot that CLEAR writes to, null until set or restored.
    /// </summary>
    protected val_rec pValRec0 ;

    /// <summary>
    /// One parameter is declared, the slot emptied, and the row height set after type and parameter
    /// count.
    /// </summary>
    public inst_clear(int instype)
        : base()  //  clsInstruction constructor
    {

        setInst_type(instype);

        setNumInstrAndParams(1);  // set here for specific instr type

        pValRec0 = null;
        

        set_instr_rowheight();
     }

    //---------------------------------------------------------
    // Note:  InstrRemove() inherited from clsInstruction
    //        getInstrClone() inherited from clsInstruction
    //        VerifyParamBranchLabel() inherited from clsInstruction


    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean restoreFromInstrClone()
    {

        inst_clear instr;

        // A failed base restore returns false with the slot unchanged.
        if(base.restoreFromInstrClone() == false)
        {
            return false;
        }
        // The cast requires instClone to be an inst_clear.
        instr = (inst_clear)instClone;

        pValRec0 = instr.pValRec0 ;
       

        return true;
    }


    //=======================================================
    // InstrParams
    //

    
    public override val_rec getInstValRec(int iParam)
    {
        // Only index 0 exists; all others return null.
        if (iParam == 0)
        {
            return (pValRec0);
        }
        else
        {
            return (null);
        }
     }
    
    public override void setInstValRec(int iParam, val_rec p)
    {
        // Any index other than 0 is ignored.
        if (iParam == 0) { pValRec0 = p; }
        
      
     }




    //=======================================================
    // Instr Enums
    //

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBoxInst()
    {
        // Only box and output are true among the category flags.
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isOutputInst()
    {
        return(true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isNormalInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isTimerInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isCounterInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBitHexDisplayInst()
    {
        return(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override Boolean isBranchInst()
    {
        return(false);
    }

    //=======================================================
    // Instr Catalog Data
    //

    
    public override String getInstrName(int instype)
    {
        // CLEAR is the only recognized code; anything else gets the error text.
        if (instype == InstrTyp.CLEAR) 
        {
            return("CLEAR");
        }
        else 
        {
            return("InstrName Error");
        }
    }

    public override String getInstrSymbol(int instype)
    {
        if (instype == InstrTyp.CLEAR)
        {
             // "(CLR)" is five characters, matching getInstrSymbolLength.
             return("(CLR)");
        }
        else 
        {
             return("InstrSymbol Error");
        }
    }

    //---------------------------------------------
    // getInstrLength  Inherited from clsInstruction
    //

    public override int getInstrSymbolLength()
    {
        return(  5  );
    }

    //---------------------------------------------
    // getInstrPictureFilename  Inherited from clsInstruction
    //

    public override int getInst_ColValueOffset()
     {
         // Offset 0, as for reset, while the arithmetic, timer and counter boxes use 2.
         return (0);
     }

 

    public override String getDisplayPrompt()
    {
         // Parameter 0 gets the display prompt, while getOperPrompt returns the blank text at
         // prompt index 0 for every parameter.
         return(inst_Prompts.p.sPrompt_display);
    }

    public override String getOperPrompt(int iParam)
    {
         return(inst_Prompts.p.sBlank);
    }

    public override int getOperPromptIndex(int iParam)
     {
         return(0);
    }



    //===============================================
    // Instr config dialog boxes
    //

    protected override void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // Only CLEAR is offered in the type list.
        dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.CLEAR), InstrTyp.CLEAR);
    }

    protected override void FillInstrValueCombo(DlgInstrValues dlg, Boolean bNewVal)
    {

        String s;
        int i;

        // show all unset, saved real and int  vals
        Module1.AddAllUnSetRealMWVals(dlg, 0);
        // The same candidate list as the arithmetic boxes: unset real and int multiword values,
        // then the next unset real and int values.
        Module1.AddAllUnSetIntMWVals(dlg, 0);


        // show next unset,unsaved real val
        s = Module1.AddNextUnSetLLRealVal(dlg, 0);

        Module1.AddNextUnSetLLIntVal(dlg, 0);  // show next unset,unsaved int val


        // A new instruction selects s directly, skipping AddAndSelectCurInstVal; an existing one
        // uses s only when that call returns a negative value, and s is always the real value,
        // never the int one.
        if (bNewVal == true || Module1.AddAndSelectCurInstVal(dlg) < 0)
        {
            dlg.InstrParamSetSelected(0, s);
        }

    }

}
