using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LL2;
using Xunit;

// Programs A and B on the stand-in controller (stubs/controller), started on a free local port.
public class LinkTests : IDisposable
{
    readonly Process controller;
    readonly LLForm form;

    public LinkTests()
    {
        uint port;
        controller = TestDialogs.StartController(out port);
        form = new LLForm();
        Configure(port);
    }

    public void Dispose()
    {
        Module1.ClosePort();
        form.Dispose();
        controller.Kill();
        controller.WaitForExit();
    }

    /// <summary>
    /// The open connection is closed before the address, port, timeout and retry count change.
    /// Several tests call this again with a port of their own.
    /// </summary>
    static void Configure(uint port)
    {
        Module1.ClosePort();
        Module1.setRmtAddr("127.0.0.1");
        Module1.setNetPort(port);
        Module1.setTimeOut(1);
        Module1.setRequestRetries(1);
    }

    // Runs a and closes each message box it shows; gives their captions.
    static string Messages(Action a)
    {
        // The WinForms timer ticks on the UI thread while the modal box of a runs its own message
        // loop. Each tick closes the first modal form it finds and records its caption and a
        // semicolon, so one error box gives "Error;".
        string shown = "";
        using (var t = new System.Windows.Forms.Timer { Interval = 50 })
        {
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Modal) { shown += f.Text + ";"; f.Close(); break; }
            };
            t.Start();
            a();
        }
        return shown;
    }

    /// <summary>
    /// Only slot 0 is filled here; the timer's constant in slot 1 is set separately.
    /// </summary>
    static clsInstruction Inst(int type, val_rec v)
    {
        clsInstruction inst = clsInstruction.InstructionFactory(type);
        if (v != null) inst.setInstValRec(0, v);
        return inst;
    }

    static void Right(clsInstruction a, clsInstruction b) { a.setInst_right(b); b.setInst_left(a); }
    static void Down(clsInstruction a, clsInstruction b) { a.setInst_down(b); b.setInst_up(a); }

    // RB[0] -B1- RB[1] -E1- (LB[0])       rung 1: an OR of two paths
    //        B1'- RB[2] -E1'
    // RB[3] -B2- TON LT[0] KT[0]          rung 2: an output branch with a contact, so a
    //        B2'- LB[0] -(LB[1])          temporary and a rung of its own
    static void BuildLadder()
    {
        LLData l = LLData.pLLData;
        clsInstruction b1 = Inst(1, null), b1d = Inst(1, null), e1 = Inst(2, null), e1d = Inst(2, null);
        // Rung 1 links a → b1 → b → e1 → relay LB[0]; the lower path b1d → c → e1d rejoins the top
        // at e1.
        clsInstruction a = Inst(3, l.mr_b_ValRecs[0]), b = Inst(3, l.mr_b_ValRecs[1]), c = Inst(3, l.mr_b_ValRecs[2]);
        Right(a, b1); Right(b1, b); Right(b, e1); Right(e1, Inst(5, l.ll_b_ValRecs[0]));
        Down(b1, b1d); Right(b1d, c); Right(c, e1d); Down(e1, e1d);
        l.theScreen.getCur_rung().setRung_firstinst(a);
        // In rung 2 the branch b2 leads to the timer on top. The lower path starting at b2d runs
        // contact LB[0] into relay LB[1] and never rejoins the top.
        clsInstruction d = Inst(3, l.mr_b_ValRecs[3]), b2 = Inst(1, null), b2d = Inst(1, null), ton = Inst(9, l.ll_t_ValRecs[0]), e = Inst(3, l.ll_b_ValRecs[0]);
        ton.setInstValRec(1, l.cons_t_ValRecs[0]);
        Right(d, b2); Right(b2, ton); Down(b2, b2d); Right(b2d, e); Right(e, Inst(5, l.ll_b_ValRecs[1]));
        // link_new_rung returns the rung it links after the current one, and d becomes that rung's
        // first instruction.
        Module1.link_new_rung(l.theScreen.getCur_rung(), false, null).setRung_firstinst(d);
        l.RedrawScreen();
    }

    /// <summary>
    /// PrepareToLoad checks the ladder before LoadLL(1) sends it as program A; a failed check is
    /// covered by IncompleteLadderIsNotLoaded.
    /// </summary>
    static void Load()
    {
        BuildLadder();
        Assert.True(Module1.PrepareToLoad());
        Assert.True(Module1.LoadLL(1));
    }

    /// <summary>
    /// A fresh dialog is made for each read, and the tests expect its labels to show the
    /// controller's state at the moment it is built.
    /// </summary>
    static string[] Labels()
    {
        using (var dlg = new DlgLoadRunProgram())
            return new[] { dlg.lblStatusA.Text, dlg.lblRevA.Text, dlg.lblStatusB.Text };
    }

    [Fact]
    public unsafe void StatusOfBothProgramsIsRead()
    {
        Assert.True(Module1.GetCtrlPgmRdyInfo());
        Assert.Equal((ushort)Module1.OBC_CTL_STATUS.CTL_NOT_LOAD, Module1.usStatusPgmA);
        Assert.Equal((ushort)Module1.OBC_CTL_STATUS.CTL_NOT_LOAD, Module1.usStatusPgmB);
        // The first word of each program's address table differs, so A and B have tables of their
        // own.
        Assert.NotEqual(*(uint*)Module1.pA_Addresses, *(uint*)Module1.pB_Addresses);
        Assert.NotEqual(0u, Module1.ol);
        Assert.Equal(new[] { "Not loaded.", "", "Not loaded." }, Labels());
    }

    [Fact]
    public unsafe void LoadingProgramAWritesItsTablesAndRevision()
    {
        Load();
        string[] labels = Labels();
        Assert.Equal("Loaded but not running.", labels[0]);
        Assert.StartsWith("Program A revision = " + Module1.MonRev() + " (", labels[1]);
        Assert.Equal("Not loaded.", labels[2]);
        // Word 9 of program A's address table holds the revision just loaded.
        Assert.Equal(Module1.MonRev(), ((uint*)Module1.pA_Addresses)[9]);
        // Word 0 of the table is where the program table starts, and ol, os and oo are offsets
        // that Module1 exposes after the status read.
        uint of = *(uint*)Module1.pA_Addresses, ol = Module1.ol, os = Module1.os;
        int[] table = new int[64];
        // 256 bytes fill exactly the 64 ints of table.
        fixed (int* p = table) Assert.True(Module1.ReadCtrlMem(of, (byte*)p, 256));
        // E(n) is the address of entry n at 8 bytes per entry, e.g. E(24) = of + 192.
        uint E(int n) => of + (uint)n * 8;
        uint[] expect = {
            0x100, E(24),
            0x101, E(10), 0x102, 1, 0x103, 4, 3, ol, 3, ol + 4, 0x83, ol, 3, ol + 8, 0x105, 1, 5, os,
            0x101, E(17), 0x102, 2, 0x103, 1, 3, ol + 12, 0x105, 2, 9, Module1.oo, 4, Module1.nm + 4,
            0x101, E(24), 0x102, 2, 0x103, 2, 3, Module1.nm + 4, 3, os, 0x105, 1, 5, os + 4,
            0x1FF, 0 };
        // The words are read as int and cast to uint, so they compare with the uint expectations,
        // which are built from uint offsets.
        Assert.Equal(expect, table.Take(expect.Length).Select(x => (uint)x));
        int[] load = new int[8];
        // Word 1 of the address table points to a second list, read as 8 ints.
        fixed (int* p = load) Assert.True(Module1.ReadCtrlMem(((uint*)Module1.pA_Addresses)[1], (byte*)p, 32));
        Assert.Equal(new[] { 0x200, 1, 9, (int)Module1.oo, 0x201, (int)Module1.oa, 0x2FF, 0 }, load);
    }

    [Fact]
    public void LoadingAThroughTheDialogLeavesLoadBAvailable()
    {
        BuildLadder();
        using (var dlg = new DlgLoadRunProgram())
        {
            // buLoadA_Click is private, so reflection calls it with a null sender as a click
            // would.
            typeof(DlgLoadRunProgram).GetMethod("buLoadA_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(dlg, new object[] { null, EventArgs.Empty });
            Assert.Equal("Loaded but not running.", dlg.lblStatusA.Text);
            Assert.True(dlg.buLoadB.Enabled);
        }
    }

    [Fact]
    public void RunningAndStoppingProgramAFollowTheController()
    {
        Load();
        Assert.True(Module1.RunLL(1));
        Assert.Equal("Running.", Labels()[0]);
        Assert.True(Module1.StopLL());
        Assert.Equal("Loaded but not running.", Labels()[0]);
        // program B holds nothing to run: the controller refuses and the user is told
        bool ok = true;
        // Program B was never loaded, so running it fails and shows one box captioned Error.
        Assert.Equal("Error;", Messages(() => ok = Module1.RunLL(2)));
        Assert.False(ok);
    }

    [Fact]
    public void RequestAfterPortConfigurationGoesToTheControllerNowNamed()
    {
        uint port;
        Load();
        using (Process second = TestDialogs.StartController(out port))
        {
            // GetPortInfo shows the port dialog, and the answer types the second controller's port
            // and presses OK. The labels then show that controller's state, not loaded, although A
            // was loaded on the first one.
            TestDialogs.Answer(delegate { Assert.True(Module1.GetPortInfo()); }, f =>
            {
                f.Controls.Find("tbPortNum", true)[0].Text = port.ToString();
                ((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            Assert.Equal(new[] { "Not loaded.", "", "Not loaded." }, Labels());
            second.Kill();
        }
    }

    [Fact]
    public void IncompleteLadderIsNotLoaded()
    {
        BuildLadder();
        // Putting LB[5] in the first contact's slot makes PrepareToLoad show a message and return
        // false.
        LLData.pLLData.theScreen.getCur_rung().getRung_firstinst().setInstValRec(0, LLData.pLLData.ll_b_ValRecs[5]);
        bool ok = true;
        Assert.NotEqual("", Messages(() => ok = Module1.PrepareToLoad()));
        Assert.False(ok);
    }

    [Fact]
    public void NoControllerGivesFalseAndAMessageWithinTheTimeout()
    {
        // A listener on port 0 takes a free port and is stopped at once, so the configured port
        // has nothing listening. With a timeout of 1 the call has to fail within 2 s.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Configure((uint)((IPEndPoint)l.LocalEndpoint).Port);
        l.Stop();
        bool ok = true;
        var watch = Stopwatch.StartNew();
        Assert.Equal("Error;", Messages(() => ok = Module1.GetCtrlPgmRdyInfo()));
        Assert.False(ok);
        Assert.True(watch.ElapsedMilliseconds < 2000);
    }

    [Fact]
    public void AnswerWithBadChecksumIsRefusedAndRetried()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int requests = 0;
        var server = new Thread(() =>
        {
            using (Socket s = l.AcceptSocket())
            {
                var b = new byte[1];
                while (s.Receive(b) == 1)
                    if (b[0] == '\r') { requests++; s.Send(System.Text.Encoding.ASCII.GetBytes("0100000000\r")); }
            }
        });
        server.Start();
        Configure((uint)((IPEndPoint)l.LocalEndpoint).Port);
        bool ok = true;
        Assert.Equal("Error;", Messages(() => ok = Module1.GetCtrlPgmRdyInfo()));
        Assert.False(ok);
        // Closing the port ends the connection, so Receive returns 0, the server loop ends and the
        // thread can be joined.
        Module1.ClosePort();
        server.Join();
        l.Stop();
        Assert.Equal(2, requests);
    }
}
