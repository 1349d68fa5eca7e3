using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalvaRixSwitch;
using Example;
using J_Debug;
using Rebrand_CS;
using Xunit;

namespace Tests
{
    /// <summary>The DALVARIX module started by the example's host, against the switch stand-in.</summary>
    class RunningModule
    {
        public readonly ModuleHost Host = new ModuleHost();
        public readonly ConcurrentDictionary<string, string> Outputs = new ConcurrentDictionary<string, string>();

        public RunningModule(string model, bool serial = false)
        {
            // Only the latest value per key is kept. The dictionary is concurrent because output
            // changes arrive from the module's handler threads while the test thread polls.
            Host.Module.OutputChanged += (kind, join, value) => Outputs[kind + " " + join] = value;
            if (serial)
            {
                // With no address and port "0" the module takes the serial path; the serial test
                // then finds its commands as text on serial output 0.
                Host.Start("", "0", model);
            }
            else
            {
                // Port 0 lets the system pick a free port, which is read back from LocalEndpoint
                // below. The listener is started before Host.Start, so the module's connect finds
                // it already listening.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                // A background thread, so a switch that is still serving when the test ends does
                // not keep the process alive.
                new Thread(() => DalvaRixSwitch.Program.Serve(listener, new MatrixSwitch(model))) { IsBackground = true }.Start();
                Host.Start("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), model);
            }
            // Digital output 0 at 1 and serial output 1 reading CONNECTED count as a ready module,
            // on the serial path as well as over TCP.
            Assert.True(WaitFor("digital 0", "1"));
            Assert.Equal("CONNECTED", Outputs["serial 1"]);
        }

        public void Send(string line)
        {
            // A null return from Command is taken to mean the line was accepted.
            Assert.Null(Host.Command(line));
        }

        public bool WaitFor(string output, string value)
        {
            // TryGetValue makes a join that has never reported count as not yet matching, rather
            // than throwing.
            return TestSupport.WaitUntil(() => Outputs.TryGetValue(output, out string seen) && seen == value);
        }

        /// <summary>Waits until outputs first..last of a kind all hold the value.</summary>
        public bool WaitForRange(string kind, uint first, uint last, string value)
        {
            // Joins are awaited one after another, and the loop stops at the first that never
            // shows the value; for example, analog 2 to 5 checks four keys in turn.
            for (uint join = first; join <= last; join++)
            {
                if (!WaitFor(kind + " " + join, value))
                    return false;
            }
            return true;
        }
    }

    public class ModuleTests
    {
        [Fact]
        public void StartsAndConnectsOverTcp()
        {
            RunningModule module = new RunningModule("H2X");
            module.Send("a 6 2");
            // Analog input 6 reports on analog output 3, three joins lower, as the other routing
            // tests also expect.
            Assert.True(module.WaitFor("analog 3", "2"));
        }

        [Fact]
        public void StartsOnTheSerialPathAndTalksThroughTxAndRx()
        {
            RunningModule module = new RunningModule("H2A", serial: true);
            module.Send("a 5 3");
            Assert.True(module.WaitFor("analog 2", "3"));
            // The same line must show up both as feedback on analog 2 and as the command text sent
            // out on serial output 0.
            Assert.True(module.WaitFor("serial 0", "SET VIDEO 1 3\r\n"));
        }

        [Fact]
        public void VideoRoutingPerOutputAndForAll()
        {
            RunningModule module = new RunningModule("H2A");
            // Input 7 routes one output's video and reports on analog 4. Input 2 then routes every
            // H2A output at once, which feedback joins 2 to 5 must all show.
            module.Send("a 7 4");
            Assert.True(module.WaitFor("analog 4", "4"));
            module.Send("a 2 3");
            Assert.True(module.WaitForRange("analog", 2, 5, "3"));
        }

        [Fact]
        public void AudioRoutingPerOutputAndForAll()
        {
            RunningModule module = new RunningModule("H2A");
            // Audio uses the same offset of three: input 22 reports on analog 19, and input 3 sets
            // all outputs, feedback 18 to 21.
            module.Send("a 22 2");
            Assert.True(module.WaitFor("analog 19", "2"));
            module.Send("a 3 5");
            Assert.True(module.WaitForRange("analog", 18, 21, "5"));
        }

