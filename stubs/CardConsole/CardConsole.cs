// Stand-in for the Model 914 card's serial diagnostic console (the card is a device these machines
// lack). Run under socat as a pseudo-terminal (start-card.sh), it reads the console commands from
// stdin and answers on stdout, keeping 256 bytes of memory for each I2C address (zero at start):
//   v AA SS NNNN            read NNNN bytes of device AA from register SS
//   w AA MM VV SS           write byte VV to register SS of device AA
//   x AA NN SS b1,...,bn.   write NN bytes to device AA from register SS
// All numbers are hex. A good command is echoed, then answered with COMMAND SUCCESSFUL (for a read,
// the bytes on the next line) and the Model914> prompt; FOCAL_DIAGNOSTICS_START is ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CardConsole
{
    public static class CardConsole
    {
        private const string Unlock = "FOCAL_DIAGNOSTICS_START";
        private const string Prompt = "Model914>";

        // When a device/register is written, the card copies the value to these devices/registers.
        private static readonly Dictionary<(int, int), List<(int, int)>> Copies = BuildCopies();

        private static Dictionary<(int, int), List<(int, int)>> BuildCopies()
        {
            var copies = new Dictionary<(int, int), List<(int, int)>>();
            void Copy(int device, int register, int toDevice, int toRegister)
            {
                if (!copies.TryGetValue((device, register), out var targets))
                    copies[(device, register)] = targets = new List<(int, int)>();
                targets.Add((toDevice, toRegister));
            }

            Copy(0x40, 0x08, 0x42, 15);   // console PHY settings -> FPGA0 status (ApplyPhyConfig)
            Copy(0x40, 0x09, 0x42, 29);   // remote PHY settings
            Copy(0x40, 0x0D, 0x42, 30);   // remote advanced Ethernet settings (ApplyForceConfig)
            Copy(0x43, 0x82, 0x60, 1);    // far card configuration latch (FPGA ApplyConfigurationSettings)

            // DX cards in the LS slots: settings are written at the slot's near address and shown
            // in the near and far status pages.
            int[] consoleChannels = { 0x10, 0x18, 0x20, 0x82, 0x8A, 0x92 };
            for (int slot = 0x46; slot <= 0x49; slot++)
            {
                foreach (var status in new[] { slot, slot + 0x20 })
                {
                    Copy(slot, 0xC1, status, 0x09);   // console/remote
                    Copy(slot, 0xF8, status, 0xB8);   // LED output panel mode
                    for (int ch = 0; ch < 6; ch++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            Copy(slot, 0xC8 + 8 * ch + i, status, consoleChannels[ch] + i);     // console serial channel
                            Copy(slot, 0xCC + 8 * ch + i, status, consoleChannels[ch] + 4 + i); // remote serial channel
                        }
                    }
                }
            }

            // VDX and EX cards in the expansion slots: settings are written at slot + 1 and shown in the
            // status page of the near (slot) or far (slot + 0x20) card.
            foreach (var slot in new[] { 0x4A, 0x4C, 0x4E, 0x50 })
            {
                for (int i = 0; i < 3; i++)
                {
                    Copy(slot + 1, 0x02 + i, slot, 0x09 + i);          // card configuration
                    Copy(slot + 1, 0x08 + i, slot + 0x20, 0x09 + i);
                }
                for (int i = 0; i < 12; i++)
                {
                    Copy(slot + 1, 0x10 + i, slot, 0x84 + i);          // serial channels / copper ports
                    Copy(slot + 1, 0x20 + i, slot + 0x20, 0x84 + i);
                }
            }
            return copies;
        }

        private static readonly byte[][] Memory = Enumerable.Range(0, 256).Select(i => new byte[256]).ToArray();

        public static void Main()
        {
            var input = Console.OpenStandardInput();
            var output = Console.OpenStandardOutput();
            var line = new StringBuilder();
            int b;
            while ((b = input.ReadByte()) >= 0)
            {
                if (b == '\r')
                    continue;
                if (b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }
                var command = line.ToString().Replace(Unlock, "").Trim();
                line.Clear();
                if (command.Length == 0)
                    continue;
                var reply = Encoding.ASCII.GetBytes(command + "\r\n" + Answer(command) + Prompt);
                output.Write(reply, 0, reply.Length);
                output.Flush();
            }
        }

        private static string Answer(string command)
        {
            try
            {
                var parts = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var values = parts.Skip(1).Take(parts[0] == "x" ? 3 : 4).Select(p => Convert.ToInt32(p.TrimEnd('.'), 16)).ToArray();
                switch (parts[0])
                {
                    case "v" when parts.Length == 4:
                        var bytes = Enumerable.Range(0, values[2]).Select(i => Memory[values[0]][(values[1] + i) & 0xFF].ToString("X2"));
                        return "COMMAND SUCCESSFUL\r\n" + string.Join(" ", bytes) + "\r\n";
                    case "w" when parts.Length == 5:
                        Write(values[0], values[3], (byte)values[2]);
                        return "COMMAND SUCCESSFUL\r\n";
                    case "x" when parts.Length == 5 && parts[4].EndsWith("."):
                        var data = parts[4].TrimEnd('.').Split(',').Select(p => Convert.ToByte(p, 16)).ToArray();
                        if (data.Length != values[1])
                            break;
                        for (int i = 0; i < data.Length; i++)
                            Write(values[0], values[2] + i, data[i]);
                        return "COMMAND SUCCESSFUL\r\n";
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException || e is ArgumentException)
            {
            }
            return "ERROR\r\n";
        }

        private static void Write(int device, int register, byte value)
        {
            Memory[device][register & 0xFF] = value;
            if (Copies.TryGetValue((device, register & 0xFF), out var targets))
                foreach (var target in targets)
                    Memory[target.Item1][target.Item2] = value;
        }
    }
}
