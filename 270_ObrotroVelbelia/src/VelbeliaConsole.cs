/*
 * Passes every command-line argument to Program.Main, appends "-silent" last, and returns its exit
 * code.
 */
using System;
using Obrotro.Velbelia.Core;


namespace Obrotro.Velbelia
{
    class VelbeliaConsole
    {
        [STAThread]
        static int Main(string[] args)
        {
            int i;
            var t = new string[args.Length +1];
            for (i = 0; i < args.Length; i++)
            {
                t[i] = args[i];
            }
            // The loop leaves i at args.Length, which is the spare final slot.
            t[i] = "-silent";
            var rc = Program.Main(t);
            return rc;
        }
    }
}
