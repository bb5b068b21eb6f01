/*
 * [help] Placeholder: the help topics of the window and the dialogs.
 */
using System;

namespace LL2
{
    public class LLHelp
    {
        public static string EditInstruction() { throw new NotImplementedException("[help]"); }
        public static string InstructionReference(int instIndex) { throw new NotImplementedException("[help]"); }
        public static string LoadRunStop() { throw new NotImplementedException("[help]"); }
        public static string PortConfiguration() { throw new NotImplementedException("[help]"); }
    }
}
