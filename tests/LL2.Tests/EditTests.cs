/*
 * Runs the ladder editing commands through LLData and Module1 on the empty ladder a new LLForm
 * brings up. Each test checks both the links between instructions and the text drawn on screen
 * rows. Commands that open dialogs go through Answer from TestDialogs, which is given the command
 * and one action per dialog it expects. Instruction types are plain numbers: 3, 4 and 5 are drawn
 * as "┤ ├", "┤/├" and "(REL)". Type 2 ends a branch, 9 is a timer, 12 and 13 are counters, and 15
 * takes constants.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LL2;
using Xunit;
using static TestDialogs;

// The editing commands as the window calls them, on a new window's empty ladder.
public class EditTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own window and
    /// starts from a fresh, empty ladder.
    /// </summary>
    readonly LLForm form = new LLForm();
    LLData L { get { return LLData.pLLData; } }
    /// <summary>
    /// This is the screen's current rung, so it moves to each rung that a command appends.
    /// </summary>
    rung_rec Rung { get { return L.theScreen.getCur_rung(); } }

    /// <summary>
    /// Searches all nested controls by name and casts the first match. It throws if no control has
    /// that name.
    /// </summary>
    static T Find<T>(Control c, string name) where T : Control
    {
        return (T)c.Controls.Find(name, true)[0];
    }

    /// <summary>
    /// Passes the text as an unmanaged ANSI string and returns both the result and the error flag
    /// that edit_constant sets through its pointer. Every call passes the same last two arguments.
    /// </summary>
    static unsafe bool Constant(string s, clsInstruction inst, int iParam, out bool err)
    {
        bool e = false;
        bool ok = Module1.edit_constant((sbyte*)Marshal.StringToHGlobalAnsi(s), inst, iParam, &e, false, 9);
        err = e;
        return ok;
    }

    /// <summary>
    /// Redraws first so the screen lines show the latest edits, then joins the rung's rows. For
    /// example, a rung at row 3 with a row count of 2 gives rows 3 and 4.
    /// </summary>
    string Drawn(rung_rec r)
    {
        L.RedrawScreen();
        string s = "";
        for (int row = r.getRung_row(); row < r.getRung_row() + r.getRung_rowcnt(); row++) s += form.ScreenLine(row) + "\n";
        return s;
    }

    [Fact]
    public void AppendedContactAndOutputAreLinkedAndDrawn()
    {
        // A fresh ladder counts as unchanged until the first edit.
        Assert.False(Module1.AppChangedSinceSave());
        Assert.True(L.append_inst(3, false));
        Assert.True(L.append_inst(5, false));
        clsInstruction contact = Rung.getRung_firstinst(), output = contact.getInst_right();
        Assert.Equal(5, output.getInst_type());
        Assert.Same(contact, output.getInst_left());
        Assert.Same(output, L.theScreen.getCur_inst());
        Assert.True(Module1.AppChangedSinceSave());
        string drawn = Drawn(Rung);
        // The contact must be drawn to the left of the output it feeds.
        Assert.True(drawn.IndexOf("┤ ├") < drawn.IndexOf("(REL)"), drawn);
    }

    [Fact]
    public void InsertGoesBeforeTheCursorInstruction()
    {
        L.append_inst(3, false);
        L.append_inst(5, false);
        // insert_inst places the new instruction before the cursor instruction, here the output,
        // giving the order 3, 4, 5.
        Assert.True(L.insert_inst(4, false));
        clsInstruction first = Rung.getRung_firstinst();
        Assert.Equal(new[] { 3, 4, 5 }, new[] { first.getInst_type(), first.getInst_right().getInst_type(), first.getInst_right().getInst_right().getInst_type() });
        Assert.Same(first, first.getInst_right().getInst_left());
        Assert.Contains("┤/├", Drawn(Rung));
    }

    [Fact]
    public void BranchDownStartsALegAndEndsItAroundTheContact()
    {
        L.append_inst(3, false);
        clsInstruction a = L.theScreen.getCur_inst();
        // Opening a leg moves the cursor to the new leg instruction. Its up link is the branch
        // start, which becomes the rung's first instruction, ahead of a.
        L.branch_dn(1);
        clsInstruction leg = L.theScreen.getCur_inst(), start = leg.getInst_up();
        Assert.Same(start, Rung.getRung_firstinst());
        Assert.Same(a, start.getInst_right());
        L.append_inst(4, false);
        clsInstruction b = L.theScreen.getCur_inst();
        Assert.Same(leg, b.getInst_left());
        L.theScreen.setCur_inst(a);
        // With the cursor on a, this closes the open leg. A type-2 end goes right of a, and its
        // down partner follows b, at the same column and on level 2.
        L.branch_dn(2);
        clsInstruction end = a.getInst_right(), legEnd = end.getInst_down();
        Assert.Equal(2, end.getInst_type());
        Assert.Same(b, legEnd.getInst_left());
        Assert.Same(legEnd, b.getInst_right());
        Assert.Equal(2, b.getInst_level());
        Assert.Equal(end.getInst_col(), legEnd.getInst_col());
        string drawn = Drawn(Rung);
        foreach (string joint in new[] { "┬", "└", "┘", "┤/├" }) Assert.Contains(joint, drawn);
        // With no open leg left, another end is refused with a message.
        Answer(delegate { L.branch_dn(2); }, f => f.Close());
        // The refused end added nothing below legEnd.
        Assert.Null(legEnd.getInst_down());
    }

    [Fact]
    public unsafe void CommentRungIsAddedAndEdited()
    {
        // The comment is edited twice, to check both the first text and its replacement.
        rung_rec r = L.append_rung(true);
        foreach (string text in new[] { "Pump start", "Pump stop" })
        {
            Answer(delegate { Assert.True(L.edit_comment(r)); }, f =>
            {
                Find<TextBox>(f, "tbValue").Text = text;
                f.DialogResult = DialogResult.OK;
            });
            Assert.Equal(text, new string(r.getCommentString()));
            Assert.Contains(text, Drawn(r));
        }
        // Cancel returns false and leaves the last accepted text in place.
        Answer(delegate { Assert.False(L.edit_comment(r)); }, f => f.DialogResult = DialogResult.Cancel);
        Assert.Equal("Pump stop", new string(r.getCommentString()));
    }

    [Fact]
    public void DeleteInstructionRejoinsTheRow()
    {
        L.append_inst(3, false);
        L.append_inst(4, false);
        L.append_inst(5, false);
        // The cursor is put on the middle instruction, the "┤/├" contact, before deleting it.
        L.theScreen.setCur_inst(Rung.getRung_firstinst().getInst_right());
        L.delete_cur_inst();
        clsInstruction first = Rung.getRung_firstinst();
        Assert.Equal(5, first.getInst_right().getInst_type());
        Assert.Same(first, first.getInst_right().getInst_left());
        Assert.DoesNotContain("┤/├", Drawn(Rung));
    }

    [Fact]
    public void DeletedRungComesBackWithUndelete()
    {
        L.append_inst(3, false);
        rung_rec first = Rung;
        rung_rec second = L.append_rung(false);
        L.append_inst(4, false);
        // delete_rung gives back the previous rung. That rung and the deleted one are handed to
        // the undelete record, which relinks the deleted rung after its neighbour and then empties
        // itself.
        rung_rec prev = L.delete_rung(second, true);
        L.theUndeleteRec.set_UndeleteRung(second, prev, false);
        Assert.Equal(1, L.CountRungs());
        Assert.True(L.theUndeleteRec.restore_UndeleteRung());
        Assert.Same(second, first.getNext_rung());
        Assert.Equal(4, second.getRung_firstinst().getInst_type());
        Assert.False(L.theUndeleteRec.hasUndeleteRung());
    }

    [Fact]
    public void EditDialogFlagsAWrongNameAndTakesTheCorrectedOne()
    {
        L.append_inst(3, false);
        clsInstruction contact = L.theScreen.getCur_inst();
        string errorShown = null;
        // The first OK with an unknown name keeps the dialog open with an error. The second text
        // gives LB[3] the name Start, which the name table then finds in any case.
        Answer(delegate { Assert.True(L.EditCurInst()); }, f =>
        {
            ComboBox value = Find<ComboBox>(f, "comboInstrValue");
            value.Text = "NO_SUCH_NAME";
            Find<Button>(f, "buttonOK").PerformClick();
            errorShown = ((ErrorProvider)typeof(DlgInstrValues).GetField("errorProvider",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f)).GetError(value);
            Assert.True(f.Visible);
            value.Text = "Start @ lb[3]";
            Find<Button>(f, "buttonOK").PerformClick();
        });
        Assert.Equal("Invalid instruction value", errorShown);
        Assert.Same(L.ll_b_ValRecs[3], contact.getInstValRec(0));
        Assert.Same(L.ll_b_ValRecs[3], Module1.findValRecByName("start"));
        Assert.Contains("Start", Drawn(Rung));
        // Cancel puts the instruction back as it was.
        Answer(delegate { Assert.False(L.EditCurInst()); }, f =>
        {
            // Changing the type and then cancelling must leave the contact as type 3.
            Find<ComboBox>(f, "comboInstrType").SelectedIndex = 1;
            f.DialogResult = DialogResult.Cancel;
        });
        Assert.Equal(3, contact.getInst_type());
    }

    [Fact]
    public void TypeListHoldsTheOwnTypeAndAChangeFromUnlatchRefillsTheValues()
    {
        // LB[5] is latched only, so an UNLATCH is offered it and a RELAY is not.
        L.append_inst(6, false);
        // Rung one latches LB[5], so an unlatch on the next rung is offered LB[5].
        L.theScreen.getCur_inst().setInstValRec(0, L.ll_b_ValRecs[5]);
        L.append_rung(false);
        L.append_inst(7, false);
        string typeShown = null;
        bool offeredBefore = false, offeredAfter = true;
        Answer(delegate { L.EditCurInst(); }, f =>
        {
            ComboBox type = Find<ComboBox>(f, "comboInstrType"), value = Find<ComboBox>(f, "comboInstrValue");
            offeredBefore = value.FindStringExact("LB[5]") >= 0;
            // Switching the type to RELAY refills the value list, which then leaves LB[5] out.
            type.SelectedIndex = type.FindStringExact("RELAY");
            offeredAfter = value.FindStringExact("LB[5]") >= 0;
            f.DialogResult = DialogResult.Cancel;
        });
        Assert.True(offeredBefore);
        Assert.False(offeredAfter);
        // A count-down counter finds its own type in the list.
        L.append_rung(false);
        // Type 13 must find its own entry, COUNT DOWN, in the type list.
        L.append_inst(13, false);
        Answer(delegate { L.EditCurInst(); }, f =>
        {
            typeShown = Find<ComboBox>(f, "comboInstrType").Text;
            f.DialogResult = DialogResult.Cancel;
        });
        Assert.Equal("COUNT DOWN", typeShown);
    }

    [Fact]
    public void NewTimerOrCounterOpensWithNoValueWhenEveryOneIsTaken()
    {
        // Every slot of the timer table, then of the counter table, is taken on its own rung
        // before one more of that type is appended.
        foreach (int type in new[] { 9, 12 })
        {
            val_rec[] table = type == 9 ? L.ll_t_ValRecs : L.ll_c_ValRecs;
            for (int i = 0; i < table.Length; i++)
            {
                L.append_rung(false);
                L.append_inst(type, false);
                L.theScreen.getCur_inst().setInstValRec(0, table[i]);
            }
            L.append_rung(false);
            string shown = null;
            // When no slot is free, the dialog opens with an empty value. Cancelling returns false
            // and leaves the new rung empty.
            Answer(delegate { Assert.False(L.append_inst(type, true)); }, f =>
            {
                shown = Find<ComboBox>(f, "comboInstrValue").Text;
                f.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal("", shown);
            Assert.Null(Rung.getRung_firstinst());
        }
    }

    [Fact]
    public void InsertedContactTakesAMotionValueByItsMoeName()
    {
        // The motion value gets both a moe name and a display name. Both the "display @moe" form
        // and the moe name alone must resolve to it.
        L.mr_b_ValRecs[1].set_MoeName("Panel.Start");
        Module1.UpdateDisplayNm(L.mr_b_ValRecs[1], "StartPB", true, false);
        foreach (string entry in new[] { "StartPB  @Panel.Start", "Panel.Start" })
        {
            Answer(delegate { Assert.True(L.insert_inst(3, true)); }, f =>
            {
                Find<ComboBox>(f, "comboInstrValue").Text = entry;
                Find<Button>(f, "buttonOK").PerformClick();
                f.Close();
            });
            Assert.Same(L.mr_b_ValRecs[1], L.theScreen.getCur_inst().getInstValRec(0));
        }
    }

    [Fact]
    public void AppendedRungBelowTheScreenIsScrolledWholeIntoView()
    {
        // Append Rung from each rung down the screen, in the middle of the ladder and at its end.
        ToolStripMenuItem edit = (ToolStripMenuItem)form.MainMenuStrip.Items[1];
        // Appending one rung per display row makes the ladder longer than a screen.
        int rows = form.getNumDisplayRows();
        for (int i = 0; i < rows; i++) L.append_rung(false);
        // Appends start once from the first rung and once from the last, to cover the middle of
        // the ladder and its end.
        foreach (rung_rec start in new[] { L.begin_Rung.getNext_rung(), L.end_Rung.getPrev_rung() })
        {
            Module1.MakeRungShow(start);
            for (int i = 0; i < rows; i++)
            {
                foreach (ToolStripItem item in edit.DropDownItems) if (item.Text == "Append &Rung") item.PerformClick();
                // After each append, the new rung's last row must lie within the visible rows 1 to
                // rows.
                Assert.InRange(Rung.getRung_row() + Rung.getRung_rowcnt() - 1, 1, rows);
            }
        }
    }

    [Fact]
    public unsafe void ConstantsAndNamesGetTheAnswersTheirCallersExpect()
    {
        // The add instruction takes integer, real and name parameters. The timer takes a time
        // preset.
        clsInstruction add = clsInstruction.InstructionFactory(15), timer = clsInstruction.InstructionFactory(9);
        bool err = false;
        // A name that is not in the table nor an array name is refused; a known one is taken.
        DlgInstrValues dlg = new DlgInstrValues(add);
        // Parameter 1 gets a name neither in the table nor an array name, and parameter 2 gets the
        // array name li[2].
        dlg.InstrParamAddComboItem(1, "NOT_A_NAME", null);
        dlg.InstrParamAddComboItem(2, "li[2]", null);
        dlg.InstrParamSetSelected(1, 0);
        dlg.InstrParamSetSelected(2, 0);
        // Validation rejects the unknown name. The array name resolves to LI[2], which is stored
        // on the instruction.
        Assert.False(Module1.gblValidateParamField(dlg, add, 1));
        Assert.True(Module1.gblValidateParamField(dlg, add, 2));
        Assert.Same(L.ll_i_ValRecs[2], add.getInstValRec(2));
        // Constants: an integer and a real are stored in free constant slots; a mask is an integer.
        Assert.True(Constant("-42", add, 1, out err));
        Assert.Equal(-42, L.cons_i_Vals[add.getInstValRec(1).get_array_index()]);
        Assert.True(Constant("2.5", add, 2, out err));
        Assert.Equal(2.5f, L.cons_r_Vals[add.getInstValRec(2).get_array_index()]);
        // Hex text is refused.
        Assert.False(Constant("0x1F", add, 1, out err));
        // Too long a number is reported and refused.
        Answer(delegate { Assert.False(Constant(new string('1', 26), add, 1, out err)); }, f => f.Close());
        Assert.True(err);
        // A timer's preset: a bad time is reported, a good one fills the timer's time record.
        Module1.setup_time_or_count_cons(timer, 0, (int)Program.Ladder.ArrayData.Ll_t_array, 4);
        // Four colon-separated parts are not a valid time.
        Answer(delegate { Assert.False(Constant("1:2:3:4", timer, 1, out err)); }, f => f.Close());
        Assert.True(err);
        // "1:30.5" becomes hour 0, minute 1, second 30 and 50 hundredths, because .5 of a second
        // is 50 hundredths. The entry text keeps the form that was typed.
        Assert.True(Constant("1:30.5", timer, 1, out err));
        Assert.False(err);
        time_rec t = L.cons_t_Vals[4];
        Assert.Equal(new[] { 0, 1, 30, 50 }, new int[] { t.hour, t.min, t.sec, t.hund });
        Assert.Equal("1:30.5", timer.getInstValRec(1).get_ValRecEntry());
    }
}
