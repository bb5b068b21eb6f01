/*
 * Builds a small ladder in the shared LLData.pLLData and checks what LLForm.SaveLL, OpenLL,
 * ImportLL, print_ladder and Module1.ReadLLFile make of it. BuildLadder fills the current rung,
 * appends a comment rung and a second rung, then redraws. SavedLadder runs BuildLadder and saves
 * the result under a fresh temporary name. Each test creates its own LLForm before building, and
 * the helpers reach the ladder only through the static LLData.pLLData. Each temporary file a test
 * writes is deleted again.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using LL2;
using Xunit;

// Save, Open, Import and Print of the main window, through the ladder file format of README.md.
public class FilesTests
{
    /// <summary>
    /// Makes an instruction of the given type and fills operand slots 0 and 1. A null operand
    /// leaves its slot as the factory made it, so branch starts and ends are built with two nulls.
    /// </summary>
    static clsInstruction Inst(int type, val_rec v0, val_rec v1)
    {
        clsInstruction inst = clsInstruction.InstructionFactory(type);
        if (v0 != null) inst.setInstValRec(0, v0);
        if (v1 != null) inst.setInstValRec(1, v1);
        return inst;
    }

    /// <summary>
    /// Right and Down set both directions of a link, so a walk over the built rung finds the same
    /// neighbours whichever way it goes.
    /// </summary>
    static void Right(clsInstruction a, clsInstruction b) { a.setInst_right(b); b.setInst_left(a); }
    static void Down(clsInstruction a, clsInstruction b) { a.setInst_down(b); b.setInst_up(a); }

    // Rung 1: a branch of contact "Start" (LB[0]) over contact Axis1.Ready (RB[0]), then timer
    // LT[0] with preset 10.0 s; a comment rung; rung 2: LI[0] = 5.
    static unsafe void BuildLadder()
    {
        LLData l = LLData.pLLData;
        // Gives LB[0] the display name Start; the Open test later finds the same record again by
        // the lower-case name start.
        Module1.UpdateDisplayNm(l.ll_b_ValRecs[0], "Start", true, false);
        l.mr_b_ValRecs[0].set_MoeName("Axis1.Ready");
        // A constant keeps its text in the array name and its value in the matching Vals entry,
        // and the two are set separately. Setting both lets the reopened ladder be compared on
        // each.
        l.cons_t_ValRecs[0].set_ArrayName("10.0");
        l.cons_t_Vals[0].sec = 10;
        l.cons_i_ValRecs[0].set_ArrayName("5");
        l.cons_i_Vals[0] = 5;
        // b1 and e1 open and close the branch on the top path, and b1d and e1d are their lower
        // halves.
        clsInstruction b1 = Inst(1, null, null), a = Inst(3, l.ll_b_ValRecs[0], null), e1 = Inst(2, null, null);
        clsInstruction b1d = Inst(1, null, null), c = Inst(3, l.mr_b_ValRecs[0], null), e1d = Inst(2, null, null);
        // Top path b1 → a → e1 → timer LT[0] with constant KT[0], and lower path b1d → c → e1d.
        // Down ties each branch start and end to its lower half, so both paths meet at e1 before
        // the timer.
        Right(b1, a); Right(a, e1); Right(e1, Inst(9, l.ll_t_ValRecs[0], l.cons_t_ValRecs[0]));
        Down(b1, b1d); Right(b1d, c); Right(c, e1d); Down(e1, e1d);
        l.theScreen.getCur_rung().setRung_firstinst(b1);
        // The comment text goes over as an ANSI copy in unmanaged memory, which is freed as soon
        // as setCommentString returns.
        IntPtr text = Marshal.StringToHGlobalAnsi("Pump start");
        l.append_rung(true).setCommentString((sbyte*)text.ToPointer());
        Marshal.FreeHGlobal(text);
        // This instruction takes LI[0] in slot 1 and the integer constant 5 in slot 2; slot 0
        // keeps what the factory gave it.
        clsInstruction eq = Inst(26, null, l.ll_i_ValRecs[0]);
        eq.setInstValRec(2, l.cons_i_ValRecs[0]);
        l.append_rung(false).setRung_firstinst(eq);
        l.RedrawScreen();
    }

    /// <summary>
    /// SaveLL takes no path and writes to whatever szFileName holds, so the name is set first. The
    /// path is returned for the caller to open and delete.
    /// </summary>
    static string SavedLadder(LLForm form)
    {
        BuildLadder();
        form.szFileName = Path.GetTempFileName();
        form.SaveLL();
        return form.szFileName;
    }

    [Fact]
    public unsafe void SaveAndOpenGiveTheSameRungsNamesAndConstants()
    {
        using (LLForm form = new LLForm())
        {
            string path = SavedLadder(form);
            // The revision is read after the save so that the test can show Open leaves it
            // unchanged.
            uint rev = Module1.MonRev();
            Assert.False(form.AppChangedSinceSave());
            form.OpenLL(path);
            LLData l = LLData.pLLData;
            // begin_Rung is a head before the first rung, so its next rung is rung 1, the one
            // built with b1 first.
            rung_rec r1 = l.begin_Rung.getNext_rung();
            clsInstruction b1 = r1.getRung_firstinst();
            clsInstruction a = b1.getInst_right(), e1 = a.getInst_right(), tmr = e1.getInst_right();
            clsInstruction c = b1.getInst_down().getInst_right();
            // Three rungs: the instruction rung, the comment rung and the LI rung.
            Assert.Equal(3, l.CountRungs());
            Assert.Equal(new[] { 1, 3, 2, 9 }, new[] { b1.getInst_type(), a.getInst_type(), e1.getInst_type(), tmr.getInst_type() });
            // Assert.Same checks identity: Open resolves the saved operand back onto the existing
            // record LB[0].
            Assert.Same(l.ll_b_ValRecs[0], a.getInstValRec(0));
            Assert.Equal("Start", l.ll_b_ValRecs[0].get_ValRecEntry());
            Assert.Same(l.ll_b_ValRecs[0], Module1.findValRecByName("start"));
            Assert.Same(l.mr_b_ValRecs[0], c.getInstValRec(0));
            Assert.Equal("Axis1.Ready", c.getInstValRec(0).get_MoeName());
            // c's right neighbour and e1's lower half are the same node, so the lower path still
            // closes at the branch end.
            Assert.Same(e1.getInst_down(), c.getInst_right());
            Assert.Same(c.getInst_right(), e1.getInst_down());
            Assert.Same(l.cons_t_ValRecs[0], tmr.getInstValRec(1));
            Assert.Equal("10.0", l.cons_t_ValRecs[0].get_ArrayName());
            Assert.Equal(10, l.cons_t_Vals[0].sec);
            Assert.Equal("Pump start", new string(r1.getNext_rung().getCommentString()));
            Assert.Same(l.cons_i_ValRecs[0], r1.getNext_rung().getNext_rung().getRung_firstinst().getInstValRec(2));
            Assert.Equal(5, l.cons_i_Vals[0]);
            Assert.Equal(rev, Module1.MonRev());
            Assert.Equal(path, form.szFileName);
            // No operand name failed to resolve during the load.
            Assert.False(Module1.MoeNameErrorDuringInstructionLoad());
            Assert.Contains("Start", form.ScreenLine(2));
            File.Delete(path);
        }
    }

    [Fact]
    public unsafe void ImportPutsTheRungsAfterTheCurrentRungWithNewConstants()
    {
        using (LLForm form = new LLForm())
        {
            string path = SavedLadder(form);
            LLData l = LLData.pLLData;
            // Starts a new ladder in place of the saved one. Its own constant 7 takes integer
            // constant record 0, so the imported constant 5 has to land elsewhere.
            l.LLInitBeginningApp();
            // the new ladder has a constant of its own in the first integer constant record
            l.cons_i_ValRecs[0].set_ArrayName("7");
            l.cons_i_Vals[0] = 7;
            // own is the new ladder's only rung and the current one; the import is expected to go
            // after it.
            rung_rec own = l.theScreen.getCur_rung();
            form.ImportLL(path);
            // 4 rungs: own plus the three imported.
            Assert.Equal(4, l.CountRungs());
            // After the import, the cursor is on the first imported rung.
            Assert.Same(own.getNext_rung(), l.theScreen.getCur_rung());
            clsInstruction b1 = own.getNext_rung().getRung_firstinst();
            // Operands such as LB[0] map onto the same records, while the imported constant moves
            // to a free record, here record 1.
            Assert.Same(l.ll_b_ValRecs[0], b1.getInst_right().getInstValRec(0));
            Assert.Equal("Axis1.Ready", b1.getInst_down().getInst_right().getInstValRec(0).get_MoeName());
            clsInstruction eq = own.getNext_rung().getNext_rung().getNext_rung().getRung_firstinst();
            Assert.Same(l.cons_i_ValRecs[1], eq.getInstValRec(2));
            Assert.Equal(new[] { 7, 5 }, new[] { l.cons_i_Vals[0], l.cons_i_Vals[1] });
            Assert.Equal("5", l.cons_i_ValRecs[1].get_ArrayName());
            File.Delete(path);
        }
    }

    [Fact]
    public unsafe void PrintWritesTheRungsAsDrawnACommentAndTheCrossReference()
    {
        using (LLForm form = new LLForm())
        {
            BuildLadder();
            string path = Path.GetTempFileName();
            // StringToASCIIZ gives unmanaged memory, which is freed with Marshal.FreeHGlobal once
            // print_ladder has written the file.
            sbyte* name = form.StringToASCIIZ(path);
            LLData.pLLData.print_ladder(name);
            Marshal.FreeHGlobal((System.IntPtr)name);
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            // The file holds the title, rung 1 drawn with its branch and timer, the lower path
            // with RB[0], the comment boxed to 80 columns and the last-rung rail. It also holds a
            // cross-reference line for each name with the rung that uses it: Start (LB[0]) in rung
            // 1, LI[0] in rung 2.
            Assert.Contains(lines, s => s.Contains("(OBTANIX LADDER LOGIC PROGRAM"));
            Assert.Contains(lines, s => s.StartsWith("╟┬─┤ ├─────┬─") && s.EndsWith("─(TT)──────────────────────────╢"));
            Assert.Contains(lines, s => s.StartsWith("║│ RB[0]   │"));
            Assert.Contains(lines, s => s.StartsWith("║ Pump start ") && s.EndsWith("║") && s.Length == 80);
            Assert.Contains(lines, s => s.Contains("(LAST RUNG)"));
            Assert.Contains("Start  @LB[0]                        1", lines);
            Assert.Contains("LI[0]                                2", lines);
            // Printing leaves the window's first screen line exactly as wide as its display
            // columns.
            Assert.Equal(form.getNumDisplayColumns(), form.ScreenLine(1).Length);
        }
    }

    [Fact]
    public void AnUnknownNameOpensAsNotFoundAndANonLadderFileIsRefused()
    {
        using (LLForm form = new LLForm())
        {
            string path = Path.GetTempFileName();
            // A header line, a #### line, then two rungs of one type-3 instruction each. The first
            // rung names an unknown value; the second names LB[1] with the suffix cur.
            File.WriteAllText(path, "LL2 LADDER\t1\n####\nR\t1\nI\t3\t1\t-1\t-1\t-1\t-1\tNoSuchValue\nR\t1\nI\t3\t1\t-1\t-1\t-1\t-1\tLB[1]:cur\n");
            // The read succeeds even though a name is unknown. The name is kept with NOT FOUND
            // before it, and the load is flagged through MoeNameErrorDuringInstructionLoad.
            Assert.True(Module1.ReadLLFile(path, false));
            val_rec v = LLData.pLLData.begin_Rung.getNext_rung().getRung_firstinst().getInstValRec(0);
            Assert.Equal("NOT FOUND: NoSuchValue", v.get_MoeName());
            Assert.True(Module1.MoeNameErrorDuringInstructionLoad());
            // a suffix of a value resolves to its suffix record
            val_rec sfx = LLData.pLLData.end_Rung.getPrev_rung().getRung_firstinst().getInstValRec(0);
            Assert.Same(LLData.pLLData.ll_b_ValRecs[1].getNextSuffixValRec(), sfx);
            // A file without the header is refused, and the ladder read before keeps its two
            // rungs.
            File.WriteAllText(path, "Some other text\n");
            Assert.False(Module1.ReadLLFile(path, false));
            Assert.Equal(2, LLData.pLLData.CountRungs());
            File.Delete(path);
        }
    }
}