        [Fact]
        public void VolumePerOutputAndForAllSixteenOutputsOfTheH2X()
        {
            RunningModule module = new RunningModule("H2X");
            // Volume feedback starts at analog 34. Input 37 sets one output and input 4 sets all
            // of them, which on the H2X is sixteen joins, 34 to 49.
            module.Send("a 37 50");
            Assert.True(module.WaitFor("analog 34", "50"));
            module.Send("a 4 20");
            Assert.True(module.WaitForRange("analog", 34, 49, "20"));
        }

        [Fact]
        public void VolumeForAllReachesOnlyFourOutputsOfAnotherModel()
        {
            RunningModule module = new RunningModule("H2A");
            module.Send("a 4 20");
            Assert.True(module.WaitForRange("analog", 34, 37, "20"));
            // Answers are handled in order, so once this one is back the "all" answer is done.
            module.Send("a 37 5");
            Assert.True(module.WaitFor("analog 34", "5"));
            // No change ever reached analog 38, so the H2A's "all" covered just joins 34 to 37.
            Assert.False(module.Outputs.ContainsKey("analog 38"));
        }

        [Fact]
        public void CecPowerPerSideAndForAll()
        {
            RunningModule module = new RunningModule("H2A");
            // Pushes 9 and 25 turn on the sides that report on digital 3 and digital 19, and push
            // 41 turns the first off again. Push 0 turns on both sides' four joins, and push 1 is
            // checked to have cleared joins 18 to 21.
            module.Send("d 9");
            Assert.True(module.WaitFor("digital 3", "1"));
            module.Send("d 25");
            Assert.True(module.WaitFor("digital 19", "1"));
            module.Send("d 41");
            Assert.True(module.WaitFor("digital 3", "0"));
            module.Send("d 0");
            Assert.True(module.WaitForRange("digital", 2, 5, "1"));
            Assert.True(module.WaitForRange("digital", 18, 21, "1"));
            module.Send("d 1");
            Assert.True(module.WaitForRange("digital", 18, 21, "0"));
        }

        [Fact]
        public void MutePerTargetAndForAll()
        {
            RunningModule module = new RunningModule("H2A");
            // Push 73 sets digital 35, push 88 sets digital 50 and push 105 clears 35. Push 2 then
            // sets 34 to 37, and push 3 clears 50 to 53.
            module.Send("d 73");
            Assert.True(module.WaitFor("digital 35", "1"));
            module.Send("d 88");
            Assert.True(module.WaitFor("digital 50", "1"));
            module.Send("d 105");
            Assert.True(module.WaitFor("digital 35", "0"));
            module.Send("d 2");
            Assert.True(module.WaitForRange("digital", 34, 37, "1"));
            module.Send("d 3");
            Assert.True(module.WaitForRange("digital", 50, 53, "0"));
        }

        [Fact]
        public void EqPerOutputAndForAll()
        {
            RunningModule module = new RunningModule("H2A");
            // Push 137 sets digital 67 and push 153, sixteen joins higher, clears it. Push 4 sets
            // 66 to 69 and push 5 clears them.
            module.Send("d 137");
            Assert.True(module.WaitFor("digital 67", "1"));
            module.Send("d 153");
            Assert.True(module.WaitFor("digital 67", "0"));
            module.Send("d 4");
            Assert.True(module.WaitForRange("digital", 66, 69, "1"));
            module.Send("d 5");
            Assert.True(module.WaitForRange("digital", 66, 69, "0"));
        }

        [Fact]
        public void RecallBringsTheSavedRoutesBack()
        {
            RunningModule module = new RunningModule("H2A");
            module.Send("a 5 3");
            module.Send("a 21 2");
            // These are the routes to be saved: video feedback 2 at 3 and audio feedback 18 at 2.
            Assert.True(module.WaitFor("analog 2", "3") && module.WaitFor("analog 18", "2"));
            TestSupport.CaptureConsole(() =>
            {
                module.Send("d 169");
                // Waiting for SAVE PRESET 2 on the console makes sure the routes change below only
                // after the save has gone through.
                Assert.True(TestSupport.WaitUntil(() => TestSupport.CapturedContains("Switch TX: SAVE PRESET 2")));
            });
            module.Send("a 5 1");
            module.Send("a 21 4");
            Assert.True(module.WaitFor("analog 2", "1") && module.WaitFor("analog 18", "4"));

            // Push 189 recalls the preset, so both feedback joins must go back to the saved
            // values.
            module.Send("d 189");
            Assert.True(module.WaitFor("analog 2", "3"));
            Assert.True(module.WaitFor("analog 18", "2"));
        }

