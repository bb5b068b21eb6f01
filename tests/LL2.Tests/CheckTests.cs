using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LL2;
using Xunit;

// Search and the completeness check, as the window's commands call them, on ladders of contacts
// and outputs on LB[] records.
public class CheckTests
{
    readonly LLForm form = new LLForm();
    static LLData L { get { return LLData.pLLData; } }

    // A rung holding contact LB[c] then output `type` on LB[o]; the first call fills the new
    // window's empty rung.
    static clsInstruction Rung(int c, int type, int o)
    {
        rung_rec rung = L.theScreen.getCur_rung();
        if (rung.getRung_firstinst() != null || rung.isCommentRung()) rung = L.append_rung(false);
        clsInstruction a = clsInstruction.InstructionFactory(3), b = clsInstruction.InstructionFactory(type);
        a.setInstValRec(0, L.ll_b_ValRecs[c]);
        b.setInstValRec(0, L.ll_b_ValRecs[o]);
        a.setInst_right(b);
        b.setInst_left(a);
        rung.setRung_firstinst(a);
        L.RedrawScreen();
        return b;
    }

    // Runs a command while a timer answers, in turn, each dialog or message box it opens; gives
    // the text of the message boxes.
    static List<string> Answer(Action command, params Action<Form>[] answers)
    {
        List<Form> seen = new List<Form>();
        List<string> texts = new List<string>();
        Timer t = new Timer { Interval = 50 };
        t.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f == LLForm.pLLForm || !f.Visible || !f.Modal || seen.Contains(f)) continue;
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null) texts.Add((string)text.GetValue(f));
                // one more than expected is closed, and the count below fails
                if (seen.Count < answers.Length) answers[seen.Count](f); else f.Close();
                seen.Add(f);
                return;
            }
        };
        t.Start();
        try { command(); } finally { t.Dispose(); }
        Assert.Equal(answers.Length, seen.Count);
        return texts;
    }

    static Action<Form> Search(string text, bool comments, bool whole)
    {
        return f =>
        {
            ((TextBox)f.Controls.Find("tbSearch", true)[0]).Text = text;
            ((CheckBox)f.Controls.Find("cbCheckComments", true)[0]).Checked = comments;
            ((CheckBox)f.Controls.Find("cbMatchWholeString", true)[0]).Checked = whole;
            f.DialogResult = DialogResult.OK;
        };
    }

    static readonly Action<Form> Ok = f => f.Close();

    // Clicks an item of the window's Search menu.
    void Menu(string item)
    {
        ToolStripMenuItem search = (ToolStripMenuItem)form.MainMenuStrip.Items[2];
        foreach (ToolStripItem i in search.DropDownItems) if (i.Text == item) i.PerformClick();
    }

    [Fact]
    public unsafe void SearchFindsAnOutputByPartOfItsNameAndThenAComment()
    {
        clsInstruction first = Rung(0, 5, 12);
        rung_rec comment = L.append_rung(true);
        comment.setCommentString((sbyte*)Marshal.StringToHGlobalAnsi("Pump lb[12] start"));
        clsInstruction second = Rung(1, 5, 12);
        rung_rec top = L.begin_Rung.getNext_rung();
        L.theScreen.setCur_rung(top);
        Answer(delegate { Menu("&Find..."); }, Search("b[12", false, false));
        Assert.Same(first, L.theScreen.getCur_inst());
        // Find Next goes on from the next rung; comments are skipped while not checked
        Menu("Find &Next");
        Assert.Same(second, L.theScreen.getCur_inst());
        // checking comments finds the comment rung (in any case) before the second output
        L.theScreen.setCur_rung(top);
        Module1.setCheckComments(true);
        Assert.True(Module1.do_search_string(false));
        Assert.Same(comment, L.theScreen.getCur_rung());
        Assert.Contains("Pump lb[12] start", form.ScreenLine(comment.getRung_row()));
        // past the last hit the user is told
        L.theScreen.setCur_rung(comment.getNext_rung());
        Assert.Equal(new[] { "\"B[12\" was not found." }, Answer(delegate { Assert.False(Module1.do_search_string(false)); }, Ok));
    }

    [Fact]
    public void SearchWithMatchWholeStringMissesAPartAndCancelSearchesNothing()
    {
        clsInstruction output = Rung(0, 5, 12);
        List<string> told = Answer(delegate { Assert.False(Module1.do_search_string(true)); }, Search("B[1", false, true), Ok);
        Assert.Equal(new[] { "\"B[1\" was not found." }, told);
        Assert.True(Module1.getMatchWholeString());
        Answer(delegate { Assert.True(Module1.do_search_string(true)); }, Search("lb[12]", false, true));
        Assert.Same(output, L.theScreen.getCur_inst());
        Answer(delegate { Assert.False(Module1.do_search_string(true)); }, f => f.DialogResult = DialogResult.Cancel);
    }

    [Fact]
    public void CheckOfACompleteLadderIsOk()
    {
        // LB[1] is latched and unlatched, LB[0] and LB[2] are set from it
        Rung(0, 6, 1);
        Rung(2, 7, 1);
        Rung(1, 5, 0);
        Rung(0, 5, 2);
        Assert.Equal(new[] { "The ladder is complete." }, Answer(delegate { Menu("&Completeness Check"); }, Ok));
        Assert.False(DlgCCErrors.getDlgCCErrors().Visible);
    }

    [Fact]
    public void OutputSetTwiceIsListedAsAWarning()
    {
        Rung(0, 5, 1);
        Rung(1, 5, 0);
        clsInstruction again = Rung(0, 5, 1);
        Assert.Equal(LLData.CompletionCheckStatus.COMPLETENESS_CHECK_HAS_WARNINGS, L.completeness_check());
        DlgCCErrors dlg = DlgCCErrors.getDlgCCErrors();
        Assert.True(dlg.Visible);
        Assert.Equal(new[] { "LB[1] was set more than once" }, dlg.listBox.Items.Cast<string>());
        // the next check starts with an empty, hidden list
        again.setInstValRec(0, L.ll_b_ValRecs[2]);
        Assert.Equal(LLData.CompletionCheckStatus.COMPLETENESS_CHECK_OK, L.completeness_check());
        Assert.Empty(dlg.listBox.Items);
        Assert.False(dlg.Visible);
        DlgCCErrors.Close();
    }

    [Fact]
    public unsafe void UnmatchedLatchAndValueNeverSetFailWithAMessage()
    {
        Rung(0, 5, 1);
        Rung(1, 6, 0);
        List<string> told = Answer(delegate { Assert.Equal(LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL, L.completeness_check()); }, Ok);
        Assert.Equal(new[] { "LB[0] was latched but not unlatched!" }, told);
        clsInstruction unlatch = Rung(3, 7, 4);
        told = Answer(delegate { Assert.Equal(LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL, L.completeness_check()); }, Ok);
        Assert.Equal(new[] { "LB[3] is used but never set!" }, told);
        // a counter's bit read by an output, with the counter never set, is named with its suffix
        unlatch.getInst_left().setInstValRec(0, L.ll_b_ValRecs[1]);
        Rung(1, 33, 5).setInstValRec(1, Module1.FindOrAddSuffixValRec(L.ll_c_ValRecs[1], (sbyte*)Marshal.StringToHGlobalAnsi("dn")));
        told = Answer(delegate { Assert.Equal(LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL, L.completeness_check()); }, Ok);
        Assert.Equal(new[] { "LC[1]:dn is used but never set!" }, told);
    }
}
