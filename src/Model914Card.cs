/*
 * Runs the diagnostics for a near card and a far card that share one serial CommController, and
 * holds all the state the WPF screens bind to. A background thread blocks on a manual-reset event.
 * Once started, each pass refreshes the card models, may append a CSV log row, raises a completion
 * or failure event, and sleeps for the rest of the interval. User actions such as manual I2C or
 * PHY access, overlay text, feature codes and overlay enable bits pause the loop, run their bus
 * writes, then resume through RestartDataRefresh, which does nothing after StopDataRefresh.
 * Overlay text is built as fixed-width char arrays that mark blank cells with char 255, and these
 * are encoded to bytes before each block write.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using Microsoft.Win32;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using MvvmFoundation.Wpf;
using Timer = System.Timers.Timer;


namespace Model914.Diagnostics
{
    /// <summary>
    /// Each property setter raises PropertyChanged on whatever thread calls it, which includes the
    /// refresh thread for values that RefreshAllData, UpdateTextOverlays and the event raisers
    /// change.
    /// </summary>
    public class Model914Card : INotifyPropertyChanged
    {
        private const int DefaultRefreshInterval = 1000;
        private const string DefaultPortName = "COM1";
        private const int DefaultTimeout = 1000;
        /// <summary>
        /// Longest time, in milliseconds, that a manual read or write spins while RefreshInProgress
        /// is true before it gives up and reports a message.
        /// </summary>
        private const int TIMEOUTTIME_MANUAL_RW = 1000;
        /// <summary>
        /// Runs AutoDataRefresh for the life of the object. It is never joined; it is only blocked
        /// and unblocked through _dataRefreshStartWaitHandle.
        /// </summary>
        private Thread _dataRefreshThread;
        /// <summary>
        /// Set by StopDataRefresh and cleared by StartDataRefresh. RestartDataRefresh checks it, so
        /// the pause and resume inside a user action cannot revive a loop that was stopped.
        /// </summary>
        public bool stopPending = false;
        /// <summary>
        /// When true, RefreshAllData does a full refresh of both cards even if their screens are
        /// not open. StartDataRefresh sets it from its argument, so any RestartDataRefresh clears
        /// it again.
        /// </summary>
        public bool forceRefresh = false;
        /// <summary>
        /// Computed at the end of UpdateTextOverlays from the channels' HasRealTime flags. When
        /// true it forces a full near-card refresh and is passed on to both cards' RefreshData.
        /// </summary>
        public bool getRealTime = false;
        /// <summary>
        /// Set by ApplyTextOverlay. UpdateTextOverlays then skips four calls in a row before it
        /// clears this flag and works again, with blockcounter counting the skips.
        /// </summary>
        public bool blockRealTime = false;
        /// <summary>
        /// Set by PauseDataRefresh and cleared by StartDataRefresh. RefreshAllData returns failure
        /// while it is set, and the manual methods read it to learn whether they must resume the
        /// loop afterwards.
        /// </summary>
        public bool dataPaused = false;
        public int blockcounter = 0;
        private bool _isAutoDataRefreshEnabled;
        /// <summary>
        /// Starts unsignaled, so the refresh thread blocks at once. Being a manual-reset event, it
        /// stays signaled after Set and lets every loop pass through until Reset is called.
        /// </summary>
        private EventWaitHandle _dataRefreshStartWaitHandle = new ManualResetEvent(false);
        /// <summary>
        /// One controller serves both diagnostics models and all direct bus calls in this class, so
        /// every user action must keep the refresh loop off the bus while it runs.
        /// </summary>
        private CommController _myCommController;
        private Model914CardDiagnostics _nearCardDiagnostics;
        private Model914CardDiagnostics _farCardDiagnostics;
        /// <summary>
        /// Backs RefreshInProgress. RefreshAllData sets it true, and the DataRefresh event raisers
        /// set it false.
        /// </summary>
        private bool _refreshInProgress = false;
        /// <summary>
        /// While true, RefreshAllData makes no bus calls and only reports the last known
        /// CommsResponding state.
        /// </summary>
        private bool _i2CActionInProgress = false;
        /// <summary>
        /// Tells LogData to create the file and write the header block before the first row. It is
        /// set by a successful SelectLogFile.
        /// </summary>
        private bool _newFile = false;
        private bool _validFile = false;
        private bool _isDataLoggingEnabled;
        /// <summary>
        /// The read and write fields hold hexadecimal text that the manual methods parse with base
        /// 16. For example, "FF" becomes a count of 255 bytes.
        /// </summary>
        private string _readAddress = "57";
        private string _startReadAddress = "0";
        private string _bytes2Read = "FF";
        private string _userI2CResponse = "";
        private bool _i2CReadSuccess = true;
        private string _writeAddress = "59";
        private string _startWriteAddress = "0";
        private string _i2CValue = "";
        private string _userI2CWriteResponse = "";
        private bool _isIntMem = true;
        /// <summary>
        /// Buffer shown for manual reads. It is replaced by the controller's buffer on success and
        /// by a fresh zeroed 256-byte array when parsing or the read throws.
        /// </summary>
        private byte[] _i2CReadResponse = new byte[256];
        private string _phyWriteAddr = "0";
        private string _phyWriteValue = "";
        private string _userPhyWriteResponse = "";
        private bool _phyWriteNear = true;
        private string _filePath = "";
        private bool _isVidCh1 = true;
        private bool _isVidCh2 = false;
        private bool _isVidCh3 = false;
        /// <summary>
        /// These defaults are real text, so MapText sends them as they are if the user never edits
        /// the boxes.
        /// </summary>
        private string _toptextToMap = "Enter overlay text here...";
        private string _bottextToMap = "Enter overlay text here...";
        private bool _isTopLine = true;
        private bool _isTopJustLeft = true;
        private bool _isTopJustCenter = false;
        private bool _isTopJustRight = false;
        private bool _isBotJustLeft = true;
        private bool _isBotJustCenter = false;
        private bool _isBotJustRight = false;
        private bool _isLineFlowDown = true;
        private bool _isLineFlowUp = false;
        private int _maxChars=120;
        /// <summary>
        /// Guard flag. UpdateTextOverlays returns at once while it is set, and MapText and
        /// ApplyTextOverlay hold it for their writes.
        /// </summary>
        private bool _textOverlayWriteInProgress;
        private bool _isAdvVidCh1 = true;
        private bool _isAdvVidCh2 = false;
        private bool _isAdvVidCh3 = false;
        private int _startLine = 1;
        private string _advtextToMap = "Enter exact overlay text here. To see special characters hover mouse on ? icon below.";
        /// <summary>
        /// Format of the channel picked for simple overlays. MapText uses 80 columns when its
        /// description contains "720" and 120 otherwise.
        /// </summary>
        private VideoFormats _activeFormat;
        /// <summary>
        /// One set of six slot inputs per video channel. ApplyTextOverlay picks a set by number,
        /// and UpdateTextOverlays refreshes each set from the near card's EEPROM.
        /// </summary>
        private TextOverlayInputs _ch1TOInputs = new TextOverlayInputs(1);
        private TextOverlayInputs _ch2TOInputs = new TextOverlayInputs(2);
        private TextOverlayInputs _ch3TOInputs = new TextOverlayInputs(3);
        /// <summary>
        /// Same as the simple format, but for the channel picked on the advanced overlay screen.
        /// MapAdvancedText uses it for line width.
        /// </summary>
        private VideoFormats _advactiveFormat;
        private string _v1TextOverlayStatusMsg = "";
        private string _v2TextOverlayStatusMsg = "";
        private string _v3TextOverlayStatusMsg = "";
        /// <summary>
        /// WriteFeatureSet reads these to choose between the console layout and the remote layout,
        /// and to get the two hex codes it writes.
        /// </summary>
        private bool _configToolIsConsole = true;
        private bool _configToolIsRemote = false;
        private string _configToolUnlockCode = "";
        private string _configToolFeatureCode = "";

        /// <summary>
        /// DataRefreshComplete and DataRefreshFail are raised on the refresh thread.
        /// DataRefreshStop is raised on the thread that calls StopDataRefresh.
        /// </summary>
        public event EventHandler DataRefreshComplete;
        public event EventHandler DataRefreshFail;
        public event EventHandler DataRefreshStop;


        /// <summary>
        /// Uses port "COM1" and a 1000 ms refresh interval.
        /// </summary>
        public Model914Card() : this("COM1", 1000)
        {
           
        }

        public Model914Card(string portName) : this(portName, 1000)
        {
        }

        /// <summary>
        /// The order of these steps matters. The controller must exist before InitDiagCards,
        /// because both models are given it. The thread is started last, and it blocks at once on
        /// the unsignaled event until StartDataRefresh is called.
        /// </summary>
        public Model914Card(string portName, int refreshInterval)
        {
            DataRefreshInterval = refreshInterval;
            //Create the commController
            _myCommController = new CommController(portName);
            //Create the card diagnostics models
            InitDiagCards();
            //Start a thread to refresh the data at a regular interval
            _dataRefreshThread = new Thread(() => AutoDataRefresh())
            {
                Name = "Data Refresh Thread",
                IsBackground = true
            };
            // IsBackground is set, so this endless thread does not keep the process alive when the
            // application exits.
            _dataRefreshThread.Start();
                       
         }
    
        /// <summary>
        /// Target period of one loop pass in milliseconds. The loop sleeps only for whatever part
        /// of it the refresh did not use.
        /// </summary>
        public int DataRefreshInterval { get; set; }

        public bool IsAutoDataRefreshEnabled
        {
            get { return _isAutoDataRefreshEnabled; }
            // Raises the change event only when the value really changes. Only this class and
            // subclasses may set it, through Start and StopDataRefresh.
            protected set
            {
                if (_isAutoDataRefreshEnabled != value)
                {
                    _isAutoDataRefreshEnabled = value;
                    OnPropertyChanged("IsAutoDataRefreshEnabled");
                }
            }
        }
        
        /// <summary>
        /// The diagnostics models get the controller at construction in InitDiagCards.
        /// </summary>
        public CommController MyCommController
        {
            get { return _myCommController;}
            set { _myCommController = value;
                OnPropertyChanged("MyCommController");
            }
        }

        /// <summary>
        /// The setter ignores assignments, so the instance created by InitDiagCards stays in place.
        /// </summary>
        public Model914CardDiagnostics NearCardDiagnostics
        {
            get { return _nearCardDiagnostics; }
            set { }
        }

        public Model914CardDiagnostics FarCardDiagnostics
        {
            get { return _farCardDiagnostics; }
            set { }
        }

        /// <summary>
        /// The manual I2C and PHY methods spin on this flag, for at most TIMEOUTTIME_MANUAL_RW,
        /// before they touch the bus.
        /// </summary>
        public bool RefreshInProgress
        {
            get { return _refreshInProgress; }
            set
            {
                _refreshInProgress = value;
                OnPropertyChanged("RefreshInProgress");
            }
        }

        /// <summary>
        /// RefreshAllData reads this at the start of every pass. The manual methods clear it before
        /// resuming the loop so that the next pass does real work.
        /// </summary>
        public bool I2CActionInProgress
        {
            get { return _i2CActionInProgress; }
            set
            {
                _i2CActionInProgress = value;
                OnPropertyChanged("I2CActionInProgress");
            }
        }

        public string ReadAddress
        {
            get { return _readAddress; }
            set
            {
                _readAddress = value;
                OnPropertyChanged("ReadAddress");
            }
        }

        public string StartReadAddress
        {
            get { return _startReadAddress; }
            set
            {
                _startReadAddress = value;
                OnPropertyChanged("StartReadAddress");
            }
        }

        public string Bytes2Read
        {
            get { return _bytes2Read; }
            set
            {
                _bytes2Read = value;
                OnPropertyChanged("Bytes2Read");
            }
        }

        public string UserI2CResponse
        {
            get { return _userI2CResponse; }
            set
            {
                _userI2CResponse = value;
                OnPropertyChanged("UserI2CResponse");
            }
        }

        /// <summary>
        /// Set from the controller's return value in UserI2CRead, and forced to false when parsing
        /// or the read throws.
        /// </summary>
        public bool I2CReadSuccess
        {
            get { return _i2CReadSuccess; }
            set
            {
                _i2CReadSuccess = value;
                OnPropertyChanged("I2CReadSuccess");
            }
        }

        public string WriteAddress
        {
            get { return _writeAddress; }
            set
            {
                _writeAddress = value;
                OnPropertyChanged("WriteAddress");
            }
        }

        public string StartWriteAddress
        {
            get { return _startWriteAddress; }
            set
            {
                _startWriteAddress = value;
                OnPropertyChanged("StartWriteAddress");
            }
        }

        public string I2CValue
        {
            get { return _i2CValue; }
            set
            {
                _i2CValue = value;
                OnPropertyChanged("I2CValue");
            }
        }

        public string UserI2CWriteResponse
        {
            get { return _userI2CWriteResponse; }
            set
            {
                _userI2CWriteResponse = value;
                OnPropertyChanged("UserI2CWriteResponse");
            }
        }

        /// <summary>
        /// Converted to 1 or 0 and passed as the second argument of I2CWrite in UserI2CWrite.
        /// </summary>
        public bool IsIntMem
        {
            get { return _isIntMem; }
            set
            {
                _isIntMem = value;
                OnPropertyChanged("IsIntMem");
            }
        }

        public byte[] I2CReadResponse
        {
            get { return _i2CReadResponse; }
            set
            {
                _i2CReadResponse = value;
                OnPropertyChanged("I2CReadResponse");
            }
        }

        public string PhyWriteAddr
        {
            get { return _phyWriteAddr; }
            set
            {
                _phyWriteAddr = value;
                OnPropertyChanged("PhyWriteAddr");
            }
        }

        public string PhyWriteValue
        {
            get { return _phyWriteValue; }
            set
            {
                _phyWriteValue = value;
                OnPropertyChanged("PhyWriteValue");
            }
        }

        public string UserPhyWriteResponse
        {
            get { return _userPhyWriteResponse; }
            set
            {
                _userPhyWriteResponse = value;
                OnPropertyChanged("UserPhyWriteResponse");
            }
        }

        /// <summary>
        /// Chooses whether UserPhyWrite goes through the near card's FPGA model or the far card's.
        /// </summary>
        public bool PhyWriteNear
        {
            get { return _phyWriteNear; }
            set
            {
                _phyWriteNear = value;
                OnPropertyChanged("PhyWriteNear");
            }
        }

        public string FilePath {
            get { return _filePath; }
            set
            {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// LogData clears this after it writes the header, so only the first logged row recreates
        /// the file.
        /// </summary>
        public bool NewFile {
            get { return _newFile; }
            set
            {
                _newFile = value;
                OnPropertyChanged("NewFile");
            }
        }

        public bool ValidFile {
            get { return _validFile; }
            set {
                _validFile = value;
                OnPropertyChanged("ValidFile");
            }
        }

        /// <summary>
        /// Checked after each successful refresh pass. LogData turns it off and shows a message box
        /// when writing the file fails.
        /// </summary>
        public bool IsDataLoggingEnabled
        {
            get { return _isDataLoggingEnabled; }
            set
            {
                _isDataLoggingEnabled = value;
                OnPropertyChanged("IsDataLoggingEnabled");
            }
        }

        /// <summary>
        /// Selecting a channel also copies that channel's received format into ActiveFormat, so
        /// MapText picks the line width for the channel now selected. This needs
        /// NearCardDiagnostics, which the constructor creates.
        /// </summary>
        public bool IsVidCh1
        {
            get { return _isVidCh1; }
            set
            {
                _isVidCh1 = value;
                OnPropertyChanged("IsVidCh1");
                ActiveFormat = NearCardDiagnostics.FPGA.Ch1Status.RxFormat;
            }
        }
        
        public bool IsVidCh2
        {
            get { return _isVidCh2; }
            set
            {
                _isVidCh2 = value;
                OnPropertyChanged("IsVidCh2");
                ActiveFormat = NearCardDiagnostics.FPGA.Ch2Status.RxFormat;
                
            }
        }

        public bool IsVidCh3
        {
            get { return _isVidCh3; }
            set
            {
                _isVidCh3 = value;
                OnPropertyChanged("IsVidCh3");
                ActiveFormat = NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
                
            }

        }

        public string TopTextToMap
        {
            get { return _toptextToMap; }
            set
            {
                _toptextToMap = value;
                OnPropertyChanged("TopTextToMap");
            }
        }

        public string BotTextToMap
        {
            get { return _bottextToMap; }
            set
            {
                _bottextToMap = value;
                OnPropertyChanged("BotTextToMap");
            }
        }

        public bool IsTopLine
        {
            get { return _isTopLine; }
            set
            {
                _isTopLine = value;
                OnPropertyChanged("IsTopLine");
            }
        }

        public bool IsTopJustLeft
        {
            get { return _isTopJustLeft; }
            set
            {
                _isTopJustLeft = value;
                OnPropertyChanged("IsTopJustLeft");
            }
        }

        public bool IsTopJustCenter
        {
            get { return _isTopJustCenter; }
            set
            {
                _isTopJustCenter = value;
                OnPropertyChanged("IsTopJustCenter");
            }
        }

        public bool IsTopJustRight
        {
            get { return _isTopJustRight; }
            set
            {
                _isTopJustRight = value;
                OnPropertyChanged("IsTopJustRight");
            }
        }

        public bool IsBotJustLeft
        {
            get { return _isBotJustLeft; }
            set
            {
                _isBotJustLeft = value;
                OnPropertyChanged("IsBotJustLeft");
            }
        }

        public bool IsBotJustCenter
        {
            get { return _isBotJustCenter; }
            set
            {
                _isBotJustCenter = value;
                OnPropertyChanged("IsBotJustCenter");
            }
        }

        public bool IsBotJustRight
        {
            get { return _isBotJustRight; }
            set
            {
                _isBotJustRight = value;
                OnPropertyChanged("IsBotJustRight");
            }
        }

        public bool IsLineFlowDown
        {
            get { return _isLineFlowDown; }
            set
            {
                _isLineFlowDown = value;
                OnPropertyChanged("IsLineFlowDown");
            }
        }

        public bool IsLineFlowUp
        {
            get { return _isLineFlowUp; }
            set
            {
                _isLineFlowUp = value;
                OnPropertyChanged("IsLineFlowUp");
            }
        }

        /// <summary>
        /// Shown through binding only; the text mapping methods get their widths from the active
        /// formats.
        /// </summary>
        public int MaxChars
        {
            get { return _maxChars; }
            set
            {
                _maxChars = value;
                OnPropertyChanged("MaxChars");
            }
        }

        public bool TextOverlayWriteInProgress
        {
            get { return _textOverlayWriteInProgress; }
            set
            {
                _textOverlayWriteInProgress = value;
                OnPropertyChanged("TextOverlayWriteInProgress");
            }
        }

        /// <summary>
        /// SetActiveFormat reassigns this after refresh passes, so bound drop-downs follow format
        /// changes on the card.
        /// </summary>
        public VideoFormats ActiveFormat
        {
            get { return _activeFormat; }
            set
            {
                _activeFormat = value;
                OnPropertyChanged("ActiveFormat");
            }
        }

        /// <summary>
        /// Like IsVidCh1, but it updates AdvActiveFormat for MapAdvancedText.
        /// </summary>
        public bool IsAdvVidCh1
        {
            get { return _isAdvVidCh1; }
            set
            {
                _isAdvVidCh1 = value;
                OnPropertyChanged("IsAdvVidCh1");
                AdvActiveFormat = NearCardDiagnostics.FPGA.Ch1Status.RxFormat;
            }
        }

        public bool IsAdvVidCh2
        {
            get { return _isAdvVidCh2; }
            set
            {
                _isAdvVidCh2 = value;
                OnPropertyChanged("IsAdvVidCh2");
                AdvActiveFormat = NearCardDiagnostics.FPGA.Ch2Status.RxFormat;
            }
        }

        public bool IsAdvVidCh3
        {
            get { return _isAdvVidCh3; }
            set
            {
                _isAdvVidCh3 = value;
                OnPropertyChanged("IsAdvVidCh3");
                AdvActiveFormat = NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
            }

        }

        /// <summary>
        /// Line number that MapAdvancedText turns into a device address and a half-block offset.
        /// </summary>
        public int StartLine
        {
            get { return _startLine; }
            set
            {
                _startLine = value;
                OnPropertyChanged("StartLine");
            }
        }

        public string AdvTextToMap
        {
            get { return _advtextToMap; }
            set
            {
                _advtextToMap = value;
                OnPropertyChanged("AdvTextToMap");
            }
        }

        public VideoFormats AdvActiveFormat
        {
            get { return _advactiveFormat; }
            set
            {
                _advactiveFormat = value;
                OnPropertyChanged("AdvActiveFormat");
            }
        }

        public TextOverlayInputs Ch1TOInputs
        {
            get { return _ch1TOInputs; }
            set
            {
                _ch1TOInputs = value;
                OnPropertyChanged("Ch1TOInputs");
            }
        }

        public TextOverlayInputs Ch2TOInputs
        {
            get { return _ch2TOInputs; }
            set
            {
                _ch2TOInputs = value;
                OnPropertyChanged("Ch2TOInputs");
            }
        }

        public TextOverlayInputs Ch3TOInputs
        {
            get { return _ch3TOInputs; }
            set
            {
                _ch3TOInputs = value;
                OnPropertyChanged("Ch3TOInputs");
            }
        }

        public string V1TextOverlayStatusMsg
        {
            get { return _v1TextOverlayStatusMsg; }
            set {
                _v1TextOverlayStatusMsg = value;
                OnPropertyChanged("V1TextOverlayStatusMsg");
            }
        }

        public string V2TextOverlayStatusMsg
        {
            get { return _v2TextOverlayStatusMsg; }
            set {
                _v2TextOverlayStatusMsg = value;
                OnPropertyChanged("V2TextOverlayStatusMsg");
            }
        }

        public string V3TextOverlayStatusMsg
        {
            get { return _v3TextOverlayStatusMsg; }
            set {
                _v3TextOverlayStatusMsg = value;
                OnPropertyChanged("V3TextOverlayStatusMsg");
            }
        }

        public bool ConfigToolIsConsole
        {
            get { return _configToolIsConsole; }
            set {
                _configToolIsConsole = value;
                OnPropertyChanged("ConfigToolIsConsole");
            }
        }

        public bool ConfigToolIsRemote
        {
            get { return _configToolIsRemote; }
            set
            {
                _configToolIsRemote = value;
                OnPropertyChanged("ConfigToolIsRemote");
            }
        }

        public string ConfigToolUnlockCode
        {
            get { return _configToolUnlockCode; }
            set
            {
                _configToolUnlockCode = value;
                OnPropertyChanged("ConfigToolUnlockCode");
            }
        }

        public string ConfigToolFeatureCode
        {
            get { return _configToolFeatureCode; }
            set
            {
                _configToolFeatureCode = value;
                OnPropertyChanged("ConfigToolFeatureCode");
            }
        }

        /// <summary>
        /// The flags are written before Set, so the thread that wakes sees the new flags when
        /// RefreshAllData reads them. Passing true makes the next passes refresh both full cards.
        /// </summary>
        public void StartDataRefresh(bool forceAllData)
        {
            IsAutoDataRefreshEnabled = true;
            dataPaused = false;
            forceRefresh = forceAllData;
            stopPending = false;
            _dataRefreshStartWaitHandle.Set();
        }

        /// <summary>
        /// Reset comes first, so the loop blocks after the pass in progress. DataRefreshStopped
        /// clears both CommsResponding flags and RefreshInProgress, but only when a handler is
        /// subscribed.
        /// </summary>
        public void StopDataRefresh()
        {
            _dataRefreshStartWaitHandle.Reset();
            IsAutoDataRefreshEnabled = false;
            stopPending = true;
            DataRefreshStopped();
            I2CActionInProgress = false;
            // Spins without sleeping until the controller reports SafeToClose. Any exception from
            // closing the port is ignored.
            do { } while (!MyCommController.SafeToClose);
            try{
                this.MyCommController.SerialPort.Close();
            }catch(Exception){}
        }

        /// <summary>
        /// Resumes without forcing full data. After StopDataRefresh it only writes "Stopped" to the
        /// console, so pause and resume pairs in user actions leave a stopped loop stopped.
        /// </summary>
        public void RestartDataRefresh(){
            if (!stopPending)
            {
                StartDataRefresh(false);
            }
            else{
                Console.WriteLine("Stopped");
            }
        }

        /// <summary>
        /// The pass in progress runs to its end. The next WaitOne then blocks, and a pass that has
        /// already passed the wait sees dataPaused in RefreshAllData and reports failure.
        /// </summary>
        public void PauseDataRefresh(){
            _dataRefreshStartWaitHandle.Reset();
            dataPaused = true;
        }

        /// <summary>
        /// Reads a block from the device at ReadAddress, starting at StartReadAddress. It waits for
        /// a running refresh pass, holds I2CActionInProgress, pauses the loop if it was running,
        /// and resumes it afterwards.
        /// </summary>
        public void UserI2CRead(){
            DateTime t1 = DateTime.Now.AddMilliseconds(TIMEOUTTIME_MANUAL_RW);
            // Busy-wait with a deadline. If a pass ends after 300 ms the read goes ahead; if
            // RefreshInProgress is still true at 1000 ms, the method reports and returns without
            // touching the bus.
            do { } while ((DateTime.Now < t1) && RefreshInProgress);
            if (RefreshInProgress)
            {
                UserI2CResponse = "RefreshInProgress has taken more than [" + TIMEOUTTIME_MANUAL_RW + "] ms";
                return;
            }
            I2CActionInProgress = true;
            UserI2CResponse = "";
            bool restart_refresh = false;
            // Pauses only a loop that is enabled and not already paused, so restart_refresh makes
            // the method resume only a loop it paused itself.
            if (IsAutoDataRefreshEnabled & !dataPaused){
                PauseDataRefresh();
                restart_refresh = true;
            }
            try 
            {
                // Hex parsing: "57" gives 0x57, which is 87. Text that is not hex, or a value over
                // 0x7FFF, throws and goes to the catch block.
                int device = Convert.ToInt16(ReadAddress, 16);
                int start = Convert.ToInt16(StartReadAddress, 16);
                int numbytes = Convert.ToInt16(Bytes2Read, 16);
                byte[] response = new byte[256];
                
                // The controller fills response through the out parameter. I2CReadResponse is
                // replaced only when the controller reports success, so a failed read leaves the
                // earlier bytes on screen.
                I2CReadSuccess = MyCommController.I2CRead(device, start, numbytes, out response);
                if (I2CReadSuccess)
                {
                    I2CReadResponse = response;
                }

                if (restart_refresh)
                {
                    // The controller waits 50 ms before the loop may wake and poll again.
                    MyCommController.Delay(50);
                    RestartDataRefresh();   
                }
            }
            catch (Exception )
            {
                // A parse or bus exception shows an all-zero buffer, resumes the loop if this call
                // paused it, and clears the busy flag.
                I2CReadResponse = new byte[256];
                if (restart_refresh)
                {
                    RestartDataRefresh();
                }
                I2CReadSuccess = false;
                I2CActionInProgress = false;
                return;
            }
            I2CActionInProgress = false;
        }

        /// <summary>
        /// Writes one byte to the device at WriteAddress, at register StartWriteAddress. It uses
        /// the same wait, pause and resume pattern as UserI2CRead, and reports "Command Successful"
        /// or "Write Failed".
        /// </summary>
        public void UserI2CWrite()
        {
            DateTime t1 = DateTime.Now.AddMilliseconds(TIMEOUTTIME_MANUAL_RW);
            do { } while ((DateTime.Now < t1) && RefreshInProgress);
            if (RefreshInProgress)
            {
                UserI2CWriteResponse = "RefreshInProgress has taken more than [" + TIMEOUTTIME_MANUAL_RW + "] ms";
                return;
            }
            I2CActionInProgress = true;
            UserI2CWriteResponse = "";
            bool restart_refresh = false;
            if (IsAutoDataRefreshEnabled & !dataPaused)
            {
                PauseDataRefresh();
                restart_refresh = true;
            }
            try 
            {
                // Convert.ToInt16 on a bool gives 1 for true and 0 for false.
                int intmem = Convert.ToInt16(IsIntMem);
                int device = Convert.ToInt16(WriteAddress, 16);
                int start = Convert.ToInt16(StartWriteAddress, 16);
                // The value must fit in one byte: "1A" gives 26, while "100" throws
                // OverflowException and ends as "Write Failed".
                byte val = Convert.ToByte(I2CValue, 16);
                
                if (MyCommController.I2CWrite(device, intmem, start, val))
                {
                    UserI2CWriteResponse = "Command Successful";
                    if (restart_refresh)
                    {
                        // The busy flag is cleared before the resume. Otherwise the first pass
                        // after the resume would return early from RefreshAllData without
                        // refreshing.
                        I2CActionInProgress = false;
                        MyCommController.Delay(50);
                        RestartDataRefresh();   
                    }
                    I2CActionInProgress = false;
                    return;
                }

                if (restart_refresh)
                {
                    I2CActionInProgress = false;
                    RestartDataRefresh();
                }
                UserI2CWriteResponse = "Write Failed";

            }
            catch (Exception)
            {
                UserI2CWriteResponse = "Write Failed";
                if (restart_refresh)
                {
                    RestartDataRefresh();
                }
                I2CActionInProgress = false;
                return;          
            }
            I2CActionInProgress = false;
        }

        /// <summary>
        /// Writes PhyWriteValue to PHY register PhyWriteAddr through one card's FPGA model. Both
        /// values are hex text. The wait, pause and resume pattern matches the manual I2C methods.
        /// </summary>
        public void UserPhyWrite()
        {
            DateTime t1 = DateTime.Now.AddMilliseconds(TIMEOUTTIME_MANUAL_RW);
            do { } while ((DateTime.Now < t1) && RefreshInProgress);
            if (RefreshInProgress)
            {
                UserPhyWriteResponse = "RefreshInProgress has taken more than [" + TIMEOUTTIME_MANUAL_RW + "] ms";
                return;
            }
            I2CActionInProgress = true;
            UserPhyWriteResponse = "";
            bool restart_refresh = false;
            if (IsAutoDataRefreshEnabled & !dataPaused)
            {
                PauseDataRefresh();
                restart_refresh = true;
            }
            try
            {
                if (PhyWriteNear)
                {
                    // The near path passes false as the first argument and the far path passes
                    // true, each on its own card model. Text that is not hex throws and becomes
                    // "Write Failed".
                    if (NearCardDiagnostics.FPGA.PHYWRITE(false, Convert.ToUInt16(PhyWriteValue, 16), Convert.ToInt16(PhyWriteAddr, 16)))
                    {
                        UserPhyWriteResponse = "Command Successful";
                        if (restart_refresh)
                        {
                            I2CActionInProgress = false;
                            MyCommController.Delay(50);
                            RestartDataRefresh();
                        }
                        I2CActionInProgress = false;
                        return;
                    }

                    if (restart_refresh)
                    {
                        I2CActionInProgress = false;
                        RestartDataRefresh();
                    }
                    UserPhyWriteResponse = "Write Failed";

                }
                else
                {
                    if (FarCardDiagnostics.FPGA.PHYWRITE(true, Convert.ToUInt16(PhyWriteValue, 16), Convert.ToInt16(PhyWriteAddr, 16)))
                    {
                        UserPhyWriteResponse = "Command Successful";
                        if (restart_refresh)
                        {
                            I2CActionInProgress = false;
                            MyCommController.Delay(50);
                            RestartDataRefresh();
                        }
                        I2CActionInProgress = false;
                        return;
                    }

                    if (restart_refresh)
                    {
                        I2CActionInProgress = false;
                        RestartDataRefresh();
                    }
                    UserPhyWriteResponse = "Write Failed";
                }

            }
            catch (Exception)
            {
                UserPhyWriteResponse = "Write Failed";
                if (restart_refresh)
                {
                    RestartDataRefresh();
                }
                I2CActionInProgress = false;
                return;
            }
            I2CActionInProgress = false;
        }

        /// <summary>
        /// Asks for a CSV path that carries a timestamp in its default name, then records the path
        /// and marks the file as new and valid. Cancel or any failure clears the path and shows a
        /// message.
        /// </summary>
        public void SelectLogFile()
        {
            string file = "";
            Stream myStream;
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.FileName = "Model914_DataLog_" + GetTimeStamp() + ".csv";
            saveFileDialog1.Filter = "(*.csv)|*.csv";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            try
            {
                // ShowDialog returns a nullable bool, and only an explicit false counts as cancel
                // here.
                if (saveFileDialog1.ShowDialog() != false)
                {
                    // OpenFile creates the chosen file or empties it. The stream is closed at
                    // once, because LogData reopens the file itself. The path must also contain a
                    // directory separator.
                    if ((myStream = saveFileDialog1.OpenFile()) != null && Isfilepathexist(saveFileDialog1.FileName))
                    {
                        file = saveFileDialog1.FileName; //Get the path of specified file
                        myStream.Close();
                        FilePath = file;
                        NewFile = true;
                        ValidFile = true;
                    }

                    else
                    {
                        file = "";
                        FilePath = file;
                        NewFile = false;
                        ValidFile = false;
                        MessageBox.Show("Log File Not Selected\rPlease Select a Valid Log File");
                    }
                }
                else
                {
                    file = "";
                    FilePath = file;
                    NewFile = false;
                    ValidFile = false;
                    MessageBox.Show("Log File Not Selected\rPlease Select a Valid Log File");
                }
            }
            catch (Exception)
            {
                FilePath = "";
                NewFile = false;
                ValidFile = false;
                MessageBox.Show("Log File Not Selected\rPlease Select a Valid Log File");
            }
        }

        /// <summary>
        /// Lays out the top and bottom overlay lines for the selected channel and block-writes them
        /// to that channel's device. It pauses and resumes without checking whether the loop was
        /// running, so a call resumes refresh unless stopPending is set.
        /// </summary>
        public bool MapText()
        {
            PauseDataRefresh();
            I2CActionInProgress = true;
            // Line width follows the format text: a description that contains "720" gives 80
            // cells, and any other gives 120.
            int lineWidth = ActiveFormat.Description().Contains("720") ? 80 : 120;
            int vAddress;
            // The first selected flag wins, in the order channel 1 then channel 2. Anything else
            // falls through to the third device.
            if (IsVidCh1)
                vAddress = (int)I2CAddress.EEPROM0;
            else if (IsVidCh2)
                vAddress = (int)I2CAddress.EEPROM1;
            else
                vAddress = (int)I2CAddress.EEPROM2;

            TextJustification textJust;

            // If neither left nor right is selected, the line is centered.
            if (IsTopJustLeft)
                textJust = TextJustification.Left;
            else if (IsTopJustRight)
                textJust = TextJustification.Right;
            else
                textJust = TextJustification.Center;

            TextJustification textJust2;

            if (IsBotJustLeft)
                textJust2 = TextJustification.Left;
            else if (IsBotJustRight)
                textJust2 = TextJustification.Right;
            else
                textJust2 = TextJustification.Center;

            TextOverlayWriteInProgress = true;
            
            char[] textval = SingleLineTextMap(TopTextToMap, lineWidth, textJust);
            // Encodes each cell for the device. The blank marker 255 becomes 0, and every other
            // char gets bit 7 set, so 'A' (65) becomes 193 and an inner space (32) becomes 160.
            for (int i = 0; i < textval.Length; i++)
            {
                if (textval[i] == Convert.ToChar(255))
                    textval[i] = Convert.ToChar(0);
                else
                    textval[i] = (char)(textval[i] | 128);
            }
            byte[] array = CharArrayToByteArray(textval);
            // The top line goes at offset 0 and is the full line width long, 80 or 120 bytes.
            MyCommController.I2CBlockWrite(vAddress, textval.Length, 0, array);
            textval = SingleLineTextMap(BotTextToMap, lineWidth, textJust2);
            for (int i = 0; i < textval.Length; i++)
            {
                if (textval[i] == Convert.ToChar(255))
                    textval[i] = Convert.ToChar(0);
                else
                    textval[i] = (char)(textval[i] | 128);
            }
            array = CharArrayToByteArray(textval);
            // The bottom line goes at offset 128 on the same device, so the two lines fill
            // separate halves of the device's address range.
            MyCommController.I2CBlockWrite(vAddress, textval.Length, 128, array);
            
            TextOverlayWriteInProgress = false;
            I2CActionInProgress = false;
            RestartDataRefresh();
            return true;
        }

        /// <summary>
        /// Writes one line of escaped text to a start line on the advanced channel. The line number
        /// picks both the device address and the half of that device's address range.
        /// </summary>
        public bool MapAdvancedText()
        {
            PauseDataRefresh();
            I2CActionInProgress = true;
            int lineWidth = AdvActiveFormat.Description().Contains("720") ? 80 : 120;
            int channel;

            // Base address of each channel's group of line addresses: 8, 24 or 40.
            if (IsAdvVidCh1)
                channel = 8;
            else if (IsAdvVidCh2)
                channel = 24;
            else
                channel = 40;

            int row = (int)Math.Floor((double)(StartLine / 2)) - 1;

            int vAddress;

            if (StartLine == 1 || StartLine == 33)
                if (IsAdvVidCh1)
                    vAddress = 58;
                else if (IsAdvVidCh2)
                    vAddress = 59;
                else
                    vAddress = 60;
            else
                vAddress = row + channel;

            bool isUpper;

            if (StartLine == 1)
                isUpper = false;
            else
                isUpper = StartLine % 2 == 0 ? false : true;
            
            Console.WriteLine(vAddress + " " + isUpper);
            int startPos = isUpper ? 0x80 : 0x00;
            // Backslash escapes are expanded here, and the rest of the line is filled with blank
            // markers, so the write always covers the whole line width.
            char[] textval = SingleLineAdvancedTextMap(AdvTextToMap, lineWidth);
            for (int i = 0; i < textval.Length; i++)
            {
                if (textval[i] == Convert.ToChar(255))
                    textval[i] = Convert.ToChar(0);
                else
                    textval[i] = (char)(textval[i] | 128);
            }
            byte[] array = CharArrayToByteArray(textval);
            MyCommController.I2CBlockWrite(vAddress, textval.Length, startPos, array);
            Console.WriteLine(textval);
            I2CActionInProgress = false;
            RestartDataRefresh();
            return true;
        }

        /// <summary>
        /// Writes all six overlay slots of channel ch. Any value other than 1 or 2 is treated as
        /// channel 3. The channel's current format is stored first, so the next UpdateTextOverlays
        /// does not treat it as a format change and clear what was just written.
        /// </summary>
        public bool ApplyTextOverlay(int ch)
        {
            PauseDataRefresh();
            TextOverlayWriteInProgress = true;
            TextOverlayInputs chInputs;

            if (ch == 1)
            {
                chInputs = Ch1TOInputs;
                chInputs.PreviousFormat = NearCardDiagnostics.FPGA.Ch1Status.RxFormat;
            }
            else if (ch == 2)
            {
                chInputs = Ch2TOInputs;
                chInputs.PreviousFormat = NearCardDiagnostics.FPGA.Ch2Status.RxFormat;
            }
            else
            {
                chInputs = Ch3TOInputs;
                chInputs.PreviousFormat = NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
            }

            // If any slot is not custom text, the near card is marked open, so every later pass
            // does a full near refresh and has live values for those slots.
            if (!(chInputs.UpLeft.IsCustom & chInputs.UpCenter.IsCustom & chInputs.UpRight.IsCustom &
                chInputs.BotLeft.IsCustom & chInputs.BotCenter.IsCustom & chInputs.BotRight.IsCustom))
                NearCardDiagnostics.IsOpen = true;

            // The non-short-circuit & makes all six slots get written even when one write fails.
            // The result is true only if every write reported success.
            bool res = WriteSingleTOInput(chInputs.UpLeft) & WriteSingleTOInput(chInputs.UpCenter) &
                             WriteSingleTOInput(chInputs.UpRight) & WriteSingleTOInput(chInputs.BotLeft) &
                             WriteSingleTOInput(chInputs.BotCenter) & WriteSingleTOInput(chInputs.BotRight);
            RestartDataRefresh();
            // Set after the resume, so the next four UpdateTextOverlays calls leave the new
            // overlay alone before real-time updates start again.
            blockRealTime = true;
            TextOverlayWriteInProgress = false;
            return res;
        }

        /// <summary>
        /// Writes the unlock and feature codes as 8-byte hex values, one byte per I2C write, with
        /// the byte order reversed. Each code must decode to at least eight bytes, or val[7]
        /// throws.
        /// </summary>
        public void WriteFeatureSet(){

            int start = 0;

            if (ConfigToolIsConsole){
                start = 0x30;
                byte[] val = ByteExtensions.HexStringToByteArray(ConfigToolUnlockCode);
                //swap endianess
                for (int a = 7; a >= 0; a--) {
                    MyCommController.I2CWrite(0x43, 1, (start+7)-a, val[a]);
                }
                // In the console layout the feature code goes to another device, 0x41, at 0x80 to
                // 0x87.
                start = 0x80;
                val = ByteExtensions.HexStringToByteArray(ConfigToolFeatureCode);

                //swap endianess
                for (int a = 7; a >= 0; a--) {
                    MyCommController.I2CWrite(0x41, 1, (start + 7) - a, val[a]);
                }
            }
            else{
                // In the remote layout both codes go to device 0x43: the feature code at 0xB8 to
                // 0xBF, then the unlock code at 0xB0 to 0xB7.
                start = 0xB8;
                byte[] val = ByteExtensions.HexStringToByteArray(ConfigToolFeatureCode);

                //swap endianess
                for (int a = 7; a >= 0; a--) {
                    MyCommController.I2CWrite(0x43, 1, (start + 7) - a, val[a]);
                }

                start = 0xB0;
                val = ByteExtensions.HexStringToByteArray(ConfigToolUnlockCode);
                
                //swap endianess
                for (int a = 7; a >= 0; a--) {
                    MyCommController.I2CWrite(0x43, 1, (start + 7) - a, val[a]);
                }
            }
        }

        /// <summary>
        /// Read-modify-write of register ch*2+1 on device 0x40 (3, 5 or 7 for channels 1 to 3). It
        /// sets bit 4 and keeps the other bits.
        /// </summary>
        public void EnableTextOverlay(int ch)
        {
            PauseDataRefresh();
            int overlayAddress = ch * 2 + 1;
            byte[] overlayval = new byte[1];
            MyCommController.I2CRead(0x40, overlayAddress, 1, out overlayval);
            byte En = (byte)(overlayval[0] | 0x10);
            MyCommController.I2CWrite(0x40, 1, overlayAddress, En);
            // Marking the near card open makes every later pass do a full near refresh.
            NearCardDiagnostics.IsOpen = true;
            RestartDataRefresh();
        }

        /// <summary>
        /// Mirror of EnableTextOverlay: masking with 0xEF clears bit 4 of the same register and
        /// keeps the other bits.
        /// </summary>
        public void DisableTextOverlay(int ch)
        {
            PauseDataRefresh();
            int overlayAddress = ch * 2 + 1;
            byte[] overlayval = new byte[1];
            MyCommController.I2CRead(0x40, overlayAddress, 1, out overlayval);
            byte Dis = (byte)(overlayval[0] & 0xef);
            MyCommController.I2CWrite(0x40, 1, overlayAddress, Dis);
            NearCardDiagnostics.IsOpen = true;
            RestartDataRefresh();
        }
        #region privates
        /// <summary>
        /// The boolean marks the card as near (false) or far (true). Both models use the one shared
        /// controller.
        /// </summary>
        private void InitDiagCards()
        {
            _nearCardDiagnostics = new Model914CardDiagnostics(false, MyCommController);
            _farCardDiagnostics = new Model914CardDiagnostics(true, MyCommController);
        }

        /// <summary>
        /// Endless loop on the background thread. Each pass waits for the event, refreshes, logs or
        /// reports, then sleeps for the rest of DataRefreshInterval.
        /// </summary>
        private void AutoDataRefresh()
        {
           
            var timer = new Stopwatch();

            
            while (true)
            {
                //Script will stop here until a signal is given to resume
                _dataRefreshStartWaitHandle.WaitOne();
                timer.Reset();
                timer.Start();
                
                // A row is logged only after a pass that succeeded, so the log never records a
                // pass that failed.
                if (RefreshAllData())
                {
                    if (IsDataLoggingEnabled)
                        LogData();
                    DataRefreshCompleted();
                }
                else
                {
                    // On failure, every video-generator selection on both cards is cleared before
                    // the failure event is raised.
                    NearCardDiagnostics.Ch1VideoGen.ClearSelectedItems();
                    NearCardDiagnostics.Ch2VideoGen.ClearSelectedItems();
                    NearCardDiagnostics.Ch3VideoGen.ClearSelectedItems();
                    FarCardDiagnostics.Ch1VideoGen.ClearSelectedItems();
                    FarCardDiagnostics.Ch2VideoGen.ClearSelectedItems();
                    FarCardDiagnostics.Ch3VideoGen.ClearSelectedItems();
                    DataRefreshFailed();                        
                }
                timer.Stop();
                // Example: with a 1000 ms interval, a 350 ms pass sleeps 650 ms. A 1200 ms pass
                // gives a negative value and starts the next pass at once.
                long remainingTime = DataRefreshInterval - timer.ElapsedMilliseconds;
                if (remainingTime > 0)
                {
                    Thread.Sleep((int)remainingTime);
                }

            }
        }

        /// <summary>
        /// Returns true if either card's refresh succeeded. Full refreshes run only for cards that
        /// need them; otherwise only the populated expansion slots are refreshed. It ends with the
        /// overlay upkeep in DoAlwaysFunctions.
        /// </summary>
        private bool RefreshAllData(){

            bool refreshSucess1 = true;
            bool refreshSucess2 = true;


            // While a user action holds the bus, no refresh happens. The pass is reported from the
            // last known CommsResponding flags, and RefreshInProgress is left unchanged.
            if (I2CActionInProgress)
                if (NearCardDiagnostics.CommsResponding || FarCardDiagnostics.CommsResponding)
                    return true;
                else
                    return false;

            RefreshInProgress = true;
            try
            {
                // Checked after RefreshInProgress is set. A paused or disabled loop reports
                // failure, and the failure event raiser clears the flag again.
                if (!IsAutoDataRefreshEnabled || dataPaused)
                    return false;

                //subsystem refresh
                if (NearCardDiagnostics.IsOpen || forceRefresh || IsDataLoggingEnabled || getRealTime)
                {
                    refreshSucess1 = NearCardDiagnostics.RefreshData(IsDataLoggingEnabled, getRealTime);
                    if (refreshSucess1)
                        NearCardDiagnostics.CommsResponding = true;
                    else{
                        NearCardDiagnostics.CommsResponding = false;
                        UnlockSerialPort();
                    }
                }
                else
                {
                    // Each populated slot overwrites refreshSucess1, so the value left reflects
                    // the last non-empty slot that was refreshed.
                    if (!(NearCardDiagnostics.LSExp1 is EmptyExpansion) && NearCardDiagnostics.LSExp1 != null)
                        refreshSucess1 = NearCardDiagnostics.LSExp1.RefreshData(false);
                    if (!(NearCardDiagnostics.LSExp2 is EmptyExpansion) && NearCardDiagnostics.LSExp2 != null)
                        refreshSucess1 = NearCardDiagnostics.LSExp2.RefreshData(false);
                    if (!(NearCardDiagnostics.LSExp3 is EmptyExpansion) && NearCardDiagnostics.LSExp3 != null)
                        refreshSucess1 = NearCardDiagnostics.LSExp3.RefreshData(false);
                    if (!(NearCardDiagnostics.LSExp4 is EmptyExpansion) && NearCardDiagnostics.LSExp4 != null)
                        refreshSucess1 = NearCardDiagnostics.LSExp4.RefreshData(false);
                    if (!(NearCardDiagnostics.ExpSlot1 is EmptyExpansion) && NearCardDiagnostics.ExpSlot1 != null)
                        refreshSucess1 = NearCardDiagnostics.ExpSlot1.RefreshData(false);
                    if (!(NearCardDiagnostics.ExpSlot2 is EmptyExpansion) && NearCardDiagnostics.ExpSlot2 != null)
                        refreshSucess1 = NearCardDiagnostics.ExpSlot2.RefreshData(false);
                    if (!(NearCardDiagnostics.ExpSlot3 is EmptyExpansion) && NearCardDiagnostics.ExpSlot3 != null)
                        refreshSucess1 = NearCardDiagnostics.ExpSlot3.RefreshData(false);
                    if (!(NearCardDiagnostics.ExpSlot4 is EmptyExpansion) && NearCardDiagnostics.ExpSlot4 != null)
                        refreshSucess1 = NearCardDiagnostics.ExpSlot4.RefreshData(false);
                }
                // The far card is marked responding only if its refresh succeeded and the near
                // FPGA reports LinkLed. getRealTime alone does not cause a full far refresh.
                if (FarCardDiagnostics.IsOpen || forceRefresh || IsDataLoggingEnabled)
                {
                    refreshSucess2 = FarCardDiagnostics.RefreshData(IsDataLoggingEnabled, getRealTime);
                    if (refreshSucess2 & NearCardDiagnostics.FPGA.LinkLed)
                        FarCardDiagnostics.CommsResponding = true;
                    else
                        FarCardDiagnostics.CommsResponding = false;
                }
                else
                {
                    if (!(FarCardDiagnostics.LSExp1 is EmptyExpansion) && FarCardDiagnostics.LSExp1 != null)
                        refreshSucess2 = FarCardDiagnostics.LSExp1.RefreshData(false);
                    if (!(FarCardDiagnostics.LSExp2 is EmptyExpansion) && FarCardDiagnostics.LSExp2 != null)
                        refreshSucess2 = FarCardDiagnostics.LSExp2.RefreshData(false);
                    if (!(FarCardDiagnostics.LSExp3 is EmptyExpansion) && FarCardDiagnostics.LSExp3 != null)
                        refreshSucess2 = FarCardDiagnostics.LSExp3.RefreshData(false);
                    if (!(FarCardDiagnostics.LSExp4 is EmptyExpansion) && FarCardDiagnostics.LSExp4 != null)
                        refreshSucess2 = FarCardDiagnostics.LSExp4.RefreshData(false);
                    if (!(FarCardDiagnostics.ExpSlot1 is EmptyExpansion) && FarCardDiagnostics.ExpSlot1 != null)
                        refreshSucess2 = FarCardDiagnostics.ExpSlot1.RefreshData(false);
                    if (!(FarCardDiagnostics.ExpSlot2 is EmptyExpansion) && FarCardDiagnostics.ExpSlot2 != null)
                        refreshSucess2 = FarCardDiagnostics.ExpSlot2.RefreshData(false);
                    if (!(FarCardDiagnostics.ExpSlot3 is EmptyExpansion) && FarCardDiagnostics.ExpSlot3 != null)
                        refreshSucess2 = FarCardDiagnostics.ExpSlot3.RefreshData(false);
                    if (!(FarCardDiagnostics.ExpSlot4 is EmptyExpansion) && FarCardDiagnostics.ExpSlot4 != null)
                        refreshSucess2 = FarCardDiagnostics.ExpSlot4.RefreshData(false);
                }

                // Overlay upkeep depends only on the near result, because overlay data is read
                // from and written to the near card.
                DoAlwaysFunctions(refreshSucess1);

                return refreshSucess1 | refreshSucess2;
            }
            catch (Exception ex)
            {
                // Any exception in the pass, including hex parse errors in DoAlwaysFunctions, is
                // written to the console and counted as a failed pass.
                Console.WriteLine(ex);
                return false;
            }
        }

       

        /// <summary>
        /// Returns true when the name contains at least one directory separator. "C:\logs\a.csv"
        /// splits into three parts and gives true, while "a.csv" gives false. The file is not
        /// checked on disk.
        /// </summary>
        private bool Isfilepathexist(string filename)
        {
            string[] s = filename.Split(Path.DirectorySeparatorChar);

            if(s.Length > 1){ return true; }

            return false;
        }

        /// <summary>
        /// Fields are joined with underscores and have no zero padding, so they keep a variable
        /// width. The result is used in the default file name and in the first column of each log
        /// row.
        /// </summary>
        private string GetTimeStamp()
        {
            string month = DateTime.Now.Month.ToString();
            string day = DateTime.Now.Day.ToString();
            string year = DateTime.Now.Year.ToString();
            string hr = DateTime.Now.Hour.ToString();
            string min = DateTime.Now.Minute.ToString();
            string sec = DateTime.Now.Second.ToString();

            return month + "_" + day + "_" + year + "_" + hr + "_" + min + "_" + sec;
        }

        /// <summary>
        /// Same fields as GetTimeStamp, in month/day/year hour:minute:second form, written once in
        /// the log header.
        /// </summary>
        private string GetNeatTimeStamp(){
            string month = DateTime.Now.Month.ToString();
            string day = DateTime.Now.Day.ToString();
            string year = DateTime.Now.Year.ToString();
            string hr = DateTime.Now.Hour.ToString();
            string min = DateTime.Now.Minute.ToString();
            string sec = DateTime.Now.Second.ToString();

            return month + "/" + day + "/" + year + " " + hr + ":" + min + ":" + sec;
        }

        /// <summary>
        /// Sends a fixed command string over the serial port after a failed near refresh.
        /// </summary>
        private void UnlockSerialPort()
        {
            MyCommController.SerialWrite("FOCAL_DIAGNOSTICS_START");
            Console.WriteLine("Unlock");
        }

        /// <summary>
        /// Builds one CSV row of near values then far values. On the first call after SelectLogFile
        /// it recreates the file with a header block; after that it appends. Any failure turns
        /// logging off and shows a message box.
        /// </summary>
        private void LogData()
        {
            try
            {
                string nearLog = GetTimeStamp() + "," + NearCardDiagnostics.EEPROM.SerialNumber + "," +
                              NearCardDiagnostics.FPGA.Voltage1.Measured + "," +
                              NearCardDiagnostics.FPGA.Voltage12.Measured + "," +
                              NearCardDiagnostics.FPGA.Voltage25.Measured + "," +
                              NearCardDiagnostics.FPGA.Voltage33.Measured + "," +
                              NearCardDiagnostics.SFP.Temperature.Measured +"," +
                              NearCardDiagnostics.SFP.RxPwr.Measured + "," +
                              NearCardDiagnostics.SFP.TxPwr.Measured + "," +
                              NearCardDiagnostics.SFP.TxBias.Measured + "," +
                              NearCardDiagnostics.SFP.Voltage.Measured + ","+
                              NearCardDiagnostics.FPGA.LinkLossCount;

                

                string farLog = "," + FarCardDiagnostics.EEPROM.SerialNumber + "," +
                             FarCardDiagnostics.FPGA.Voltage1.Measured + "," +
                             FarCardDiagnostics.FPGA.Voltage12.Measured + "," +
                             FarCardDiagnostics.FPGA.Voltage25.Measured + "," +
                             FarCardDiagnostics.FPGA.Voltage33.Measured + "," +
                             FarCardDiagnostics.SFP.Temperature.Measured + "," +
                             FarCardDiagnostics.SFP.RxPwr.Measured + "," +
                             FarCardDiagnostics.SFP.TxPwr.Measured + "," +
                             FarCardDiagnostics.SFP.TxBias.Measured + "," +
                             FarCardDiagnostics.SFP.Voltage.Measured + "," +
                             FarCardDiagnostics.FPGA.LinkLossCount;

                // The revision is parsed as hex, so "A1" is 161, which is at least 0xA0, and adds
                // on-chip temperature, plug status and Ethernet link columns. The second header
                // row always lists these columns.
                if (Convert.ToInt16(NearCardDiagnostics.FPGA.FPGARevision, 16) >= 0xA0)
                {
                    nearLog += "," + NearCardDiagnostics.FPGA.OnChipTemp + "," +
                               NearCardDiagnostics.FPGA.Vid1Led + "," +
                               NearCardDiagnostics.EthernetPhy1.LinkUp;
                }
                if (Convert.ToInt16(FarCardDiagnostics.FPGA.FPGARevision, 16) >= 0xA0)
                {
                    farLog += "," + FarCardDiagnostics.FPGA.OnChipTemp + "," +
                              FarCardDiagnostics.FPGA.Vid1Led + "," + 
                              FarCardDiagnostics.EthernetPhy1.LinkUp;
                }

                var logStr = nearLog + farLog;

                // The flag is cleared before writing, so a failure in the write still makes the
                // next call append instead of rewriting the header.
                if (NewFile)
                {
                    NewFile = false;
                    // FileMode.Create overwrites the empty file that SelectLogFile created.
                    using (var writer = new StreamWriter(File.Open(FilePath, FileMode.Create)))
                    {
                        writer.WriteLine("Starting Data Capture...");
                        writer.WriteLine("Date:," + GetNeatTimeStamp());
                        writer.WriteLine(",Serial Number,Assembly Number,Date Code, PCB Number");
                        writer.WriteLine("Near Card Info:," + NearCardDiagnostics.EEPROM.SerialNumber + "," +
                                         NearCardDiagnostics.EEPROM.AssemblyNumber + "," +
                                         NearCardDiagnostics.EEPROM.DateCode + "," +
                                         NearCardDiagnostics.EEPROM.PcbNumber);
                        writer.WriteLine("Far Card Info:," + FarCardDiagnostics.EEPROM.SerialNumber + "," +
                                         FarCardDiagnostics.EEPROM.AssemblyNumber + "," +
                                         FarCardDiagnostics.EEPROM.DateCode + "," +
                                         FarCardDiagnostics.EEPROM.PcbNumber);
                        writer.WriteLine();

                        string header = "Date,Near,,,,,,,,,,,,,,Far";

                        writer.WriteLine(header);

                        header = ",Serial Num,1.0 V Rail,1.2V Rail,2.5V Rail,3.3V Rail,SFP Temp (C), SFP Rx Pwr (dBm), SFP Tx Pwr (dBm), SFP Tx Bias (mA) , SFP Voltage (V), Link Loss Counter, On Chip Temp (C), V1 Plug Status, Ethernet Link," + 
                        "Serial Num,1.0 V Rail,1.2V Rail,2.5V Rail,3.3V Rail,SFP Temp (C), SFP Rx Pwr (dBm), SFP Tx Pwr (dBm), SFP Tx Bias (mA) , SFP Voltage (V), Link Loss Counter, On Chip Temp (C), V1 Plug Status, Ethernet Link";
                        writer.WriteLine(header);

                        
                        writer.WriteLine(logStr);
                    }
                }
                else
                {
                    try
                    {
                        // The append has its own catch so that it can stop logging and return. The
                        // outer catch covers errors from building the row, such as a revision
                        // string that is not hex.
                        using (var writer = new StreamWriter(File.Open(FilePath, FileMode.Append)))
                        {
                            writer.WriteLine(logStr);
                        }
                    }
                    catch (Exception)
                    {
                        IsDataLoggingEnabled = false;
                        MessageBox.Show("Log File Not Written\rPlease Select a Valid Log File");
                        return;                        
                    }

                    
                    
                }
            }
            catch (Exception)
            {
                IsDataLoggingEnabled = false;
                MessageBox.Show("Log File Not Written\rPlease Select a Valid Log File");
            }
            
        }

        /// <summary>
        /// Copies the ASCII encoding into an array of the string's length. Encoding.ASCII turns any
        /// char above 127 into '?'.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length];
            Array.Copy(Encoding.ASCII.GetBytes(str.ToCharArray()), bytes, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Word-wraps text into a maxLines by lineWidth grid of spaces, with left, right or center
        /// justification. TopDown moves to the next row and stops when rows run out. Any other
        /// direction scrolls up by dropping row 0 and adding a blank row at the bottom.
        /// </summary>
        private char[][] TextMap(string toMap, int lineWidth, int maxLines, TextJustification textJust, TextDirection textDir, int startLine)
        {
            char[][] myChar = Enumerable.Range(0, maxLines).Select(i => Enumerable.Range(0, lineWidth).Select(j => ' ').ToArray()).ToArray();
            // curPos counts the free columns left on the current row. Left justification also
            // tracks startPos, the next column to write. Each placed word uses its length plus one
            // gap column.
            string[] words = toMap.SplitOnWhitespace();
            int curLine = startLine;
            int curPos = lineWidth;

            if (textJust == TextJustification.Left)
            {
                int startPos = 0;
                foreach (var word in words)
                {
                    // A word longer than a row starts on a fresh row, unless the row is still
                    // empty. It is then cut into pieces that fill each row's remaining columns.
                    if (word.Length > lineWidth) //word is too large for one line
                    {
                        if (curPos != lineWidth)//more characters to write on current line
                        {
                            if (textDir == TextDirection.TopDown)
                            {
                                curLine++;
                                if (curLine >= maxLines)
                                {
                                    return myChar;
                                }
                            }
                            else
                            {
                                myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                                .Select(i => Enumerable.Range(0, lineWidth)
                                    .Select(j => ' ').ToArray()).ToArray()).ToArray();
                            }

                            startPos = 0;
                            curPos = lineWidth;
                        }
                        int remaining = word.Length;
                        char[] temp = word.ToCharArray();
                        while (remaining > curPos)
                        {
                            Array.Copy(temp, temp.Length - remaining, myChar[curLine], startPos, curPos);
                            remaining -= curPos;
                            if (textDir == TextDirection.TopDown)
                            {
                                curLine++;
                                if (curLine >= maxLines)
                                {
                                    return myChar;
                                }
                            }
                            else
                            {
                                myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                                .Select(i => Enumerable.Range(0, lineWidth)
                                    .Select(j => ' ').ToArray()).ToArray()).ToArray();
                            }

                            startPos = 0;
                            curPos = lineWidth;
                        }
                        Array.Copy(temp, temp.Length - remaining, myChar[curLine], startPos, remaining);
                        // After the last piece, one gap column is kept. For width 10, a final
                        // 4-character piece leaves curPos 5 and startPos 5.
                        curPos = lineWidth - (remaining + 1);
                        startPos = lineWidth - curPos;
                    }
                    else if (word.Length > curPos) //word fits, but must go on next line
                    {
                        if (textDir == TextDirection.TopDown)
                        {
                            curLine++;
                            if (curLine >= maxLines)
                            {
                                return myChar;
                            }
                        }
                        else
                        {
                            myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                            .Select(i => Enumerable.Range(0, lineWidth)
                                .Select(j => ' ').ToArray()).ToArray()).ToArray();
                        }

                        startPos = 0;
                        char[] temp = word.ToCharArray();
                        Array.Copy(temp, 0, myChar[curLine], startPos, temp.Length);
                        // Worked example at width 10: "ab" goes at column 0 and leaves curPos 7.
                        // "cde" goes at 3 and leaves curPos 3. "fghi" is too long for that row, so
                        // it wraps to column 0 of the next row.
                        curPos = lineWidth - (temp.Length + 1);
                        startPos = lineWidth - curPos;
                    }
                    else //word fits entirely on this line
                    {
                        char[] temp = word.ToCharArray();
                        Array.Copy(temp, 0, myChar[curLine], startPos, temp.Length);
                        curPos = curPos - (temp.Length + 1);
                        startPos = lineWidth - curPos;
                    }
                }
            }
            else if (textJust == TextJustification.Right)
            {
                // Right justification always writes new text at the right edge. When a row already
                // has words, they are shifted left to make room.
                foreach (var word in words)
                {
                    if (word.Length > lineWidth) //word is too large for one line
                    {
                        if (curPos != lineWidth)//more characters to write on current line
                        {
                            if (textDir == TextDirection.TopDown)
                            {
                                curLine++;
                                if (curLine >= maxLines)
                                {
                                    return myChar;
                                }
                            }
                            else
                            {
                                myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                                .Select(i => Enumerable.Range(0, lineWidth)
                                    .Select(j => ' ').ToArray()).ToArray()).ToArray();
                            }

                            curPos = lineWidth;
                        }
                        int remaining = word.Length;
                        char[] temp = word.ToCharArray();
                        while (remaining > curPos)
                        {
                            Array.Copy(temp, temp.Length - remaining, myChar[curLine], lineWidth - curPos, curPos);
                            if (textDir == TextDirection.TopDown)
                            {
                                curLine++;
                                if (curLine >= maxLines)
                                {
                                    return myChar;
                                }
                            }
                            else
                            {
                                myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                                .Select(i => Enumerable.Range(0, lineWidth)
                                    .Select(j => ' ').ToArray()).ToArray()).ToArray();
                            }

                            remaining -= curPos;
                            curPos = lineWidth;
                        }
                        // The final piece ends at the right edge, because lineWidth - 1 -
                        // remaining + 1 is lineWidth - remaining.
                        Array.Copy(temp, temp.Length - remaining, myChar[curLine], lineWidth - 1 - remaining + 1, remaining);
                        curPos = curPos - (remaining + 1);
                    }
                    else if (word.Length > curPos) //word fits, but must go on next line
                    {
                        if (textDir == TextDirection.TopDown)
                        {
                            curLine++;
                            if (curLine >= maxLines)
                            {
                                return myChar;
                            }
                        }
                        else
                        {
                            myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                            .Select(i => Enumerable.Range(0, lineWidth)
                                .Select(j => ' ').ToArray()).ToArray()).ToArray();
                        }

                        char[] temp = word.ToCharArray();
                        Array.Copy(temp, 0, myChar[curLine], lineWidth - (temp.Length), temp.Length);
                        curPos = lineWidth - (temp.Length + 1);
                    }
                    else //word fits entirely on this line
                    {
                        char[] temp = word.ToCharArray();
                        // Example at width 10 with "        ab": adding "cd" shifts the row left
                        // by 3, so "ab" sits at 5 and 6, puts a space at column 7, and writes "cd"
                        // at 8 and 9, giving "     ab cd".
                        if (curPos != lineWidth)
                        {
                            //need to pad the start of word with a space so it doesn't run up next to another word
                            char[] temp2 = new char[lineWidth];
                            Array.Copy(myChar[curLine], temp2, temp2.Length);
                            Array.Copy(temp2, temp.Length + 1, myChar[curLine], 0, (lineWidth) - (temp.Length + 1));
                            myChar[curLine][lineWidth - 1 - temp.Length] = ' ';
                        }
                        Array.Copy(temp, 0, myChar[curLine], lineWidth - 1 - temp.Length + 1, temp.Length);
                        curPos = curPos - (temp.Length + 1);
                    }
                }
            }
            else //center justified, padding should make this easier
            {
                // startPos and endPos hold the left and right halves of the text already centered
                // on the current row, so the next word can be joined to it and centered again as
                // one block.
                int startPos = 0;
                int endPos = 0;
                foreach (var word in words)
                {
                    if (word.Length > lineWidth) //word is too large for one line
                    {
                        if (curPos != lineWidth)//more characters to write on current line
                        {
                            if (textDir == TextDirection.TopDown)
                            {
                                curLine++;
                                if (curLine >= maxLines)
                                {
                                    return myChar;
                                }
                            }
                            else
                            {
                                myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                                .Select(i => Enumerable.Range(0, lineWidth)
                                    .Select(j => ' ').ToArray()).ToArray()).ToArray();
                            }

                            startPos = 0;
                            endPos = 0;

                            curPos = lineWidth;
                        }
                        int remaining = word.Length;
                        char[] temp = word.ToCharArray();
                        while (remaining > curPos)
                        {
                            Array.Copy(temp, temp.Length - remaining, myChar[curLine], lineWidth - curPos, curPos);
                            if (textDir == TextDirection.TopDown)
                            {
                                curLine++;
                                if (curLine >= maxLines)
                                {
                                    return myChar;
                                }
                            }
                            else
                            {
                                myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                                .Select(i => Enumerable.Range(0, lineWidth)
                                    .Select(j => ' ').ToArray()).ToArray()).ToArray();
                            }

                            remaining -= curPos;
                            curPos = lineWidth;
                        }
                        // lineWidth / 2 and remaining / 2 are integer divisions done before
                        // Ceiling. At width 10, a 3-character piece starts at 5 - 1 = 4.
                        Array.Copy(temp, temp.Length - remaining, myChar[curLine], (int)(Math.Ceiling((double)(lineWidth / 2)) - Math.Ceiling((double)(remaining / 2))), remaining);
                        startPos = (int)Math.Ceiling((double)remaining / 2);
                        endPos = remaining - startPos;
                        curPos = lineWidth - remaining - 1;
                    }
                    else if (word.Length > curPos) //word fits, but must go on next line
                    {
                        if (textDir == TextDirection.TopDown)
                        {
                            curLine++;
                            if (curLine >= maxLines)
                            {
                                return myChar;
                            }
                        }
                        else
                        {
                            myChar = myChar.Select(s => s.ToArray()).Skip(1).Take(maxLines - 1).Concat(Enumerable.Range(0, 1)
                            .Select(i => Enumerable.Range(0, lineWidth)
                                .Select(j => ' ').ToArray()).ToArray()).ToArray();
                        }

                        startPos = 0;
                        endPos = 0;
                        char[] temp = word.ToCharArray();
                        // The row has just been cleared or scrolled and startPos and endPos were
                        // zeroed, so Take(0) gives nothing and temp2 is just the word, centered
                        // alone.
                        char[] temp2 = myChar[curLine].Skip((int)(Math.Ceiling((double)(lineWidth / 2)) - startPos))
                                                      .Take(startPos + endPos)
                                                      .Concat(temp)
                                                      .ToArray();
                        Array.Copy(temp2, 0, myChar[curLine], (int)(Math.Ceiling((double)(lineWidth / 2)) - Math.Ceiling((double)(temp2.Length / 2))), temp2.Length);
                        startPos = (int)Math.Ceiling((double)(temp2.Length / 2));
                        endPos = temp2.Length - startPos;
                        curPos = lineWidth - startPos - endPos - 1;
                    }
                    else //word fits entirely on this line
                    {
                        char[] temp = word.ToCharArray();
                        char[][] lineCopy = myChar.Select(s => s.ToArray()).ToArray();
                        // startPos of 0 means the row is still empty. The word is centered alone,
                        // so at width 10 "abc" covers columns 4 to 6, with startPos 1 and endPos
                        // 2.
                        if (startPos == 0)
                        {
                            char[] temp2 = lineCopy[curLine].Skip((int)(Math.Ceiling((double)(lineWidth / 2)) - startPos))
                                                            .Take(startPos + endPos)
                                                            .Concat(temp)
                                                            .ToArray();

                            Array.Copy(temp2, 0, myChar[curLine], (int)(Math.Ceiling((double)(lineWidth / 2)) - Math.Ceiling((double)(temp2.Length / 2))), temp2.Length);
                            startPos = (int)Math.Ceiling((double)(temp2.Length / 2));
                            endPos = temp2.Length - startPos;
                        }
                        else
                        {
                            //need to pad the start of word with a space so it doesn't run up next to another word
                            var temp2 = lineCopy[curLine].Skip((int)(Math.Ceiling((double)(lineWidth / 2)) - startPos))
                                                        .Take(startPos + endPos)
                                                        .Concat(Enumerable.Range(0, 1).Select(i => ' '))
                                                        .Concat(temp).ToArray();


                            Array.Copy(temp2, 0, myChar[curLine], (int)(Math.Ceiling((double)(lineWidth / 2)) - Math.Ceiling((double)(temp2.Length / 2))), temp2.Length);
                            startPos = (int)Math.Ceiling((double)(temp2.Length / 2));
                            endPos = temp2.Length - startPos;
                        }
                        curPos = lineWidth - startPos - endPos - 1;
                    }
                }
            }


            return myChar;
        }

        /// <summary>
        /// Makes one overlay line exactly lineWidth cells long. Leading and trailing spaces become
        /// blank markers (char 255), and inner spaces stay as spaces. Text longer than the line is
        /// cut, and the text is placed by justification.
        /// </summary>
        private char[] SingleLineTextMap(string toMap, int lineWidth, TextJustification textJust)
        {
            char[] temp = Regex.Replace(toMap,
                    @"^\s+|\s+$",
                    match => match.Value.Replace(' ', Convert.ToChar(255)))
                .Take(lineWidth).ToArray();

            // Cells not covered by the text stay as char 255, which the callers encode as byte 0.
            char[] myChar = Enumerable.Range(0, lineWidth).Select(i => Convert.ToChar(255)).ToArray();

            if (textJust == TextJustification.Left)
            {
                Array.Copy(temp, 0, myChar, 0, temp.Length);
            }
            else if (textJust == TextJustification.Right)
            {
                Array.Copy(temp, 0, myChar, myChar.Length - temp.Length, temp.Length);

            }
            else //center justified, padding should make this easier
            {
                // Integer halves are used here. At width 120, "Hello" starts at 60 - 2 - 1 = 57.
                // Math.Max keeps a full-width string at 0 instead of -1.
                Array.Copy(temp, 0, myChar, Math.Max(0, (int)(Math.Ceiling((double)(myChar.Length / 2)) - Math.Ceiling((double)(temp.Length / 2))-1)), temp.Length);
            }


            return myChar;
        }

        /// <summary>
        /// Copies text into lineWidth cells from the left, turning each backslash pair into one
        /// special char. "A\kC" fills three cells with 'A', char 31 and 'C'. A backslash at the
        /// very end is kept as it is.
        /// </summary>
        private char[] SingleLineAdvancedTextMap(string toMap, int lineWidth)
        {
            char[] temp = toMap.ToCharArray();
            char[] myChar = Enumerable.Range(0, lineWidth).Select(i => Convert.ToChar(255)).ToArray();
            int charPointer = 0;
            for (int i = 0; i < temp.Length && charPointer < lineWidth; i++)
            {
                if (temp[i] == '\\' && i + 1 < temp.Length)
                {
                    myChar[charPointer] = GetSpecialChar(temp[i + 1]);
                    i++;
                }
                else
                    myChar[charPointer] = temp[i];
                charPointer++;
            }
            return myChar;
        }

        /// <summary>
        /// Same escape handling as the two-argument overload, then places the filled cells by
        /// justification in a fresh line of blank markers.
        /// </summary>
        private char[] SingleLineAdvancedTextMap(string toMap, int lineWidth, TextJustification textJust, bool addPadding)
        {
            if (addPadding)
            {
                if (textJust == TextJustification.Left)
                { 
                    toMap.PadLeft(lineWidth, Convert.ToChar(255));
                }
                else if (textJust == TextJustification.Right)
                {
                    toMap.PadRight(lineWidth, Convert.ToChar(255));
                }
                else
                {
                    toMap.PadLeft((int)Math.Floor((double)lineWidth / 2), Convert.ToChar(255))
                        .PadRight((int)Math.Ceiling((double)lineWidth / 2), Convert.ToChar(255));
                }
            }
            char[] temp = toMap.ToCharArray();
            char[] myChar2 = Enumerable.Range(0, lineWidth).Select(i => Convert.ToChar(255)).ToArray();
            char[] myChar = Enumerable.Range(0, lineWidth).Select(i => Convert.ToChar(255)).ToArray();
            int charPointer = 0;
            for (int i = 0; i < temp.Length && charPointer < lineWidth; i++)
            {
                if (temp[i] == '\\' && i + 1 < temp.Length)
                {
                    myChar[charPointer] = GetSpecialChar(temp[i + 1]);
                    i++;
                }
                else
                    myChar[charPointer] = temp[i];
                charPointer++;
            }
            // Left copies the whole work line. Right copies the charPointer filled cells against
            // the right edge. Center starts at width/2 - filled/2 in integers: width 40 with the
            // 9-cell "FPGA Temp" gives 16 for center and 31 for right.
            if (textJust == TextJustification.Left)
            {
                Array.Copy(myChar, 0, myChar2, 0, myChar.Length);
            }
            else if (textJust == TextJustification.Right)
            {
                Array.Copy(myChar, 0, myChar2, myChar2.Length - (charPointer), charPointer);

            }
            else //center justified, padding should make this easier
            {
                Array.Copy(myChar, 0, myChar2, (int)(Math.Ceiling((double)(myChar2.Length / 2)) - Math.Ceiling((double)(charPointer / 2))), charPointer);
            }

            return myChar2;
        }

        /// <summary>
        /// Maps the char after a backslash to a device code. '0' gives the blank marker 255, '1' to
        /// '9' give codes 1 to 9, 'a' to 'j' give 10 to 19, 'k' 31, 'l' 127, and 's' gives 92, the
        /// ASCII backslash. Any other char gives 19.
        /// </summary>
        private char GetSpecialChar(char c)
        {
            switch (c){
                case '0':
                    return Convert.ToChar(255);
                case '1':
                    return Convert.ToChar(1);
                case '2':
                    return Convert.ToChar(2);
                case '3':
                    return Convert.ToChar(3);
                case '4':
                    return Convert.ToChar(4);
                case '5':
                    return Convert.ToChar(5);
                case '6':
                    return Convert.ToChar(6);
                case '7':
                    return Convert.ToChar(7);
                case '8':
                    return Convert.ToChar(8);
                case '9':
                    return Convert.ToChar(9);
                case 'a':
                    return Convert.ToChar(10);
                case 'b':
                    return Convert.ToChar(11);
                case 'c':
                    return Convert.ToChar(12);
                case 'd':
                    return Convert.ToChar(13);
                case 'e':
                    return Convert.ToChar(14);
                case 'f':
                    return Convert.ToChar(15);
                case 'g':
                    return Convert.ToChar(16);
                case 'h':
                    return Convert.ToChar(17);
                case 'i':
                    return Convert.ToChar(18);
                case 'j':
                    return Convert.ToChar(19);
                case 'k':
                    return Convert.ToChar(31);
                case 'l':
                    return Convert.ToChar(127);
                case 's':
                    return Convert.ToChar(92);
                default:
                    return Convert.ToChar(19);
            }

        }

        /// <summary>
        /// Runs on the refresh thread at the end of each pass. It does overlay upkeep only after a
        /// successful near refresh, and only when the near FPGA revision is at least 0xA0 and the
        /// micro firmware revision at least 1. Both are parsed as hex, and a parse error ends the
        /// pass as failed.
        /// </summary>
        private void DoAlwaysFunctions(bool updateAll)
        {
            if (!updateAll)
                return;

            else if (Int32.Parse(NearCardDiagnostics.FPGA.FPGARevision, System.Globalization.NumberStyles.HexNumber) >= 0xA0 &&
                     Int32.Parse(NearCardDiagnostics.FPGA.MicroFWRev, System.Globalization.NumberStyles.HexNumber) >= 0x01)
            {
                SetActiveFormat();
                UpdateTextOverlays();
            }

        }

        /// <summary>
        /// The first selected channel flag decides each format. If channels 1 and 2 are both
        /// unselected, channel 3's format is used.
        /// </summary>
        private void SetActiveFormat(){
            //This is needed to update the Drop down menus when the format changes
            if (IsVidCh1)
                ActiveFormat = NearCardDiagnostics.FPGA.Ch1Status.RxFormat;
            else if (IsVidCh2)
                ActiveFormat = NearCardDiagnostics.FPGA.Ch2Status.RxFormat;
            else
                ActiveFormat = NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
            if (IsAdvVidCh1)
                AdvActiveFormat = NearCardDiagnostics.FPGA.Ch1Status.RxFormat;
            else if (IsAdvVidCh2)
                AdvActiveFormat = NearCardDiagnostics.FPGA.Ch2Status.RxFormat;
            else
                AdvActiveFormat = NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
        }

        /// <summary>
        /// Writes one overlay slot: a two-byte type code to the level register on device 0x40, the
        /// label line to device 57 + channel, and the value line to the channel's second device.
        /// The result is true only if all three block writes report success.
        /// </summary>
        private bool WriteSingleTOInput(TextOverlaySingleInput input){

            bool res = true;
            int pointer2;
            int pointer = 57 + input.Channel;
            int colorPointer = (((input.Channel + (input.Channel - 1))*8));
            double multi;
            int xaxis;
            int overlayCode;
            VideoFormats myFmt = input.Channel == 1 ? NearCardDiagnostics.FPGA.Ch1Status.RxFormat : input.Channel == 2 ? 
                 NearCardDiagnostics.FPGA.Ch2Status.RxFormat : NearCardDiagnostics.FPGA.Ch3Status.RxFormat;

            // Each channel has six two-byte level registers. Upper slots add 0, lower slots add 6,
            // and left, middle and right add 0, 2 and 4, so channel 1's lower right slot is
            // register 16 + 10 = 26.
            int lvlBase = input.Channel == 1 ? 16 : input.Channel == 2 ? 28 : 40;

            // A 720 format scales positions by 0.6667, so section widths shrink from 40 to 27
            // cells and the right section offset moves from 80 to 54.
            if (myFmt.ToString().Contains("720"))
                multi = 0.6667;
            else
                multi = 1;

            int lvlAdd = 0;

            if (input.Description.Contains("Upper"))
            {
                pointer2 = 0x00;
                lvlAdd = 0;
            }
            else
            {
                pointer2 = 0x80;
                
                // Lower slots move the value device by floor(floor(15*multi) - 1 + multi): 15 when
                // multi is 1, and 9 when multi is 0.6667. ClearExistingOverlayData clears both of
                // these offsets.
                colorPointer += (int)Math.Floor(((int)Math.Floor(0x0F * multi) - 1 + multi));
                lvlAdd = 6;
            }
            string[] text2Write = new string[2];

            TextJustification tj;
            if (input.Description.Contains("Left"))
            {
                tj = TextJustification.Left;
                xaxis = (int) Math.Ceiling(0x28*multi);
                lvlAdd = lvlAdd + 0;
            }
            else if (input.Description.Contains("Middle"))
            {
                tj = TextJustification.Center;
                pointer2 += (int) Math.Ceiling(0x28*multi);
                xaxis = (int) Math.Ceiling(0x28*multi);
                lvlAdd = lvlAdd + 2;
            }

            else{
                tj = TextJustification.Right;
                pointer2 += (int) Math.Ceiling(0x50*multi);
                // Right sections use Floor, so at 720 the width is 26 instead of the 27 used by
                // left and middle.
                xaxis = (int) Math.Floor(0x28*multi);
                lvlAdd = lvlAdd + 4;
            }

            // Custom text and the camera label fill only the label line, the date fills only the
            // value line, and the measurement types fill both, padded to equal width.
            if (input.IsCustom)
            {
                text2Write[0] = input.CustomText;
                text2Write[1] = "";
                overlayCode = 0;
            }
            else if (input.IsDateTime)
            {
                text2Write[0] = "";
                text2Write[1] = DateTime.Now.ToString("yyy-MM-dd HH:mm");
                overlayCode = 1;
            }
            else if (input.IsCamLabel)
            {
                text2Write[0] = "Channel " + input.Channel.ToString();
                text2Write[1] = "";
                overlayCode = 2;
            }
            else if (input.IsVidQual)
            {
                text2Write = MatchStringLength("Video Format", myFmt.Description(), tj);
                overlayCode = 3;
            }
            else if (input.IsFPGATemp){
                text2Write = MatchStringLength("FPGA Temp", NearCardDiagnostics.FPGA.OnChipTemp + "\\kC", tj);
                overlayCode = 4;
            }
            else if (input.IsSFPTemp)
            {
                text2Write = MatchStringLength("SFP Temp", Math.Round(NearCardDiagnostics.SFP.Temperature.Measured, 0) + "\\kC", tj);
                overlayCode = 5;
            }
            else if (input.IsSFPRxPwr)
            {
                text2Write = MatchStringLength("SFP Rx Pwr", Math.Round(NearCardDiagnostics.SFP.RxPwr.Measured, 1) + " dBm", tj);
                overlayCode = 6;
            }
            else
            {
                text2Write[0] = "";
                text2Write[1] = "";
                overlayCode = 0;
            }
                

            int levelPointer = lvlBase + lvlAdd;

            // The type code is written as a short in host byte order, which BitConverter gives low
            // byte first on little-endian machines.
            byte[] lvlByteAr = BitConverter.GetBytes((short)overlayCode);

            res &= MyCommController.I2CBlockWrite(0x40, 2, levelPointer, lvlByteAr);
            
            char[] textval = SingleLineAdvancedTextMap(text2Write[0], xaxis , tj , true);
            for (int i = 0; i < textval.Length; i++)
            {
                if (textval[i] == Convert.ToChar(255))
                    textval[i] = Convert.ToChar(0);
                else
                    textval[i] = (char)(textval[i] | 128);
            }
            byte[] array = CharArrayToByteArray(textval);
            res &= MyCommController.I2CBlockWrite(pointer, textval.Length, pointer2, array);
            textval = SingleLineAdvancedTextMap(text2Write[1], xaxis, tj, true);

            // The value line's offset is worked out again. For a 720 format a lower slot starts at
            // 0x80; every other slot starts at 0. The justification offset is then added.
            if (myFmt.ToString().Contains("720") && !input.Description.Contains("Upper"))
                pointer2 = 0x80;
            else
                pointer2 = 0x00;
            
            if (tj == TextJustification.Center){
                pointer2 += (int)Math.Ceiling(0x28 * multi);
            }
            else if (tj == TextJustification.Right){
                pointer2 += (int) Math.Ceiling(0x50*multi);
            }

            for (int i = 0; i < textval.Length; i++)
            {
                if (textval[i] == Convert.ToChar(255))
                    textval[i] = Convert.ToChar(0);
                else
                    textval[i] = (char)(textval[i] | 128);
            }
            array = CharArrayToByteArray(textval);
            res &= MyCommController.I2CBlockWrite(colorPointer, textval.Length, pointer2, array);

            return res;
        }

        /// <summary>
        /// Pads the shorter of two strings so both take the same number of visible cells. Each
        /// backslash is not counted, because an escape pair fills one cell. The strings come back
        /// in their original order.
        /// </summary>
        private string[] MatchStringLength(string s1, string s2, TextJustification tj){
            int mul1 = s1.Count(f => f == '\\');
            int mul2 = s2.Count(f => f == '\\');
            if (s1.Length - mul1 == s2.Length - mul2)
            {
                return new string[] { s1, s2 };
            }

            int mulTmp;
            // Example: "FPGA Temp" has 9 visible cells and "45\kC" has 5 - 1 = 4. The maximum is
            // 9, and the shorter string is padded to 10 chars, which includes its one escape.
            int maxChars = s1.Length - mul1 > s2.Length - mul2 ? s1.Length - mul1 : s2.Length - mul2;


            string tmpString = s1.Length - mul1 > s2.Length - mul2 ? s2 : s1;

            mulTmp = s1.Length - mul1 > s2.Length - mul2 ? mul2 : mul1;
                
            string curString = s1.Length - mul1 > s2.Length - mul2 ? s1 : s2;
            

            if (tj == TextJustification.Left)
            {
                tmpString = tmpString.PadRight(maxChars + mulTmp, ' ');
            }
            else if (tj == TextJustification.Right)
            {
                tmpString = tmpString.PadLeft(maxChars + mulTmp, ' ');
            }
            else
            {
                // For centering, count is floor((9 - 5 + 1) / 2) = 2, so "45\kC" gets two spaces
                // in front, then is padded on the right to 10 chars.
                double count = Math.Floor((maxChars - (tmpString.Length) + mulTmp) / 2.0);
                tmpString = tmpString.PadLeft((int)(tmpString.Length + count), ' ')
                    .PadRight(maxChars + mulTmp, ' ');
            }

            if (s1.Length - mul1 <= s2.Length - mul2)
            {
                return new string[] { tmpString, curString };
            }
            return new string[] { curString, tmpString };
        }

        /// <summary>
        /// Called from DoAlwaysFunctions on the refresh thread. For each channel whose overlay the
        /// near EEPROM enables, it loads slot types from the EEPROM, rewrites static labels if the
        /// format changed, and refreshes the real-time slots. It then decides whether the next
        /// passes need real-time data.
        /// </summary>
        private void UpdateTextOverlays()
        {
            //Abort if another instance is still running
            if (TextOverlayWriteInProgress)
                return;
            //Use this as a brief break to allow the user to interface with the GUI
            if (blockRealTime)
            {
                if (blockcounter < 3)
                {
                    blockcounter++;
                    return;
                }
                
                blockcounter = 0;

                blockRealTime = false;
                return;
            }
            


            TextOverlayWriteInProgress = true;
            // Pausing here sets dataPaused. The RestartDataRefresh at the end clears it and also
            // resets forceRefresh to false.
            PauseDataRefresh();
            if (NearCardDiagnostics.EEPROM.IsV1OverlayEnabled)
            {
                Ch1TOInputs.UpLeft.MyType = NearCardDiagnostics.EEPROM.Ch1TopLeftType;
                Ch1TOInputs.UpCenter.MyType = NearCardDiagnostics.EEPROM.Ch1TopCenterType;
                Ch1TOInputs.UpRight.MyType = NearCardDiagnostics.EEPROM.Ch1TopRightType;
                Ch1TOInputs.BotLeft.MyType = NearCardDiagnostics.EEPROM.Ch1BottomLeftType;
                Ch1TOInputs.BotCenter.MyType = NearCardDiagnostics.EEPROM.Ch1BottomCenterType;
                Ch1TOInputs.BotRight.MyType = NearCardDiagnostics.EEPROM.Ch1BottomRightType;

                // A format change makes earlier text land at the wrong positions, so the channel
                // is cleared and its labels are written again for the new format before the values
                // are updated.
                if (Ch1TOInputs.PreviousFormat != NearCardDiagnostics.FPGA.Ch1Status.RxFormat)
                {
                    ClearExistingOverlayData(1);
                    ResetOverlayStatics(Ch1TOInputs, NearCardDiagnostics.FPGA.Ch1Status.RxFormat);
                }

                Ch1TOInputs.PreviousFormat = NearCardDiagnostics.FPGA.Ch1Status.RxFormat;

                if (Ch1TOInputs.UpLeft.IsRealTime)
                    UpdateRealTimeOverlay(Ch1TOInputs.UpLeft);
                if (Ch1TOInputs.UpRight.IsRealTime)
                    UpdateRealTimeOverlay(Ch1TOInputs.UpRight);
                if (Ch1TOInputs.UpCenter.IsRealTime)
                    UpdateRealTimeOverlay(Ch1TOInputs.UpCenter);
                if (Ch1TOInputs.BotCenter.IsRealTime)
                    UpdateRealTimeOverlay(Ch1TOInputs.BotCenter);
                if (Ch1TOInputs.BotLeft.IsRealTime)
                    UpdateRealTimeOverlay(Ch1TOInputs.BotLeft);
                if (Ch1TOInputs.BotRight.IsRealTime)
                    UpdateRealTimeOverlay(Ch1TOInputs.BotRight);
                
            }
            
            if (NearCardDiagnostics.EEPROM.IsV2OverlayEnabled)
            {
                Ch2TOInputs.UpLeft.MyType = NearCardDiagnostics.EEPROM.Ch2TopLeftType;
                Ch2TOInputs.UpCenter.MyType = NearCardDiagnostics.EEPROM.Ch2TopCenterType;
                Ch2TOInputs.UpRight.MyType = NearCardDiagnostics.EEPROM.Ch2TopRightType;
                Ch2TOInputs.BotLeft.MyType = NearCardDiagnostics.EEPROM.Ch2BottomLeftType;
                Ch2TOInputs.BotCenter.MyType = NearCardDiagnostics.EEPROM.Ch2BottomCenterType;
                Ch2TOInputs.BotRight.MyType = NearCardDiagnostics.EEPROM.Ch2BottomRightType;

                if(Ch2TOInputs.PreviousFormat != NearCardDiagnostics.FPGA.Ch2Status.RxFormat){
                    ClearExistingOverlayData(2);
                    ResetOverlayStatics(Ch2TOInputs, NearCardDiagnostics.FPGA.Ch2Status.RxFormat);

                }

                Ch2TOInputs.PreviousFormat = NearCardDiagnostics.FPGA.Ch2Status.RxFormat;
                if (Ch2TOInputs.UpLeft.IsRealTime)
                    UpdateRealTimeOverlay(Ch2TOInputs.UpLeft);
                if (Ch2TOInputs.UpRight.IsRealTime)
                    UpdateRealTimeOverlay(Ch2TOInputs.UpRight);
                if (Ch2TOInputs.UpCenter.IsRealTime)
                    UpdateRealTimeOverlay(Ch2TOInputs.UpCenter);
                if (Ch2TOInputs.BotCenter.IsRealTime)
                    UpdateRealTimeOverlay(Ch2TOInputs.BotCenter);
                if (Ch2TOInputs.BotLeft.IsRealTime)
                    UpdateRealTimeOverlay(Ch2TOInputs.BotLeft);
                if (Ch2TOInputs.BotRight.IsRealTime)
                    UpdateRealTimeOverlay(Ch2TOInputs.BotRight);
            }
            
            if (NearCardDiagnostics.EEPROM.IsV3OverlayEnabled)
            {
                Ch3TOInputs.UpLeft.MyType = NearCardDiagnostics.EEPROM.Ch3TopLeftType;
                Ch3TOInputs.UpCenter.MyType = NearCardDiagnostics.EEPROM.Ch3TopCenterType;
                Ch3TOInputs.UpRight.MyType = NearCardDiagnostics.EEPROM.Ch3TopRightType;
                Ch3TOInputs.BotLeft.MyType = NearCardDiagnostics.EEPROM.Ch3BottomLeftType;
                Ch3TOInputs.BotCenter.MyType = NearCardDiagnostics.EEPROM.Ch3BottomCenterType;
                Ch3TOInputs.BotRight.MyType = NearCardDiagnostics.EEPROM.Ch3BottomRightType;
                if (Ch3TOInputs.PreviousFormat != NearCardDiagnostics.FPGA.Ch3Status.RxFormat)
                {
                    ClearExistingOverlayData(3);
                    ResetOverlayStatics(Ch3TOInputs, NearCardDiagnostics.FPGA.Ch3Status.RxFormat);
                }

                Ch3TOInputs.PreviousFormat = NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
                if (Ch3TOInputs.UpLeft.IsRealTime)
                    UpdateRealTimeOverlay(Ch3TOInputs.UpLeft);
                if (Ch3TOInputs.UpRight.IsRealTime)
                    UpdateRealTimeOverlay(Ch3TOInputs.UpRight);
                if (Ch3TOInputs.UpCenter.IsRealTime)
                    UpdateRealTimeOverlay(Ch3TOInputs.UpCenter);
                if (Ch3TOInputs.BotCenter.IsRealTime)
                    UpdateRealTimeOverlay(Ch3TOInputs.BotCenter);
                if (Ch3TOInputs.BotLeft.IsRealTime)
                    UpdateRealTimeOverlay(Ch3TOInputs.BotLeft);
                if (Ch3TOInputs.BotRight.IsRealTime)
                    UpdateRealTimeOverlay(Ch3TOInputs.BotRight);
            }
            // getRealTime is computed again on every run, so removing the last real-time slot
            // stops the forced near refresh on the next pass.
            if (Ch1TOInputs.HasRealTime | Ch2TOInputs.HasRealTime | Ch3TOInputs.HasRealTime)
                getRealTime = true;
            else
                getRealTime = false;
            RestartDataRefresh();
            TextOverlayWriteInProgress = false;
        }

        /// <summary>
        /// Updates only the value line of one slot, on the channel's second device, for date, FPGA
        /// temperature, SFP power, SFP temperature and video format types. Other types return
        /// without any write.
        /// </summary>
        private void UpdateRealTimeOverlay(TextOverlaySingleInput input)
        {
            VideoFormats myFmt = input.Channel == 1 ? NearCardDiagnostics.FPGA.Ch1Status.RxFormat : input.Channel == 2 ? 
                                         NearCardDiagnostics.FPGA.Ch2Status.RxFormat : NearCardDiagnostics.FPGA.Ch3Status.RxFormat;
            double multi;
            int pointer2;
            int colorPointer = (((input.Channel + (input.Channel - 1)) * 8));

            int xaxis;
            
            string[] text2Write = new string[2];
            if (myFmt.ToString().Contains("720"))
                multi = 0.6667;
            else
                multi = 1;
            if (input.Description.Contains("Upper"))
            {
                pointer2 = 0;
            }
            else
            {
                pointer2 = 0x80;

                colorPointer += (int)Math.Floor(( (int)Math.Floor(0x0F * multi) - 1 + multi));
            }
            TextJustification tj;
            if (input.Description.Contains("Left"))
            {
                tj = TextJustification.Left;
                xaxis = (int)Math.Ceiling(0x28 * multi);
            }
            else if (input.Description.Contains("Middle"))
            {
                tj = TextJustification.Center;
                pointer2 += (int)Math.Ceiling(0x28 * multi);
                xaxis = (int)Math.Ceiling(0x28 * multi);
                
            }

            else
            {
                tj = TextJustification.Right;
                pointer2 += (int)Math.Ceiling(0x50 * multi);
                xaxis = (int)Math.Floor(0x28 * multi);
            }
            
            if (input.MyType == ActiveOverlayType.DateTime)
            {
                text2Write[1] = DateTime.Now.ToString("yyy-MM-dd HH:mm");
            }
            else if (input.MyType == ActiveOverlayType.FPGATemp)
            {
                text2Write = MatchStringLength("FPGA Temp", NearCardDiagnostics.FPGA.OnChipTemp + "\\kC", tj);
            }
            else if (input.MyType == ActiveOverlayType.SFPRxPwr)
            {
                text2Write = MatchStringLength("SFP Rx Pwr", Math.Round(NearCardDiagnostics.SFP.RxPwr.Measured, 1) + " dBm", tj);
            }
            else if (input.MyType == ActiveOverlayType.SFPTemp)
            {
                text2Write = MatchStringLength("SFP Temp", Math.Round(NearCardDiagnostics.SFP.Temperature.Measured, 0) + "\\kC", tj);
            }
            else if (input.MyType == ActiveOverlayType.VideoFormat)
            {
                text2Write = MatchStringLength("Video Format", myFmt.Description(), tj);
            }
            else
            {
                return;
            }

            // Only the second string is written. For the date type the first entry of text2Write
            // stays null.
            char[] temp = SingleLineAdvancedTextMap(text2Write[1], xaxis, tj, true);
            if (myFmt.ToString().Contains("720") && !input.Description.Contains("Upper"))
                pointer2 = 0x80;
            else
                pointer2 = 0x00;
            if (tj == TextJustification.Center)
            {
                pointer2 += (int)Math.Ceiling(0x28 * multi);
            }
            else if (tj == TextJustification.Right)
            {
                pointer2 += (int)Math.Ceiling(0x50 * multi);
            }
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] == Convert.ToChar(255))
                    temp[i] = Convert.ToChar(0);
                else
                    temp[i] = (char)(temp[i] | 128);
            }
            byte[] array = CharArrayToByteArray(temp);
            MyCommController.I2CBlockWrite(colorPointer, temp.Length, pointer2, array);
        }

        /// <summary>
        /// Writes 120 zero bytes, the encoded blank, to five regions: the label device at offsets 0
        /// and 128, and the value device at base, base + 9 and base + 15, which covers the
        /// lower-slot shifts of both format scales.
        /// </summary>
        public void ClearExistingOverlayData(int ch)
        {
            int pointer = 57 + ch;
            int colorPointer = (((ch + (ch - 1)) * 8));
            byte[] ar = Enumerable.Range(0, 120).Select(i => (byte)0).ToArray();
            MyCommController.I2CBlockWrite(pointer, 120, 0, ar);
            MyCommController.I2CBlockWrite(pointer, 120, 128, ar);
            MyCommController.I2CBlockWrite(colorPointer, 120, 0, ar);
            MyCommController.I2CBlockWrite(colorPointer + 9, 120, 128, ar);
            MyCommController.I2CBlockWrite(colorPointer + 15, 120, 0, ar);

        }

        /// <summary>
        /// Writes the static label for one slot under curFormat. Date and None types write a blank
        /// section. It writes neither the type code nor the value line.
        /// </summary>
        public void ResetOverlayStatic(VideoFormats curFormat, TextOverlaySingleInput input){
            int pointer1;
            TextJustification tj;
            int pointer = 57 + input.Channel;
            string newString;
            double multi;
            if (curFormat.ToString().Contains("720"))
                multi = 0.6667;
            else
                multi = 1;
            if (input.Description.Contains("Upper"))
            {
                pointer1 = 0x00;
             }
            else
            {
                pointer1 = 0x80;
            }
            int xCord;
            if (input.Description.Contains("Left"))
            {
                tj = TextJustification.Left;
                xCord = (int)Math.Ceiling(0x28 * multi);
            }
            else if (input.Description.Contains("Middle"))
            {
                tj = TextJustification.Center;
                pointer1 += (int)Math.Ceiling(0x28 * multi);
                xCord = (int)Math.Ceiling(0x28 * multi);
            }

            else
            {
                tj = TextJustification.Right;
                pointer1 += (int)Math.Ceiling(0x50 * multi);
                xCord = (int)Math.Floor(0x28 * multi);
            }

            if (input.MyType == ActiveOverlayType.None)
            {
                newString = "";
            }
            else if (input.MyType == ActiveOverlayType.DateTime)
            {
                newString = "";
            }
            else if (input.MyType == ActiveOverlayType.Channel)
            {
                newString ="Channel " + input.Channel.ToString();
            }
            else if (input.MyType == ActiveOverlayType.FPGATemp)
            {
                newString = "FPGA Temp";
            }
            else if (input.MyType == ActiveOverlayType.SFPRxPwr)
            {
                newString = "SFP Rx Pwr";
            }
            else if (input.MyType == ActiveOverlayType.SFPTemp)
            {
                newString = "SFP Temp";
            }
            else if (input.MyType == ActiveOverlayType.VideoFormat)
            {
                // Only the padded label is used, so "Video Format" takes the same width as the
                // value that UpdateRealTimeOverlay writes later.
                newString = MatchStringLength("Video Format", curFormat.Description(), tj)[0];
            }
            else
            {
                //always do something basic
                newString = "";
            }

            char[] temp = SingleLineAdvancedTextMap(newString, xCord, tj, true);
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] == Convert.ToChar(255))
                    temp[i] = Convert.ToChar(0);
                else
                    temp[i] = (char)(temp[i] | 128);
            }
            byte[] array = CharArrayToByteArray(temp);
            MyCommController.I2CBlockWrite(pointer, temp.Length, pointer1, array);
        }

        /// <summary>
        /// Writes the labels for all six slots in a fixed order. This is used after
        /// ClearExistingOverlayData when a channel's format changes.
        /// </summary>
        public void ResetOverlayStatics(TextOverlayInputs inputs, VideoFormats curFormat){

            ResetOverlayStatic(curFormat, inputs.UpLeft);
            ResetOverlayStatic(curFormat, inputs.UpCenter);
            ResetOverlayStatic(curFormat, inputs.UpRight);
            ResetOverlayStatic(curFormat, inputs.BotLeft);
            ResetOverlayStatic(curFormat, inputs.BotCenter);
            ResetOverlayStatic(curFormat, inputs.BotRight);
        }

        /// <summary>
        /// Converts each char to a byte. A char above 255 makes Convert.ToByte throw
        /// OverflowException, so text must stay in the single-byte range after encoding.
        /// </summary>
        private byte[] CharArrayToByteArray(char[] chars)
        {
            byte[] rt = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                rt[i] = Convert.ToByte(chars[i]);
            }
            return rt;
        }
        #endregion
        #region my events
        /// <summary>
        /// RefreshInProgress is cleared inside the subscriber check, so it goes back to false only
        /// when a handler is attached to DataRefreshComplete.
        /// </summary>
        public void DataRefreshCompleted()
        {
            if (DataRefreshComplete != null)
            {
                RefreshInProgress = false;
                DataRefreshComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Marks both cards as not responding and clears RefreshInProgress before notifying, all
        /// inside the subscriber check.
        /// </summary>
        public void DataRefreshStopped()
        {
            if (DataRefreshStop != null)
            {
                NearCardDiagnostics.CommsResponding = false;
                FarCardDiagnostics.CommsResponding = false;
                RefreshInProgress = false;
                DataRefreshStop(this, EventArgs.Empty);
            }
        }

        public void DataRefreshFailed()
        {
            if (DataRefreshFail != null)
            {
                RefreshInProgress = false;
                DataRefreshFail(this, EventArgs.Empty);
            }
        }
        #endregion


        /// <summary>
        /// The field target applies NonSerialized to the compiler-generated delegate field behind
        /// the event, so serializers skip the subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call reads the handler once, so a subscriber leaving on another
        /// thread between the check and the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
