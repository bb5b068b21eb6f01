/*
 * Exercises Module1 helpers directly: copying and upper-casing a name into the fixed 80-byte d.cf
 * buffer, appending and checking a hex checksum on a C string in place, and the case-insensitive
 * name lookup table reached through the static LLData.pLLData. Tests run one at a time because
 * they share that static state.
 */
using System.Runtime.InteropServices;
using Xunit;

// The program keeps its state in statics (Module1, LLData.pLLData, LLForm.pLLForm).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BuildTests
{
    [Fact]
    public unsafe void CopyNameAndUpperNameGoThroughTheCRuntime()
    {
        // d.cf is an 80-byte buffer, so the 80-character name further down cannot fit with its
        // terminator, and CopyName returns nonzero.
        d.cf name;
        sbyte* src = (sbyte*)Marshal.StringToHGlobalAnsi("Pump_1");
        Assert.Equal(0, Module1.CopyName(&name, src));
        Assert.Equal(0, Module1.UpperName(&name));
        Assert.Equal("PUMP_1", new string((sbyte*)&name));
        sbyte* tooLong = (sbyte*)Marshal.StringToHGlobalAnsi(new string('x', 80));
        Assert.NotEqual(0, Module1.CopyName(&name, tooLong));
    }

    [Fact]
    public unsafe void HexChecksumRoundTripsAndRefusesAChangedMessage()
    {
        // Sixteen bytes hold the six characters of text, the two checksum digits and the
        // terminator.
        byte* buf = (byte*)Marshal.AllocHGlobal(16);
        byte[] text = System.Text.Encoding.ASCII.GetBytes("1A2b00\0");
        Marshal.Copy(text, 0, (System.IntPtr)buf, text.Length);
        Assert.Equal(0, Module1.AppendHexChecksum(buf));
        // AppendHexChecksum adds two hex digits after the text. A successful VerifyHexChecksum
        // removes them again, as the next two asserts show.
        Assert.Equal("1A2b00BB", new string((sbyte*)buf));
        Assert.Equal(0, Module1.VerifyHexChecksum(buf));
        Assert.Equal("1A2b00", new string((sbyte*)buf));
        Module1.AppendHexChecksum(buf);
        // Changing one character after the checksum was appended makes VerifyHexChecksum return a
        // nonzero code.
        buf[1] = (byte)'B';
        Assert.Equal(25, Module1.VerifyHexChecksum(buf));
    }

    [Fact]
    public void NameTableAddsFindsAndRemovesWithoutRegardToCase()
    {
        // The window is not needed for the table: LLData is taken without running its constructor.
        LLData.pLLData = (LLData)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LLData));
        // Only the lookup table is set up, since the name functions use nothing else of LLData
        // here.
        LLData.pLLData.NameLookupTable = new clsNameLookupTable();
        val_rec rec = Module1.alloc_val_rec((byte)Program.Ladder.ArrayData.Ll_b_array, 0, "Pump");
        Assert.True(Module1.addValRecLookupName(rec, "Pump"));
        // A name that differs from one already added only in case is refused.
        Assert.False(Module1.addValRecLookupName(rec, "PUMP"));
        Assert.Same(rec, Module1.findValRecByName("pump"));
        Assert.True(Module1.removeValRecLookupName("Pump"));
        Assert.Null(Module1.findValRecByName("Pump"));
    }
}
