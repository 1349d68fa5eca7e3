/*
 * Wraps one J_Debugger subsystem; ConfigureAsSubSystem must run first, registering and enabling
 * the name, before PrintLine and Print forward to it.
 */
namespace J_Debug
{
    public class J_DebugSystem_Plus
    {
        private J_Debugger.J_DebugSystem myDebugger;

        public void ConfigureAsSubSystem(string toUse)
        {
            myDebugger = J_Debugger.CreateSubSystem(toUse);
            J_Debugger.EnableSystem(toUse);
        }

        public void PrintLine(string toPrint)
        {
            myDebugger.PrintLine(toPrint);
        }

        public void Print(string toPrint)
        {
            myDebugger.Print(toPrint);
        }

    }
}
