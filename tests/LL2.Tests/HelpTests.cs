using System;
using System.IO;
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
}
