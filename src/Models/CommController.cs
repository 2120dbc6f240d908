/*
 * Drives a device over a serial port with text commands: "v" reads, "w" writes one byte and "x"
 * writes a block. Each public command method spins until SafeToClose is true, opens the port on
 * first use, sets commandType and the expected reply size, writes the command, then polls for up
 * to TIMEOUTTIME ms for _dataAckFlag, making up to ERRORCOUNTLIMIT attempts.
 * serialPort_DataReceived, on the serial event thread, reads the reply, looks for "COMMAND
 * SUCCESSFUL" and the "Model914>" prompt, and for reads decodes the hex payload line into
 * responseBytes before setting _dataAckFlag. The public fields are the state shared between the
 * sending methods and that handler.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;

namespace Model914.Diagnostics.Models
{
    public class CommController : INotifyPropertyChanged
    {
        #region Class Members

        /// <summary>
        /// Tells serialPort_DataReceived how to interpret the next reply; each command method sets
        /// it before writing and returns it to Idle on every exit except SerialWrite, which does
        /// not touch it.
        /// </summary>
        public Utilities.SerialCommandType commandType;

        /// <summary>
        /// The handler sets this once a complete, acknowledged reply has arrived; the command
        /// methods clear it before each attempt and poll it until their timeout passes.
        /// </summary>
        public bool _dataAckFlag;

        const int TIMEOUTTIME = 1000;
        const int ERRORCOUNTLIMIT = 3;
        const int DELAYTIME = 10;

        /// <summary>
        /// Length of a reply with no payload. Writes use it as the whole expected length, and reads
        /// use it as the base to which the payload size is added.
        /// </summary>
        const int HEADER_FOOTER_LENGTH = 36;

        /// <summary>
        /// Decoded payload of the latest successful read; the handler zeroes it before each copy so
        /// bytes from an earlier, longer read do not remain.
        /// </summary>
        public byte[] responseBytes = new byte[512];
        public string responseString;
        public byte[] rxbuffer = new byte[4096];
        /// <summary>
        /// The handler sets this when a reply arrived but lacked the success text or the prompt;
        /// the command methods use it only to choose which message to log after a timeout.
        /// </summary>
        public bool incompleteData;
        public int expectedBytes;
        /// <summary>
        /// The transmit time of expectedBytes in milliseconds, which the handler doubles before
        /// reading.
        /// </summary>
        public double expectedTime;

        private SerialPort _serialPort;
        /// <summary>
        /// False while a command is in flight; every public command method spins until it is true
        /// before starting.
        /// </summary>
        private bool _safeToClose = true;

        #endregion
        #region Constructors

        public CommController(string portName)
        {
            _serialPort        = new SerialPort(portName);
            InitSerialPort();
        }
        
        #endregion

        #region Properties

        public SerialPort SerialPort
        {
            get { return _serialPort; }
            // The setter ignores its value, so the port created in the constructor is the only one
            // this controller uses.
            set { }
        }

        public bool SafeToClose
        {
            get { return _safeToClose; }
            set { _safeToClose = value; OnPropertyChanged("SafeToClose");}
        }

        #endregion
        #region Methods

        /// <summary>
        /// Both overloads spin on the clock, keeping the calling thread busy instead of sleeping;
        /// the double overload accepts expectedTime directly.
        /// </summary>
        public void Delay(int time)
        {
            DateTime dtEndTime = DateTime.Now.AddMilliseconds(time);
            do
            {
            } while (DateTime.Now < dtEndTime);
        }

        public void Delay(double time)
        {
            DateTime dtEndTime = DateTime.Now.AddMilliseconds(time);
            do
            {
            } while (DateTime.Now < dtEndTime);
        }

        public bool I2CRead(int memAddr, int startLoc, int numToRead, out byte[] data)
        {
            while (!SafeToClose) ;

            // The spin above waits for any command in flight to finish; a failure to open the port
            // returns false with data null.
            if (!SerialPort.IsOpen)
            {
                try { _serialPort.Open(); }
                catch (System.Exception) { data = null; return false; }
            }
            SafeToClose = false;

            commandType = Utilities.SerialCommandType.I2CRead;

            for (int i = 0; i < ERRORCOUNTLIMIT; ++i)
            {
                _dataAckFlag = false;

                try
                {
                    // Example: numToRead 4 gives 36 + 8 + 3 = 47 bytes, counting two hex digits
                    // per byte plus one separator between bytes.
                    expectedBytes = (HEADER_FOOTER_LENGTH + (numToRead * 2) + (numToRead - 1));
                    // The integer arithmetic truncates: 47 * 8 * 1000 / 115200 gives 3 ms rather
                    // than 3.26 before the value is stored as a double.
                    expectedTime = (expectedBytes * 8 * TIMEOUTTIME) / _serialPort.BaudRate;
                    incompleteData = false;
                    // Drops leftover bytes from an earlier attempt so the handler sees only the
                    // reply to this command.
                    _serialPort.DiscardInBuffer();
                    // Example: memAddr 0x50, startLoc 0x10 and numToRead 4 send "v 50 10 0004"
                    // followed by CR LF.
                    String toSend = "v " + memAddr.ToString("X2") + " " + startLoc.ToString("X2") + " " + numToRead.ToString("X4") + "\r\n";
                    _serialPort.Write(toSend);

                }
                catch (System.Exception)
                {
                    commandType = Utilities.SerialCommandType.Idle;
                    SafeToClose = true;
                    data = null; return false;
                }

  
                // Waits up to TIMEOUTTIME ms for the handler to set _dataAckFlag, keeping this
                // thread busy meanwhile.
                DateTime dtEndTime = DateTime.Now.AddMilliseconds(TIMEOUTTIME);
                do
                {
                } while (DateTime.Now < dtEndTime && _dataAckFlag == false);

                if (!_dataAckFlag)
                {
                    if (incompleteData)
                    {
                        Console.WriteLine("Incomplete Data: " + memAddr.ToString("X2"));
                    }
                    else
                    {
                        Console.WriteLine("Timeout: " + memAddr.ToString("X2"));
                    }
                    
                    // Pauses 100 ms before the next attempt; the write methods retry without such
                    // a pause.
                    Delay(100);

                    continue;//we timed out. Let's try again
                }
                else
                {                   
                    Console.WriteLine("Read: " + memAddr.ToString("X2"));
                    commandType = Utilities.SerialCommandType.Idle;
                    byte[] tempResponse = new byte[numToRead];
                    // Only the first numToRead bytes of the decoded payload are returned, in a new
                    // array that later reads do not overwrite.
                    Array.Copy(responseBytes, 0, tempResponse, 0, tempResponse.Length);
                    data = tempResponse;
                    SafeToClose = true;
                    return true;
                }
            }

            // Reached only after ERRORCOUNTLIMIT attempts have passed without an acknowledgement.
            commandType = Utilities.SerialCommandType.Idle;
            SafeToClose = true;
            data = null;
            return false; // we tried 3 times and didn't get a response
        }

        public bool I2CWrite(int memAddr, int isMem, int startLoc, byte value)
        {

            while (!SafeToClose) ;

            if (!SerialPort.IsOpen)
            {
                try { _serialPort.Open(); }
                catch (System.Exception) { return false; }
            }

            SafeToClose = false;
            commandType = Utilities.SerialCommandType.I2CWrite;

            for (int i = 0; i < ERRORCOUNTLIMIT; ++i)
            {
                _dataAckFlag = false;

                try
                {
                    // A write reply carries no data, so the header and footer are the whole
                    // expected length; 36 * 8 * 1000 / 115200 truncates to 2 ms.
                    expectedBytes = (HEADER_FOOTER_LENGTH);
                    expectedTime = (expectedBytes * 8 * TIMEOUTTIME) / _serialPort.BaudRate;
                    _serialPort.DiscardInBuffer();
                    // The fields go out in the order address, isMem, value, startLoc, each as at
                    // least two hex digits: memAddr 0x50, isMem 1, value 0xFF and startLoc 0x10
                    // send "w 50 01 FF 10".
                    String toSend = "w " + memAddr.ToString("X2") + " " + isMem.ToString("X2") + " " + value.ToString("X2") + " " + startLoc.ToString("X2") + "\r\n";
                    _serialPort.Write(toSend);
                    Console.WriteLine("Write: " + memAddr.ToString("X2"));
                }
                catch (System.Exception)
                {
                    commandType = Utilities.SerialCommandType.Idle;
                    SafeToClose = true;
                    return false;
                }

                DateTime dtEndTime = DateTime.Now.AddMilliseconds(TIMEOUTTIME);
                do
                {
                } while (DateTime.Now < dtEndTime && _dataAckFlag == false);

                if (!_dataAckFlag)
                {
                    continue;//we timed out. Let's try again
                }
                else
                {
                    commandType = Utilities.SerialCommandType.Idle;
                    SafeToClose = true;

                    return true; //command sent correctly
                }
            }

            commandType = Utilities.SerialCommandType.Idle;
            SafeToClose = true;
            return false; // we tried 3 times and didn't get a response
        }

        public bool I2CBlockWrite(int memAddr, int numOfBytes, int startLoc, byte[] bytesToWrite)
        {

            while (!SafeToClose) ;

            if (!SerialPort.IsOpen)
            {
                try { _serialPort.Open(); }
                catch (System.Exception) { return false; }
            }

            SafeToClose = false;
            // The I2CWrite command type makes the handler apply the same reply check as for single
            // writes.
            commandType = Utilities.SerialCommandType.I2CWrite;

            for (int i = 0; i < ERRORCOUNTLIMIT; ++i)
            {
                _dataAckFlag = false;

                try
                {
                    expectedBytes = (HEADER_FOOTER_LENGTH);
                    expectedTime = (expectedBytes * 8 * TIMEOUTTIME) / _serialPort.BaudRate;
                    incompleteData = false;
                    _serialPort.DiscardInBuffer();

                    // BitConverter gives "0A-1B"; the dashes become commas and a period ends the
                    // list, so {0x0A, 0x1B} becomes "0A,1B.".
                    String bytesString = BitConverter.ToString(bytesToWrite).Replace("-", ",")+".";

                    // numOfBytes is sent as given and is not compared with the length of
                    // bytesToWrite.
                    String toSend = "x " + memAddr.ToString("X2") + " " + numOfBytes.ToString("X2") + " " + startLoc.ToString("X2") + " " + bytesString + "\r\n";
                    _serialPort.Write(toSend);
                }
                catch (System.Exception)
                {
                    commandType = Utilities.SerialCommandType.Idle;
                    SafeToClose = true;
                    return false;
                }

                DateTime dtEndTime = DateTime.Now.AddMilliseconds(TIMEOUTTIME);
                do
                {
                } while (DateTime.Now < dtEndTime && _dataAckFlag == false);

                if (!_dataAckFlag)
                {
                    if (incompleteData)
                    {
                        Console.WriteLine("Block Write Failed");
                    }
                    else
                    {
                        Console.WriteLine("Block write timeout");
                    }
                    
                    continue;//we timed out. Let's try again
                }
                else
                {
                    commandType = Utilities.SerialCommandType.Idle;
                    SafeToClose = true;
                    
                    return true; //command sent correctly
                }
            }

            commandType = Utilities.SerialCommandType.Idle;
            SafeToClose = true;
            return false; // we tried 3 times and didn't get a response
        }

        /// <summary>
        /// Writes raw text with no command type, acknowledgement or retry; the finally block
        /// restores SafeToClose even when Write throws, and that exception reaches the caller.
        /// </summary>
        public bool SerialWrite(String toSend)
        {

            while (!SafeToClose) ;

            if (!SerialPort.IsOpen)
            {
                try { _serialPort.Open(); }
                catch (System.Exception) { return false; }
            }

            SafeToClose = false;
            try { _serialPort.Write(toSend); }
            finally { SafeToClose = true; }
            return true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the line to 115200 baud, 8 data bits, no parity, one stop bit and no handshake;
        /// this baud rate is also the divisor used for expectedTime. Subscribing to DataReceived
        /// routes every reply to serialPort_DataReceived.
        /// </summary>
        private void InitSerialPort()
        {
            if (_serialPort.IsOpen)
            {
                _serialPort.Close();
                Delay(25);
            }

            _serialPort.StopBits = StopBits.One;
            _serialPort.RtsEnable = false;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.ReadTimeout = 10000;
            _serialPort.Handshake = Handshake.None;
            _serialPort.BaudRate = 115200;
            _serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
        }
        /// <summary>
        /// Reports whether target occurs as a contiguous run in the first rawlength bytes,
        /// comparing each byte with the character code of the target. On a mismatch the match
        /// restarts and the current byte is tested again as the first target character. Example:
        /// for target "AB" in "XAB", X resets, A advances to 1, B reaches 2, and the result is
        /// true.
        /// </summary>
        bool CommandParser(byte[] raw, String target, int rawlength, int startloc)
        {
            int i;
            int tgtindex = 0;
            int tgtlength = target.Length;
            char[] tgt = target.ToCharArray();
            bool foundTarget = false;


            for (i = 0; i < rawlength; i++)
            {

                if (tgtindex >= tgtlength)
                {
                    startloc = i - tgtlength;
                    foundTarget = true;
                    break;
                }

                if (raw[i] == tgt[tgtindex])
                {
                    tgtindex++;
                }
                else
                {
                    tgtindex = 0;

                    if (raw[i] == tgt[tgtindex])
                    {
                        tgtindex++;
                    }
                }
                if (tgtindex >= tgtlength)
                {
                    startloc = i - tgtlength;
                    foundTarget = true;
                }
                else
                {
                    startloc = 0;
                    foundTarget = false;
                }
            }
            return foundTarget;
        }

        /// <summary>
        /// Splits the reply into lines and returns the line right after the one containing "COMMAND
        /// SUCCESSFUL", which holds the read payload, or an empty string when no line contains it.
        /// </summary>
        public String GetStringBlock(byte[] rawdata, int length)
        {
            String[] response;
            response = GetString(rawdata, length).Split('\n');

            for (int i = 0; i < response.Length; i++)//find the proper response
            {
                if (response[i].Contains("COMMAND SUCCESSFUL"))
                {
                    return response[i + 1];
                }
            }
            return "";
        }

        /// <summary>
        /// Each byte becomes the char with the same code, so the text is read one byte per
        /// character.
        /// </summary>
        static String GetString(byte[] bytes, int length)
        {
            char[] chars = new char[length];
            Array.Copy(bytes, 0, chars, 0, length);
            return new String(chars);
        }

        /// <summary>
        /// Parses pairs of hex digits, so "0A1B" gives {0x0A, 0x1B}; a lone digit such as "F" is
        /// handled separately and gives {0x0F}.
        /// </summary>
        public byte[] ToByteArray(String HexString)
        {
            int NumberChars = HexString.Length;
            if (NumberChars == 1)
            {
                return new[] { Convert.ToByte(HexString, 16) };
            }
            byte[] bytes = new byte[(int)Math.Floor((double)NumberChars / 2)];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
            }
            return bytes;
        }
        /// <summary>
        /// Keeps each character not listed in excludes, comparing one-character strings: "0A, 1B"
        /// followed by CR, with space, comma and CR excluded, gives "0A1B".
        /// </summary>
        public String ExceptChars(String str, String[] excludes)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                String index = str.Substring(i, 1);
                if (Array.IndexOf(excludes, index) < 0)
                {
                    result.Append(index);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Runs on the serial port's event thread. It first waits twice expectedTime so the rest of
        /// the reply can arrive, and does nothing for this event if fewer bytes than the threshold
        /// are buffered.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                switch (commandType)
                {
                    case Utilities.SerialCommandType.I2CRead:
                        int startloc = 0;
                        Delay(expectedTime * 2); //wait to get rest of data.

                        // A read reply is accepted at two bytes short of expectedBytes, while a
                        // write reply below must reach the full count.
                        if (_serialPort.BytesToRead >= expectedBytes - 2)
                        {

                            // Reads everything buffered into rxbuffer and then discards anything
                            // that arrived after the read.
                            int _bytesRead = _serialPort.Read(rxbuffer, 0, _serialPort.BytesToRead);
                            _serialPort.DiscardInBuffer();

                            // The success text and the Model914> prompt must both be present; when
                            // either is missing, incompleteData is set instead of the
                            // acknowledgement.
                            if (CommandParser(rxbuffer, "COMMAND SUCCESSFUL", _bytesRead, startloc))
                            {
                                if (CommandParser(rxbuffer, "Model914>", _bytesRead, startloc))
                                {
                                    String rxString;

                                    rxString = GetStringBlock(rxbuffer, _bytesRead);

                                    byte[] tempResponse;
                                    // Strips spaces, commas and CR from the payload line before
                                    // hex parsing, so "0A 1B" becomes the bytes {0x0A, 0x1B}.
                                    tempResponse = ToByteArray(ExceptChars(rxString, new[] { " ", ",", "\r" }));
                                    Array.Clear(responseBytes, 0, responseBytes.Length);
                                    Array.Copy(tempResponse, 0, responseBytes, 0, tempResponse.Length);
                                    // This is set only after responseBytes is filled, because the
                                    // polling I2CRead copies responseBytes as soon as it sees the
                                    // flag.
                                    _dataAckFlag = true;
                                }
                                else
                                {
                                    incompleteData = true;
                                }
                            }
                            else
                            {
                                incompleteData = true;   
                            }                            
                        }
                        break;

                    case Utilities.SerialCommandType.I2CWrite:
                        startloc = 0;
                        Delay(expectedTime * 2); //wait to get rest of data.
                        
                        if (_serialPort.BytesToRead >= expectedBytes)
                        {
                            int _bytesRead = _serialPort.Read(rxbuffer, 0, _serialPort.BytesToRead);
                            _serialPort.DiscardInBuffer();
                            if (CommandParser(rxbuffer, "COMMAND SUCCESSFUL", _bytesRead, startloc))
                            {
                                if (CommandParser(rxbuffer, "Model914>", _bytesRead, startloc))
                                {
                                    _dataAckFlag = true;
                                }
                                else
                                {
                                    incompleteData = true;
                                } 
                            }
                            else
                            {
                                incompleteData = true;
                            }                         
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the port or from parsing are logged instead of thrown on the
                // event thread, leaving _dataAckFlag unset so the waiting command times out.
                Console.WriteLine("An error occurred while trying to receive serial data." + Environment.NewLine + ex.ToString());
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Within this class only SafeToClose raises it, which lets bound views see when the port
        /// is busy.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
