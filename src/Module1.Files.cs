/*
 * The ladder file and the printed ladder. WriteLLFile writes the ladder as plain text (the
 * format is in README.md), and aue reads it back one rung per call from the C FILE in vp, for Open
 * (ReadLLFile) and ImportRungs alike. GetNewMonRev numbers a new ladder. print_ladder writes the
 * ladder as the screen draws it, its comment rungs through calc_num_bad_comments, and a
 * cross-reference of its values through collect_xrefs, to a text file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using LL2;

partial class Module1
{
    [DllImport("msvcrt.dll", EntryPoint = "fopen", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe _iobuf* fopen(sbyte* p0, sbyte* p1);
    [DllImport("msvcrt.dll", EntryPoint = "fgets", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);
    [DllImport("msvcrt.dll", EntryPoint = "fputs", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int fputs(sbyte* p0, _iobuf* p1);
    [DllImport("msvcrt.dll", EntryPoint = "fclose", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int fclose(_iobuf* p0);

    /// <summary>
    /// Print layout: amp is the page width in columns, amz the number of long comments after
    /// which comments are folded, and anc the long comments printed so far; ana is the column
    /// group width of compare_cols and academical_rounding.
    /// </summary>
    internal static int amp = 80, amz = 3, ana, anc;

    // The value tables in the order the file lists them: mr, mw, ll, then the constants.
    static readonly int[] ll_file_tables = { (int)Program.Ladder.ArrayData.Mr_b_array, (int)Program.Ladder.ArrayData.Mr_r_array, (int)Program.Ladder.ArrayData.Mr_i_array, (int)Program.Ladder.ArrayData.Mw_b_array, (int)Program.Ladder.ArrayData.Mw_r_array, (int)Program.Ladder.ArrayData.Mw_i_array, (int)Program.Ladder.ArrayData.Ll_r_array, (int)Program.Ladder.ArrayData.Ll_i_array, (int)Program.Ladder.ArrayData.Ll_b_array, (int)Program.Ladder.ArrayData.Ll_t_array, (int)Program.Ladder.ArrayData.Ll_c_array, (int)Program.Ladder.ArrayData.Cons_r_array, (int)Program.Ladder.ArrayData.Cons_i_array, (int)Program.Ladder.ArrayData.Cons_b_array, (int)Program.Ladder.ArrayData.Cons_t_array, (int)Program.Ladder.ArrayData.Cons_c_array };
    // Constant records by the name the file gives them ("K14.2"), filled by the K lines.
    static Dictionary<string, val_rec> aue_constants = new Dictionary<string, val_rec>();
    static unsafe _iobuf* pPrintFile;
    static int iPrintLines;
    static bool bKillTrailing, bFoldComments;
    static x_ref lastXref;

    internal static val_rec[] GetValRecTable(int arraytype)
    {
        LLData ll = LLData.pLLData;
        switch (arraytype)
        {
        case (int)Program.Ladder.ArrayData.Mr_b_array: return ll.mr_b_ValRecs;
        case (int)Program.Ladder.ArrayData.Mr_r_array: return ll.mr_r_ValRecs;
        case (int)Program.Ladder.ArrayData.Mr_i_array: return ll.mr_i_ValRecs;
        case (int)Program.Ladder.ArrayData.Mw_b_array: return ll.mw_b_ValRecs;
        case (int)Program.Ladder.ArrayData.Mw_r_array: return ll.mw_r_ValRecs;
        case (int)Program.Ladder.ArrayData.Mw_i_array: return ll.mw_i_ValRecs;
        case (int)Program.Ladder.ArrayData.Ll_r_array: return ll.ll_r_ValRecs;
        case (int)Program.Ladder.ArrayData.Ll_i_array: return ll.ll_i_ValRecs;
        case (int)Program.Ladder.ArrayData.Ll_b_array: return ll.ll_b_ValRecs;
        case (int)Program.Ladder.ArrayData.Ll_t_array: return ll.ll_t_ValRecs;
        case (int)Program.Ladder.ArrayData.Ll_c_array: return ll.ll_c_ValRecs;
        case (int)Program.Ladder.ArrayData.Cons_r_array: return ll.cons_r_ValRecs;
        case (int)Program.Ladder.ArrayData.Cons_i_array: return ll.cons_i_ValRecs;
        case (int)Program.Ladder.ArrayData.Cons_b_array: return ll.cons_b_ValRecs;
        case (int)Program.Ladder.ArrayData.Cons_t_array: return ll.cons_t_ValRecs;
        case (int)Program.Ladder.ArrayData.Cons_c_array: return ll.cons_c_ValRecs;
        }
        return null;
    }

    /// <summary>
    /// Writes s and a line end to the C FILE f.
    /// </summary>
    internal static unsafe void fputstring(string s, _iobuf* f)
    {
        IntPtr p = Marshal.StringToHGlobalAnsi(s + "\n");
        fputs((sbyte*)p, f);
        Marshal.FreeHGlobal(p);
    }

    internal static unsafe _iobuf* OpenCFile(string path, string mode)
    {
        IntPtr p = Marshal.StringToHGlobalAnsi(path), m = Marshal.StringToHGlobalAnsi(mode);
        _iobuf* f = fopen((sbyte*)p, (sbyte*)m);
        Marshal.FreeHGlobal(p);
        Marshal.FreeHGlobal(m);
        return f;
    }

    //////////////////////////////////////////////////////////////////
    // GetNewMonRev()
    //
    // A new ladder's monitor revision: the time it was started.
    //////////////////////////////////////////////////////////////////
    internal static unsafe uint GetNewMonRev()
    {
        return (uint)GetTime(null);
    }

    /* ========================================================================== */
    /*    The ladder file                                                          */
    /* ========================================================================== */

    // The name an operand has in the file: "-" for none, "K<table>.<index>" for a constant, else
    // the moe name or array name of its table record, with ":suffix" for a suffix record.
    internal static string ValRecFileName(val_rec v)
    {
        if (v == null) return "-";
        int a = v.get_array_type();
        if (a >= (int)Program.Ladder.ArrayData.Cons_r_array && a <= (int)Program.Ladder.ArrayData.Cons_c_array) return "K" + a + "." + v.get_array_index();
        if (a == (int)Program.Ladder.ArrayData.Unused_array) return v.get_MoeName().Replace("NOT FOUND: ", "");
        val_rec b = find_val_rec(a, v.get_array_index());
        if (b == null) return v.get_ArrayName();
        string name = b.hasMoeName() ? b.get_MoeName() : b.get_ArrayName();
        return v.hasSuffixStr() ? name + ":" + v.get_SuffixStr() : name;
    }

    // The mr, mw or ll record whose moe name or array name is name.
    internal static val_rec FindValRecByFileName(string name)
    {
        foreach (int a in ll_file_tables)
        {
            val_rec[] tbl = GetValRecTable(a);
            for (int i = 0; a < (int)Program.Ladder.ArrayData.Cons_r_array && tbl != null && i < tbl.Length; i++)
            {
                val_rec v = tbl[i];
                if (v != null && (string.Equals(v.get_MoeName(), name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(v.get_ArrayName(), name, StringComparison.OrdinalIgnoreCase)))
                {
                    return v;
                }
            }
        }
        return null;
    }

    // Resolves an operand name of the file; a name that does not resolve becomes a NOT FOUND
    // record and sets the flag MoeNameErrorDuringInstructionLoad reports.
    internal static unsafe val_rec ResolveFileName(string name)
    {
        val_rec v = null;
        if (name == "-") return null;
        if (aue_constants.TryGetValue(name, out v)) return v;
        v = FindValRecByFileName(name);
        int c = name.LastIndexOf(':');
        if (v == null && c > 0 && (v = FindValRecByFileName(name.Substring(0, c))) != null)
        {
            IntPtr s = Marshal.StringToHGlobalAnsi(name.Substring(c + 1));
            v = FindOrAddSuffixValRec(v, (sbyte*)s);
            Marshal.FreeHGlobal(s);
        }
        if (v == null)
        {
            IntPtr moe = Marshal.StringToHGlobalAnsi(name), disp = Marshal.StringToHGlobalAnsi("");
            MakeNotFoundValRec(&v, (sbyte*)moe, (sbyte*)disp);
            Marshal.FreeHGlobal(moe);
            Marshal.FreeHGlobal(disp);
            vx = true;
        }
        return v;
    }

    internal static unsafe string ConsValueString(int a, int i)
    {
        LLData ll = LLData.pLLData;
        switch (a)
        {
        case (int)Program.Ladder.ArrayData.Cons_r_array: return ll.cons_r_Vals[i].ToString("R", CultureInfo.InvariantCulture);
        case (int)Program.Ladder.ArrayData.Cons_i_array: return ll.cons_i_Vals[i].ToString();
        case (int)Program.Ladder.ArrayData.Cons_b_array: return ll.cons_b_Vals[i].ToString();
        case (int)Program.Ladder.ArrayData.Cons_t_array:
            time_rec* t = ll.cons_t_Vals + i;
            return string.Join(",", t->time_base, t->hour, t->min, t->sec, t->hund, t->ticks);
        default: return ll.cons_c_Vals[i].ToString();
        }
    }

    internal static unsafe void SetConsValue(int a, int i, string s)
    {
        LLData ll = LLData.pLLData;
        switch (a)
        {
        case (int)Program.Ladder.ArrayData.Cons_r_array: ll.cons_r_Vals[i] = float.Parse(s, CultureInfo.InvariantCulture); break;
        case (int)Program.Ladder.ArrayData.Cons_i_array: ll.cons_i_Vals[i] = int.Parse(s); break;
        case (int)Program.Ladder.ArrayData.Cons_b_array: ll.cons_b_Vals[i] = int.Parse(s); break;
        case (int)Program.Ladder.ArrayData.Cons_t_array:
            string[] f = s.Split(',');
            time_rec* t = ll.cons_t_Vals + i;
            t->time_base = sbyte.Parse(f[0]); t->hour = sbyte.Parse(f[1]); t->min = sbyte.Parse(f[2]);
            t->sec = sbyte.Parse(f[3]); t->hund = sbyte.Parse(f[4]); t->ticks = short.Parse(f[5]);
            break;
        default: ll.cons_c_Vals[i] = int.Parse(s); break;
        }
    }

    //////////////////////////////////////////////////////////////////
    // WriteLLFile()
    //
    // Writes the ladder to path. Returns false when the file cannot
    // be made.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool WriteLLFile(string path)
    {
        _iobuf* f = OpenCFile(path, "w");
        if (f == null) return false;

        fputstring("LL2 LADDER\t1", f);
        string stamp = getControlApplicationDateStamp();
        if (!string.IsNullOrEmpty(stamp))
        {
            fputstring("\"" + stamp + "\"", f);
        }
        fputstring("REV\t" + MonRev(), f);
        fputstring("###", f);
        foreach (int a in ll_file_tables)
        {
            val_rec[] tbl = GetValRecTable(a);
            for (int i = 0; tbl != null && i < tbl.Length; i++)
            {
                val_rec v = tbl[i];
                if (v == null) continue;
                if (a <= (int)Program.Ladder.ArrayData.Mw_i_array && v.hasMoeName()) fputstring(string.Format("M\t{0}\t{1}\t{2}", a, i, v.get_MoeName()), f);
                if (v.hasDisplayName()) fputstring(string.Format("D\t{0}\t{1}\t{2}\t{3}", a, i, v.useDisplayName() ? 1 : 0, v.get_DisplayName()), f);
                if (a >= (int)Program.Ladder.ArrayData.Cons_r_array && v.hasArrayName()) fputstring(string.Format("K\t{0}\t{1}\t{2}\t{3}", a, i, ConsValueString(a, i), v.get_ArrayName()), f);
            }
        }
        fputstring("###", f);

        for (rung_rec r = LLData.pLLData.begin_Rung.getNext_rung(); r != null && r != LLData.pLLData.end_Rung; r = r.getNext_rung())
        {
            if (r.isCommentRung())
            {
                fputstring("C\t" + (r.hasCommentString() ? new string(r.getCommentString()) : ""), f);
                continue;
            }
            // Instructions are written in the order NumberInsts numbers them, and every link is
            // written as the number of the instruction it points at (-1 for none).
            int n = 0;
            clsInstruction first = r.getRung_firstinst();
            NumberInsts(first, &n);
            fputstring("R\t" + n, f);
            for (int k = 0; k < n; k++)
            {
                clsInstruction inst = FindInstByNumber(first, k);
                string s = string.Format("I\t{0}\t{1}", inst.getInst_type(), inst.getInst_level());
                foreach (clsInstruction link in new clsInstruction[] { inst.getInst_right(), inst.getInst_down(), inst.getInst_up(), inst.getInst_left() })
                {
                    s += "\t" + (link == null ? -1 : GetInstNumber(link));
                }
                for (int iParam = 0; iParam < inst.getNumInstrAndParams(); iParam++)
                {
                    s += "\t" + ValRecFileName(inst.hasInstValRec(iParam) ? inst.getInstValRec(iParam) : null);
                }
                fputstring(s, f);
            }
        }
        fclose(f);
        return true;
    }

    //////////////////////////////////////////////////////////////////
    // ReadLLFile()
    //
    // Opens the ladder file at path as the new ladder, or with bImport
    // imports its rungs after the current rung. Returns false when the
    // file cannot be read or is no ladder file.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool ReadLLFile(string path, bool bImport)
    {
        d.ec buf;
        _iobuf* fp = OpenCFile(path, "r");
        if (fp == null) return false;
        if (fgets((sbyte*)&buf, sizeof(d.ec), fp) == null || !new string((sbyte*)&buf).StartsWith("LL2 LADDER"))
        {
            fclose(fp);
            return false;
        }
        vx = false;
        aue_constants.Clear();

        if (bImport)
        {
            ImportRungs(fp);
        }
        else
        {
            LLInitBeginningApp();
            setControlApplicationDateStamp("");
            // The rungs go after the empty rung a new ladder starts with, which is then dropped.
            rung_rec first = LLData.pLLData.theScreen.getCur_rung();
            vp = fp;
            while (aue(false, false))
            {
                ;
            }
            if (first.getNext_rung() != LLData.pLLData.end_Rung)
            {
                free_rung(first, false);
            }
            LLData.pLLData.theScreen.setCur_rung(LLData.pLLData.begin_Rung.getNext_rung());
            LLData.pLLData.theScreen.setCur_inst(LLData.pLLData.theScreen.getCur_rung().getRung_firstinst());
            setAppChangedSinceSave(false);
        }
        fclose(fp);
        CountMrMoeNames();
        return true;
    }

    // The next line of vp that is not a comment line, without its line end; null at the end.
    internal static unsafe string aueNextLine(sbyte* line)
    {
        while (fgets(line, sizeof(d.ec), vp) != null)
        {
            int n = (int)strlen(line);
            while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r'))
            {
                line[--n] = 0;
            }
            if (!IsStringComment(line))
            {
                return new string(line);
            }
        }
        return null;
    }

    //////////////////////////////////////////////////////////////////
    // aue()
    //
    // Reads the ladder file in vp up to and including the next rung,
    // which goes after the current rung and becomes the current rung.
    // The value lines before it fill the value tables; when importing
    // (bImport) they give display and moe names only to values that
    // have none, the stamp and the revision stay those of the ladder,
    // and the file's constants take free constant records. bAppChanged
    // marks the ladder changed. Returns false at the end of the file.
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool aue(bool bImport, bool bAppChanged)
    {
        d.ec buf;
        sbyte* line = (sbyte*)&buf;
        string s;

        while ((s = aueNextLine(line)) != null)
        {
            string[] f = s.Split('\t');
            if (s[0] == '"')
            {
                if (!bImport) ReadControlApplicationDateStamp(line);
                continue;
            }
            if (f[0] == "REV" && !bImport)
            {
                setMonRev(uint.Parse(f[1]));
            }
            else if (f[0] == "M")
            {
                val_rec v = find_val_rec(int.Parse(f[1]), int.Parse(f[2]));
                if (!bImport || !v.hasMoeName()) v.set_MoeName(f[3]);
            }
            else if (f[0] == "D")
            {
                val_rec v = find_val_rec(int.Parse(f[1]), int.Parse(f[2]));
                if (!bImport || !v.hasDisplayName())
                {
                    UpdateDisplayNm(v, f[4], f[3] == "1", false);
                }
            }
            else if (f[0] == "K")
            {
                int a = int.Parse(f[1]), i = int.Parse(f[2]);
                // Timer and counter constants stay with the index of their timer or counter.
                val_rec v = find_val_rec(a, i);
                if (bImport && a == (int)Program.Ladder.ArrayData.Cons_r_array) v = GetUnusedRealConstant();
                if (bImport && a == (int)Program.Ladder.ArrayData.Cons_i_array) v = GetUnusedIntConstant();
                if (bImport && a == (int)Program.Ladder.ArrayData.Cons_b_array) v = GetUnusedBoolConstant();
                if (v == null) continue;
                v.set_ArrayName(f[4]);
                SetConsValue(a, v.get_array_index(), f[3]);
                aue_constants["K" + a + "." + i] = v;
            }
            else if (f[0] == "C")
            {
                IntPtr p = Marshal.StringToHGlobalAnsi(s.Substring(2));
                append_rung(true).setCommentString((sbyte*)p);
                Marshal.FreeHGlobal(p);
                if (bAppChanged) SetAppChanged();
                return true;
            }
            else if (f[0] == "R")
            {
                int n = int.Parse(f[1]);
                clsInstruction[] insts = new clsInstruction[n];
                string[][] fields = new string[n][];
                for (int k = 0; k < n; k++)
                {
                    fields[k] = aueNextLine(line).Split('\t');
                    insts[k] = clsInstruction.InstructionFactory(int.Parse(fields[k][1]));
                }
                for (int k = 0; k < n; k++)
                {
                    string[] g = fields[k];
                    clsInstruction inst = insts[k];
                    int r = int.Parse(g[3]), dn = int.Parse(g[4]), up = int.Parse(g[5]), lf = int.Parse(g[6]);
                    inst.setInst_level(int.Parse(g[2]));
                    inst.setInst_right(r < 0 ? null : insts[r]);
                    inst.setInst_down(dn < 0 ? null : insts[dn]);
                    inst.setInst_up(up < 0 ? null : insts[up]);
                    inst.setInst_left(lf < 0 ? null : insts[lf]);
                    for (int iParam = 0; iParam < inst.getNumInstrAndParams() && 7 + iParam < g.Length; iParam++)
                    {
                        inst.setInstValRec(iParam, ResolveFileName(g[7 + iParam]));
                    }
                }
                append_rung(false).setRung_firstinst(n > 0 ? insts[0] : null);
                if (bAppChanged) SetAppChanged();
                return true;
            }
        }
        return false;
    }

    /* ========================================================================== */
    /*    The printed ladder                                                       */
    /* ========================================================================== */

    internal static unsafe void PrintLine(string s)
    {
        fputstring(s, pPrintFile);
        iPrintLines++;
    }

    // Starts a new page when page breaks are on and n more lines would not fit on this one.
    internal static unsafe void PrintPageBreak(int n)
    {
        if (getPageBreaksInPrintFile() && iPrintLines > 0 && iPrintLines + n > 60)
        {
            IntPtr ff = Marshal.StringToHGlobalAnsi("\f");
            fputs((sbyte*)ff, pPrintFile);
            Marshal.FreeHGlobal(ff);
            iPrintLines = 0;
        }
    }

    //////////////////////////////////////////////////////////////////
    // print_ladder()
    //
    // Writes the ladder to the text file filename as the screen draws
    // it, followed by the cross-reference of its values.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void print_ladder(sbyte* filename)
    {
        int now;
        d.ag date;
        IntPtr mode = Marshal.StringToHGlobalAnsi("w");
        pPrintFile = fopen(filename, (sbyte*)mode);
        Marshal.FreeHGlobal(mode);
        if (pPrintFile == null)
        {
            Error_Message("Unable to create the print file " + new string(filename));
            return;
        }
        iPrintLines = 0;
        anc = 0;
        bKillTrailing = false;
        bFoldComments = false;

        GetTime(&now);
        CTime32((sbyte*)&date, 256, &now);
        PrintLine((LLForm.pLLForm.szFileName ?? "(new ladder)") + "  printed " + new string((sbyte*)&date).TrimEnd());
        if (!string.IsNullOrEmpty(getControlApplicationDateStamp()))
        {
            PrintLine(getControlApplicationDateStamp());
        }

        // Every line is drawn on the text screen at the page width, as the screen draws it, and
        // read back from there; the screen is drawn again afterwards.
        int cols = getNumDisplayColumns(), rows = getNumDisplayRows();
        setNumDisplayRows(getSCRIO_MAX_ROWS() - 1);
        update_all_rungs();
        DrawRailRow(1, 1, amp);
        PrintLine(LLForm.pLLForm.ScreenLine(1));
        for (rung_rec r = LLData.pLLData.begin_Rung.getNext_rung(); r != null && r != LLData.pLLData.end_Rung; r = r.getNext_rung())
        {
            if (r.isCommentRung())
            {
                calc_num_bad_comments(&r);
                continue;
            }
            PrintPageBreak(r.getRung_rowcnt());
            display_rung(r, 1, true);
            for (int row = 1; row <= r.getRung_rowcnt(); row++)
            {
                PrintLine(LLForm.pLLForm.ScreenLine(row));
            }
        }
        DrawRailRow(2, 1, amp);
        PrintLine(LLForm.pLLForm.ScreenLine(1));
        setNumDisplayRows(rows);
        setNumDisplayColumns(cols);

        PrintPageBreak(61);
        PrintLine("");
        PrintLine("CROSS REFERENCE");
        collect_xrefs();
        FreeAllXrefLists();

        fclose(pPrintFile);
        pPrintFile = null;
        RedrawScreen();
    }

    // Prints one line of a comment rung as the screen draws it.
    internal static void PrintCommentLine(string s)
    {
        PrintPageBreak(1);
        DrawRailRow(4, 1, amp);
        goto_col_row(3, 1);
        scrio_putStringn(s, s.Length);
        PrintLine(LLForm.pLLForm.ScreenLine(1));
    }

    //////////////////////////////////////////////////////////////////
    // axb()
    //
    // Prints a comment rung as the screen draws it. A comment wider
    // than the page counts in anc; it is folded onto more lines after
    // axe(true), else cut at the page edge as on the screen.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void axb(rung_rec rung)
    {
        d.ec buf;
        string s = "";
        if (rung.hasCommentString() && CopyToBuffer(&buf, rung.getCommentString()) == 0)
        {
            s = new string((sbyte*)&buf);
        }
        if (bKillTrailing) s = s.TrimEnd();
        int width = amp - 4;
        if (s.Length > width)
        {
            anc++;
            for (; bFoldComments && s.Length > width; s = s.Substring(width))
            {
                PrintCommentLine(s.Substring(0, width));
            }
        }
        PrintCommentLine(s.Length > width ? s.Substring(0, width) : s);
    }

    // Comments wider than the page are folded from now on (fold) or cut.
    internal static void axe(bool fold)
    {
        bFoldComments = fold;
    }

    // Trailing blanks of comments are dropped from now on.
    internal static void axg()
    {
        bKillTrailing = true;
    }

    //////////////////////////////////////////////////////////////////
    // axm()
    //
    // Adds each value the instructions from inst on use, and the rung
    // number, to the sorted cross-reference list at head.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void axm(x_ref head, clsInstruction inst, int rung_num)
    {
        for (; inst != null; inst = inst.getInst_right())
        {
            for (int iParam = 0; iParam < inst.getNumInstrAndParams(); iParam++)
            {
                val_rec v = inst.hasInstValRec(iParam) ? inst.getInstValRec(iParam) : null;
                if (!is_need_xref(v)) continue;
                x_ref prev;
                x_ref node = FindValRecIn_X_Ref_List(head, &prev, v);
                if (node == null)
                {
                    node = GetNewXref(v);
                    node.next = prev.next;
                    prev.next = node;
                }
                // Each rung number takes 6 characters, once per rung.
                string entry = string.Format("{0,6}", rung_num);
                string rungs = new string(node.szRungs);
                if (rungs.EndsWith(entry)) continue;
                if (rungs.Length + 7 > node.strsz)
                {
                    sbyte* p = (sbyte*)@new((uint)(node.strsz * 2));
                    strcpy_s(p, (uint)(node.strsz * 2), node.szRungs);
                    delete(node.szRungs);
                    node.szRungs = p;
                    node.strsz *= 2;
                }
                IntPtr e = Marshal.StringToHGlobalAnsi(entry);
                strcat_s(node.szRungs, (uint)node.strsz, (sbyte*)e);
                Marshal.FreeHGlobal(e);
            }
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
            {
                axm(head, inst.getInst_down(), rung_num);
            }
        }
    }

    //////////////////////////////////////////////////////////////////
    // axp()
    //
    // Prints the cross-reference line of one value: its name and the
    // rungs that use it, on more lines when they do not fit.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void axp(x_ref node)
    {
        d.ag line;
        string name = MakeCBNameString(node.val) ?? "";
        string rungs = new string(node.szRungs);
        int fit = Math.Max(1, (Math.Min(amp, 255) - 32) / 6) * 6;
        string lead = name.Length < 32 ? name.PadRight(32) : name;
        do
        {
            string part = rungs.Length > fit ? rungs.Substring(0, fit) : rungs;
            rungs = rungs.Substring(part.Length);
            IntPtr p = Marshal.StringToHGlobalAnsi(lead), q = Marshal.StringToHGlobalAnsi(part);
            if (CopyBufString(&line, (sbyte*)p) == 0 && lead.Length + part.Length < 256)
            {
                AppendToBuffer(&line, (sbyte*)q);
            }
            Marshal.FreeHGlobal(p);
            Marshal.FreeHGlobal(q);
            PrintPageBreak(1);
            PrintLine(new string((sbyte*)&line));
            lead = new string(' ', 32);
        } while (rungs.Length > 0);
        lastXref = node;
    }

    // Frees what collect_xrefs leaves of the cross-reference list: its last node.
    internal static unsafe void awi()
    {
        if (lastXref != null)
        {
            free_collected_xrefs(lastXref);
            lastXref.szRungs = null;
            lastXref = null;
        }
    }
}
