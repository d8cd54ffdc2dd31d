/*
 * Drives the export dialog from the main window's File menu and checks what ends up on disk. Each
 * test runs its UI steps on the STA thread of Ui.Run and registers a WhenShown callback before
 * clicking the menu item, so the callback runs inside formExport's modal loop. Results are
 * captured in locals and asserted only after Ui.Run returns. The first test opens loopback sockets
 * so that known TCP and UDP rows must appear in the export, and the second seeds a file to check
 * the overwrite question.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using IpHlpApi;
using Xunit;

namespace OPView.Tests
{
    public class ExportTests
    {
        [Fact]
        public void ExportDialog_CsvTemplate_WritesHeaderLinesAndFooter()
        {
            // Port 0 lets the OS pick free ports, so the export must contain one listening TCP row
            // and one UDP row at ports known only at run time.
            TcpListener listener = Ui.Listen(out int iTcpPort);
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int iUdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            string sFile = Path.Combine(Path.GetTempPath(), "opview-export.txt");
            // The dialog is expected to switch the extension to .csv, and an existing file there
            // would bring up the overwrite question, so a leftover from an earlier run is removed
            // first.
            File.Delete(Path.ChangeExtension(sFile, ".csv"));
            string[] aTemplates = null;
            string sExtShown = null;
            int iCount = 0;

            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                HlpMain.Settings.LastExportFileName = sFile;
                iCount = IpHlp.TcpUdpConnectionList.Count;
                Ui.WhenShown<formExport>(dlg => {
                    ComboBox cmbFormat = Ui.Get<ComboBox>(dlg, "cmbFormat");
                    aTemplates = cmbFormat.Items.Cast<string>().ToArray();
                    cmbFormat.SelectedIndex = 1;
                    sExtShown = Ui.Get<TextBox>(dlg, "txtFileName").Text;
                    Ui.Get<Button>(dlg, "btnOk").PerformClick();
                });
                Ui.Get<ToolStripMenuItem>(form, "mnuFileExport").PerformClick();
                form.Close();
            });
            listener.Stop();
            udp.Close();

            Assert.Equal(new[] { "Text (tabulatorgetrennt)", "CSV (kommagetrennt)" }, aTemplates);
            Assert.Equal(Path.ChangeExtension(sFile, ".csv"), sExtShown);
            Assert.Equal(sExtShown, HlpMain.Settings.LastExportFileName);
            Assert.Equal(1, HlpMain.Settings.LastExportFormat);
            string[] aLines = File.ReadAllLines(sExtShown);
            Assert.Equal(1 + iCount, aLines.Length);
            Assert.StartsWith("\"Status\",\"Protokoll\"", aLines[0]);
            Assert.Contains(aLines, l => l.StartsWith("\"Abhören\",\"TCP\",\"127.0.0.1\",\"\",\"" + iTcpPort + "\",\"0.0.0.0\",\"Alle\",\"0\",\"" + System.Diagnostics.Process.GetCurrentProcess().Id + "\","));
            // UDP has no state and no remote end, so those columns come out as N/A and empty
            // strings.
            Assert.Contains(aLines, l => l.StartsWith("\"N/A\",\"UDP\",\"127.0.0.1\",\"\",\"" + iUdpPort + "\",\"\",\"\",\"\","));
            File.Delete(sExtShown);
        }

        [Fact]
        public void ExportDialog_ExistingFile_AsksBeforeOverwriting()
        {
            string sFile = Path.Combine(Path.GetTempPath(), "opview-exists.txt");
            File.WriteAllText(sFile, "keep");
            string sKept = null;
            bool bStillOpen = false;
            // Picks out the overwrite question as any open form that is neither the main window
            // nor the export dialog.
            Func<Form, bool> isQuestion = f => !(f is formMain) && !(f is formExport);

            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                HlpMain.Settings.LastExportFileName = sFile;
                Ui.WhenShown<formExport>(dlg => {
                    // The question is modal and blocks PerformClick until it is answered, so the
                    // handler must be registered before the click.
                    Ui.WhenShown<Form>(msg => msg.DialogResult = DialogResult.No, isQuestion);
                    Ui.Get<Button>(dlg, "btnOk").PerformClick();
                    sKept = File.ReadAllText(sFile);
                    bStillOpen = dlg.Visible;

                    // Second pass: answering Yes lets the export replace the file.
                    Ui.WhenShown<Form>(msg => msg.DialogResult = DialogResult.Yes, isQuestion);
                    Ui.Get<Button>(dlg, "btnOk").PerformClick();
                });
                Ui.Get<ToolStripMenuItem>(form, "mnuFileExport").PerformClick();
                form.Close();
            });

            Assert.Equal("keep", sKept);
            Assert.True(bStillOpen);
            // TrimStart drops a byte-order mark the writer may put before the tab-separated
            // header.
            Assert.StartsWith("Nr.\tStatus", File.ReadAllText(sFile).TrimStart('\uFEFF'));
            File.Delete(sFile);
        }
    }
}
