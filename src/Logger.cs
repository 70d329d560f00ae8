/*
 * Collects log text in a shared string and appends it to one UTF-8 file after a short delay, so a
 * burst of messages becomes one file write. Debug, Info and Error build a timestamped line, show
 * it in a ListBox or on the console, and pass it to Write. Write either adds the line to the open
 * batch or starts a new batch along with a thread that flushes it through _Write. _Write also cuts
 * the file down to its tail when it grows past a size limit, and ReadAllLines halves the file by
 * lines before reading it.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Text;

namespace FTPSimple
{


    public class Logger
    {
        /// <summary>
        /// 日志记录只有触发后的时间延迟后才执行记录，避免高频写入日志可能导致性能急剧下降，默认限制300ms
        /// </summary>
        static string PATH = AppDomain.CurrentDomain.BaseDirectory + "Log";
        /// <summary>
        /// FULL_NAME joins PATH and FILE_NAME; LogFileName and SetLogPath change them for every
        /// later flush.
        /// </summary>
        static string FILE_NAME = "FTPSimple.log";

        /// <summary>
        /// Locker guards the batch cache, the stopwatch and the counter; writeLocker guards the
        /// file, so LimitFileSize, which takes only writeLocker, cannot rewrite the file while
        /// _Write appends to it.
        /// </summary>
        public static readonly object Locker = new object();    //锁
        public static readonly object writeLocker = new object();    //锁

        /// <summary>
        /// Reassigned and disposed on every flush, so no stream stays open between batches.
        /// </summary>
        private static StreamWriter WRITER;
        private static string ContinueWriteCaches = null;         //缓存批次写入
        /// <summary>
        /// Runs from the first message of a batch until _Write resets it; Write treats a running
        /// stopwatch under ContinueTime as an open batch.
        /// </summary>
        private static readonly Stopwatch Continue_WriteSw = new Stopwatch();
        private static int ContinueTime = 300;      //继续写入等待的ms时间
        /// <summary>
        /// When the 101st message joins an open batch, Write flushes at once instead of waiting for
        /// the timer thread.
        /// </summary>
        private static int ContinueCountMax = 100;  //强制写入触发的条数限制
        private static int ContinueCount = 0;  //连续写入记录计数
        /// <summary>
        /// 5,242,880 bytes; TruncateSaveSize is 524,288 bytes, the tail kept once the file passes
        /// MaxLogSize and also the limit ReadAllLines passes to LimitFileSize.
        /// </summary>
        private static int MaxLogSize = 1024 * 1024 * 5;      //日志记录超出大小策略限制（超出部分保留文件尾部字节数）
        private static int TruncateSaveSize = 1024 * 512;

        /// <summary>
        /// Counts every _Write call, including calls that found nothing cached.
        /// </summary>
        public static int AllWriteCount = 0;

        /// <summary>
        /// When true, lines go into ListBox at index 0 (newest on top) instead of the console; if
        /// ListBox is null the line is only written to the file.
        /// </summary>
        public static bool bUI = false;
        public static ListBox ListBox { get; set; }

        public static String LogFileName
        {
            get { return Logger.FILE_NAME; }
            set { Logger.FILE_NAME = value; }
        }

        public static String FULL_NAME
        {
            get { return Logger.PATH + "\\" + FILE_NAME; }
        }

        /// <summary>
        /// 设置写入日志文件的路径
        /// </summary>
        /// <param name="path"></param>
        public static void SetLogPath(string path)
        {
            // Trailing backslashes are stripped because FULL_NAME adds its own: D:\logs\ becomes
            // D:\logs, and the file is D:\logs\FTPSimple.log.
            Logger.PATH = path;
            if (Logger.PATH.EndsWith("\\"))
            {
                Logger.PATH = Logger.PATH.TrimEnd('\\');
            }
        }

        /// <summary>
        /// 写一条记录到指定的日志文件
        /// </summary>
        private static void Write(string msg)
        {
            // Null or empty text is dropped; a missing CRLF is added so that batched messages stay
            // on separate lines.
            if (string.IsNullOrEmpty(msg)) return;
            if (!msg.EndsWith("\r\n")) msg += "\r\n";

            lock (Locker)
            {
                // Open batch: a message at 0 ms starts the stopwatch and a flush thread, a message
                // at 120 ms lands here and is only appended, and the thread writes both at about
                // 300 ms.
                if (Continue_WriteSw.IsRunning && Continue_WriteSw.ElapsedMilliseconds < ContinueTime)
                {
                    if (ContinueWriteCaches == null)
                        ContinueWriteCaches = msg;
                    else
                        ContinueWriteCaches += msg;

                    ContinueCount++;
                    if (ContinueCount > ContinueCountMax)
                    {
                        _Write();
                    }
                    // No thread is started here; the batch's existing thread, or the
                    // count-triggered flush above, writes the cache.
                    return;
                }

                // Reached for the first message of a batch, or when the stopwatch has passed
                // ContinueTime before its thread has flushed; in the second case the message joins
                // the same cache and a second thread is started.
                if (!Continue_WriteSw.IsRunning)
                    Continue_WriteSw.Start();
                if (ContinueWriteCaches == null)
                    ContinueWriteCaches = msg;
                else
                    ContinueWriteCaches += msg;

                // After an earlier flush, this thread finds a null cache, so its _Write only
                // resets the state and counts.
                Thread subT = new Thread((ThreadStart)delegate
                {
                    Thread.Sleep(ContinueTime);//先等待
                    _Write();
                });
                subT.Start();
            }
        }
        /// <summary>
        /// 缓存批次写入
        /// </summary>
        private static void _Write()
        {
            // _Write reads and clears the shared buffer under Locker, as Write fills it.
            lock (Locker)
            lock (writeLocker)
            {
                long nLen = 0; 
                if (ContinueWriteCaches != null)
                { 
                    if (!File.Exists(Logger.FULL_NAME) && !Directory.Exists(Logger.PATH))
                    {
                        Directory.CreateDirectory(Logger.PATH);
                    }
                    // Append mode keeps earlier batches, and nLen records the file length right
                    // after this batch, which decides whether truncation runs.
                    using (WRITER = new StreamWriter(Logger.FULL_NAME, true, System.Text.Encoding.UTF8))
                    { 
                        WRITER.Write(ContinueWriteCaches);
                        WRITER.Flush();
                        nLen = WRITER.BaseStream.Length;
                        WRITER.Close();
                    }
                }
                // Resetting closes the batch, so the next Write starts a new one with its own
                // thread.
                Continue_WriteSw.Stop();
                Continue_WriteSw.Reset();
                ContinueWriteCaches = null;
                ContinueCount = 0;

                Interlocked.Increment(ref AllWriteCount);
                //限制文件超出大小策略
                if (nLen > MaxLogSize)
                {
                    // At 5,242,881 bytes the file becomes its first 3 bytes followed by its last
                    // 524,288 bytes, 524,291 in all; the tail is read before SetLength so it is
                    // saved first.
                    try
                    {
                        FileInfo fi = new FileInfo(Logger.FULL_NAME);
                        if (fi.Exists && fi.Length > MaxLogSize)
                        {
                            //超出，保留尾部数据
                            byte[] readBuff = new byte[TruncateSaveSize];
                            using (FileStream fs = fi.Open(FileMode.Open, FileAccess.ReadWrite))
                            {
                                fs.Seek(-TruncateSaveSize, SeekOrigin.End);
                                fs.Read(readBuff, 0, TruncateSaveSize);
                                fs.SetLength(3);   //清空
                                fs.Seek(0, SeekOrigin.End);

                                //再写入后面的内容
                                fs.Write(readBuff, 0, TruncateSaveSize);

                                fs.Flush();
                                fs.Close();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //报异常则暂时先不截取出现
                        return;
                    }
                }
            }
        }
         
        public static void Debug(string oper, string ftpPath, string msg)
        {
            // The line already ends in CRLF, so Write adds none; Info and Error differ only in
            // their level tag.
            msg = string.Format("[{0} Debug]: {1} {2} {3}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), oper, ftpPath, msg);
            if(bUI)
                ListBox?.Items.Insert(0, msg);
            else            
                Console.WriteLine(msg);
            Write(msg);
        }

        public static void Info(string oper, string ftpPath, string msg)
        {
            msg = string.Format("[{0} Info]: {1} {2} {3}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), oper, ftpPath, msg);
            if (bUI)
                ListBox?.Items.Insert(0, msg);
            else
                Console.WriteLine(msg);
            Write(msg);
        }

        public static void Error(string oper, string ftpPath, string msg)
        {
            msg = string.Format("[{0} Error]: {1} {2} {3}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), oper, ftpPath, msg);
            if (bUI)
                ListBox?.Items.Insert(0, msg);
            else
                Console.WriteLine(msg);
            Write(msg);
        }

        public static void LimitFileSize(string filePath, long maxFileSizeInBytes)
        {
            if (!File.Exists(filePath))
                return;

            FileInfo fi = new FileInfo(filePath); 
            if (fi.Length <= maxFileSizeInBytes)
                return;
             
            // Holding writeLocker stops _Write from appending between the read and the rewrite;
            // Locker is not taken, so Write can still fill the cache meanwhile.
            lock (writeLocker)
            {
                string[] lines = File.ReadAllLines(filePath);
                // 截取数组的后半部分
                int halfIndex = lines.Length / 2; 
                string[] truncatedLines = new string[lines.Length - halfIndex];
                Array.Copy(lines, halfIndex, truncatedLines, 0, truncatedLines.Length);
                // 将截取后的内容写回文件
                // with the byte order mark, the three bytes that _Write's truncation keeps
                File.WriteAllLines(filePath, truncatedLines, Encoding.UTF8);
            }
        }

        public static string[] ReadAllLines()
        { 
            // A file over 524,288 bytes is halved by lines before it is read, which keeps the
            // returned array bounded; a missing file gives an empty array.
            if (File.Exists(FULL_NAME))
            {
                //顺便限制内存的大小
                LimitFileSize(FULL_NAME, TruncateSaveSize);
                return File.ReadAllLines(FULL_NAME);
            }
            return new string[0];
        }
    }
}
