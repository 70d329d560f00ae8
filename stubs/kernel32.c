/* Stand-in for Windows' kernel32, not part of FTPSimple: Mono maps kernel32.dll to its own process,
 * so the two calls that Program.Main makes are looked up among the process's symbols. Preloaded with
 * LD_PRELOAD, this library defines them. A Linux process already writes to the console it was
 * started from, so attaching to it and letting it go have nothing to do and succeed. */

int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}

int FreeConsole(void)
{
    return 1;
}
