// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp), which no registry serves: the
// processor's console is standard output here, and the tick count is the machine's.
using System;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }

        public static void Print(string message)
        {
            Console.Write(message);
        }
    }

    public static class CrestronEnvironment
    {
        public static int TickCount
        {
            get { return Environment.TickCount; }
        }
    }
}
