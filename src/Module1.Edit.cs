/*
 * Editing the ladder: instructions are made by clsInstruction.InstructionFactory and linked into
 * the current rung after or before the cursor instruction; branches are columns of start (type 1)
 * or end (type 2) instructions joined by up/down links, each lower one beginning or ending a leg.
 * The instruction dialog reads every slot's text back through gblValidateInstrField and
 * gblValidateParamField: a name resolves through the name table or the array form that
 * get_arraytype reads ("lb[3]", with ":dn" and the like for a timer or counter bit), a constant
 * through edit_constant and the parsers atm..atr, and what a slot accepts comes from its edit
 * specification (getParamEditSpec). Every change lays the rung out again, marks the application
 * changed and redraws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using LL2;

partial class Module1
{
    /// <summary>
    /// Edit specification of each slot by instruction type (the index) and slot (separated by
    /// '|'), in the letters isOperEditOption reads: kinds I R H B T C, forms a c l r w.
    /// </summary>
    static readonly string[] paramEditSpecs = {
        "", "", "",                                                 // 0, start and end branch
        "Brwl", "Brwl",                                             // contacts
        "Bwl", "Bwl", "Bwl", "Bwl",                                 // relay, latch, unlatch, one shot
        "Tl|Tc", "Tl|Tc", "Tl|Tc", "Cl|Cc", "Cl|Cc", "TCl",         // timers, counters, reset
        "IRwl|IRa|IRa", "IRwl|IRa|IRa", "IRwl|IRa|IRa", "IRwl|IRa|IRa", // add, sub, mul, div
        "IRwl|IRa", "IRwl|IRa", "IRwl",                             // negate, square root, clear
        "Iwl|IHa|IHa", "Iwl|IHa|IHa", "Iwl|IHa|IHa", "Iwl|IHa",     // and, or, xor, not
        "Bwl|IRa|IRa", "Bwl|IRa|IRa", "Bwl|IRa|IRa", "Bwl|IRa|IRa", "Bwl|IRa|IRa", "Bwl|IRa|IRa",
        "Bwl|IRa|IRa|IRa", "IRwl|IRa", "Iwl|IHa|IHa", "Bwl|IHa|IHa|IHa", // limits, move, move/compare masked
        "Iwl|IHa|Ia", "Iwl|IHa|Ia", "Iwl|IHa|Ia", "Iwl|IHa|Ia",     // shifts and wraps
        "Rwl|IRa|IRa", "Rwl|IRa|IRa"                                // lss, hss
    };
    static readonly Dictionary<string, IntPtr> paramEditSpecStrings = new Dictionary<string, IntPtr>();

    /// <summary>
    /// The C string of a slot's specification, made once and kept; null when the slot has none.
    /// </summary>
    internal static unsafe sbyte* getParamEditSpec(int type, int iParam)
    {
        IntPtr p;
        if (type < 0 || type >= paramEditSpecs.Length) return null;
        string[] slots = paramEditSpecs[type].Split('|');
        if (iParam < 0 || iParam >= slots.Length || slots[iParam].Length == 0) return null;
        if (!paramEditSpecStrings.TryGetValue(slots[iParam], out p))
        {
            p = Marshal.StringToHGlobalAnsi(slots[iParam]);
            paramEditSpecStrings.Add(slots[iParam], p);
        }
        return (sbyte*)p;
    }

    internal static bool append_inst(int type, bool interactive) { return add_inst(type, interactive, false); }
    internal static bool insert_inst(int type, bool interactive) { return add_inst(type, interactive, true); }

    /// <summary>
    /// Links a new instruction after (or before) the cursor instruction, or at the end of the top
    /// row when there is none. A new one goes after a whole branch rather than after a leg's end,
    /// and before a whole branch rather than before a leg's start. Interactively the dialog opens
    /// at once and Cancel takes the instruction out again (edit_or_delete_inst).
    /// </summary>
    static bool add_inst(int type, bool interactive, bool before)
    {
        rung_rec rung = LLData.pLLData.theScreen.getCur_rung();
        clsInstruction cur = LLData.pLLData.theScreen.getCur_inst();
        clsInstruction inst = null;

        if (clsInstruction.isBranchInst(type))
        {
            branch_dn(type);
            return true;
        }
        if (rung == null || rung.isCommentRung() || rung == LLData.pLLData.begin_Rung || rung == LLData.pLLData.end_Rung)
        {
            return false;
        }

        inst = clsInstruction.InstructionFactory(type);
        if (cur == null)
        {
            for (cur = rung.getRung_firstinst(); cur != null && cur.getInst_right() != null; cur = cur.getInst_right()) { }
            before = false;
        }
        if (cur == null)
        {
            rung.setRung_firstinst(inst);
            inst.setInst_level(1);
        }
        else
        {
            if (cur.getInst_type() == (before ? (int)LLData.inst.startbranch : (int)LLData.inst.endbranch))
            {
                while (cur.getInst_up() != null) cur = cur.getInst_up();
            }
            link_inst(rung, cur, inst, before);
        }
        LLData.pLLData.last_added_Inst = inst;
        LLData.pLLData.theScreen.setCur_inst(inst);

        if (interactive && !edit_or_delete_inst(inst))
        {
            update_cur_rung(false);
            return false;
        }
        update_cur_rung(true);
        return true;
    }

    static void link_inst(rung_rec rung, clsInstruction cur, clsInstruction inst, bool before)
    {
        if (before)
        {
            inst.setInst_left(cur.getInst_left());
            inst.setInst_right(cur);
            if (cur.getInst_left() != null) cur.getInst_left().setInst_right(inst);
            else rung.setRung_firstinst(inst);
            cur.setInst_left(inst);
        }
        else
        {
            inst.setInst_left(cur);
            inst.setInst_right(cur.getInst_right());
            if (cur.getInst_right() != null) cur.getInst_right().setInst_left(inst);
            cur.setInst_right(inst);
        }
        inst.setInst_level(cur.getInst_level());
    }

    /// <summary>
    /// Lays the current rung out again, marks the application changed when asked, and redraws.
    /// </summary>
    static void update_cur_rung(bool changed)
    {
        rung_rec rung = LLData.pLLData.theScreen.getCur_rung();
        if (rung.getRung_firstinst() != null)
        {
            setup_col_row_values(rung, rung.getRung_row());
        }
        if (changed) SetAppChanged();
        RedrawScreen();
    }

    /// <summary>
    /// Adds a leg at the bottom of a branch column: type 1 under the start column the cursor is on,
    /// or a new start put before the cursor instruction (the cursor moves to the new leg, ready
    /// for instructions); type 2 under the end column the cursor is on, or a new end put after the
    /// cursor instruction, and the open leg of the rung (find_open_branch) is joined to it. An end
    /// must lie to the right of that leg's start, on a row above the leg.
    /// </summary>
    internal static unsafe void branch_dn(int type)
    {
        rung_rec rung = LLData.pLLData.theScreen.getCur_rung();
        clsInstruction cur = LLData.pLLData.theScreen.getCur_inst();
        clsInstruction open = null;
        clsInstruction top, leg;
        int max_level = 0;

        if (rung == null || rung.isCommentRung() || rung == LLData.pLLData.begin_Rung || rung == LLData.pLLData.end_Rung || !clsInstruction.isBranchInst(type))
        {
            return;
        }
        if (cur == null) cur = rung.getRung_firstinst();
        if (type == (int)LLData.inst.endbranch)
        {
            find_open_branch(rung.getRung_firstinst(), ref open);
            if (open == null || cur == null || cur.getInst_level() >= open.getInst_level() || !FindDownConnection(FindBranchTop(open), cur, &max_level))
            {
                Error_Message("There is no open branch to end here.");
                return;
            }
        }

        top = cur;
        if (cur == null || cur.getInst_type() != type)
        {
            top = clsInstruction.InstructionFactory(type);
            if (cur == null)
            {
                rung.setRung_firstinst(top);
                top.setInst_level(1);
            }
            else
            {
                link_inst(rung, cur, top, type == (int)LLData.inst.startbranch);
            }
        }
        for (leg = top; leg.getInst_down() != null; leg = leg.getInst_down()) { }
        leg.setInst_down(clsInstruction.InstructionFactory(type));
        leg.getInst_down().setInst_up(leg);
        leg.getInst_down().setInst_level(leg.getInst_level() + 1);
        leg = leg.getInst_down();
        if (type == (int)LLData.inst.endbranch)
        {
            open.setInst_right(leg);
            leg.setInst_left(open);
        }
        LLData.pLLData.theScreen.setCur_inst((type == (int)LLData.inst.startbranch) ? leg : top);
        update_cur_rung(true);
    }

    /// <summary>
    /// The branch command at a picked place: left of the first instruction it starts a branch at
    /// the front of the rung; exactly on a start or end column it adds a leg to that column;
    /// elsewhere it ends the rung's open leg at the cursor, or starts a branch there when no leg
    /// is open.
    /// </summary>
    internal static void process_branch_case(bool curInstSelectedExactly, bool insertToTheLeft)
    {
        rung_rec rung = LLData.pLLData.theScreen.getCur_rung();
        clsInstruction cur = LLData.pLLData.theScreen.getCur_inst();
        clsInstruction open = null;

        if (rung == null || rung.isCommentRung())
        {
            return;
        }
        if (insertToTheLeft)
        {
            LLData.pLLData.theScreen.setCur_inst(rung.getRung_firstinst());
            branch_dn((int)LLData.inst.startbranch);
        }
        else if (curInstSelectedExactly && cur != null && cur.isBranchInst())
        {
            branch_dn(cur.getInst_type());
        }
        else
        {
            find_open_branch(rung.getRung_firstinst(), ref open);
            branch_dn((open != null) ? (int)LLData.inst.endbranch : (int)LLData.inst.startbranch);
        }
    }

    /// <summary>
    /// Opens the cursor instruction's dialog on a clone: OK keeps the edit and frees the
    /// constants it replaced, Cancel puts the instruction back as the clone holds it.
    /// </summary>
    internal static bool EditCurInst()
    {
        clsInstruction inst = LLData.pLLData.theScreen.getCur_inst();
        val_rec old = null;

        if (inst == null || inst.isBranchInst())
        {
            return false;
        }
        inst.createInstrClone(false);
        if (inst.EditInstrFields(false) == false)
        {
            inst.restoreFromInstrClone();
            inst.deleteInstrClone();
            update_cur_rung(false);
            return false;
        }
        for (int i = 0; i < inst.getNumInstrAndParams(); i++)
        {
            old = inst.getInst_Clone().getInstValRec(i);
            if (old != null && old != inst.getInstValRec(i) && old.get_array_type() >= (byte)Program.Ladder.ArrayData.Cons_r_array && old.get_array_type() <= (byte)Program.Ladder.ArrayData.Cons_b_array)
            {
                old.set_ArrayName(null);
            }
        }
        inst.deleteInstrClone();
        update_cur_rung(!TuneConstantOnly());
        return true;
    }

    /// <summary>
    /// Edits the text of a comment rung through GetInputStr; an empty text or Cancel keeps the old
    /// comment.
    /// </summary>
    internal static unsafe bool edit_comment(rung_rec pRung)
    {
        d.ag buf;
        sbyte* sz = (sbyte*)&buf;
        sbyte* prompt = stackalloc sbyte[32];

        if (pRung == null || !pRung.isCommentRung())
        {
            return false;
        }
        sz[0] = 0;
        if (pRung.hasCommentString())
        {
            CopyBufString(&buf, pRung.getCommentString());
        }
        StringToASCIIZ("Comment:", prompt);
        if (!GetInputStr(sz, prompt))
        {
            return false;
        }
        pRung.setCommentString(sz);
        SetAppChanged();
        RedrawScreen();
        return true;
    }

    internal static bool gblValidateInstrField(DlgInstrValues dlg, clsInstruction inst)
    {
        return !inst.hasInstParam(0) || ValidateField(dlg, inst, 0);
    }

    internal static bool gblValidateParamField(DlgInstrValues dlg, clsInstruction inst, int iParam)
    {
        return !inst.hasInstParam(iParam) || ValidateField(dlg, inst, iParam);
    }

    /// <summary>
    /// Reads one slot's text: the value the slot holds, shown unchanged, stays; a constant goes
    /// through edit_constant; anything else must name a value the slot accepts. Slot 0 also takes
    /// the timer's or counter's preset record and a "display name @ operand" entry.
    /// </summary>
    static unsafe bool ValidateField(DlgInstrValues dlg, clsInstruction inst, int iParam)
    {
        string typed = null, orig = null;
        val_rec rec = dlg.InstrParamGetSelected(iParam, ref typed, ref orig);
        val_rec cur = inst.getInstValRec(iParam);
        string s = (typed != null) ? typed.Trim() : "";
        sbyte* sz = stackalloc sbyte[260];
        bool error_msg = false;

        if (s.Length == 0)
        {
            return false;
        }
        if (cur != null && (cur.hasArrayName() || cur.hasMoeName()) && s == MakeCBNameString(cur))
        {
            return true;
        }
        StringToASCIIZ(s, sz);
        if (rec == null || s != orig)
        {
            if (bIsConstant(sz))
            {
                return edit_constant(sz, inst, iParam, &error_msg, TuneConstantOnly(), inst.hasInstValRec(0) ? inst.getInstValRec(0).get_array_type() : 0);
            }
            rec = FindValRecForEntry(s);
        }
        if (rec == null || !IsValRecAllowed(inst, iParam, rec))
        {
            return false;
        }
        inst.setInstValRec(iParam, rec);
        if (iParam == 0 && !rec.hasSuffixStr())
        {
            setup_time_or_count_cons(inst, 0, rec.get_array_type(), rec.get_array_index());
        }
        if (iParam == 0 && CheckAddDisplayNm(sz, rec))
        {
            dlg.SetDisplayName(rec.get_DisplayName());
        }
        return true;
    }

    /// <summary>
    /// The record a typed name stands for: the operand after an '@', found in the name table,
    /// read in the array form (two letters for get_arraytype and an index checked by
    /// IsValidArrayIndex) or found by its moe name, then its ':' suffix record when a timer or
    /// counter bit or word is named.
    /// </summary>
    static unsafe val_rec FindValRecForEntry(string s)
    {
        int i = s.IndexOf('@');
        string operand = (i >= 0) ? s.Substring(i + 1).Trim() : s;
        string name = StripSuffix(operand);
        string suffix = (operand.IndexOf(':') > 0) ? operand.Substring(operand.IndexOf(':') + 1).Trim().ToLower() : null;
        val_rec rec = findValRecByName(name);
        sbyte* sz = stackalloc sbyte[8];
        int arraytype, index;

        if (rec == null && name.Length > 2)
        {
            arraytype = get_arraytype((sbyte)char.ToLower(name[0]), (sbyte)char.ToLower(name[1]));
            if (arraytype != (int)Program.Ladder.ArrayData.Noarray
                && int.TryParse(name.Substring(2).Trim('[', ']'), NumberStyles.None, CultureInfo.InvariantCulture, out index)
                && IsValidArrayIndex(arraytype, index))
            {
                rec = find_val_rec(arraytype, index);
            }
        }
        if (rec == null && (rec = FindValRecByFileName(name)) != null && !rec.hasMoeName())
        {
            rec = null;
        }
        if (rec != null && suffix != null)
        {
            string allowed = (rec.get_array_type() == (byte)Program.Ladder.ArrayData.Ll_t_array) ? " dn rg on tar cur rem "
                           : (rec.get_array_type() == (byte)Program.Ladder.ArrayData.Ll_c_array) ? " dn rg on " : "";
            if (suffix.Length > 3 || !allowed.Contains(" " + suffix + " "))
            {
                return null;
            }
            StringToASCIIZ(suffix, sz);
            rec = FindOrAddSuffixValRec(rec, sz);
        }
        return rec;
    }

    /// <summary>
    /// An mr value must pass the slot's mr type test; any other must be in a form the slot allows
    /// and of a kind its specification names (an int also serves a mask; a timer or counter bit
    /// counts as a bool, its other suffixes as an int).
    /// </summary>
    static bool IsValRecAllowed(clsInstruction inst, int iParam, val_rec rec)
    {
        int t = rec.get_array_type();
        string sfx = rec.hasSuffixStr() ? rec.get_SuffixStr().ToLower() : null;

        if (t >= (int)Program.Ladder.ArrayData.Mr_b_array && t <= (int)Program.Ladder.ArrayData.Mr_i_array)
        {
            return MRTypeTestPasses(getMRTypeTest(inst, iParam), t);
        }
        if (!IsOperEditFormAllowed(t, inst, iParam))
        {
            return false;
        }
        switch ((Program.Ladder.ArrayData)t)
        {
        case Program.Ladder.ArrayData.Mw_b_array:
        case Program.Ladder.ArrayData.Ll_b_array:
            return inst.isOperEditBoolAllowed(iParam);
        case Program.Ladder.ArrayData.Mw_r_array:
        case Program.Ladder.ArrayData.Ll_r_array:
            return inst.isOperEditRealAllowed(iParam);
        case Program.Ladder.ArrayData.Ll_t_array:
        case Program.Ladder.ArrayData.Ll_c_array:
            if (sfx == null)
            {
                return (t == (int)Program.Ladder.ArrayData.Ll_t_array) ? inst.isOperEditTimeAllowed(iParam) : inst.isOperEditCountAllowed(iParam);
            }
            if (sfx == "dn" || sfx == "rg" || sfx == "on")
            {
                return inst.isOperEditBoolAllowed(iParam);
            }
            break;
        }
        return inst.isOperEditIntAllowed(iParam) || inst.isOperEditMaskAllowed(iParam);
    }

    /// <summary>
    /// Which mr tables a slot offers, as the number of the test its mr array types must pass: 0
    /// isNoType (the slot takes no mr form), 1 isType1or3 (bool and int), 2 isType2or3 (real and
    /// int), 3 isType1to4 (all).
    /// </summary>
    internal static int getMRTypeTest(clsInstruction inst, int iParam)
    {
        bool b = inst.isOperEditBoolAllowed(iParam), r = inst.isOperEditRealAllowed(iParam);

        if (!inst.isOperEditMRFormAllowed(iParam) && !inst.isOperEditAnyFormAllowed(iParam))
        {
            return 0;
        }
        if (b && r) return 3;
        if (r) return 2;
        if (b || inst.isOperEditIntAllowed(iParam) || inst.isOperEditMaskAllowed(iParam)) return 1;
        return 0;
    }

    static bool MRTypeTestPasses(int mrTypeTest, int type)
    {
        switch (mrTypeTest)
        {
        case 1: return isType1or3(type);
        case 2: return isType2or3(type);
        case 3: return isType1to4(type);
        }
        return isNoType(type);
    }

    /// <summary>
    /// Adds the named mr values whose array type passes the test to the slot's list.
    /// </summary>
    internal static void AddMRVals(DlgInstrValues dlg, int iParam, int mrTypeTest)
    {
        val_rec[][] tbls = { LLData.pLLData.mr_b_ValRecs, LLData.pLLData.mr_r_ValRecs, LLData.pLLData.mr_i_ValRecs };
        int[] cnts = { LLData.pLLData.mr_b_Cnt, LLData.pLLData.mr_r_Cnt, LLData.pLLData.mr_i_Cnt };

        for (int t = 0; t < 3; t++)
        {
            for (int i = 0; i < cnts[t]; i++)
            {
                if (tbls[t][i].hasMoeName() && MRTypeTestPasses(mrTypeTest, tbls[t][i].get_array_type()))
                {
                    dlg.InstrParamAddComboItem(iParam, MakeCBNameString(tbls[t][i]), tbls[t][i]);
                }
            }
        }
    }

    /// <summary>
    /// The record a typed constant goes into: the slot's own constant of that table when tuning or
    /// when it was made during this edit (it is not the clone's), else a free one.
    /// </summary>
    static val_rec GetConstantValRec(clsInstruction inst, int iParam, Program.Ladder.ArrayData t)
    {
        val_rec rec = inst.getInstValRec(iParam);
        clsInstruction clone = inst.getInst_Clone();

        if (rec != null && rec.get_array_type() == (byte)t && (TuneConstantOnly() || clone == null || clone.getInstValRec(iParam) != rec))
        {
            return rec;
        }
        switch (t)
        {
        case Program.Ladder.ArrayData.Cons_r_array: return GetUnusedRealConstant();
        case Program.Ladder.ArrayData.Cons_i_array: return GetUnusedIntConstant();
        }
        return GetUnusedBoolConstant();
    }

    static bool SetConstant(clsInstruction inst, int iParam, val_rec rec, string s)
    {
        rec.set_ArrayName(s);
        inst.setInstValRec(iParam, rec);
        // A tuned constant waits for the next monitor update to be sent to the controller.
        if (TuneConstantOnly())
        {
            PrepareToSendConsData(rec);
        }
        return true;
    }

    static unsafe bool ConstantError(clsInstruction inst, int iParam, string msg, bool* error_msg)
    {
        Error_Message(inst.getOperPrompt(iParam) + "  " + msg);
        error_msg[0] = true;
        return false;
    }

    /// <summary>
    /// Digits only, after an optional sign when signed.
    /// </summary>
    static bool IsDigitText(string s, bool signed)
    {
        int i = (signed && s.Length > 0 && (s[0] == '+' || s[0] == '-')) ? 1 : 0;
        if (i >= s.Length) return false;
        for (; i < s.Length; i++)
        {
            if (s[i] < '0' || s[i] > '9') return false;
        }
        return true;
    }

    /// <summary>
    /// Boolean constant: TRUE or FALSE in any case, stored as 1 or 0.
    /// </summary>
    internal static unsafe bool atm(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg)
    {
        string s = new string(entry_str).Trim().ToUpper();
        val_rec rec;

        if (s != "TRUE" && s != "FALSE")
        {
            return false;
        }
        if ((rec = GetConstantValRec(inst, iParam, Program.Ladder.ArrayData.Cons_b_array)) == null)
        {
            error_msg[0] = true;
            return false;
        }
        LLData.pLLData.cons_b_Vals[rec.get_array_index()] = (s == "TRUE") ? 1 : 0;
        return SetConstant(inst, iParam, rec, s);
    }

    /// <summary>
    /// Real constant: digits with a decimal point or an exponent, e.g. "2.5" or "1e3"; other text
    /// is left for the other parsers, a malformed or overflowing number is reported.
    /// </summary>
    internal static unsafe bool atn(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg)
    {
        string s = new string(entry_str).Trim();
        float f;
        val_rec rec;

        if (s.Length == 0 || s.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 || s.Trim("0123456789+-.eE".ToCharArray()).Length > 0)
        {
            return false;
        }
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return ConstantError(inst, iParam, "Real constant is improperly formatted.", error_msg);
        }
        if (float.IsInfinity(f))
        {
            return ConstantError(inst, iParam, "Real constant is out of range.", error_msg);
        }
        if ((rec = GetConstantValRec(inst, iParam, Program.Ladder.ArrayData.Cons_r_array)) == null)
        {
            error_msg[0] = true;
            return false;
        }
        LLData.pLLData.cons_r_Vals[rec.get_array_index()] = f;
        return SetConstant(inst, iParam, rec, s);
    }

    /// <summary>
    /// Integer constant: an optional sign and decimal digits within the 32-bit range.
    /// </summary>
    internal static unsafe bool ato(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg)
    {
        string s = new string(entry_str).Trim();
        long v;
        val_rec rec;

        if (!IsDigitText(s, true))
        {
            return false;
        }
        if (!long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v) || v < int.MinValue || v > int.MaxValue)
        {
            return ConstantError(inst, iParam, "Integer constant is out of range.", error_msg);
        }
        if ((rec = GetConstantValRec(inst, iParam, Program.Ladder.ArrayData.Cons_i_array)) == null)
        {
            error_msg[0] = true;
            return false;
        }
        LLData.pLLData.cons_i_Vals[rec.get_array_index()] = (int)v;
        return SetConstant(inst, iParam, rec, s);
    }

    /// <summary>
    /// Time constant, into the preset record the timer put in the slot: [[h:]m:]s[.hh], e.g. "5",
    /// "1:30" or "0:00:02.50", at most 127 hours. Text starting with a digit that does not fit is
    /// reported.
    /// </summary>
    internal static unsafe bool atp(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg)
    {
        string s = new string(entry_str).Trim();
        val_rec rec = inst.getInstValRec(iParam);
        string[] parts = s.Split(':');
        string last = parts[parts.Length - 1];
        string hund = (last.IndexOf('.') >= 0) ? last.Substring(last.IndexOf('.') + 1) : "0";
        long total = 0;
        time_rec* t;

        if (rec == null || rec.get_array_type() != (byte)Program.Ladder.ArrayData.Cons_t_array)
        {
            return false;
        }
        parts[parts.Length - 1] = (last.IndexOf('.') >= 0) ? last.Substring(0, last.IndexOf('.')) : last;
        bool ok = parts.Length <= 3 && hund.Length <= 2 && (hund.Length == 0 || IsDigitText(hund, false));
        for (int i = 0; ok && i < parts.Length; i++)
        {
            ok = IsDigitText(parts[i], false) && parts[i].Length <= 6;
            total = (ok) ? total * 60 + long.Parse(parts[i], CultureInfo.InvariantCulture) : total;
        }
        if (!ok || total / 3600 > 127)
        {
            if (s.Length > 0 && s[0] >= '0' && s[0] <= '9')
            {
                return ConstantError(inst, iParam, "Time constant is improperly formatted.", error_msg);
            }
            return false;
        }
        t = InitTimeRec(&LLData.pLLData.cons_t_Vals[rec.get_array_index()]);
        t->hour = (sbyte)(total / 3600);
        t->min = (sbyte)(total / 60 % 60);
        t->sec = (sbyte)(total % 60);
        t->hund = (sbyte)((hund.Length == 1) ? (hund[0] - '0') * 10 : (hund.Length == 2) ? int.Parse(hund, CultureInfo.InvariantCulture) : 0);
        return SetConstant(inst, iParam, rec, s);
    }

    /// <summary>
    /// Count constant, into the preset record the counter put in the slot: decimal digits.
    /// </summary>
    internal static unsafe bool atq(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg)
    {
        string s = new string(entry_str).Trim();
        val_rec rec = inst.getInstValRec(iParam);
        int v;

        if (rec == null || rec.get_array_type() != (byte)Program.Ladder.ArrayData.Cons_c_array || !IsDigitText(s, false))
        {
            return false;
        }
        if (!int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out v))
        {
            return ConstantError(inst, iParam, "Count constant is out of range.", error_msg);
        }
        LLData.pLLData.cons_c_Vals[rec.get_array_index()] = v;
        return SetConstant(inst, iParam, rec, s);
    }

    /// <summary>
    /// Mask constant: "0x" and one to eight hex digits, stored as an integer constant; anything
    /// else is left to the caller to report.
    /// </summary>
    internal static unsafe bool atr(sbyte* entry_str, clsInstruction inst, int iParam, bool* error_msg)
    {
        string s = new string(entry_str).Trim();
        uint v = 0;
        val_rec rec;

        if (s.Length < 3 || s.Length > 10 || s[0] != '0' || (s[1] != 'x' && s[1] != 'X'))
        {
            return false;
        }
        for (int i = 2; i < s.Length; i++)
        {
            if (!Uri.IsHexDigit(s[i])) return false;
            v = v * 16 + HexDigitToValue((byte)s[i]);
        }
        if ((rec = GetConstantValRec(inst, iParam, Program.Ladder.ArrayData.Cons_i_array)) == null)
        {
            error_msg[0] = true;
            return false;
        }
        LLData.pLLData.cons_i_Vals[rec.get_array_index()] = (int)v;
        return SetConstant(inst, iParam, rec, s);
    }

    /// <summary>
    /// True for text that is meant as a constant: a digit first (after a sign or a point), or
    /// TRUE or FALSE.
    /// </summary>
    internal static unsafe bool bIsConstant(sbyte* szEntry)
    {
        string s = new string(szEntry).Trim();
        int i = (s.Length > 0 && (s[0] == '+' || s[0] == '-')) ? 1 : 0;

        if (i < s.Length && s[i] == '.') i++;
        return (i < s.Length && s[i] >= '0' && s[i] <= '9') || string.Compare(s, "TRUE", true) == 0 || string.Compare(s, "FALSE", true) == 0;
    }

    /// <summary>
    /// Gives the record the display name s (an empty s removes it) and keeps the name table and the
    /// names of its suffix records in step; a name another record has is refused, with a message
    /// when interactive. The record shows the name only when bUseDisplayName is set.
    /// </summary>
    internal static bool UpdateDisplayNm(val_rec pValRec, string s, bool bUseDisplayName, bool bInteractive)
    {
        val_rec other = null;
        val_rec sfx = pValRec;

        s = (s != null) ? s.Trim() : "";
        if (s != (pValRec.hasDisplayName() ? pValRec.get_DisplayName() : ""))
        {
            other = findValRecByName(s);
            if (s.Length > 0 && other != null && other != pValRec)
            {
                if (bInteractive) Error_Message(string.Format("The display name {0} is already used by {1}.", s, MakeCBNameString(other)));
                return false;
            }
            if (pValRec.hasDisplayName()) removeValRecLookupName(pValRec.get_DisplayName());
            pValRec.set_DisplayName((s.Length > 0) ? s : null);
            if (s.Length > 0) addValRecLookupName(pValRec, s);
            while (sfx.hasNextSuffixValRec())
            {
                sfx = sfx.getNextSuffixValRec();
                sfx.set_DisplayName((s.Length > 0) ? s + ":" + sfx.get_SuffixStr() : null);
            }
        }
        pValRec.set_useDisplayName(bUseDisplayName && s.Length > 0);
        return true;
    }
}
