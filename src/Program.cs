/*
 * Runs the program either as a window or as a console command tool. Main allows one instance per
 * install folder through a named event, parses the arguments into Command objects, and opens the
 * Form when there are none or only a /lang option. Otherwise it attaches to the parent console and
 * runs each command in order, stopping at the first failure. ProcessCommond stores language or
 * connection settings, or turns transfer paths into an FTP URL and a local path; Transmit hands
 * these to FtpClientHelper and shows a top-most error box when a transfer fails with a message.
 * Exit codes are 0, -1 for a failed command, and 1 for a second instance or an unhandled
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using jalmero.Ftp;
using System.Reflection;
using System.IO;
using System.Windows;

namespace FTPSimple
{
	/// <summary>
	/// None is what an unknown dash option parses to; ProcessCommond returns false for it, so it
	/// stops a console run with -1.
	/// </summary>
	public enum CommandCode { None, Help, Setting, Lang, UploadFile, UploadDirectory, DownloadFile, DownloadDirectory }
	public enum LangEnum { Auto = 0, Chinese, English, French, German, Italian }

    public static class Program
    {
        /// <summary>
        /// A single Setting instance, shared with FtpClientHelper and passed to the Form, so -s and
        /// /lang commands change what they use.
        /// </summary>
        public static Setting setting= new Setting();
        /// <summary>
        /// Name of the system-wide event; if it is still null at startup, Main derives it from the
        /// exe folder.
        /// </summary>
        public static String eventName = null;

        /// <summary>
        /// Called with ATTACH_PARENT_PROCESS (-1) so that console-mode output reaches the shell
        /// that started the process; FreeConsole detaches again before exit.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool AttachConsole(int dwProcessID);
        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();
        public const int ATTACH_PARENT_PROCESS = -1;

        /// <summary>
        /// Kept in a static field so the named event, and with it the single-instance lock, stays
        /// open for the whole run.
        /// </summary>
        public static EventWaitHandle waitEvent;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {

            // 处理未捕获的异常
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;

            //设置当前环境工作目录在执行文件所以目录
            Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //第一启动锁
            if (eventName == null)
                eventName = Application.StartupPath.Replace("\\","");

            // eventName is the startup path with every backslash removed, so C:\Tools\FTP gives
            // C:ToolsFTP; copies in different folders get different events and can run side by
            // side.
            bool createdNew; 
            // createdNew is true only when this call created the event; a second instance gets false
            // and exits with 1.
            waitEvent = new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out createdNew);
            //eventName 是此名称将在整个系统中的所有进程中可见。  
            if (!createdNew)
            {
                return 1;
            }
 
            // The helper uses the same Setting, so -s values saved here apply to later transfers
            // in the same run.
            FtpClientHelper.setting = setting;
            bool IsUI = false;
            List<Command> cmds = ParseCommond(args);
            if (cmds.Count == 0)
            {
                IsUI = true; 
            }
            // A lone /lang is applied before the window opens; alongside other commands it sorts
            // first and is applied before them in console mode.
            if (cmds.Count == 1 && cmds[0].Code == CommandCode.Lang)
            { 
                IsUI = true;
                ProcessCommond(cmds[0]);
            }
            if (IsUI)
            {
                Application.EnableVisualStyles();
                Application.Run(new Form(setting));
            }
            else
            {
                AttachConsole(ATTACH_PARENT_PROCESS);
                // cmds is non-empty here, so the loop sets success at least once; in "-uf a -df
                // b", a failed upload means the download never runs.
                bool success = false;
                foreach (Command cmd in cmds)
                {
                    success = Program.ProcessCommond(cmd);
                    if (!success) break;
                }
                FreeConsole();
                if (!success) return -1;
            }
            return 0;
        }

        /// <summary>
        /// Last stop for any exception nothing else catches, such as int.Parse on a non-numeric -s
        /// port: it reports through FtpClientHelper, shows the message if one was set, and exits
        /// with 1.
        /// </summary>
        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            string msg = string.Format("Unhandled exception occurred: {0}", ex.Message); 
            Console.WriteLine(msg);
            
            FtpClientHelper.OnFtpTransferError("UnhandledExceptionHandler", "", msg);
            if (!string.IsNullOrEmpty(FtpClientHelper.ftpErrMsg))
                MessageBoxTopMost.Show(FtpClientHelper.ftpErrMsg, FtpClientHelper.GetLangText("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);

            Environment.Exit(1);
       }

    /// <summary>
    /// Codes match exactly and case-sensitively; anything else, including "CHS", falls back to
    /// English rather than Auto.
    /// </summary>
    public static LangEnum ParseLang(String lang)
    {
        switch (lang)
        {
            case "auto": return LangEnum.Auto;
            case "chs": return LangEnum.Chinese;
            case "eng": return LangEnum.English;
            case "fra": return LangEnum.French;
            case "ita": return LangEnum.Italian;
            case "deu": return LangEnum.German;
        }
        return LangEnum.English;
    }

    /// <summary>
    /// Walks args once, with option handlers advancing i to consume their values; words that start
    /// with neither a dash nor /lang: and are not consumed as values are ignored.
    /// </summary>
    public static List<Command> ParseCommond(string[] args)
    {
        List<Command> commands = new List<Command>();
        for (int i = 0; i < args.Length; i++)
        {
            Command cmd = new Command();

            if (args[i].StartsWith("-")) //命令指令
            {
                switch (args[i])
                {
                    case "-h":  //帮助
                        cmd.Code = CommandCode.Help;
                        break;
                    case "-s":  //设置
                        cmd.Code = CommandCode.Setting;
                        // Takes the next four words as host, port, username and password; with
                        // fewer left, the indexer throws IndexOutOfRangeException.
                        cmd.Params = new List<string>() { args[++i], args[++i], args[++i], args[++i] };
                        break;
                    case "-uf":
                    case "-ud":
                    case "-df":
                    case "-dd":
                        switch (args[i])
                        {
                            case "-uf":
                                cmd.Code = CommandCode.UploadFile;
                                break;
                            case "-ud":
                                cmd.Code = CommandCode.UploadDirectory;
                                break;
                            case "-df":
                                cmd.Code = CommandCode.DownloadFile;
                                break;
                            case "-dd":
                                cmd.Code = CommandCode.DownloadDirectory;
                                break;
                        }
                        cmd.Params = new List<string>() { args[++i] };
                        // The optional second path is taken only when a next argument exists and
                        // is neither a /lang option nor a dash word, which starts the next command.
                        if (i < (args.Length - 1) && !args[i + 1].StartsWith("/lang:") && !args[i + 1].StartsWith("-"))
                            cmd.Params.Add(args[++i]);
                        break;

                    // An unknown dash word is still added, with Code None and Params null.
                    default:  //没有命令
                        break;
                }
                commands.Add(cmd);
            }
            else if (args[i].StartsWith("/lang:")) //lang选项，放到最前面
            {
                // "/lang:chs" gives "chs" through Substring(6); because each /lang is inserted at
                // index 0, several of them run in reverse order, so the first one on the command
                // line is applied last and wins.
                cmd.Code = CommandCode.Lang;
                cmd.Params = new List<string>() { args[i].Substring(6) };
                commands.Insert(0, cmd);
            }
        }
        return commands;
    }
    /// <summary>
    /// Returns true for Lang, Help and Setting, the transfer result for transfers, and false for
    /// None or a path error.
    /// </summary>
    public static bool ProcessCommond(Command cmd)
    {
        switch (cmd.Code)
        {
            case CommandCode.Lang:
                setting.langIndex = ParseLang(cmd.Params[0]);
                return true;
            case CommandCode.Help:
                Console.WriteLine(Usage(setting.Lang));
                return true;
            case CommandCode.Setting:
                setting.Host = cmd.Params[0];
                // A non-numeric port makes int.Parse throw; there is no catch here, so the
                // exception reaches UnhandledExceptionHandler.
                setting.Port = int.Parse(cmd.Params[1]);
                setting.Username = cmd.Params[2];
                setting.Password = cmd.Params[3];
                setting.Save();
                return true;
            case CommandCode.UploadFile:
            case CommandCode.UploadDirectory:
            case CommandCode.DownloadFile:
            case CommandCode.DownloadDirectory:
                // Leading and trailing slashes are removed so each FTP path joins FtpRootUrl without
                // doubling or losing a separator; a local path keeps its leading ones (a root or share).
                char[] trimCharsPath = new char[] { '\\', '/' }; //去掉前后的\\和/
                bool upload = cmd.Code == CommandCode.UploadFile || cmd.Code == CommandCode.UploadDirectory;
                string src = upload ? cmd.Params[0].TrimEnd(trimCharsPath) : cmd.Params[0].Trim(trimCharsPath);
                // "-df /pub/a.txt D:\in\" gives src "pub/a.txt" and url "D:\in"; without a second
                // path, url starts empty and each case below fills in its default.
                string url = cmd.Params.Count > 1 ? (upload ? cmd.Params[1].Trim(trimCharsPath) : cmd.Params[1].TrimEnd(trimCharsPath)) : "";
                try
                {

                    switch (cmd.Code)
                    {
                        case CommandCode.UploadFile:
                            if (string.IsNullOrEmpty(url))
                            {
                                // Uploading C:\data\a.txt with no FTP path gives FtpRootUrl +
                                // "a.txt".
                                url = setting.FtpRootUrl + Path.GetFileName(src); // 文件名
                            } else
                            {
                                url = setting.FtpRootUrl + url; // 使用完整路径
                            }
                            break;

                        case CommandCode.UploadDirectory:
                            // With only the local path, C:\data\logs goes to FtpRootUrl + "logs";
                            // a second path of "/" trims to empty with Count 2, so the target is
                            // FtpRootUrl itself.
                            if ( string.IsNullOrEmpty(url) && cmd.Params.Count == 1)
                                    url = Path.GetFileName(src); // 仅上传文件夹到根目录时
                                
                            url = setting.FtpRootUrl + url;
                            break;

                        case CommandCode.DownloadFile:
                            if (string.IsNullOrEmpty(url))
                            {
                                // With no local path, pub/a.txt lands as a.txt in the exe folder.
                                url = Path.Combine(Application.StartupPath, Path.GetFileName(src)) ; // 下载到当前目录
                            } 
                            src = setting.FtpRootUrl + src; // 文件名
                            break;

                        case CommandCode.DownloadDirectory:
                            if (string.IsNullOrEmpty(url))
                            {
                                // With only the FTP path, pub/logs goes to the logs folder inside
                                // the exe folder; a second path that trims to empty, such as "\",
                                // targets the exe folder itself.
                                if(cmd.Params.Count == 1)
                                    url = Path.Combine(Application.StartupPath, Path.GetFileName(src)); // 下载到当前目录根目录
                                else
                                    url = Application.StartupPath; // 下载到当前目录
                            }
                            src = setting.FtpRootUrl + src;
                            break;
                    }
                } catch (Exception ex)  
                {
                    // Any exception while building the paths is reported, and shown if the helper
                    // set a message, before this command returns false.
                    FtpClientHelper.OnFtpTransferError("ParseCmd", src, ex.Message);
                    if (!string.IsNullOrEmpty(FtpClientHelper.ftpErrMsg))
                        MessageBoxTopMost.Show(FtpClientHelper.ftpErrMsg, FtpClientHelper.GetLangText("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return Transmit(cmd.Code, src, url);
        }
        return false;
    }

    /// <summary>
    /// src and dest already hold the final URL and local path; any non-transfer code returns false.
    /// </summary>
    public static bool TransmitCore(CommandCode code, string src, string dest)
    {
        switch (code)
        {
            case CommandCode.UploadFile:
                return FtpClientHelper.UploadFileToFtp(new TransmitFile(src, dest, -1), true);
            case CommandCode.UploadDirectory:
                return FtpClientHelper.UploadFolderToFtp(src, dest);
            case CommandCode.DownloadFile:
                return FtpClientHelper.DownLoadFileFromFtp(new TransmitFile(src, dest, -1), true);
            case CommandCode.DownloadDirectory:
                return FtpClientHelper.DownLoadFolderFromFtp(src, dest);
        }
        return false;
    }

    /// <summary>
    /// The error box appears only on failure and only when the helper left a non-empty ftpErrMsg;
    /// ProcessCommond passes the result on to Main.
    /// </summary>
    public static bool Transmit(CommandCode code, string src, string dest)
    {
        bool success = TransmitCore( code,  src,  dest);
        if(!success && !string.IsNullOrEmpty(FtpClientHelper.ftpErrMsg))
            MessageBoxTopMost.Show(FtpClientHelper.ftpErrMsg, FtpClientHelper.GetLangText("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        return success;
    }

    /// <summary>
    /// Only Chinese gets the Chinese text; Auto, English, French, German and Italian all get the
    /// English text.
    /// </summary>
    public static string Usage(LangEnum language)
    {
            if(language== LangEnum.Chinese)
                return
                "\n此应用可以上传或下载FTP文件或目录\n" +
                "使用方法:FTPSimple [命令] [源路径] [目标路径]\n" +
                "命令：\n" +
                "-h,    帮助            示例: FTPSimple -h\n" +
                "-s,    设置参数        示例: FTPSimple -s host port username password\n" +
                "/lang  设置本次语言    示例: FTPSimple /lang:[auto|chs|eng|fra|ita|deu]\n" +
                "-uf,   上传文件        示例: FTPSimple -uf 本地路径 FTP路径(空则为根目录)\n" +
                "-ud,   上传目录        示例: FTPSimple -ud 本地路径 FTP路径(空则为根目录)\n" +
                "-df,   下载文件        示例: FTPSimple -df FTP路径 本地路径(空则为exe目录)\n" +
                "-dd,   下载目录        示例: FTPSimple -dd FTP路径 本地路径(空则为exe目录)\n";
            else
                return
                "\nThis app can upload or download FTP files or directories\n" +
                "Usage: FTPSimple [command] [source path] [destination path]\n" +
                "Command:\n" +
                "-h,    Help                   example: FTPSimple -h\n" +
                "-s,    Set parameters         example: FTPSimple -s host port username password\n" +
                "/lang  Set this time language example: FTPSimple /lang:[auto|chs|eng|fra|ita|deu]\n" +
                "-uf,   Upload the file        example: FTPSimple -uf [Local path] [FTP path](NULL is the root directory)\n" +
                "-ud,   Upload the folder      example: FTPSimple -ud [Local path] [FTP path](NULL is the root directory)\n" +
                "-df,   Download the file      example: FTPSimple -df [FTP path] [Local path](NULL is the exe directory)\n" +
                "-dd,   Download the folder    example: FTPSimple -dd [FTP path] [Local path](NULL is the exe directory)\n";
    }
 
    }
}
