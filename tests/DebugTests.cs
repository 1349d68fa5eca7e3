/*
 * Checks J_Debugger's named output channels through captured console text. A channel made with
 * CreateSubSystem stays silent until it is switched on, either by name or through ConsoleCommand.
 * While on, it prints its name, a number in parentheses and then the text, and the DebugEnabled
 * master gate can still silence it. A name with a space is refused, and J_DebugSystem_Plus prints
 * as soon as it is configured. Channels and the gate are shared static state, so each test uses
 * channel names of its own and puts the gate back when it is done.
 */
using J_Debug;
using Xunit;

namespace Tests
{
    public class DebugTests
    {
        [Fact]
        public void EnabledChannelPrintsWithNameAndTicksAndDisabledOneIsSilent()
        {
            J_Debugger.J_DebugSystem channel = J_Debugger.CreateSubSystem("ShownChannel");
            // A new channel starts switched off, so this text must not reach the console.
            string silent = TestSupport.CaptureConsole(() => channel.PrintLine("hidden text"));
            J_Debugger.EnableSystem("ShownChannel");
            string shown = TestSupport.CaptureConsole(() => channel.PrintLine("shown text"));

            Assert.DoesNotContain("hidden text", silent);
            // Output reads "name (number): text"; the pattern also accepts a minus sign on the
            // number.
            Assert.Matches(@"ShownChannel \(-?\d+\): shown text", shown);
        }

        [Fact]
        public void NameWithSpaceIsRefused()
        {
            Assert.Throws<J_Debugger.SubsystemNameException>(() => J_Debugger.CreateSubSystem("two words"));
        }

        [Fact]
        public void MasterGateOffSilencesEnabledChannel()
        {
            J_Debugger.J_DebugSystem channel = J_Debugger.CreateSubSystem("GateTest");
            J_Debugger.EnableSystem("GateTest");
            string output;
            try
            {
                // The gate is static and shared by every test, so the finally block turns it back
                // on even if the capture throws.
                J_Debugger.DebugEnabled = false;
                output = TestSupport.CaptureConsole(() => channel.Print("gated text"));
            }
            finally
            {
                J_Debugger.DebugEnabled = true;
            }
            Assert.DoesNotContain("gated text", output);
        }

        [Fact]
        public void ConsoleCommandSwitchesOneChannelOnAndAllOff()
        {
            J_Debugger.J_DebugSystem first = J_Debugger.CreateSubSystem("CmdFirst");
            J_Debugger.J_DebugSystem second = J_Debugger.CreateSubSystem("CmdSecond");

            // The arguments come split as from a console line: the command name first, then flags
            // and a channel name; "-all -off" then switches every channel off, including CmdFirst.
            J_Debugger.ConsoleCommand(new[] { "dalvarix", "-subsystem", "-on", "CmdFirst" });
            string afterOn = TestSupport.CaptureConsole(() => { first.PrintLine("first on"); second.PrintLine("second on"); });
            J_Debugger.ConsoleCommand(new[] { "dalvarix", "-all", "-off" });
            string afterOff = TestSupport.CaptureConsole(() => first.PrintLine("first off"));

            Assert.Contains("first on", afterOn);
            Assert.DoesNotContain("second on", afterOn);
            Assert.DoesNotContain("first off", afterOff);
        }

        [Fact]
        public void DebugSystemPlusSwitchesItsChannelOnAtOnce()
        {
            J_DebugSystem_Plus plus = new J_DebugSystem_Plus();
            plus.ConfigureAsSubSystem("PlusTest");
            string output = TestSupport.CaptureConsole(() => plus.PrintLine("plus text"));
            Assert.Contains("PlusTest", output);
            Assert.Contains("plus text", output);
        }
    }
}
