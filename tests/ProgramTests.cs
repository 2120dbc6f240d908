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
        // Console input that presses Enter once the program has printed both cards after three passes.
        private sealed class EnterAfterThreePasses : TextReader
        {
            public override string ReadLine()
            {
                var deadline = DateTime.Now.AddSeconds(120);
                while (DateTime.Now < deadline && Printed().Split("Far card: ").Length <= 3)
                    Thread.Sleep(100);
                return "";
            }
        }

        private static StringWriter _output;

        private static string Printed()
        {
            lock (Console.Out) return _output.ToString();
        }

        [Fact]
        public void EveryPassOfTheStartReadsBothCardsAgain()
        {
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
                _output = new StringWriter();
                Console.SetOut(_output);
                Console.SetIn(new EnterAfterThreePasses());
                try
                {
                    Program.Main(new[] { standIn.PortName });
                }
                finally
                {
                    Console.SetOut(stdout);
                    Console.SetIn(stdin);
                }
            }

            var passes = Regex.Split(_output.ToString(), "^Far card: .*$", RegexOptions.Multiline);
            Assert.True(passes.Length > 3);
            for (int pass = 1; pass < 3; pass++)
            {
                Assert.Contains("Read: 42", passes[pass]);
                Assert.Contains("Read: 62", passes[pass]);
                Assert.Contains(", serial NEAR-SERIAL-0001, FPGA rev A1", passes[pass]);
            }
            Assert.Contains(", serial FAR-SERIAL-00002, FPGA rev", _output.ToString());
        }
    }
}
