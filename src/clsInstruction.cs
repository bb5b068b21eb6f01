/*
 * Each instruction is built by InstructionFactory from its type number, and the subclass supplies
 * its operand records through getInstValRec/setInstValRec. Everything else here reads that table:
 * layout sizing, operand-kind queries and the dialog. EditInstrFields fills a DlgInstrValues and
 * shows it. The dialog then calls back into DlgOnInstrTypeChanged and ValidateDlgInstrValues,
 * which reach the Module1 validators. The links lf/rt/up/dn, the grid position and a separately
 * held clone are plain state, set and read by the ladder code. They are only copied back when
 * restoreFromInstrClone runs.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LL2;

public abstract partial class clsInstruction
{
    /// <summary>
    /// Instruction type number; InstructionFactory, the static is*Inst tests and FillInstrTypeCombo
    /// all switch on it, and DlgOnInstrTypeChanged changes it in place.
    /// </summary>
    protected int type;
    protected int row;
    protected int col;
    /// <summary>
    /// Number of grid rows the instruction occupies; set_instr_rowheight computes it and stores it
    /// through setInst_rowheight.
    /// </summary>
    protected int rowheight;
    protected int i_num;
    protected int level;

    protected bool touched; // used in editing only. to store information about whether the instruction has been edited since the dialog was opened.
    protected bool is_output_branch; // used in editing only. to store information about whether the Add output button has been clicked on the output instruction's dialog.

    /// <summary>
    /// Count of operand slots, including slot 0 for the instruction value itself. Parameters are
    /// slots 1 to numInstrAndParams-1, and every loop over slots uses this as its upper bound.
    /// </summary>
    protected int numInstrAndParams;

    protected clsInstruction instClone; // the instr stores it's own clone - it isn't managed by the ScreenPointer's getLLObjClone() function because we don't want to deal with multiple copies of the same instruction.

    protected clsInstruction lf; // important pointers that define the structure of the ladder.
    protected clsInstruction rt; // used when surfing the ladder and doing everything by selecting what's under the cursor and doing stuff to it.
    protected clsInstruction up;
    protected clsInstruction dn;

    protected string sBlank; // used in SetupAllParamCombos(), and InstrParamSetLabel(), leftover from original code -- it makes the combobox label blank when it should be otherwise empty.
    /// <summary>
    /// Set from the argument of EditInstrFields so that DlgOnInstrTypeChanged, which runs later
    /// from the dialog, can refill the operand 0 combo with the same new/existing choice.
    /// </summary>
    protected bool bIsNewVal; // keeps track of whether we're editing a new instruction or one that's already in the ladder. this is so disgusting.

    public clsInstruction()
    {
        // Every field starts zeroed and unlinked; the factory's subclass constructors take it from
        // here with their own instype.
        type = 0;
        row = 0;
        col = 0;
        rowheight = 0;
        i_num = 0;
        level = 0;
        touched = false;
        is_output_branch = false;
        numInstrAndParams = 0;
        instClone = null;
        lf = null;
        rt = null;
        up = null;
        dn = null;
        sBlank = "";
    }

    /// <summary>
    /// Row height starts at 3 and is replaced by the timer value, then by the box value. When an
    /// instance is both a timer and a box, the box branch runs last and wins. Example: a box with a
    /// display prompt and prompts for operands 1 and 2, but not 3, gets 6 + 4 = 10.
    /// </summary>
    protected void set_instr_rowheight()
    {
        int rh = 3;

        if (this.isTimerInst())
        {
            if (Module1.NewTimerType())
            {
                rh = 9;
            }
            else
            {
                rh = 8;
            }
        }
        if (this.isBoxInst())
        {
            if (hasDisplayPrompt())
            {
                rh = 6;
            }
            else
            {
                rh = 4;
            }

            // Only the highest-numbered operand prompt present counts, so each test checks a
            // larger index first; having prompt 3 adds 6 whether or not 1 and 2 exist.
            if (hasOperPrompt(3))
            {
                rh = rh + 6;
            }        
            else if(hasOperPrompt(2))
            {
                rh = rh + 4;
            }
            else if(hasOperPrompt(1))
            {
                rh = rh + 2;
            }
        }
        setInst_rowheight(rh);
    }

    public clsInstruction getInst_Clone() { return instClone; }
    public void setInst_Clone(clsInstruction p) { instClone = p; }

    /// <summary>
    /// Restores a LLObject from it's clone. Called in the event that the user hits cancel on the edit instruction / add instr dialog, so they're editing a clone and then cancel.
    /// </summary>
    /// <returns>Correct pretty much all the time. We're pretty serious about making sure LLObjects have clones. It is the equivalent of delete the object, then put it back from memory, except instead of deleting and reallocating, we're just restoring the values.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool restoreFromInstrClone()
    {
        // No clone means nothing to restore; the caller gets false and the instruction keeps its
        // edited values.
        if (instClone == null)
        {
            return false;
        }
        type = instClone.type;
        row = instClone.row;
        col = instClone.col;
        i_num = instClone.i_num;
        level = instClone.level;
        touched = instClone.touched;
        is_output_branch = instClone.is_output_branch;
        numInstrAndParams = instClone.numInstrAndParams;
        // The neighbour links are copied back too, so the instruction returns to the place in the
        // ladder it held when the clone was taken.
        lf = instClone.lf;
        rt = instClone.rt;
        up = instClone.up;
        dn = instClone.dn;
        return true;
    }

    /// <summary>
    /// Completely removes the LLObject clone.
    /// </summary>
    public virtual void deleteInstrClone()
    {
        // The clone is disposed only when it implements IDisposable. The reference is always
        // cleared afterwards, so a later restoreFromInstrClone returns false.
        IDisposable dis;
        if (getInst_Clone() != null)
        {
            dis = getInst_Clone() as IDisposable;
            if (dis != null)
            {
                dis.Dispose();
            }
            setInst_Clone(null);
        }
    }

    /// <summary>
    /// Make sure you get it from the screen before you call this. This doesn't call the ScreenPointer function (which is where it used to be) because we never want to export an instruction clone -- it's always subject to die at any time.
    /// Clone the user is editing in the Edit Instruction Dlg
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool createInstrClone()
    {
        return createInstrClone(false);
    }

    /// <summary>
    /// Like @ref Instruction in SoftLadder
    /// </summary>
    /// <param name="instype">the ID number of the instruction in @ref module1.DrawInstruction.</param>
    /// <returns>The instruction object</returns>
    public static clsInstruction InstructionFactory(int instype)
    {
        // Each case group maps one type number range to the subclass that handles it, and the type
        // is passed on so one class can serve several related types. For example, types 15 to 18
        // all become inst_add_sub_mul_div.
        switch (instype)
        {
            case (int)LLData.inst.startbranch:
            case (int)LLData.inst.endbranch:
                return new inst_begin_end_branch(instype);
            case 3:
            case 4:
                return new inst_normally_open_or_closed(instype);
            case 5:
            case (int)LLData.inst.latch:
            case (int)LLData.inst.unlatch:
                return new inst_relay_latch_unlatch(instype);
            case 8:
                return new inst_one_shot(instype);
            case InstrTyp.TRUE_TIMER:
            case InstrTyp.FALSE_TIMER:
            case InstrTyp.ACCUM_TIMER:
                return new inst_true_false_accum_timer(instype);
            case InstrTyp.COUNT_UP:
            case InstrTyp.COUNT_DOWN:
                return new inst_up_down_counter(instype);
            case InstrTyp.RESET:
                return new inst_reset(instype);
            case InstrTyp.ADD:
            case InstrTyp.SUBTRACT:
            case InstrTyp.MULTIPLY:
            case InstrTyp.DIVIDE:
                return new inst_add_sub_mul_div(instype);
            case InstrTyp.NEGATE:
            case InstrTyp.SQUARE_ROOT:
                return new inst_negate_squareroot(instype);
            case InstrTyp.CLEAR:
                return new inst_clear(instype);
            case 22:
            case 23:
            case 24:
                return new inst_bitwise_and_or_xor(instype);
            case 25:
                return new inst_bitwise_not(instype);
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 31:
                return new inst_eq_ne_lt_gt_le_ge(instype);
            case 32:
                return new inst_compare_limits(instype);
            case 33:
                return new inst_move(instype);
            case 34:
                return new inst_move_masked(instype);
            case (int)en_INST_TYPES.Compare_Masked:
                return new inst_compare_masked(instype);
            case (int)en_INST_TYPES.Left_Shift:
            case (int)en_INST_TYPES.Right_Shift:
            case (int)en_INST_TYPES.Left_Wrap:
            case (int)en_INST_TYPES.Right_Wrap:
                return new inst_shift_wrap_left_right(instype);
            case (int)en_INST_TYPES.CLSS:
            case (int)en_INST_TYPES.CHSS:
                return new inst_lss_hss(instype);
            default:
                // An unknown type is reported through SystemError_Message but still yields an
                // inst_rec object, so callers always receive a non-null instruction.
                Module1.SystemError_Message(String.Format("InstructionFactory: Unknown type {0}", instype));
                return new inst_rec(instype);
        }
    }

    /// <summary>
    /// The instance tests give base defaults that a subclass may override. The static versions
    /// answer the same questions from a bare type number before any object exists.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isBranchInst()  
    {
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isBranchInst(int instype) // kind of confusing that we have one of each..
    {
        return (instype == (int)LLData.inst.startbranch || instype == (int)LLData.inst.endbranch);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isNormalInst()
    {
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isNormalInst(int instype)
    {
        return (instype == 3 || instype == 4);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isOutputInst()
    {
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isOutputInst(int instype)
    {
        // Types 5 to 41 count as outputs; 1 and 2 (branches) and 3 and 4 fall outside.
        if (instype >= 5 && instype <= 41)
        {
            return true;
        }
        return false; // XIC, XIO are not output instructions.
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isBoxInst()
    {
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isBoxInst(int instype)
    {
        // Types 9 to 41 count as boxes, a subrange of the output range.
        if (instype >= 9 && instype <= 41)
        {
            return true;
        }
        return false; // XIC, XIO and output terminals are not box instructions
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasInstParam(int iParam)
    {
        // A valid slot index lies in [0, numInstrAndParams). With numInstrAndParams = 3, indices
        // 0, 1 and 2 pass and 3 fails.
        return ((iParam >= 0) && (iParam < numInstrAndParams)) ? true : false; 
    }
    public int getNumInstrAndParams() { return numInstrAndParams; }
    public void setNumInstrAndParams(int n) { numInstrAndParams = n; }

    /// <summary>
    /// returns TRUE if p@ref parm_val_rec[iParam] is not NULL
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool hasInstValRec(int iParam)
    {
        // An index outside the slot range is rejected before getInstValRec is called, so the
        // subclass never sees an out-of-range index from here.
        return ((iParam < 0) || (iParam >= numInstrAndParams)) ? false : ((getInstValRec(iParam) != null)? true : false);
    }

    public static void freeInst(clsInstruction inst)
    {
        if (inst == null)
            return;
        // Each operand record is detached in turn. The loop stops at the first slot that is out of
        // range or already null, so records after a gap are left attached.
        for (int i = 0; inst.hasInstValRec(i); i++)
        {
            val_rec p = inst.getInstValRec(i);
            inst.setInstValRec(i, null);
        }
        // The instruction itself is disposed only if it implements IDisposable; otherwise this
        // method just detaches its records.
        IDisposable dis = inst as IDisposable;
        if (dis != null)
        {
            dis.Dispose();
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isTimerInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isCounterInst()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isBitHexDisplayInst()
    {
        return false;
    }

    /// <summary>
    /// Box instructions report an offset of 2 and all others 0.
    /// </summary>
    public virtual int getInst_ColValueOffset()
    {
        return (isBoxInst()) ? 2 : 0;
    }

    public virtual string getInstrName(int instype)
    {
        return "NULL INST";
    }

    public string getInstrName()
    {
        // Both parameterless forms look up the name or symbol for the current type through the
        // virtual per-type overload.
        return getInstrName(getInst_type());
    }

    public virtual string getInstrSymbol(int instype )
    {
        return "(NUL)";
    }

    public string getInstrSymbol()
    {
        return getInstrSymbol(getInst_type());
    }

    public virtual int getInstrSymbolLength()
    {
        // The length is measured on the symbol for the current type.
        return getInstrSymbol(getInst_type()).Length;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasOperPrompt(int iParam)
    {
        // Any non-empty prompt counts. set_instr_rowheight relies on this to decide how many
        // operand rows a box needs.
        return (getOperPrompt(iParam).Length > 0)? true : false;
    }

    public virtual string getOperPrompt(int iParam)
    {
        return "";
    }

    /// <summary>
    /// Used in ScreenPoint for SearchText. This is returned with getOperPrompt in the original LL source.
    /// </summary>
    public virtual int getOperPromptIndex(int iParam)
    {
        return 0;
    }

    /// <summary>
    /// we don't need this function because the prompt index is stored in the prompt object.
    /// </summary>
    public void setOperPromptIndex(int i, int idx)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasDisplayPrompt()
    {
        // A non-empty display prompt adds rows to a box in set_instr_rowheight.
        return (getDisplayPrompt().Length > 0) ? true : false;
    }

    public virtual string getDisplayPrompt()
    {    
        return "";
    }

    /// <summary>
    /// Width in character columns. Branches are always 1. Otherwise the width starts from entry 0's
    /// length, raised to at least 8, and a non-box returns that directly. A box also takes the
    /// longest of entries 1, 2 and so on, stops at the first missing entry, raises the result to at
    /// least 20 and adds 11. Example: a box whose longest entry is 25 characters gets 36; one whose
    /// longest is 12 gets 20 + 11 = 31.
    /// </summary>
    public virtual int getInst_colwidth()
    {
        if (this.isBranchInst())
            return 1;

        int len = get_EntryLength(0);
        if (len < 8)
            len = 8;
        
        if (this.isBoxInst() == false)
            return len;
        
        for (int i = 1; hasEntry(i); i++)
        {
            int str_len = get_EntryLength(i);
            if (str_len > len)
                len = str_len;
        }

        if (len < 20)
            len = 20;

        return len + 11;
    }

    /// <summary>
    /// The specification of the slot for this type from Module1.getParamEditSpec; a slot that
    /// has none gives null, so every isOperEdit*Allowed query and IsEditable report false.
    /// </summary>
    protected virtual unsafe sbyte *paramEditSpecification(int iParam)
    {
        return Module1.getParamEditSpec(getInst_type(), iParam);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool isOperEditOption(int iParam, sbyte ch)
    {
        /* edit_type can be one of the following: 
          I = INTEGER, R = REAL, H = MASK, B = BOOL, X = BIT,
          T = TIME, C = COUNT
          'a' = ANY  'c' = CONST  'l' = L/L  'r' = M/R  'w' = M/W
          'd' = TIME DELAY  ' '= NONE
          */
        sbyte *edit_type = paramEditSpecification(iParam);
        // An option is allowed when its character occurs anywhere in the slot's specification
        // string, so one slot can allow several kinds at once.
        return ((edit_type != null) && (Module1.strchr(edit_type, ch) != null)) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool IsEditable(int iParam)
    {
        // A slot is editable when it has a specification and that specification has at least one
        // character.
        sbyte *edit_type = paramEditSpecification(iParam);
        return ((edit_type != null) && (*edit_type != '\0')) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditRealAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'R');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditIntAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'I');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditMaskAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'H');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditBoolAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'B');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditBitAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'X');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditTimeAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'T');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditCountAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'C');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditNewTimeAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'Z');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditAnyFormAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'a');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditConstFormAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'c');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditLLFormAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'l');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditMRFormAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'r');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditMWFormAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'w');
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOperEditNewTimeFormAllowed(int iParam)
    {
        return isOperEditOption(iParam, (sbyte)'z');
    }

    public int getInst_type() { return type; }
    public void setInst_type(int t) { type = t; }

    /// <summary>
    /// Subclasses own the operand storage. Every slot-based helper here (hasInstValRec, get_Entry,
    /// freeInst, the dialog setup) reaches the records only through these two methods.
    /// </summary>
    public abstract val_rec getInstValRec(int iParam);
    public abstract void setInstValRec(int iParam, val_rec p);

    public int getInst_row() { return row; }
    public void setInst_row(int r) { row = r; }

    public int getInst_col() { return col; }
    public void setInst_col(int r) { col = r; }

    public int getInst_rowheight() { return rowheight; }
    public void setInst_rowheight(int r) { rowheight = r; }

    public int getInst_inum() { return i_num; }
    public void setInst_inum(int n) { i_num = n; }

    public int getInst_level() { return level; }
    public void setInst_level(int n) { level = n; }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getInst_touched() { return touched; }
    public void setInst_touched([MarshalAs(UnmanagedType.U1)] bool b) { touched = b; }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getInst_IsOutputBranch() { return is_output_branch; }
    public void setInst_IsOutputBranch([MarshalAs(UnmanagedType.U1)] bool b) { is_output_branch = b; }

    public clsInstruction getInst_left() { return lf; }
    public void setInst_left(clsInstruction p) { lf = p; }

    public clsInstruction getInst_right() { return rt; }
    public void setInst_right(clsInstruction p) { rt = p; }

    public clsInstruction getInst_up() { return up; }
    public void setInst_up(clsInstruction p) { up = p; }

    public clsInstruction getInst_down() { return dn; }
    public void setInst_down(clsInstruction p) { dn = p; }

    [return: MarshalAs(UnmanagedType.U1)]
    protected virtual bool isValidTypeChange(int newType)
    {
        return true;
    }

    /// <summary>
    /// The combo is reset before it is refilled so that repeated setup does not duplicate items.
    /// The current type is then selected by its name, and the combo can be changed only in edit
    /// mode.
    /// </summary>
    protected virtual void SetupInstrTypeCombo(DlgInstrValues dlg)
    {
        dlg.InstrTypeResetCombo();
        FillInstrTypeCombo(dlg);
        dlg.InstrTypeSetSelected(getInstrName());
        dlg.InstrTypeEnabled(Module1.IsEditMode());
    }

    protected virtual void FillInstrTypeCombo(DlgInstrValues dlg)
    {
        // Only types in the same family as the current one are offered, so a type change can never
        // move the instruction into another subclass. Types 19, 20 and 33 share one list, with 33
        // first. Types without a case, such as 1, 2, 40 and 41, leave the combo empty.
        switch (getInst_type())
        {
            case 3:
            case 4:
                dlg.InstrTypeAddComboItem(getInstrName(3), 3);
                dlg.InstrTypeAddComboItem(getInstrName(4), 4);
                break;
            case 5:
            case (int)LLData.inst.latch:
            case (int)LLData.inst.unlatch:
            case 8:
                dlg.InstrTypeAddComboItem(getInstrName(5), 5);
                dlg.InstrTypeAddComboItem(getInstrName((int)LLData.inst.latch), (int)LLData.inst.latch);
                dlg.InstrTypeAddComboItem(getInstrName((int)LLData.inst.unlatch), (int)LLData.inst.unlatch);
                dlg.InstrTypeAddComboItem(getInstrName(8), 8);
                break;
            case InstrTyp.TRUE_TIMER:
            case InstrTyp.FALSE_TIMER:
            case InstrTyp.ACCUM_TIMER:
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.TRUE_TIMER), InstrTyp.TRUE_TIMER);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.FALSE_TIMER), InstrTyp.FALSE_TIMER);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.ACCUM_TIMER), InstrTyp.ACCUM_TIMER);
                break;
            case InstrTyp.COUNT_UP:
            case InstrTyp.COUNT_DOWN:
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.COUNT_UP), InstrTyp.COUNT_UP);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.COUNT_DOWN), InstrTyp.COUNT_DOWN);
                break;
            case InstrTyp.RESET:
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.RESET), InstrTyp.RESET);
                break;
            case InstrTyp.ADD:
            case InstrTyp.SUBTRACT:
            case InstrTyp.MULTIPLY:
            case InstrTyp.DIVIDE:
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.ADD), InstrTyp.ADD);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.SUBTRACT), InstrTyp.SUBTRACT);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.MULTIPLY), InstrTyp.MULTIPLY);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.DIVIDE), InstrTyp.DIVIDE);
                break;
            case InstrTyp.NEGATE:
            case InstrTyp.SQUARE_ROOT:
            case 33:
                dlg.InstrTypeAddComboItem(getInstrName(33), 33);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.NEGATE), InstrTyp.NEGATE);
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.SQUARE_ROOT), InstrTyp.SQUARE_ROOT);
                break;
            case InstrTyp.CLEAR:
                dlg.InstrTypeAddComboItem(getInstrName(InstrTyp.CLEAR), InstrTyp.CLEAR);
                break;
            case 22:
            case 23:
            case 24:
                dlg.InstrTypeAddComboItem(getInstrName(22), 22);
                dlg.InstrTypeAddComboItem(getInstrName(23), 23);
                dlg.InstrTypeAddComboItem(getInstrName(24), 24);
                break;
            case 25:
                dlg.InstrTypeAddComboItem(getInstrName(25), 25);
                break;
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 31:
                dlg.InstrTypeAddComboItem(getInstrName(26), 26);
                dlg.InstrTypeAddComboItem(getInstrName(27), 27);
                dlg.InstrTypeAddComboItem(getInstrName(28), 28);
                dlg.InstrTypeAddComboItem(getInstrName(29), 29);
                dlg.InstrTypeAddComboItem(getInstrName(30), 30);
                dlg.InstrTypeAddComboItem(getInstrName(31), 31);
                break;
            case 32:
                dlg.InstrTypeAddComboItem(getInstrName(32), 32);
                break;
            case 34:
                dlg.InstrTypeAddComboItem(getInstrName(34), 34);
                break;
            case (int)en_INST_TYPES.Compare_Masked:
                dlg.InstrTypeAddComboItem(getInstrName((int)en_INST_TYPES.Compare_Masked), (int)en_INST_TYPES.Compare_Masked);
                break;
            case (int)en_INST_TYPES.Left_Shift:
            case (int)en_INST_TYPES.Right_Shift:
            case (int)en_INST_TYPES.Left_Wrap:
            case (int)en_INST_TYPES.Right_Wrap:
                dlg.InstrTypeAddComboItem(getInstrName((int)en_INST_TYPES.Left_Shift), (int)en_INST_TYPES.Left_Shift);
                dlg.InstrTypeAddComboItem(getInstrName((int)en_INST_TYPES.Right_Shift), (int)en_INST_TYPES.Right_Shift);
                dlg.InstrTypeAddComboItem(getInstrName((int)en_INST_TYPES.Left_Wrap), (int)en_INST_TYPES.Left_Wrap);
                dlg.InstrTypeAddComboItem(getInstrName((int)en_INST_TYPES.Right_Wrap), (int)en_INST_TYPES.Right_Wrap);
                break;
        }
    }

    protected virtual void SetupInstructionValue(DlgInstrValues dlg, [MarshalAs(UnmanagedType.U1)] bool bNewVal)
    {
        // The display-name checkbox is cleared here; EditInstrFields sets it again afterwards for
        // an existing instruction.
        dlg.setUseDisplayNameCheckBox(false);
        dlg.InstrParamResetCombo(0);
        FillInstrValueCombo(dlg, bNewVal);

        // Outside edit mode the value combo is filled but locked, so it can be viewed and not
        // changed.
        if (!Module1.IsEditMode()) // do not allow editing of instr entry
        {
            dlg.InstrParamEnable(0, false);
            dlg.UseDisplayNameEnabled(false);
        }
    }

    protected virtual unsafe void SetupAllParamCombos(DlgInstrValues dlg)
    {
        int iParam;

        /* Set up combos for all params */
        dlg.SetFormSizeShowParams(getNumInstrAndParams() - 1);

        for (iParam = 1; iParam < getNumInstrAndParams(); iParam++)
        {
            dlg.InstrParamEnable(iParam, true);
            // Each parameter combo is filled before ConfigureParamCombo looks for the current
            // value's name in it.
            FillParamCombo(
                dlg,
                iParam,
                Module1.getMRTypeTest(this, iParam)
                );
            ConfigureParamCombo(dlg, iParam, getOperPrompt(iParam));
        }
    }

    protected virtual void ConfigureParamCombo(DlgInstrValues dlg, int iParam, string prompt)
    {
        string s;
        val_rec p = null;
        
        s = null;
        dlg.InstrParamEnable(iParam, true);
        dlg.InstrParamSetLabel(iParam, prompt);
        // A slot with no record keeps its label and stays enabled, with nothing selected.
        if (hasInstValRec(iParam))
        {
            p = getInstValRec(iParam);
            s = Module1.MakeCBNameString(p); // get name string of param overriden in subtypes
            int sel = dlg.InstrParamFindStringExact(iParam, s);
            // An exact match in the filled list is selected. Otherwise the current name is
            // inserted at the top and selected, so the existing value always shows even when the
            // list does not offer it.
            if (sel >= 0)
            {
                dlg.InstrParamSetSelected(iParam, sel);
            }
            else
            {
                dlg.InstrParamInsertComboItem(iParam, 0, s, null);
                dlg.InstrParamSetSelected(iParam, s);
            }
            // In tune-constants mode, only records whose array type lies between 13 and 17
            // inclusive stay editable and get focus; every other parameter is disabled.
            if (Module1.TuneConstantOnly()) // tune constants only
            {
                if ((p.get_array_type() < (byte)Program.Ladder.ArrayData.Cons_r_array) || (p.get_array_type() > (byte)Program.Ladder.ArrayData.Cons_c_array))
                    dlg.InstrParamEnable(iParam, false);
                    
                else
                    dlg.InstrParamSetFocus(iParam);
            }
            else if (!Module1.IsEditMode())
            {
                // do not allow combo text to be edited
                 dlg.InstrParamEnable(iParam, false);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EditInstrFields([MarshalAs(UnmanagedType.U1)] bool bNewVal) // yuck!  It was better in the old version, where we cloned stuff, instead of having to set all these booleans, flags, and keep track of what state we're in, then restore what we cloned if the user hits cancel.
        // since the new dlgs clone the object internally, we can take out everything related to the clone but we have to keep bisNewVal, since it's public via this object (in this function).
    {
        // The title is chosen in priority order. Tune-constants mode wins over a new instruction,
        // and a new instruction wins over edit mode. Only the remaining read-only case also
        // disables OK.
        DlgInstrValues dlg = null;
        val_rec p = null;

        bIsNewVal = bNewVal;
        dlg = new DlgInstrValues(this);

        Module1.MarkSet(); // This is called once to mark the old page

        if (Module1.TuneConstantOnly()) // Tune constants only
        {
            dlg.SetTitle("View Instruction and Tune Constants");
        }
        else if (bNewVal) // new instruction
        {
            dlg.SetTitle("Add Instruction");
        }
        else if (Module1.IsEditMode()) // editing an instruction
        {
            dlg.SetTitle("Edit Instruction");
        }
        else // can't change a running program
        {
            dlg.SetTitle("View Instruction");
            dlg.EnableOKButton(false); // If it's cant be edited, it can't be ok'd either.
        }

        // Setup runs in this order: type list, then instruction value list, then parameter combos.
        // The parameter setup needs the slot count and operand prompts of the current type.
        SetupInstrTypeCombo(dlg);
        SetupInstructionValue(dlg, bNewVal);
        SetupAllParamCombos(dlg);

        // The existing value is selected and its display-name flag restored only after
        // SetupInstructionValue has reset combo 0 and cleared the checkbox. Done earlier, both
        // would be wiped.
        if((!bNewVal) && (hasInstValRec(0)))
        {
            p = getInstValRec(0);
            dlg.InstrParamSetSelected(0, Module1.MakeCBNameString(p));
            dlg.setUseDisplayNameCheckBox(p.useDisplayName());
        }

        DialogResult DlgReturn = dlg.ShowDialog();
        dlg.Dispose();

        // Cancel is the only result treated as failure; any other dialog result returns true.
        if (DlgReturn == DialogResult.Cancel)
        {
            return false;
        }
        return true; // But this doesn't mean that the instr is stored, it's still in the clone.
    }

    public virtual void DlgOnInstrTypeChanged(DlgInstrValues dlg)
    {
        int newType;
        int oldType;

        // Picking the type that is already current does nothing, so reselecting an item does not
        // clear operand 0.
        newType = dlg.InstrTypeGetSelectedValue();

        // Do not want a constant instruction.
        if (getInst_type() == newType)
            return;

        /* verify if allowed */
        if (!isValidTypeChange(newType))
        {
            return;
        }
        // The new type is stored at once, before any validation of the fields. A refused change
        // returns earlier and leaves the type untouched.
        oldType = getInst_type();
        setInst_type(newType);
        /* update operand 0 combo list */
        if ( (oldType == (int)LLData.inst.unlatch) || (newType == (int)LLData.inst.unlatch) )
        {
            // The operand 0 list is rebuilt here only when type 7 is involved, using the
            // new/existing flag saved by EditInstrFields.
            dlg.InstrParamResetCombo(0);
            FillInstrValueCombo(dlg, bIsNewVal);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool ValidateInstrField(DlgInstrValues dlg)
    {
        /* use generic field validatation routine */
        return Module1.gblValidateInstrField(dlg, this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool ValidateParamField(DlgInstrValues dlg, int iParam)
    {
        /* use generic field validation routine */
        return Module1.gblValidateParamField(dlg, this, iParam);
    }

    public virtual void ValidateDisplayNameField(DlgInstrValues dlg)
    {
        Module1.gblValidateDisplayNameField(dlg, this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool ValidateDlgInstrValues(DlgInstrValues dlg)
    {
        int iParam;
        bool bError = false;
        int end = getNumInstrAndParams();

        // Every slot's error marker is cleared first so that markers from an earlier failed
        // attempt do not remain on fields that are now valid.
        for (iParam = 0; iParam < end; iParam++)
        {
            dlg.setErrorProvider(iParam, "");
        }
        if (!ValidateInstrField(dlg)) // validates both  instr val_rec and instr type
        {
            dlg.setErrorProvider(0, "Invalid instruction value");
            bError = true;
        }
        // Validation continues after the first failure so that every invalid parameter is marked
        // in a single pass.
        for (iParam = 1; iParam < end; iParam++)
        {
            if (!ValidateParamField(dlg, iParam))
            {
                dlg.setErrorProvider(iParam, "Invalid parameter value");
                bError = true;
            }
        }
        // Display-name validation runs only when the instruction value and all parameters have
        // passed.
        if (bError)
        {
            return false;
        }
        else
        {
            ValidateDisplayNameField(dlg);
            return true;
        }
    }

    /// <summary>
    /// TRUE if p_instr_param_value_array[iParam] associated with the instruction.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasEntry(int iParam)
    {
        return hasInstValRec(iParam);
    }

    /// <summary>
    /// Returns the number of characters in the iParam entry in the instruction.
    /// </summary>
    public int get_EntryLength(int iParam)
    {
        // Returns 0 for a missing slot, so width sums treat absent entries as empty without
        // calling get_Entry.
        return ((hasEntry(iParam)) ? get_Entry(iParam).Length : 0);
    }

    /// <summary>
    /// Reads the record directly, with no range or null check; callers must first confirm that
    /// hasEntry is true, as get_EntryLength does.
    /// </summary>
    public string get_Entry(int iParam)
    {
        return getInstValRec(iParam).get_ValRecEntry();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool instIsSelected()
    {
        // Selection is reference identity with the screen's current instruction. An equal copy
        // such as the clone never counts as selected.
        return ((this == LLData.pLLData.theScreen.getCur_inst()) ? true : false);
    }
}
