/*
 * Runs FTPSimple.exe as its own process under Mono against a local FTP server and checks the saved
 * config, the log and the files that land on each side. App is a class fixture, so one program
 * folder, one server and the settings its constructor saves are shared by every test in
 * CommandLineTests. Each test therefore uses file names of its own. Server-side results are read
 * straight from the server's Root folder on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace FTPSimple.Tests
{
    /// <summary>
    /// FTPSimple.exe copied with the kernel32 stand-in into a folder of its own and run as a user runs
    /// it, with its settings saved by -s for the server.
    /// </summary>
    public sealed class App : IDisposable
    {
        public FtpServer Server { get; } = new FtpServer();
        /// <summary>
        /// A new temp folder for each fixture, so no config or log from an earlier run is present.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "ftpsimple-app-" + Guid.NewGuid().ToString("N"));

        public App()
        {
            Directory.CreateDirectory(Folder);
            // The program runs from this copy, so its config and Log folder are written here, and
            // Dispose removes them.
            foreach (string file in new[] { "FTPSimple.exe", "libkernel32.so" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Folder, file));
            // Every later run loads these saved settings; a nonzero exit here fails every test of
            // the class.
            Assert.Equal(0, Run("-s", "127.0.0.1", Server.Port.ToString(), "user", "pass").ExitCode);
        }

        public (int ExitCode, string Output) Run(params string[] args)
        {
            // Each argument is quoted, so an empty string still reaches the program as an empty
            // argument, as the folder-upload test needs.
            ProcessStartInfo info = new ProcessStartInfo("mono", "FTPSimple.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            // LD_PRELOAD makes the loader load the copied library into the Mono process first.
            info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Folder, "libkernel32.so");
            // MONO_IOMAP=all lets Mono resolve Windows-style paths.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                // Output is read asynchronously before the wait, so a full pipe cannot stall the
                // child while the test waits for it to exit.
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                // 60000 ms limit; a hung run is killed and reported with its arguments.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("FTPSimple " + string.Join(" ", args) + " did not end");
                }
                return (process.ExitCode, output.Result);
            }
        }

        public static void Write(string path, string text)
        {
            // Creates missing parent folders first, so a nested path can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void Dispose()
        {
            // The server is stopped before its client's folder is deleted.
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class CommandLineTests : IClassFixture<App>
    {
        private readonly App app;
        private readonly string local;
        private readonly string remote;

        public CommandLineTests(App app)
        {
            this.app = app;
            // The program's folder, which is also the working folder for relative paths and the
            // default download target.
            local = app.Folder;
            remote = app.Server.Root;
        }

        [Fact]
        public void Help_PrintsTheUsageInTheLanguageOfTheRun()
        {
            Assert.Contains("Usage: FTPSimple [command]", app.Run("-h").Output);
            // The /lang option changes the help text within the same run.
            Assert.Contains("使用方法:FTPSimple [命令]", app.Run("/lang:chs", "-h").Output);
        }

        [Fact]
        public void Settings_AreSavedWithThePasswordEncrypted()
        {
            // App saved them with -s; each transfer below runs on what the next start loads.
            string config = File.ReadAllText(Path.Combine(local, "FTPSimple.exe.config"));
            // The password is only checked to be present and not written as the plain "pass".
            Assert.Contains($"<add key=\"Port\" value=\"{app.Server.Port}\" />", config);
            Assert.Contains("<add key=\"Username\" value=\"user\" />", config);
            Assert.Contains("<add key=\"Password\" value=\"", config);
            Assert.DoesNotContain("value=\"pass\"", config);
        }

        [Fact]
        public void UploadFile_GoesToTheRootUnderItsOwnNameOrToTheGivenPathFromARelativeOrAbsolutePath()
        {
            App.Write(Path.Combine(local, "uf.txt"), "uf");
            // A relative path with no remote name lands in the root as uf.txt.
            Assert.Equal(0, app.Run("-uf", "uf.txt").ExitCode);
            Assert.Equal(0, app.Run("-uf", Path.Combine(local, "uf.txt"), "uf-renamed.txt").ExitCode);
            Assert.Equal("uf", File.ReadAllText(Path.Combine(remote, "uf.txt")));
            Assert.Equal("uf", File.ReadAllText(Path.Combine(remote, "uf-renamed.txt")));
        }

        [Fact]
        public void UploadFolder_TakesSubfoldersAndAnEmptyPathMeansTheRoot()
        {
            App.Write(Path.Combine(local, "ud", "ud-a.txt"), "a");
            App.Write(Path.Combine(local, "ud", "ud-sub", "ud-b.txt"), "b");
            Assert.Equal(0, app.Run("-ud", "ud").ExitCode);
            Assert.Equal("a", File.ReadAllText(Path.Combine(remote, "ud", "ud-a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(remote, "ud", "ud-sub", "ud-b.txt")));
            // An empty remote path uploads the folder's contents into the root itself, so ud-sub
            // appears at the top level.
            Assert.Equal(0, app.Run("-ud", "ud", "").ExitCode);
            Assert.Equal("b", File.ReadAllText(Path.Combine(remote, "ud-sub", "ud-b.txt")));
        }

        [Fact]
        public void DownloadFile_GoesIntoTheProgramsFolderByDefault()
        {
            App.Write(Path.Combine(remote, "df.txt"), "df");
            Assert.Equal(0, app.Run("-df", "df.txt").ExitCode);
            Assert.Equal("df", File.ReadAllText(Path.Combine(local, "df.txt")));
        }

        [Fact]
        public void DownloadFolder_TakesSubfoldersIntoAnAbsolutePath()
        {
            App.Write(Path.Combine(remote, "dd", "dd-a.txt"), "a");
            App.Write(Path.Combine(remote, "dd", "dd-sub", "dd-b.txt"), "b");
            Assert.Equal(0, app.Run("-dd", "dd", Path.Combine(local, "dd-local")).ExitCode);
            Assert.Equal("a", File.ReadAllText(Path.Combine(local, "dd-local", "dd-a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(local, "dd-local", "dd-sub", "dd-b.txt")));
        }

        [Fact]
        public void SeveralCommands_RunInOrderAndStopAtTheFirstFailure()
        {
            App.Write(Path.Combine(local, "many.txt"), "m");
            // -x between the two uploads makes the run exit with 255 after the first upload and
            // before the second.
            Assert.Equal(255, app.Run("-uf", "many.txt", "many-1.txt", "-x", "-uf", "many.txt", "many-2.txt").ExitCode);
            Assert.True(File.Exists(Path.Combine(remote, "many-1.txt")));
            Assert.False(File.Exists(Path.Combine(remote, "many-2.txt")));
        }

        [Fact]
        public void Transfers_AreWrittenToTheLogFile()
        {
            App.Write(Path.Combine(local, "log.txt"), "l");
            Assert.Equal(0, app.Run("-uf", "log.txt", "log-remote.txt").ExitCode);
            // The line holds the remote url and the local path as typed, not made absolute.
            Assert.Contains($"Info]: UploadFile ftp://127.0.0.1:{app.Server.Port}/log-remote.txt log.txt",
                File.ReadAllText(Path.Combine(local, "Log", "FTPSimple.log")));
        }
    }
}
