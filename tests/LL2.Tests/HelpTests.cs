using System;
using System.IO;
using LL2;
using Xunit;

public class HelpTests
{
    // Every topic the dialogs ask for names an anchor of the help file shipped beside LL2.exe.
    [Fact]
    public void EachTopicNamesASectionOfTheShippedHelpFile()
    {
        string page = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LL2Help.html"));
        Func<string, bool> has = topic => page.Contains("id=\"" + topic + "\"");
        Assert.True(has(LLHelp.EditInstruction()));
        Assert.True(has(LLHelp.LoadRunStop()));
        Assert.True(has(LLHelp.PortConfiguration()));
        for (int type = 0; type <= 42; type++)
            Assert.True(has(LLHelp.InstructionReference(type)), "type " + type);
        Assert.NotEqual(LLHelp.InstructionReference(5), LLHelp.InstructionReference(6));
    }
}
