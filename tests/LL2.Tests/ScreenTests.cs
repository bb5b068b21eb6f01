/*
 * Drives the main window's text screen through LLForm and the static LLData.pLLData. Tests link
 * instructions by hand, redraw, then read the layout from each instruction's column, row and
 * level. They read the drawn text from ScreenLine, colours from ScreenAttr, and send clicks
 * through LadderClick. Each test makes its own LLForm, whose ladder starts with one empty rung.
 * ScreenLine counts rows from 1, with the title rail on row 1 while the first rung is on screen. A
 * rung at row r draws its rung line on row r + 1.
 */
using LL2;
using Xunit;

// The main window as Module1.main starts it (under Xvfb), its text screen, layout and hit test.
public class ScreenTests
{
    /// <summary>
    /// lb indexes the LB records; a negative lb leaves slot 0 empty, as for branch starts and ends.
    /// </summary>
    static clsInstruction Inst(int type, int lb)
    {
        clsInstruction inst = clsInstruction.InstructionFactory(type);
        if (lb >= 0) inst.setInstValRec(0, LLData.pLLData.ll_b_ValRecs[lb]);
        return inst;
    }

    static void Right(clsInstruction a, clsInstruction b) { a.setInst_right(b); b.setInst_left(a); }
    static void Down(clsInstruction a, clsInstruction b) { a.setInst_down(b); b.setInst_up(a); }

    // contact LB[0], a branch holding contact LB[1] over contact LB[3], then relay LB[2]:
    // A -B1- B -E1- REL
    //    B1'- C -E1'
    static clsInstruction[] BuildRung(rung_rec rung)
    {
        // The returned array holds one instruction for each layout case: a plain contact, a branch
        // start, a contact on level 2, a lower branch end and the output.
        clsInstruction a = Inst(3, 0), b1 = Inst(1, -1), b = Inst(3, 1), e1 = Inst(2, -1), rel = Inst(5, 2);
        clsInstruction b1d = Inst(1, -1), c = Inst(3, 3), e1d = Inst(2, -1);
        Right(a, b1); Right(b1, b); Right(b, e1); Right(e1, rel);
        Down(b1, b1d); Right(b1d, c); Right(c, e1d); Down(e1, e1d);
        rung.setRung_firstinst(a);
        LLData.pLLData.RedrawScreen();
        return new[] { a, b1, c, e1d, rel };
    }

    [Fact]
    public void WindowStartsWithTitleEmptyRungAndLastRung()
    {
        using (LLForm form = new LLForm())
        {
            int n = form.getNumDisplayColumns();
            Assert.Equal(1, LLData.pLLData.CountRungs());
            Assert.StartsWith("╓─", form.ScreenLine(1));
            Assert.Contains("─(OBTANIX LADDER LOGIC PROGRAM v2.10.02)─", form.ScreenLine(1));
            Assert.EndsWith("─╖", form.ScreenLine(1));
            Assert.Equal("║" + new string(' ', n - 2) + "║", form.ScreenLine(2));
            // the current rung without an instruction shows its rung line from the rail
            Assert.Equal("╟" + new string('─', n - 2) + "╢", form.ScreenLine(3));
            Assert.Equal("║" + new string(' ', n - 2) + "║", form.ScreenLine(4));
            Assert.StartsWith("╙─", form.ScreenLine(5));
            Assert.Contains("─(LAST RUNG)─", form.ScreenLine(5));
            Assert.EndsWith("─╜", form.ScreenLine(5));
            Assert.Equal(new string(' ', n), form.ScreenLine(6));
        }
    }

    [Fact]
    public void RungLayoutGivesHelperColumnsAndRowsAndIsDrawn()
    {
        using (LLForm form = new LLForm())
        {
            int n = form.getNumDisplayColumns();
            rung_rec rung = LLData.pLLData.theScreen.getCur_rung();
            clsInstruction[] i = BuildRung(rung);
            // columns: 2 before each instruction, 8 wide; a branch takes no room; the output goes
            // as far right as its width allows; rows: 3 per level from the rung's row 2
            Assert.Equal(new[] { 4, 12, 14, 22, n - 9 }, System.Array.ConvertAll(i, x => x.getInst_col()));
            Assert.Equal(new[] { 2, 2, 5, 5, 2 }, System.Array.ConvertAll(i, x => x.getInst_row()));
            Assert.Equal(2, i[2].getInst_level());
            Assert.Equal(6, rung.getRung_rowcnt());
            // Column 4 of the screen is string index 3, where the contact's name stands on the row
            // above its symbol.
            Assert.Equal("LB[0]", form.ScreenLine(2).Substring(3, 5));
            string line = form.ScreenLine(3);
            Assert.Equal("╟──┤ ├─────┬─┤ ├─────┬", line.Substring(0, 22));
            Assert.Equal("(REL)────╢", line.Substring(n - 10));
            // The vertical bar at index 11 is column 12, where b1 drops to the lower path.
            Assert.Equal('│', form.ScreenLine(5)[11]);
            Assert.Equal("└─┤ ├─────┘", form.ScreenLine(6).Substring(11, 11));
            // Rung 1 takes rows 2 to 7, so the last-rung rail is on row 8.
            Assert.Contains("(LAST RUNG)", form.ScreenLine(8));
        }
    }

