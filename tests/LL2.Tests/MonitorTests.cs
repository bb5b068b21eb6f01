/*
 * Runs monitor mode against a controller process that StartController launches. The constructor
 * points Module1 at it with no retries, appends contact LB[0] and timer LT[0] to the current rung
 * and gives the timer the constant 5. Tests write controller memory at the offsets Module1
 * exposes, such as os, oo, oq and oa. They then call MonitorUpdate to pull that memory into LLData
 * and check values, screen lines or the colour attributes ContactAttr reads from the form. Dispose
 * stops the monitor timer before it closes the port and ends the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LL2;
using Xunit;
using static TestDialogs;

// Monitor mode against the stand-in controller (stubs/controller, started on a free port), on a
// new window's ladder: contact LB[0], then a true timer LT[0] with a 5 s preset.
public unsafe class MonitorTests : IDisposable
{
    readonly LLForm form = new LLForm();
    readonly Process ctrl;
    clsInstruction contact, timer;
    LLData L { get { return LLData.pLLData; } }

    public MonitorTests()
    {
        uint port;
        ctrl = StartController(out port);
        Module1.setRmtAddr("127.0.0.1");
        Module1.setNetPort(port);
        Module1.setTimeOut(1);
        // With no retries, a request to a dead controller fails on its first attempt.
        Module1.setRequestRetries(0);
        // append_inst adds after the current instruction, so the contact is the rung's first
        // instruction and the timer is its right neighbour.
        L.append_inst(3, false);
        L.append_inst(9, false);
        contact = L.theScreen.getCur_rung().getRung_firstinst();
        timer = contact.getInst_right();
        contact.setInstValRec(0, L.ll_b_ValRecs[0]);
        timer.setInstValRec(0, L.ll_t_ValRecs[0]);
        bool err = false;
        // The timer's constant is set up for the LT array first; edit_constant then parses the
        // text 5 into slot 1, and err is a flag it can set.
        Module1.setup_time_or_count_cons(timer, 0, (int)Program.Ladder.ArrayData.Ll_t_array, 0);
        Assert.True(Module1.edit_constant((sbyte*)form.StringToASCIIZ("5"), timer, 1, &err, false, 0));
    }

    public void Dispose()
    {
        if (Module1.monitorTimer != null) Module1.monitorTimer.Stop();
        Module1.ClosePort();
        if (!ctrl.HasExited) ctrl.Kill();
        form.Dispose();
    }

    /// <summary>
    /// Read and Write move one 4-byte int between the test and controller memory and fail the test
    /// if the transfer fails.
    /// </summary>
    static int Read(uint addr)
    {
        int v = 0;
        Assert.True(Module1.ReadCtrlMem(addr, (byte*)&v, 4));
        return v;
    }

    static void Write(uint addr, int v)
    {
        Assert.True(Module1.WriteCtrlMem(addr, (byte*)&v, 4));
    }

    // The colours the window draws the contact's symbol in, with the cursor on the timer.
    byte ContactAttr()
    {
        // The cursor goes to the timer so the contact is drawn in its own colours, not the
        // cursor's.
        L.theScreen.setCur_inst(timer);
        Module1.display_screen(false);
        // The attribute grid is private to LLForm and is read by reflection. It is indexed one
        // past the instruction's row and column.
        byte[,] attrs = (byte[,])typeof(LLForm).GetField("screenAttrs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        return attrs[contact.getInst_row() + 1, contact.getInst_col() + 1];
    }

    [Fact]
    public void MonitoredContactAndTimerFollowTheControllersMemory()
    {
        L.EnterMonitorMode();
        Assert.True(Module1.IsMonitoring());
        Assert.False(Module1.IsEditMode());
        // 0xF0 is the contact's colour while LB[0] reads false.
        Assert.Equal(0xF0, ContactAttr());
        // 1 at os turns LB[0] true, and 123 at oo + 12 becomes LT[0]'s accumulator, as the next
        // asserts show.
        Write(Module1.os, 1);
        Write(Module1.oo + 12, 123);
        Module1.MonitorUpdate();
        Assert.Equal(1, L.ll_b_Vals[0]);
        Assert.Equal(123, L.ll_t_Vals[0].pfn_acc);
        // 0x0F is 0xF0 with its two halves swapped: a true contact is drawn in reverse.
        Assert.Equal(0x0F, ContactAttr());
        // The timer's value is shown three screen lines below its row.
        Assert.Contains("LT[0] = 123", form.ScreenLine(timer.getInst_row() + 3));
        Write(Module1.os, 0);
        Module1.MonitorUpdate();
        Assert.Equal(0xF0, ContactAttr());
        L.ExitMonitorMode(false);
        Assert.False(Module1.IsMonitoring());
        Assert.True(Module1.IsEditMode());
    }

    [Fact]
    public void BoxOperandFollowsTheController()
    {
        int addr = 0;
        L.append_rung(false);
        Assert.True(L.append_inst(InstrTyp.ADD, false));
        clsInstruction add = L.theScreen.getCur_inst();
        add.setInstValRec(0, L.ll_i_ValRecs[1]);
        add.setInstValRec(1, L.mr_i_ValRecs[0]);
        L.EnterMonitorMode();
        // GetValueAddress gives 0 and RI[0]'s controller address, which receives 44.
        Assert.Equal(0, Module1.GetValueAddress(L.mr_i_ValRecs[0], &addr));
        Write((uint)addr, 44);
        Module1.MonitorUpdate();
        Assert.Contains("RI[0] = 44", form.ScreenLine(add.getInst_row() + 5));
    }

    [Fact]
    public void ValuePagesListOnePageWithItsLastIndexAndTotal()
    {
        int last = 0, total = 0;
        L.EnterMonitorMode();
        Write(Module1.oq + 3 * 4, 42);
        // Writing at oq + 3 * 4 sets LI[3], at 4 bytes per integer. With 10 and start 0 the page
        // ends at index 8 of 64, so its header reads 1-9 of 64.
        Assert.True(L.monitor_ll_val((sbyte)'i', true, 10, 0, &last, &total));
        Assert.Equal(new[] { 8, 64 }, new[] { last, total });
        Assert.Contains("LADDER INTEGERS  1-9 of 64", form.ScreenLine(1));
        Assert.Matches(@"^\s+LI\[3\]\s+42\s+$", form.ScreenLine(5));
        // the last page holds what is left; past it, and where no motion value has a name,
        // there is nothing to show
        Assert.True(L.monitor_ll_t_or_c((sbyte)'t', true, 10, 27, &last, &total));
        Assert.Equal(new[] { 31, 32 }, new[] { last, total });
        Assert.Contains("DN 0  ON 0  RG 0  CUR 0", form.ScreenLine(2));
        Assert.False(L.monitor_ll_t_or_c((sbyte)'t', true, 10, 32, &last, &total));
        Assert.False(L.monitor_moe_read_val((sbyte)'b', true, 10, 0, &last, &total));
        Assert.Equal(0, total);
        // Write values do have names, so this page shows WR[1].
        Assert.True(L.monitor_moe_write_val((sbyte)'r', true, 10, 0, &last, &total));
        Assert.Contains("WR[1]", form.ScreenLine(2));
    }

    [Fact]
    public void TunedConstantReachesTheController()
    {
        L.EnterMonitorMode();
        Assert.False(Module1.TunedSomeConstantsSinceSave());
        L.theScreen.setCur_inst(timer);
        // as the window's Tune Constants command does
        Module1.setTuneConstantOnly(true);
        Answer(delegate { Assert.True(L.EditCurInst()); }, f =>
        {
            Assert.False(((Control)f.Controls.Find("comboInstrValue", true)[0]).Enabled);
            f.Controls.Find("comboParam1", true)[0].Text = "7";
            ((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick();
        });
        Module1.setTuneConstantOnly(false);
        Module1.MonitorUpdate();
        int index = timer.getInstValRec(1).get_array_index();
        // The tuned constant is read back from the area at oa, one timer size per index, and reads
        // 7 << 24.
        Assert.Equal(7 << 24, Read(Module1.oa + (uint)(index * Module1.getTimerByteSize())));
        Assert.True(Module1.TunedSomeConstantsSinceSave());
    }

    [Fact]
    public void BooleanIsLockedOnAndOffThenUnlocked()
    {
        L.EnterMonitorMode();
        L.theScreen.setCur_inst(contact);
        L.do_bool_lock_menu((sbyte)'T');
        // Each lock command is checked against the whole word at os. After MonitorUpdate the
        // contact is drawn in 0x2F when locked on and 0x6F when locked off.
        Assert.Equal(0x000F000F, Read(Module1.os));
        Assert.True(Module1.AnyInstructionLocked());
        Module1.MonitorUpdate();
        Assert.Equal(0x2F, ContactAttr());
        L.theScreen.setCur_inst(contact);
        L.do_bool_lock_menu((sbyte)'F');
        Assert.Equal(0x000F0000, Read(Module1.os));
        Module1.MonitorUpdate();
        Assert.Equal(0x6F, ContactAttr());
        // unlocking leaves the value it was locked at
        L.theScreen.setCur_inst(contact);
        L.do_bool_lock_menu((sbyte)'T');
        L.do_bool_lock_menu((sbyte)'U');
        Assert.Equal(0x0000000F, Read(Module1.os));
        Assert.False(Module1.AnyInstructionLocked());
        // unlock all clears every lock of the ladder; a timer cannot be locked
        L.theScreen.setCur_inst(contact);
        L.do_bool_lock_menu((sbyte)'F');
        Module1.axw();
        Assert.Equal(0, Read(Module1.os));
        Assert.False(Module1.AnyInstructionLocked());
        L.theScreen.setCur_inst(timer);
        // Locking the timer only shows a box, which is closed; the timer's status stays 0.
        Answer(delegate { L.do_bool_lock_menu((sbyte)'T'); }, f => f.Close());
        Assert.Equal(0, L.ll_t_Vals[0].status);
    }

    [Fact]
    public void WithoutTheControllerMonitorModeEndsWithAMessage()
    {
        string shown = null;
        L.EnterMonitorMode();
        // With the controller gone and the port closed, the next update fails. Its box is closed
        // and monitor mode falls back to edit mode, and entering monitor mode again fails the same
        // way.
        ctrl.Kill();
        ctrl.WaitForExit();
        Module1.ClosePort();
        Answer(delegate { Module1.MonitorUpdate(); }, f => { shown = f.Text; f.Close(); });
        Assert.NotNull(shown);
        Assert.False(Module1.IsMonitoring());
        Assert.True(Module1.IsEditMode());
        shown = null;
        Answer(delegate { L.EnterMonitorMode(); }, f => { shown = f.Text; f.Close(); });
        Assert.NotNull(shown);
        Assert.False(Module1.IsMonitoring());
    }
}
