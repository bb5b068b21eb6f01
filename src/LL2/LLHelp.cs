/*
 * The help topics of the window and the dialogs. Each topic is the name of an anchor in the help
 * file LL2Help.html, which llHelpProvider.HelpNamespace names.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace LL2
{
    public class LLHelp : IMessageFilter
    {
        private static bool bF1Installed;

        // Windows turns F1 into WM_HELP, which raises HelpRequested on the form that has the focus.
        // Mono's X11 driver does not, so under Mono this filter raises it for the F1 key.
        public static void InstallF1()
        {
            if (bF1Installed || Type.GetType("Mono.Runtime") == null)
                return;
            bF1Installed = true;
            Application.AddMessageFilter(new LLHelp());
        }

        public bool PreFilterMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x100;
            Control ctl = Control.FromHandle(m.HWnd);
            if (m.Msg != WM_KEYDOWN || (Keys)(int)m.WParam != Keys.F1 || ctl == null || ctl.FindForm() == null)
                return false;
            typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ctl.FindForm(), new object[] { new HelpEventArgs(Control.MousePosition) });
            // The key goes on, so the window's own F1 menu key still opens the help file.
            return false;
        }

        public static string EditInstruction()
        {
            return "EditInstruction";
        }

        // Instruction types 3 (NORM OPEN) to 41 (HSS) each have a section "Instruction<type>";
        // any other type opens the list of all instructions.
        public static string InstructionReference(int instType)
        {
            if (instType >= 3 && instType <= (int)en_INST_TYPES.CHSS)
                return "Instruction" + instType.ToString();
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
