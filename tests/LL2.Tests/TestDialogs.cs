using System;
using System.Diagnostics;
using System.IO;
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

    // Starts the stand-in controller (stubs/controller) on a free port.
    public static Process StartController(out uint port)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "LL2.csproj"))) dir = Path.GetDirectoryName(dir);
        Process p = Process.Start(new ProcessStartInfo(Path.Combine(dir, "bin/Debug/net48/controller"), "0") { RedirectStandardOutput = true, UseShellExecute = false });
        string line = p.StandardOutput.ReadLine();
        port = uint.Parse(line.Substring(line.LastIndexOf(':') + 1));
        return p;
    }
}
