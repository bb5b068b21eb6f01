using System;
using System.Windows.Forms;
using LL2;

static class TestDialogs
{
    // Runs a command while a timer answers the first dialog or message box it opens.
    public static void Answer(Action command, Action<Form> answer)
    {
        Timer t = new Timer { Interval = 50 };
        t.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f != LLForm.pLLForm && f.Visible) { t.Stop(); answer(f); return; }
            }
        };
        t.Start();
        try { command(); } finally { t.Dispose(); }
    }
}
