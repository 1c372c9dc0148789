/*
 * Each test starts from the same shared state, which this class sets up and clears. Its static
 * constructor runs once: it points Mono's registry and the XDG data folder into a fresh temp
 * folder and makes the startup folder current. It then starts the EMS server on a free loopback
 * port and collects its output lines. Fresh clears that state before each test, and the New
 * methods set EMS_URL before building a form. The other helpers reach private members, answer
 * message boxes, wait for request lines and hold a process or window under the CAD's names. All of
 * it is process-wide, hence no parallel tests.
 */
extern alias EntitlementCreation;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test shares: a fresh registry and data folder for the run, the EMS stand-in on
/// 127.0.0.1, message boxes closed and recorded, and the private members of the forms.
/// </summary>
static class Harness
{
    /// <summary>
    /// Static initializers run in text order before the static constructor, so Root and port are
    /// ready when it starts the server.
    /// </summary>
    public static readonly string Root = FindRoot();
    public static readonly string Work = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string StartupPath = Application.StartupPath;
    public static readonly string LicenceServerIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mutoh", "Spirit", "CONTACT_SERVER.INI");
    static readonly int port = FreePort();
    /// <summary>
    /// Filled by the output-reading thread and read by tests, so every access locks it.
    /// </summary>
    static readonly List<string> emsLines = new List<string>();
    static readonly Process ems;

