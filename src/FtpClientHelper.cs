/*
 * Moves single files and whole folders between local disk and an FTP server through FtpWebRequest,
 * using the credentials and language table of the static setting, which must be assigned before
 * any call. Transfers open requests through CreateRequest and copy bytes through Copy. On failure
 * they pass ErrorText's message to OnFtpTransferError, which keeps it in ftpErrMsg and logs it,
 * and then they return false, or null for GetFileList. Folder uploads take files before subfolders
 * and folder downloads follow the listing order. Both recurse and stop at the first failing entry.
 * Downloads read the detailed listing through ParseListLine to tell folders from files and to
 * learn sizes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FTPSimple;

namespace jalmero.Ftp
{
    /// <summary>
    /// FTP transfers through System.Net.FtpWebRequest with the credentials of setting. Each returns
    /// true on success; on failure it leaves the server's or the system's message in ftpErrMsg, logs
    /// it, and returns false.
    /// </summary>
    public static class FtpClientHelper
    {
        public static Setting setting;
        /// <summary>
        /// Only failures set this, so it keeps the latest failure's message even after later
        /// successes.
        /// </summary>
        public static string ftpErrMsg;

        public static string GetLangText(string key)
        {
            return setting.LangMap[setting.Lang][key];
        }

        public static void OnFtpTransferError(string oper, string ftpPath, string msg)
        {
            // The message is stored before logging, so a caller can read it as soon as the method
            // returns false.
            ftpErrMsg = msg;
            Logger.Error(oper, ftpPath, msg);
        }

        private static FtpWebRequest CreateRequest(string url, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // Credentials are read from setting on every request, so new values apply from the
            // next transfer on.
            request.Credentials = new NetworkCredential(setting.Username, setting.Password);
            // Binary type moves bytes unchanged; KeepAlive false closes the connection after each
            // request, so every call logs in anew.
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }

        // The server's reply where there is one, else the system's message.
        private static string ErrorText(Exception ex)
        {
            // An FTP WebException usually carries the server's reply, such as a line starting "550
            // " for a missing file; other exceptions, or one with no reply, fall back to
            // ex.Message.
            string reply = ((ex as WebException)?.Response as FtpWebResponse)?.StatusDescription;
            // Trim drops the reply's trailing line break, which would otherwise split the logged
            // line.
            return string.IsNullOrEmpty(reply) ? ex.Message : reply.Trim();
        }

        private static string Combine(string url, string name)
        {
            return url.TrimEnd('/') + "/" + name;
        }

        public static bool UploadFileToFtp(TransmitFile file, bool showProgress)
        {
            try
            {
                FtpWebRequest request = CreateRequest(file.Dest, WebRequestMethods.Ftp.UploadFile);
                // A Size of -1 falls back to the local file's length, so the bar still has a
                // total; the using blocks close the request stream before GetResponse.
                using (FileStream local = File.OpenRead(file.Src))
                using (Stream remote = request.GetRequestStream())
                    Copy(local, remote, file.Size >= 0 ? file.Size : local.Length, showProgress);
                // With the stream closed, GetResponse waits for the server's completion reply, so
                // an error reported only at the end still reaches the catch.
                request.GetResponse().Close();
                Logger.Info("UploadFile", file.Dest, file.Src);
                return true;
            }
            catch (Exception ex)
            {
                OnFtpTransferError("UploadFile", file.Dest, ErrorText(ex));
                return false;
            }
        }

        public static bool DownLoadFileFromFtp(TransmitFile file, bool showProgress)
        {
            try
            {
                long size = file.Size;
                // The size comes from the file's own listing line: under Mono, SIZE goes out in ASCII
                // mode, which servers refuse.
                if (showProgress && size < 0)
                {
                    // On a file url the detailed listing returns that file's own line; a failed
                    // listing has already been logged by GetFileList.
                    string[] lines = GetFileList(file.Src);
                    if (lines == null)
                        return false;
                    // An empty or unparsable first line leaves size 0, so Copy shows no bar
                    // instead of failing.
                    ParseListLine(lines.FirstOrDefault() ?? "", out _, out size, out _);
                }
                // The response is awaited before File.Create, so a missing remote file fails
                // before any local file is made or emptied.
                using (WebResponse response = CreateRequest(file.Src, WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (Stream remote = response.GetResponseStream())
                using (FileStream local = File.Create(file.Dest))
                    Copy(remote, local, size, showProgress);
                Logger.Info("DownloadFile", file.Src, file.Dest);
                return true;
            }
            catch (Exception ex)
            {
                OnFtpTransferError("DownloadFile", file.Src, ErrorText(ex));
                return false;
            }
        }

        /// <summary>
        /// Makes the remote folder url, unless it is the root, and uploads each file and subfolder
        /// of localFolder into it.
        /// </summary>
        public static bool UploadFolderToFtp(string localFolder, string url)
        {
            try
            {
                // Exact string comparison: a url equal to FtpRootUrl is never made, and its
                // contents go straight into the root.
                if (url != setting.FtpRootUrl)
                {
                    try
                    {
                        // Only a 550 reply counts as an existing folder; any other error ends the
                        // whole folder upload through the outer catch.
                        CreateRequest(url, WebRequestMethods.Ftp.MakeDirectory).GetResponse().Close();
                    }
                    catch (WebException ex) when ((ex.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        // The folder is there already; a folder that cannot be made fails at its first file.
                    }
                }
                // Files go first, with their known lengths and no progress window; a failed file
                // has already logged its own error.
                foreach (string path in Directory.GetFiles(localFolder))
                    if (!UploadFileToFtp(new TransmitFile(path, Combine(url, Path.GetFileName(path)), new FileInfo(path).Length), false))
                        return false;
                foreach (string path in Directory.GetDirectories(localFolder))
                    if (!UploadFolderToFtp(path, Combine(url, Path.GetFileName(path))))
                        return false;
                return true;
            }
            catch (Exception ex)
            {
                // Reached for local errors, such as an unreadable folder, or a MakeDirectory
                // failure other than 550.
                OnFtpTransferError("UploadFolder", url, ErrorText(ex));
                return false;
            }
        }

        /// <summary>
        /// Makes localFolder and downloads each file and subfolder of the remote folder url into it.
        /// </summary>
        public static bool DownLoadFolderFromFtp(string url, string localFolder)
        {
            // The listing comes before the try; an empty remote folder gives an empty array and
            // still yields an empty local folder.
            string[] lines = GetFileList(url);
            if (lines == null)
                return false;
            try
            {
                Directory.CreateDirectory(localFolder);
                foreach (string line in lines)
                {
                    // Lines matching neither format, such as a Unix "total" line, are skipped, as
                    // are the "." and ".." entries.
                    if (!ParseListLine(line, out bool isFolder, out long size, out string name) || name == "." || name == "..")
                        continue;
                    // The listed size is passed on, so a file download never needs a second
                    // listing.
                    bool success = isFolder
                        ? DownLoadFolderFromFtp(Combine(url, name), Path.Combine(localFolder, name))
                        : DownLoadFileFromFtp(new TransmitFile(Combine(url, name), Path.Combine(localFolder, name), size), false);
                    if (!success)
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                OnFtpTransferError("DownloadFolder", url, ErrorText(ex));
                return false;
            }
        }

        // Unix: "drwxr-xr-x 1 owner group 4096 Jan 01 12:00 name"; DOS: "01-01-26 12:00PM <DIR> name".
        private static bool ParseListLine(string line, out bool isFolder, out long size, out string name)
        {
            // Unix form: the mode's first character ("d" for a folder), three fields, the size,
            // three date and time fields, then the rest of the line as the name, spaces included.
            Match unix = Regex.Match(line, @"^(\S)\S*(?:\s+\S+){3}\s+(\d+)(?:\s+\S+){3}\s+(.+)$");
            Match dos = Regex.Match(line, @"^\S+\s+\S+\s+(<DIR>|\d+)\s+(.+)$");
            // Unix is tried first; when neither matches, the empty DOS groups give isFolder false
            // and name "".
            isFolder = unix.Success ? unix.Groups[1].Value == "d" : dos.Groups[1].Value == "<DIR>";
            // The Unix example above gives isFolder true, size 4096, name "name"; a DOS <DIR> line
            // fails TryParse and leaves size 0.
            long.TryParse(unix.Success ? unix.Groups[2].Value : dos.Groups[1].Value, out size);
            name = unix.Success ? unix.Groups[3].Value : dos.Groups[2].Value;
            return unix.Success || dos.Success;
        }

        /// <summary>
        /// The detailed listing of the remote folder url, a line an entry, or null when it fails.
        /// </summary>
        public static string[] GetFileList(string url)
        {
            try
            {
                // Splitting on both CR and LF with empties removed turns CRLF line ends into
                // single lines and an empty folder into an empty array.
                using (WebResponse response = CreateRequest(url, WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception ex)
            {
                // Null, not an empty array, marks failure; callers test for null.
                OnFtpTransferError("List", url, ErrorText(ex));
                return null;
            }
        }

        // Copies the stream; with showProgress and a known size, a window titled ProgressTitle shows
        // a bar over the bytes moved.
        private static void Copy(Stream from, Stream to, long size, bool showProgress)
        {
            System.Windows.Forms.Form progress = null;
            ProgressBar bar = null;
            // A size of 0 or -1 shows no window, which also keeps the division below from dividing
            // by zero.
            if (showProgress && size > 0)
            {
                bar = new ProgressBar() { Dock = DockStyle.Fill, Maximum = 100 };
                progress = new System.Windows.Forms.Form()
                {
                    Text = GetLangText("ProgressTitle"),
                    ClientSize = new System.Drawing.Size(360, 30),
                    FormBorderStyle = FormBorderStyle.FixedToolWindow,
                    StartPosition = FormStartPosition.CenterScreen,
                    TopMost = true
                };
                progress.Controls.Add(bar);
                progress.Show();
            }
            try
            {
                byte[] buffer = new byte[64 * 1024];
                long done = 0;
                int read;
                while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
                {
                    to.Write(buffer, 0, read);
                    done += read;
                    if (bar != null)
                    {
                        // Percent of size moved, capped at 100 in case more bytes arrive than size
                        // said; for example, 65,536 of 200,000 bytes gives 32.
                        bar.Value = (int)Math.Min(100, done * 100 / size);
                        // The copy runs on the calling thread, so DoEvents lets the progress
                        // window repaint between blocks.
                        Application.DoEvents();
                    }
                }
            }
            finally
            {
                // The window is disposed even when a read or write throws; the exception still
                // reaches the caller's catch.
                progress?.Dispose();
            }
        }
    }
}
