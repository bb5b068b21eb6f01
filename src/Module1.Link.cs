/*
 * The controller link, and loading, running and stopping programs A and B. A request is
 * ASCII hex: a two-digit command, its fields, the checksum AppendHexChecksum adds, then a CR; the
 * answer echoes the command and is checked by VerifyHexChecksum ("FF" answers carry the refused
 * command and an error code). The port opens on the first request (my, handle ne) and stays
 * open until ClosePort. LoadLL turns the rungs into terms (the ay* builders), fills the ladder
 * and load tables that ayy sizes, converts their tagged operands into the addresses of the
 * selected program block and writes them, with the constants, into the controller's memory
 * before committing the new revision. The README describes the messages and the tables.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

partial class Module1
{
    /// <summary>
    /// The connection whose handle is ne while my is set.
    /// </summary>
    internal static Socket netSocket;
    /// <summary>
    /// Cursors of the real, int and bool constants while LoadLL compacts them, then a flag set
    /// when a constant moved.
    /// </summary>
    internal static unsafe int* pConsCursors;

    /* Ladder and load table codes besides the instruction types; LL_OR marks a term that starts
       another OR group. */
    internal const int LL_RAIL = 0x100, LL_RUNG = 0x101, LL_RUNGNUM = 0x102, LL_TERMS = 0x103, LL_BIT = 0x104;
    internal const int LL_OUTPUTS = 0x105, LL_ARG = 0x106, LL_END = 0x1FF, LL_OR = 0x80;
    internal const int LD_BEGIN = 0x200, LD_PRESET = 0x201, LD_END = 0x2FF;
    /// <summary>
    /// Operand tag of each array type, as ConvertEntriesToAddresses reads them (0xFF: none).
    /// </summary>
    static readonly byte[] OperandTags = { 0xFF, 0x40, 0x42, 0x41, 0xFF, 0x50, 0x52, 0x51, 0x32, 0x31, 0x30, 0x33, 0x34, 0x22, 0x21, 0x20, 0x23, 0x24 };
    static readonly string[] CtrlErrors = { "", "a bad checksum", "an unknown command", "a malformed message",
        "an address outside its memory", "a program that is not loaded", "no such program", "a program that is running",
        "ladder tables that do not match their sizes" };

    //////////////////////////////////////////////////////////////////
    // OpenPort()
    //
    // Connects to the controller at the configured address and port
    //////////////////////////////////////////////////////////////////
    internal static bool OpenPort(int iTimeOut, ref string why)
    {
        Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            IAsyncResult ar = s.BeginConnect(IPAddress.Parse(getRmtAddr()), (int)getNetPort(), null, null);
            if (!ar.AsyncWaitHandle.WaitOne(iTimeOut))
            {
                s.Close();
                why = "no connection";
                return false;
            }
            s.EndConnect(ar);
        }
        catch (Exception e)
        {
            s.Close();
            why = "no connection (" + e.Message + ")";
            return false;
        }
        s.NoDelay = true;
        netSocket = s;
        ne = (uint)s.Handle.ToInt64();
        my = true;
        return true;
    }

    internal static void EndNetConnect(uint nSocket)
    {
        if (netSocket != null && nSocket != 0U)
        {
            netSocket.Close();
            netSocket = null;
        }
    }

    /// <summary>
    /// Winsock's send on the open connection: the bytes sent, or -1.
    /// </summary>
    internal static unsafe int send(uint nSocket, sbyte* szPacket, int iStrLen, int flags)
    {
        if (netSocket == null || nSocket != ne)
        {
            return -1;
        }
        byte[] b = new byte[iStrLen];
        Marshal.Copy((IntPtr)szPacket, b, 0, iStrLen);
        try
        {
            return netSocket.Send(b, 0, iStrLen, (SocketFlags)flags);
        }
        catch (SocketException)
        {
            return -1;
        }
    }

    //////////////////////////////////////////////////////////////////
    // EtherReceive()
    //
    // Reads one answer up to its CR into szBuff (NUL-terminated), waiting at most iTimeOut ms
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool EtherReceive(byte* szBuff, int iSize, int iTimeOut)
    {
        int n = 0;
        int end = Environment.TickCount + iTimeOut;
        byte[] b = new byte[1];
        try
        {
            while (n < iSize - 1)
            {
                int left = end - Environment.TickCount;
                if (left <= 0 || !netSocket.Poll(left * 1000, SelectMode.SelectRead) || netSocket.Receive(b) != 1)
                {
                    return false;
                }
                if (b[0] == '\r')
                {
                    szBuff[n] = 0;
                    return true;
                }
                szBuff[n++] = b[0];
            }
        }
        catch (SocketException)
        {
        }
        return false;
    }

    //////////////////////////////////////////////////////////////////
    // EtherRequest()
    //
    // Sends the hex command and fields in szFields and returns the fields of the controller's
    // checked answer. A try that gets no answer within getTimeOut() seconds or a bad checksum is
    // repeated getRequestRetries() more times; then, or when the controller refuses the request,
    // the user is told why and the result is null.
    //////////////////////////////////////////////////////////////////
    internal static unsafe string EtherRequest(string szFields)
    {
        byte* szBuff = stackalloc byte[600];
        int iTimeOut = Math.Max(getTimeOut(), 1) * 1000;
        string why = "no answer";
        for (int iTry = 0; iTry <= getRequestRetries(); iTry++)
        {
            if (!my && !OpenPort(iTimeOut, ref why))
            {
                continue;
            }
            int len = Math.Min(szFields.Length, 590);
            Marshal.Copy(Encoding.ASCII.GetBytes(szFields), 0, (IntPtr)szBuff, len);
            szBuff[len] = 0;
            AppendHexChecksum(szBuff);
            szBuff[len + 2] = (byte)'\r';
            if (EtherSend(ne, (sbyte*)szBuff, len + 3) != len + 3 || !EtherReceive(szBuff, 600, iTimeOut))
            {
                why = string.Format("no answer within {0} s", iTimeOut / 1000);
                ClosePort();
                continue;
            }
            if (VerifyHexChecksum(szBuff) != 0)
            {
                why = "an answer with a bad checksum";
                continue;
            }
            string ans = new string((sbyte*)szBuff);
            if (ans.StartsWith("FF") && ans.Length == 6)
            {
                int e = Convert.ToInt32(ans.Substring(4), 16);
                if (e == 1)
                {
                    why = "a request that reached it with a bad checksum";
                    continue;
                }
                Error_Message(string.Format("The controller refused the request: {0}.", e < CtrlErrors.Length ? CtrlErrors[e] : "error " + e));
                return null;
            }
            if (ans.StartsWith(szFields.Substring(0, 2)))
            {
                return ans.Substring(2);
            }
            why = "an answer to another request";
        }
        Error_Message(string.Format("No good answer from the controller at {0} port {1}: {2} ({3} tries). Check the Port Configuration and that the controller is running.",
            getRmtAddr(), getNetPort(), why, getRequestRetries() + 1));
        return null;
    }

    internal static uint HexField(string s, int at, int n)
    {
        return Convert.ToUInt32(s.Substring(at, n), 16);
    }

    //////////////////////////////////////////////////////////////////
    // WriteCtrlMem() / ReadCtrlMem()
    //
    // Copy iLen bytes to or from the controller's memory at ulAddr, 256 bytes a message
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool WriteCtrlMem(uint ulAddr, byte* pData, int iLen)
    {
        for (int done = 0; done < iLen; done += 256)
        {
            StringBuilder sb = new StringBuilder(string.Format("03{0:X8}", ulAddr + done));
            for (int i = done; i < iLen && i < done + 256; i++)
            {
                sb.Append(pData[i].ToString("X2"));
            }
            if (EtherRequest(sb.ToString()) == null)
            {
                return false;
            }
        }
        return true;
    }

    internal static unsafe bool ReadCtrlMem(uint ulAddr, byte* pData, int iLen)
    {
        for (int done = 0; done < iLen; done += 256)
        {
            int n = Math.Min(256, iLen - done);
            string ans = EtherRequest(string.Format("02{0:X8}{1:X4}", ulAddr + done, n));
            if (ans == null || ans.Length != 8 + 2 * n)
            {
                return false;
            }
            for (int i = 0; i < n; i++)
            {
                pData[done + i] = (byte)HexField(ans, 8 + 2 * i, 2);
            }
        }
        return true;
    }

    //////////////////////////////////////////////////////////////////
    // GetCtrlPgmRdyInfo()
    //
    // Reads the status of programs A and B, their address blocks with revision and the bases of
    // the shared tables from the controller
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool GetCtrlPgmRdyInfo()
    {
        string ans = EtherRequest("01");
        if (ans == null || ans.Length != 8 + 20 * 8 + 17 * 8)
        {
            return false;
        }
        usStatusPgmA = (ushort)HexField(ans, 0, 4);
        usStatusPgmB = (ushort)HexField(ans, 4, 4);
        for (int i = 0; i < 10; i++)
        {
            *(uint*)(pA_Addresses + i) = HexField(ans, 8 + 8 * i, 8);
            *(uint*)(pB_Addresses + i) = HexField(ans, 88 + 8 * i, 8);
        }
        uint[] g = new uint[17];
        for (int i = 0; i < 17; i++)
        {
            g[i] = HexField(ans, 168 + 8 * i, 8);
        }
        ol = g[0]; oj = g[1]; ok = g[2]; oi = g[3]; og = g[4]; oh = g[5];
        op = g[6]; oq = g[7]; os = g[8]; oo = g[9]; om = g[10];
        nx = g[11]; nv = g[12]; nt = g[13]; nr = g[14]; np = g[15]; nn = g[16];
        return true;
    }

    //////////////////////////////////////////////////////////////////
    // PrepareToLoad()
    //
    // A ladder that fails the completeness check is not loaded
    //////////////////////////////////////////////////////////////////
    internal static bool PrepareToLoad()
    {
        InitDnMovLists();
        if (completeness_check() == (int)LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL)
        {
            Error_Message("The ladder failed the completeness check, so it was not loaded.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// ForEachInstruction callback of LoadLL: moves each real, int and bool constant not yet
    /// placed to the next free slot, so the used constants come first.
    /// </summary>
    internal static unsafe void CompactLoadConstant(clsInstruction inst, int iParam, val_rec p2, val_rec p3)
    {
        int type = inst.getInstValRec(iParam).get_array_type();
        int index = inst.getInstValRec(iParam).get_array_index();
        if (type >= (int)Program.Ladder.ArrayData.Cons_r_array && type <= (int)Program.Ladder.ArrayData.Cons_b_array && index >= pConsCursors[type - (int)Program.Ladder.ArrayData.Cons_r_array])
        {
            pConsCursors[3] |= (index != pConsCursors[type - (int)Program.Ladder.ArrayData.Cons_r_array]) ? 1 : 0;
            CompactConstant(inst, iParam, pConsCursors, pConsCursors + 1, pConsCursors + 2);
        }
    }

    //////////////////////////////////////////////////////////////////
    // ConvertRung()
    //
    // Appends to the rung list one rung_type for the rung that starts at inst: every path from
    // the left rail to the outputs is one AND term of its OR list. Instructions after an output
    // branch become rungs of their own that read a temporary the first rung sets.
    //////////////////////////////////////////////////////////////////
    internal static void ConvertRung(clsInstruction inst, termtype startterm, int rungnum, ref rung_type last, ref int tempnum)
    {
        rung_type rung = ayf();
        term_env stack = null;
        term_env outstack = null;
        termtype term = null;
        termtype lastterm = null;
        clsInstruction outnode = null;
        bool always = false;

        rung.temp = rungnum;
        last.next = rung;
        last = rung;
        ayj(ref stack, startterm, inst);
        while (ayk(ref stack, ref term, ref inst))
        {
            while (inst != null && !inst.isOutputInst() && !ayo(inst))
            {
                if (inst.getInst_type() == (int)LLData.inst.startbranch && inst.getInst_down() != null)
                {
                    ayj(ref stack, ayi(term, ref lastterm), inst.getInst_down());
                }
                else if (inst.getInst_type() == (int)LLData.inst.endbranch)
                {
                    /* the path goes on after the top of the joint */
                    while (inst.getInst_up() != null)
                    {
                        inst = inst.getInst_up();
                    }
                }
                else if (clsInstruction.isNormalInst(inst.getInst_type()))
                {
                    ayh(ref term, inst);
                }
                inst = inst.getInst_right();
            }
            if (inst == null)
            {
                aye(term);
                continue;
            }
            if (outnode == null)
            {
                outnode = inst;
                ayq(inst, rung, ref outstack);
            }
            if (term == null)
            {
                always = true;
            }
            else
            {
                aym(ref rung.terms, term);
            }
        }
        if (always)
        {
            aye(rung.terms);
            rung.terms = null;
        }
        if (outstack != null)
        {
            term_env todo = null;
            int t = ++tempnum;
            ayp(rung, null, t);
            /* the top branch first */
            while (ayk(ref outstack, ref term, ref inst))
            {
                ayj(ref todo, null, inst);
            }
            while (ayk(ref todo, ref term, ref inst))
            {
                term = ayd();
                term.code = 3;
                term.index = t;
                ConvertRung(inst, term, rungnum, ref last, ref tempnum);
            }
        }
    }

    /// <summary>
    /// The tagged operand ConvertEntriesToAddresses turns into an address: tag in the top byte,
    /// timer or counter field in bits 20-23, index below.
    /// </summary>
    internal static int OperandRef(val_rec pVal)
    {
        if (pVal == null)
        {
            return 0;
        }
        int type = pVal.get_array_type();
        if (LLisFaultTolerant() && type >= (int)Program.Ladder.ArrayData.Mr_b_array && type <= (int)Program.Ladder.ArrayData.Mr_i_array && pVal.get_dn_index() != -1 && ayt(pVal.get_r_group(), pVal.get_dn_index()) != 0)
        {
            return ayt(pVal.get_r_group(), pVal.get_dn_index());
        }
        int field = 0;
        if ((type == (int)Program.Ladder.ArrayData.Ll_t_array || type == (int)Program.Ladder.ArrayData.Ll_c_array) && pVal.hasSuffixStr())
        {
            field = Array.IndexOf(new[] { "", "", "cur", "tar", "dn", "on", "rg", "rem" }, pVal.get_SuffixStr().ToLower()) & 15;
        }
        int tag = type < OperandTags.Length ? OperandTags[type] : 0xFF;
        return tag << 24 | field << 20 | (pVal.get_array_index() & 0xFFFFF);
    }

    /// <summary>
    /// Writes the operand of a term at ll[n], a temporary when it has no instruction, and the bit
    /// number after it for an int bit; returns the next free slot.
    /// </summary>
    internal static unsafe int PutOperand(entry* ll, int n, termtype term)
    {
        if (term.node == null)
        {
            ll[n].refcount = 0x70000000 | term.index;
            return n + 1;
        }
        ll[n].refcount = OperandRef(term.node.getInstValRec(0));
        if (ayx(term))
        {
            n++;
            ll[n].value = LL_BIT;
            ll[n].refcount = term.node.getInstValRec(0).get_md_type();
        }
        return n + 1;
    }

    //////////////////////////////////////////////////////////////////
    // FillLLTables()
    //
    // Fills the ladder table ll and the load table ld as ayy sized them. Each rung is LL_RUNG
    // (the entry of the next rung), LL_RUNGNUM, LL_TERMS (count), its terms, LL_OUTPUTS (count)
    // and its outputs with their further operands; timers and counters add their record and
    // preset to the load table.
    //////////////////////////////////////////////////////////////////
    internal static unsafe void FillLLTables(rung_type rungs, entry* ll, entry* ld)
    {
        int n = 1;
        int m = 1;
        for (rung_type rung = rungs; rung != null; rung = rung.next)
        {
            int first = n;
            n += 3;
            for (termtype group = rung.terms; group != null; group = group.orp)
            {
                for (termtype term = group; term != null; term = term.andp)
                {
                    ll[n].value = term.code | ((term == group && group != rung.terms) ? LL_OR : 0);
                    n = PutOperand(ll, n, term);
                }
            }
            int outputs = n++;
            for (termtype output = rung.outputs; output != null; output = output.andp)
            {
                ll[n].value = output.code;
                n = PutOperand(ll, n, output);
                if (output.node == null)
                {
                    continue;
                }
                if (output.code >= InstrTyp.TRUE_TIMER && output.code <= InstrTyp.COUNT_DOWN)
                {
                    ld[m].value = output.code;
                    ld[m++].refcount = OperandRef(output.node.getInstValRec(0));
                    ld[m].value = LD_PRESET;
                    ld[m++].refcount = OperandRef(output.node.getInstValRec(1));
                    continue;
                }
                for (int i = 1; i < output.node.getNumInstrAndParams(); i++)
                {
                    ll[n].value = LL_ARG;
                    ll[n++].refcount = OperandRef(output.node.getInstValRec(i));
                }
            }
            ll[first].value = LL_RUNG;
            ll[first].refcount = 0x10000000 | n;
            ll[first + 1].value = LL_RUNGNUM;
            ll[first + 1].refcount = rung.temp;
            ll[first + 2].value = LL_TERMS;
            ll[first + 2].refcount = outputs - first - 3;
            ll[outputs].value = LL_OUTPUTS;
            ll[outputs].refcount = n - outputs - 1;
        }
        ll[0].value = LL_RAIL;
        ll[0].refcount = 0x10000000 | n;
        ll[n].value = LL_END;
        ld[0].value = LD_BEGIN;
        ld[0].refcount = (m - 1) / 2;
        ld[m].value = LD_END;
    }

    /// <summary>
    /// Writes the used constants to the bases of the selected block: reals, ints and bools four
    /// bytes each, timer constants in getTimerByteSize() records, counter constants four bytes.
    /// </summary>
    internal static unsafe bool SendConstants()
    {
        LLData p = LLData.pLLData;
        int nt = (int)GetUsedConsTCount();
        int size = getTimerByteSize();
        byte[] t = new byte[nt * size];
        for (int i = 0; i < nt; i++)
        {
            Marshal.Copy((IntPtr)(p.cons_t_Vals + i), t, i * size, Math.Min(size, sizeof(time_rec)));
        }
        fixed (byte* pt = t)
        {
            return WriteCtrlMem(ob, (byte*)p.cons_r_Vals, (int)GetUsedConsRCount() * 4)
                && WriteCtrlMem(oc, (byte*)p.cons_i_Vals, (int)GetUsedConsICount() * 4)
                && WriteCtrlMem(od, (byte*)p.cons_b_Vals, (int)GetUsedConsBCount() * 4)
                && WriteCtrlMem(oa, pt, t.Length)
                && WriteCtrlMem(nz, (byte*)p.cons_c_Vals, (int)GetUsedConsCCount() * 4);
        }
    }

    //////////////////////////////////////////////////////////////////
    // LoadLL()
    //
    // Compiles the ladder and loads it into program A (1) or B (2) with a new load revision
    //////////////////////////////////////////////////////////////////
    internal static unsafe bool LoadLL(int iAorB)
    {
        uint ll_tbl_sz = 0;
        uint load_tbl_sz = 0;
        int* cursors = stackalloc int[4];
        rung_type rungs = ayf();
        rung_type last = rungs;
        int tempnum = 0;
        int rungnum = 0;

        if (!GetCtrlPgmRdyInfo())
        {
            return false;
        }
        SelectAddresses(iAorB);
        cursors[0] = cursors[1] = cursors[2] = cursors[3] = 0;
        pConsCursors = cursors;
        ForEachInstruction(&CompactLoadConstant, null, null);
        pConsCursors = null;
        if (cursors[3] != 0)
        {
            /* the ladder in the file no longer matches this one */
            setAppChangedSinceMonRev(true);
            setAppChangedSinceSave(true);
        }
        for (rung_rec rung = LLData.pLLData.begin_Rung.getNext_rung(); rung != null && rung != LLData.pLLData.end_Rung; rung = rung.getNext_rung())
        {
            rungnum++;
            if (!rung.isCommentRung() && rung.getRung_firstinst() != null)
            {
                ConvertRung(rung.getRung_firstinst(), null, rungnum, ref last, ref tempnum);
            }
        }
        last = rungs.next;
        if (!ayy(last, &ll_tbl_sz, &load_tbl_sz))
        {
            ayg(rungs);
            return false;
        }
        entry* ll = (entry*)Marshal.AllocHGlobal((int)(ll_tbl_sz + 1) * sizeof(entry));
        entry* ld = (entry*)Marshal.AllocHGlobal((int)(load_tbl_sz + 1) * sizeof(entry));
        ayw(ll, (int)ll_tbl_sz + 1);
        ayw(ld, (int)load_tbl_sz + 1);
        FillLLTables(last, ll, ld);
        ayg(rungs);
        bool ok = ConvertEntriesToAddresses(ll, ld) == 0;
        if (!ok)
        {
            Error_Message("An operand of the ladder has no address in the controller, so it was not loaded.");
        }
        else if (MonRev() == 0 || AppChangedSinceMonRev())
        {
            setMonRev(GetNewMonRev());
            setAppChangedSinceMonRev(false);
        }
        setLoadRev(MonRev());
        ok = ok && WriteCtrlMem(of, (byte*)ll, (int)ll_tbl_sz * sizeof(entry))
            && WriteCtrlMem(oe, (byte*)ld, (int)load_tbl_sz * sizeof(entry)) && SendConstants();
        Marshal.FreeHGlobal((IntPtr)ll);
        Marshal.FreeHGlobal((IntPtr)ld);
        if (!ok || EtherRequest(string.Format("04{0:X2}{1:X8}{2:X8}{3:X8}", iAorB, LoadRev(), ll_tbl_sz, load_tbl_sz)) == null)
        {
            return false;
        }
        StoreAddresses(iAorB == 2 ? pB_Addresses : pA_Addresses);
        return true;
    }

    internal static bool RunLL(int iAorB)
    {
        return EtherRequest(string.Format("05{0:X2}", iAorB)) != null;
    }

    internal static bool StopLL()
    {
        return EtherRequest("06") != null;
    }
}

namespace LL2
{
    public partial class DlgLoadRunProgram
    {
        /// <summary>
        /// A revision is the time (seconds from 1970) GetNewMonRev gave the ladder; it is shown
        /// with that time.
        /// </summary>
        private string RevToStr(uint rev)
        {
            return rev == 0 ? "0" : string.Format("{0} ({1:g})", rev, new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(rev).ToLocalTime());
        }
    }
}
