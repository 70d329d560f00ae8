/*
 * Drives FtpClientHelper, Logger, Program.ParseCommond and the main window inside the test process
 * against one FtpServer that the whole class shares. The constructor builds a Setting in memory
 * and puts it into the static FtpClientHelper.setting, so every test here talks to that server
 * with English chosen.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using jalmero.Ftp;
using Xunit;

namespace FTPSimple.Tests
{
    /// <summary>
    /// What waits for a click (the error box, the window's answer) is run in-process. Setting here
    /// reads the test host's config, so nothing is saved.
    /// </summary>
    public class InProcessTests : IClassFixture<FtpServer>
    {
        private readonly Setting setting;

        public InProcessTests(FtpServer server)
        {
            setting = new Setting() { Host = "127.0.0.1", Port = server.Port, Username = "user", Password = "pass" };
            setting.langIndex = LangEnum.English;
            // The helper is static, so this replaces any setting an earlier test left there.
            FtpClientHelper.setting = setting;
        }

        [Fact]
        public void FailedTransfer_LeavesTheServersMessageInFtpErrMsgAndTheLog()
        {
            string url = setting.FtpRootUrl + "missing.txt";
            // Size -1 without progress skips the listing lookup, so the error comes from the
            // download request itself.
            Assert.False(FtpClientHelper.DownLoadFileFromFtp(new TransmitFile(url, Path.Combine(Path.GetTempPath(), "missing.txt"), -1), false));
            Assert.StartsWith("550 ", FtpClientHelper.ftpErrMsg);
            // Logger writes its batch a moment later, and fails to if the file is open without write sharing.
            string line = $"Error]: DownloadFile {url} {FtpClientHelper.ftpErrMsg}\r\n";
            // SpinUntil polls for up to 5000 ms.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Logger.FULL_NAME) && SharedRead(Logger.FULL_NAME).Contains(line), 5000));
        }

        [Fact]
        public void Logger_KeepsLinesLoggedWhileABatchIsBeingWritten()
        {
            string tag = System.Guid.NewGuid().ToString("N");
            // Four threads each log 1000 lines under one tag, 1 ms apart, so lines keep arriving
            // while batches are being written.
            Thread[] writers = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                for (int i = 0; i < 1000; i++) { Logger.Info(tag, t.ToString(), i.ToString()); Thread.Sleep(1); }
            })).ToArray();
            foreach (Thread writer in writers) writer.Start();
            foreach (Thread writer in writers) writer.Join();
            // All 4000 tagged lines must appear, none lost.
            Assert.True(SpinWait.SpinUntil(() => SharedRead(Logger.FULL_NAME).Split('\n').Count(l => l.Contains(tag)) == 4000, 5000));
        }

        private static string SharedRead(string path)
        {
            // FileShare.ReadWrite lets this read while Logger keeps the file open for writing.
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void ParseCommond_PutsLangFirstAndKeepsItAndCommandsOutOfTheOptionalPath()
        {
            // /lang:fra given last still comes out first, and its value does not become the
            // download's path.
            var commands = Program.ParseCommond(new[] { "-df", "remote.txt", "/lang:fra" });
            Assert.Equal(new[] { CommandCode.Lang, CommandCode.DownloadFile }, commands.Select(c => c.Code).ToArray());
            Assert.Equal(new[] { "fra" }, commands[0].Params);
            Assert.Equal(new[] { "remote.txt" }, commands[1].Params);
            // A command word after a lone source path starts the next command.
            commands = Program.ParseCommond(new[] { "-uf", "a.txt", "-df", "b.txt" });
            Assert.Equal(new[] { CommandCode.UploadFile, CommandCode.DownloadFile }, commands.Select(c => c.Code).ToArray());
            Assert.Equal(new[] { "a.txt" }, commands[0].Params);
        }

        [Fact]
        public void Window_SwitchesLanguageAtOnceAndTestPutsItsAnswerInTheLogList()
        {
            try
            {
                using (Form form = new Form(setting))
                {
                    form.Show();
                    ((ComboBox)form.Controls.Find("comboBoxLang", true)[0]).SelectedIndex = (int)LangEnum.French;
                    // Setting the index above fired SelectedIndexChanged, which stored French and
                    // reran ApplyLang.
                    Assert.Equal("FTP Hôte:", form.Controls.Find("labelHost", true)[0].Text);
                    Assert.Equal("Appliquer", form.Controls.Find("buttonSetting", true)[0].Text);

                    // Test answers in a modal box; the timer closes it once it is open.
                    using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer() { Interval = 200 })
                    {
                        // PerformClick blocks inside the modal MessageBox; each 200 ms tick closes
                        // every open form but the window, so the click returns.
                        closer.Tick += (s, e) => Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
                        closer.Start();
                        ((Button)form.Controls.Find("buttonTest", true)[0]).PerformClick();
                    }
                    ListBox log = (ListBox)form.Controls.Find("listBoxLog", true)[0];
                    // Items[0] is the newest line, the Test success entry in French.
                    Assert.EndsWith($"Info]: Test {setting.FtpRootUrl} Succès\r\n", (string)log.Items[0]);
                }
            }
            finally
            {
                // The window pointed Logger at its list; resetting keeps later logging away from
                // the disposed list.
                Logger.bUI = false;
                Logger.ListBox = null;
            }
        }
    }
}
