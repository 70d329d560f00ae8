/*
 * Holds one parsed command-line command: its code and argument strings, in order.
 */
using System.Collections.Generic;
using System.Security.Cryptography;


namespace FTPSimple
{
    public class Command
    {
        public CommandCode Code { get; set; }       
        public List<string> Params { get; set; }     
    }

}