    static Harness()
    {
        Directory.CreateDirectory(Work);
        // Mono keeps its registry under this path, so LocalMachine writes land in Work/registry,
        // which Fresh clears.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "registry"));
        // LocalApplicationData follows XDG_DATA_HOME, which is why ErrorLogs looks under
        // Work/data.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Work, "data"));
        Environment.CurrentDirectory = StartupPath;
        // The stand-in ends when this process does and its stdin closes.
        string server = Path.Combine(Root, "stubs/EmsServer/bin/Debug/net48/EmsServer.exe");
        // sh gets the server path as $0 and runs mono in the background with the port. read then
        // blocks until stdin reaches end of file, and kill $! stops the server.
        ems = Process.Start(new ProcessStartInfo("sh", "-c 'mono \"$0\" " + port + " & read _; kill $!' '" + server + "'")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardInput = true,
        });
        ems.OutputDataReceived += (s, e) => { lock (emsLines) { if (e.Data != null) emsLines.Add(e.Data); } };
        ems.BeginOutputReadLine();
    }

    /// <summary>Blank registry, licence files and logs, and a clear stand-in log, for each test.</summary>
    public static void Fresh()
    {
        // The first call waits up to about five seconds for the server's listening line.
        Assert.True(EmsSaw("listening"), "the EMS stand-in did not start");
        File.Delete(LicenceServerIni);
        foreach (string dir in new[] { "registry/LocalMachine/software", "data", "versions" })
        {
            if (Directory.Exists(Path.Combine(Work, dir))) Directory.Delete(Path.Combine(Work, dir), true);
        }
        // Both spellings licenseReg and licenseREG are listed, since they are distinct names here.
        foreach (string file in Directory.GetFiles(StartupPath).Where(f => new[] { "lservrc", "licenseReg", "licenseREG", "permissionTkt", "revocationTkt", "revocation_tkt", "lmtnetpie.exe" }.Contains(Path.GetFileName(f)) || Path.GetFileName(f).StartsWith("sntlcloudp_configuration_")))
        {
            File.Delete(file);
        }
        // Keeps the listening line so later Fresh calls still find it.
        lock (emsLines) { emsLines.RemoveAll(l => !l.Contains("listening")); }
    }

    public static ConnectEMS.Form1 NewConnectEMS()
    {
        // ConnectEMS gets the v5 API path with a trailing slash; EntitlementCreation gets the /ems
        // root.
        Environment.SetEnvironmentVariable("EMS_URL", "http://127.0.0.1:" + port + "/ems/api/v5/");
        return new ConnectEMS.Form1();
    }

    public static EntitlementCreation::Gemalto.PscDemo.EntitlementCreation.Form1 NewEntitlementCreation()
    {
        Environment.SetEnvironmentVariable("EMS_URL", "http://127.0.0.1:" + port + "/ems");
        return new EntitlementCreation::Gemalto.PscDemo.EntitlementCreation.Form1();
    }

    /// <summary>Registers a version through the installed-product stand-in; returns its ExecPath.</summary>
    public static string Install(string product, string version, params string[] values)
    {
        string execPath = Path.Combine(Work, "versions", product + version);
        // Each argument is single-quoted for sh: product, version and ExecPath first, then any
        // values.
        string args = string.Join(" ", new[] { product, version, execPath }.Concat(values).Select(a => "'" + a + "'"));
        using (Process p = Process.Start(new ProcessStartInfo("sh", "'" + Path.Combine(Root, "stubs/product/install.sh") + "' " + args) { UseShellExecute = false }))
        {
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }
        return execPath;
    }

    /// <summary>Runs the action, answering OK to each message box it shows; returns their texts.</summary>
    public static List<string> Dialogs(Action action)
    {
        var texts = new List<string>();
        // A WinForms timer ticks on the UI thread only while a message loop runs, which the modal
        // box's own loop supplies.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // ToList copies the list first, because setting DialogResult closes the box during the
            // loop.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.DialogResult = DialogResult.OK;
            }
        };
        timer.Start();
        // Disposed even if the action throws, so it cannot tick into a later test.
        try { action(); }
        finally { timer.Dispose(); }
        return texts;
    }

    public static object Call(object target, string method, params object[] args)
    {
        try
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the method's own exception so assertions see it instead of the reflection
            // wrapper.
            throw e.InnerException;
        }
    }

    /// <summary>Calls an event handler the way its control would.</summary>
    public static void Click(object form, string handler)
    {
        Call(form, handler, null, EventArgs.Empty);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>Whether the stand-in printed the fragment, waiting for its output to arrive.</summary>
    public static bool EmsSaw(string fragment)
    {
        return WaitFor(() => { lock (emsLines) { return emsLines.Any(l => l.Contains(fragment)); } });
    }

    public static bool WaitFor(Func<bool> condition)
    {
        // Up to 100 tries 50 ms apart, about five seconds, then one last check whose result is
        // returned.
        for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        return condition();
    }

    /// <summary>The error logs the forms wrote under LocalApplicationData.</summary>
    public static string[] ErrorLogs()
    {
        string dir = Path.Combine(Work, "data", "Mutoh", "Spirit_License_Log");
        return Directory.Exists(dir) ? Directory.GetFiles(dir, "License_Error_Std_*.log") : new string[0];
    }

    /// <summary>Runs a process under the given name (a copy of sleep) for the action's length.</summary>
    public static void WhileRunning(string name, Action action)
    {
        string exe = Path.Combine(Work, name);
        File.Copy("/bin/sleep", exe, true);
        // Sleeps 60 seconds, longer than any action; the finally kills it and waits for exit.
        using (Process p = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false }))
        {
            try { action(); }
            finally { p.Kill(); p.WaitForExit(); }
        }
    }

    /// <summary>Keeps an X window of the given WM_CLASS class open for the action's length.</summary>
    public static void WhileWindowOpen(string className, Action action)
    {
        IntPtr display = XOpenDisplay(null);
        var hint = new XClassHint { res_name = className, res_class = className };
        // A 10 by 10 child of the root window, never mapped, with both WM_CLASS parts set to the
        // class name.
        XSetClassHint(display, XCreateSimpleWindow(display, XDefaultRootWindow(display), 0, 0, 10, 10, 0, UIntPtr.Zero, UIntPtr.Zero), ref hint);
        // Flushes the requests so other X clients see the window before the action runs.
        XSync(display, false);
        try { action(); }
        finally { XCloseDisplay(display); }
    }

    struct XClassHint { public string res_name, res_class; }
    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
    [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
    [DllImport("libX11.so.6")] static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint borderWidth, UIntPtr border, UIntPtr background);
    [DllImport("libX11.so.6")] static extern int XSetClassHint(IntPtr display, IntPtr window, ref XClassHint hint);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool discard);
    [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

    static string FindRoot()
    {
        // Walks up from the test binaries until a folder holds Security.slnx; reaching the root
        // without one leaves a null that makes Path.Combine throw.
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Security.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    static int FreePort()
    {
        // Port 0 asks for any free loopback port, which is read and released for the server to
        // bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }
}