        [Fact]
        public void AudioSwitchModeReachesTheSwitch()
        {
            RunningModule module = new RunningModule("H2A");
            string console = TestSupport.CaptureConsole(() =>
            {
                module.Send("d 6");
                // Waiting for each answer before the next push keeps the two mode changes in order
                // on the console.
                Assert.True(TestSupport.WaitUntil(() => TestSupport.CapturedContains("Switch TX: AUDIOSW_MODE 1")));
                module.Send("d 7");
                Assert.True(TestSupport.WaitUntil(() => TestSupport.CapturedContains("Switch TX: AUDIOSW_MODE 0")));
            });
            // The SET commands themselves are checked after the capture ends, under the "Switch
            // RX:" prefix.
            Assert.Contains("Switch RX: SET AUDIOSW_MODE 1", console);
            Assert.Contains("Switch RX: SET AUDIOSW_MODE 0", console);
        }

        [Fact]
        public void ConsoleCommandSwitchesEveryDebugChannelOn()
        {
            RunningModule module = new RunningModule("H2A", serial: true);
            // This channel is made after the module has started, so "-all" has to reach it by the
            // time the command runs.
            J_Debugger.J_DebugSystem channel = J_Debugger.CreateSubSystem("ModuleHeardChannel");
            try
            {
                string console = TestSupport.CaptureConsole(() =>
                {
                    // A console command reaches the module as text on serial input 1.
                    module.Send("s 1 dalvarix -all -on");
                    Assert.True(TestSupport.WaitUntil(() => TestSupport.CapturedContains("Enabling - ModuleHeardChannel")));
                    channel.PrintLine("now heard");
                });
                Assert.Contains("ModuleHeardChannel", console);
                Assert.Contains("now heard", console);
            }
            finally
            {
                // Switches every channel off again, because J_Debugger's state outlives this test.
                J_Debugger.ConsoleCommand(new[] { "dalvarix", "-all", "-off" });
            }
        }

        [Fact]
        public void NewerCommandReplacesQueuedOneAndAnswersAreReadWholeWordsAndInPieces()
        {
            // No host here: the delegates capture what AVSwitchCS sends and the volumes it
            // reports, and answers are fed in by hand.
            AVSwitchCS avSwitch = new AVSwitchCS();
            List<string> sent = new List<string>();
            List<string> volumes = new List<string>();
            avSwitch.TheSerialTXDelegate = text => sent.Add(text.ToString());
            avSwitch.VolumeDelegate = (output, value) => volumes.Add(output + "=" + value);
            avSwitch.CreateSerialConnection();

            avSwitch.SetVolume(1, 10);
            // The first command goes out at once. The 20 and the 30 wait behind it, and the 30
            // replaces the 20.
            avSwitch.SetVolume(1, 20);
            avSwitch.SetVolume(1, 30);
            // This answer is for output 10. It is reported as "10=5" but does not count as the
            // answer for output 1, so nothing more is sent.
            avSwitch.SetSerialRx("VOLUME 10 5\r\n");
            Assert.Equal(new[] { "SET VOLUME 1 10\r\n" }, sent);

            // The answer arrives in two pieces and is joined into "VOLUME 1 10". That releases
            // output 1, so the waiting "SET VOLUME 1 30" goes out, and "1=10" is reported.
            avSwitch.SetSerialRx("VOLU");
            avSwitch.SetSerialRx("ME 1 10\r\n");
            Assert.Equal(new[] { "SET VOLUME 1 10\r\n", "SET VOLUME 1 30\r\n" }, sent);
            Assert.Equal(new[] { "10=5", "1=10" }, volumes);
        }
    }
}
