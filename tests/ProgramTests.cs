/*
 * Runs Program.Main on CardStandIn's port with console input and output replaced, and checks that
 * each refresh pass reads both cards again. Registers are preloaded through a separate
 * CommController whose port is closed before Main starts. ThreePassesOutput counts lines beginning
 * "Far card: ". At the third one it releases EnterAfterPrinted, whose empty ReadLine lets Main
 * return, and it holds the printing thread until Stopped is set.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Model914.Diagnostics.Models;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class ProgramTests
    {
        // The program's console output. Once both cards are printed after the third pass it lets the
        // console input press Enter, and holds the refresh thread there until the program has stopped,
        // so that no pass runs on after the stop.
        private sealed class ThreePassesOutput : StringWriter
        {
            public readonly ManualResetEventSlim Printed = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Stopped = new ManualResetEventSlim();
            private int _passes;

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                // StartsWith is checked first, so only far-card lines advance the count.
                if (value.StartsWith("Far card: ") && ++_passes == 3)
                {
                    Printed.Set();
                    // The timeout bounds the wait if Stopped is never set.
                    Stopped.Wait(TimeSpan.FromSeconds(60));
                }
            }
        }

        private sealed class EnterAfterPrinted : TextReader
        {
            private readonly ThreePassesOutput _output;

            public EnterAfterPrinted(ThreePassesOutput output) { _output = output; }

            public override string ReadLine()
            {
                // Main's read blocks until the third pass has printed, or for at most 120 seconds.
                _output.Printed.Wait(TimeSpan.FromSeconds(120));
                return "";
            }
        }

        [Fact]
        public void EveryPassOfTheStartReadsBothCardsAgain()
        {
            var output = new ThreePassesOutput();
            using (var standIn = new CardStandIn())
            {
                var comms = new CommController(standIn.PortName);
                CardStandIn.Load(comms, 0x41, 0, Encoding.ASCII.GetBytes("NEAR-SERIAL-0001"));
                CardStandIn.Load(comms, 0x61, 0, Encoding.ASCII.GetBytes("FAR-SERIAL-00002"));
                CardStandIn.Load(comms, 0x42, 2, new byte[] { 0xA1 });   // FPGA revision A1
                CardStandIn.Load(comms, 0x42, 14, new byte[] { 0x01 });
                CardStandIn.Load(comms, 0x43, 0x40, new byte[] { 0x01 }); // micro firmware 01
                comms.SerialPort.Close();

                var stdout = Console.Out;
                var stdin = Console.In;
                Console.SetOut(output);
                Console.SetIn(new EnterAfterPrinted(output));
                try
                {
                    Program.Main(new[] { standIn.PortName });
                }
                finally
                {
                    Console.SetOut(stdout);
                    Console.SetIn(stdin);
                    // Set in finally so that the held refresh thread is freed even if Main throws.
                    output.Stopped.Set();
                }
            }

            var passes = Regex.Split(output.ToString(), "^Far card: .*$", RegexOptions.Multiline);
            // Splitting on the three far-card lines gives four pieces: the text before each of
            // them and the text after the last.
            Assert.Equal(4, passes.Length);
            // Pieces 1 and 2 follow the first pass, so both must show "Read: 42", "Read: 62" and
            // the near serial again.
            for (int pass = 1; pass < 3; pass++)
            {
                Assert.Contains("Read: 42", passes[pass]);
                Assert.Contains("Read: 62", passes[pass]);
                Assert.Contains(", serial NEAR-SERIAL-0001, FPGA rev A1", passes[pass]);
            }
            Assert.Contains(", serial FAR-SERIAL-00002, FPGA rev", output.ToString());
        }
    }
}
