/*
 * The help topics of the window and the dialogs. Each topic is the name of an anchor in the help
 * file LL2Help.html, which llHelpProvider.HelpNamespace names.
 */
using System;

namespace LL2
{
    public class LLHelp
    {
        public static string EditInstruction()
        {
            return "EditInstruction";
        }

        // Instruction types 3 (NORM OPEN) to 41 (HSS) each have a section "Instruction<type>";
        // any other type opens the list of all instructions.
        public static string InstructionReference(int instIndex)
        {
            if (instIndex >= 3 && instIndex <= (int)en_INST_TYPES.CHSS)
                return "Instruction" + instIndex.ToString();
            return "InstructionReference";
        }

        public static string LoadRunStop()
        {
            return "LoadRunStop";
        }

        public static string PortConfiguration()
        {
            return "PortConfiguration";
        }
    }
}
