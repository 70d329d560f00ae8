namespace jalmero.Ftp
{
    /// <summary>
    /// One file to move: Src and Dest as the caller gives them (a local path or an ftp URL), and its
    /// Size in bytes, or -1 when the caller does not know it.
    /// </summary>
    public class TransmitFile
    {
        public string Src { get; set; }
        public string Dest { get; set; }
        public long Size { get; set; }

        public TransmitFile(string src, string dest, long size)
        {
            Src = src;
            Dest = dest;
            Size = size;
        }
    }
}