    [Fact]
    public void ClickSelectsTheInstructionUnderItOrOnlyTheRung()
    {
        using (LLForm form = new LLForm())
        {
            screen_rec screen = LLData.pLLData.theScreen;
            rung_rec first = screen.getCur_rung();
            clsInstruction[] i = BuildRung(first);
            rung_rec empty = LLData.pLLData.append_rung(false);
            LLData.pLLData.RedrawScreen();
            int n = form.getNumDisplayColumns();
            // (column, row) on each instruction's symbol or name
            int[,] at = { { 5, 3 }, { 12, 3 }, { 16, 5 }, { 22, 6 }, { n - 7, 2 } };
            for (int k = 0; k < i.Length; k++)
            {
                form.LadderClick(at[k, 0], at[k, 1], false, false);
                Assert.Same(i[k], screen.getCur_inst());
                Assert.Same(first, screen.getCur_rung());
            }
            // the current instruction is drawn in the cursor colours: its name is still there
            Assert.Contains("LB[2]", form.ScreenLine(2));
            // A click in the empty rung selects that rung with no instruction.
            form.LadderClick(30, empty.getRung_row() + 2, false, false);
            Assert.Same(empty, screen.getCur_rung());
            Assert.Null(screen.getCur_inst());
            // below the last rung nothing is hit
            form.LadderClick(5, 20, false, false);
            Assert.Same(empty, screen.getCur_rung());
            // a rung cut off at the bottom answers a click on a row it shows, and no row below
            int rows = form.getNumDisplayRows();
            rung_rec cut = empty;
            // Rungs are appended until one reaches past the display's last row. A click below the
            // screen then changes nothing, while a click on the cut rung's first row selects it.
            while (cut.getRung_row() + cut.getRung_rowcnt() - 1 <= rows) { cut = LLData.pLLData.append_rung(false); LLData.pLLData.RedrawScreen(); }
            form.LadderClick(30, empty.getRung_row() + 2, false, false);
            form.LadderClick(30, rows + 1, false, false);
            Assert.Same(empty, screen.getCur_rung());
            form.LadderClick(30, cut.getRung_row(), false, false);
            Assert.Same(cut, screen.getCur_rung());
        }
    }

    [Fact]
    public void ShiftClickSelectsARangeOfRungsAndAPlainClickClearsIt()
    {
        using (LLForm form = new LLForm())
        {
            rung_rec r1 = LLData.pLLData.theScreen.getCur_rung();
            rung_rec r2 = LLData.pLLData.append_rung(false);
            rung_rec r3 = LLData.pLLData.append_rung(false);
            rung_rec r4 = LLData.pLLData.append_rung(false);
            LLData.pLLData.RedrawScreen();
            form.LadderClick(30, r2.getRung_row() + 1, false, false);
            // Shift-click selects from the anchor r2 through the clicked rung r4.
            form.LadderClick(30, r4.getRung_row() + 1, true, false);
            Assert.Equal(new[] { false, true, true, true }, new[] { r1.getRung_isSelected(), r2.getRung_isSelected(), r3.getRung_isSelected(), r4.getRung_isSelected() });
            // back up: the range shrinks to the anchor
            form.LadderClick(30, r3.getRung_row() + 1, true, false);
            Assert.False(r4.getRung_isSelected());
            Assert.True(r2.getRung_isSelected() && r3.getRung_isSelected());
            form.LadderClick(30, r1.getRung_row() + 1, false, false);
            Assert.False(r2.getRung_isSelected() || r3.getRung_isSelected());
            Assert.Same(r1, LLData.pLLData.theScreen.getCur_rung());
        }
    }

    [Fact]
    public void ScrollingToARungPutsItOnTopAndTheTitleGoesOffScreen()
    {
        using (LLForm form = new LLForm())
        {
            // The first rung plus 19 appended gives the 20 that set the scroll range.
            for (int k = 0; k < 19; k++) LLData.pLLData.append_rung(false);
            LLData.pLLData.ScrollGotoNthRung(5);
            rung_rec top = LLData.pLLData.theScreen.getTop_rung();
            Assert.Same(top, LLData.pLLData.theScreen.getCur_rung());
            // Rung numbers count on from begin_Rung, so a difference of 5 is the fifth rung.
            Assert.Equal(5, top.getRung_num() - LLData.pLLData.begin_Rung.getRung_num());
            Assert.Equal(1, top.getRung_row());
            Assert.StartsWith("╟", form.ScreenLine(2));
            Assert.Equal(20, Module1.m_iScrollRange);
            // back to the first rung brings the title rail back
            LLData.pLLData.ScrollGotoNthRung(1);
            Assert.Contains("(OBTANIX", form.ScreenLine(1));
        }
    }

