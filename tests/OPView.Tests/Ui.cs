using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using OPView;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OPView.Tests
{
    /// <summary>
    /// Runs the program's forms as the program does: on a thread of their own, in the folder of
    /// OPView.exe (where ports.dat, Templates.xml and Language\ lie), with a fresh %APPDATA%.
    /// </summary>
    internal static class Ui
    {
        public static readonly string BinDir = Path.GetDirectoryName(typeof(formMain).Assembly.Location);
        private static Exception exTimer;

        static Ui()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
        }

        public static void Run(Action body)
        {
            Exception error = null;
            exTimer = null;
            Thread thread = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000), "UI thread timed out");
            if (error == null) error = exTimer;
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Returns the new %APPDATA% folder.</summary>
        public static string Fresh()
        {
            Directory.SetCurrentDirectory(BinDir);
            string sDir = Path.Combine(Path.GetTempPath(), "opview-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            Environment.SetEnvironmentVariable("APPDATA", sDir);
            HlpMain.Settings.IsPortable = false;
            return sDir;
        }

        /// <summary>A TCP listener on a free port of 127.0.0.1.</summary>
        public static TcpListener Listen(out int iPort)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            return listener;
        }

        public static formMain OpenMain()
        {
            formMain form = new formMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object o, string sName)
        {
            return (T)o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string sName, params object[] args)
        {
            return o.GetType().GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Runs act on the first shown form of type T, from a timer, so that it runs inside the
        /// modal loop that opened the form. A failure closes the form and fails the test.
        /// </summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();
            tmr.Interval = 50;
            tmr.Tick += (s, e) => {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null) return;
                tmr.Stop();
                try { act(form); } catch (Exception ex) { exTimer = ex; form.Close(); }
            };
            tmr.Start();
        }

        /// <summary>The row of lvCon whose local port column starts with the given port.</summary>
        public static ListViewItem Row(formMain form, int iPort)
        {
            return Get<ListView>(form, "lvCon").Items.Cast<ListViewItem>().FirstOrDefault(it => it.SubItems[3].Text.Split(' ')[0] == iPort.ToString());
        }
    }
}
