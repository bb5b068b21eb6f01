using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LL2;
using Xunit;

public class HelpTests
{
    // Every topic the dialogs ask for names an anchor of the file the window's help provider names.
    [Fact]
    public void EachTopicNamesASectionOfTheShippedHelpFile()
    {
        // xunit runs a shadow copy of LL2.exe, so the file is looked for beside the test instead.
        string page;
        using (LLForm form = new LLForm())
            page = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                Path.GetFileName(form.llHelpProvider.HelpNamespace)));
        Func<string, bool> has = topic => page.Contains("id=\"" + topic + "\"");
        Assert.True(has(LLHelp.EditInstruction()));
        Assert.True(has(LLHelp.LoadRunStop()));
        Assert.True(has(LLHelp.PortConfiguration()));
        for (int type = 0; type <= 42; type++)
            Assert.True(has(LLHelp.InstructionReference(type)), "type " + type);
        Assert.NotEqual(LLHelp.InstructionReference(5), LLHelp.InstructionReference(6));
    }

    // F1 in a dialog (under Mono through LLHelp's filter) starts the viewer at the dialog's topic.
    [Fact]
    public void F1InADialogOpensItsTopic()
    {
        string log = Path.GetTempFileName(), viewer = log + ".sh";
        File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + log + "\n");
        Process.Start("chmod", "+x " + viewer).WaitForExit();
        Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
        using (new LLForm())
        using (DlgPortConfig dlg = new DlgPortConfig())
        {
            Message m = Message.Create(dlg.Controls[0].Handle, 0x100, (IntPtr)Keys.F1, IntPtr.Zero);
            Assert.False(new LLHelp().PreFilterMessage(ref m));
        }
        for (int i = 0; i < 50 && new FileInfo(log).Length == 0; i++)
            Thread.Sleep(100);
        Assert.EndsWith("LL2Help.html::/PortConfiguration", File.ReadAllText(log).Trim());
    }
}