    [Fact]
    public unsafe void MonitoringShowsTrueInReverseLockedInLockColourAndBoxValues()
    {
        using (LLForm form = new LLForm())
        {
            clsInstruction a = Inst(3, 0), add = clsInstruction.InstructionFactory(15);
            // An ADD box with LI[0], LI[1] and LI[2] in slots 0 to 2.
            for (int k = 0; k < 3; k++) add.setInstValRec(k, LLData.pLLData.ll_i_ValRecs[k]);
            Right(a, add);
            LLData.pLLData.theScreen.getCur_rung().setRung_firstinst(a);
            LLData.pLLData.ll_i_Vals[1] = 7;
            LLData.pLLData.ll_b_Vals[0] = 1;
            // The flag is set directly, so values come straight from ll_b_Vals and ll_i_Vals
            // without a controller.
            Module1.setIsMonitoring(true);
            LLData.pLLData.RedrawScreen();
            byte normal = form.ScreenAttr(3, 2), on = form.ScreenAttr(3, 5);
            // A true contact swaps the two halves of the normal attribute, e.g. 0x1E would become
            // 0xE1.
            Assert.Equal((normal >> 4) | ((normal & 15) << 4), on);
            Assert.Contains("LI[1] = 7", form.ScreenLine(7));
            // With this value the contact takes a colour of its own, neither normal nor reversed;
            // 0 brings back the normal one.
            LLData.pLLData.ll_b_Vals[0] = 0x10001;
            LLData.pLLData.RedrawScreen();
            Assert.NotEqual(on, form.ScreenAttr(3, 5));
            Assert.NotEqual(normal, form.ScreenAttr(3, 5));
            LLData.pLLData.ll_b_Vals[0] = 0;
            LLData.pLLData.RedrawScreen();
            Assert.Equal(normal, form.ScreenAttr(3, 5));
            // Monitoring is static Module1 state, so it is cleared before the window goes.
            Module1.setIsMonitoring(false);
        }
    }

    [Fact]
    public void BranchEndsAlignAndABoxOutputPushesAnOpenLegBelowIt()
    {
        using (LLForm form = new LLForm())
        {
            // A -B1- B ------E1- ADD      closed leg: E1 moves right to E1', ADD stays on top
            //    B1'- C - D -E1'
            clsInstruction a = Inst(3, 0), b1 = Inst(1, -1), b = Inst(3, 1), e1 = Inst(2, -1), add = Inst(15, -1);
            clsInstruction b1d = Inst(1, -1), c = Inst(3, 3), d = Inst(3, 4), e1d = Inst(2, -1);
            Right(a, b1); Right(b1, b); Right(b, e1); Right(e1, add);
            Down(b1, b1d); Right(b1d, c); Right(c, d); Right(d, e1d); Down(e1, e1d);
            rung_rec first = LLData.pLLData.theScreen.getCur_rung();
            first.setRung_firstinst(a);
            // B2 - ADD2                   open leg under a box of 10 rows: it starts at level 5
            // B2'- REL
            clsInstruction b2 = Inst(1, -1), add2 = Inst(15, -1), b2d = Inst(1, -1), rel = Inst(5, 2);
            Right(b2, add2); Down(b2, b2d); Right(b2d, rel);
            rung_rec second = LLData.pLLData.append_rung(false);
            second.setRung_firstinst(b2);
            LLData.pLLData.RedrawScreen();
            // Worked: d starts at c's 14 + 8 + 2 = 24, so the lower branch end is at 24 + 8 = 32.
            // The top branch end e1 moves right to the same column.
            Assert.Equal(32, e1d.getInst_col());
            Assert.Equal(32, e1.getInst_col());
            Assert.Equal(2, b1d.getInst_level());
            // The ADD box is 10 rows high, so the first rung takes 10 rows.
            Assert.Equal(10, add.getInst_rowheight());
            Assert.Equal(10, first.getRung_rowcnt());
            // Level L starts 3(L - 1) rows below the rung's row. Level 4 would start 9 rows down,
            // still inside the 10-row box, so the open leg goes to level 5, 12 rows down. Its 5
            // levels give the second rung 15 rows.
            Assert.Equal(5, rel.getInst_level());
            Assert.Equal(second.getRung_row() + 12, rel.getInst_row());
            Assert.Equal(15, second.getRung_rowcnt());
        }
    }
}
