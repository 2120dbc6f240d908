/*
 * Groups the six text-slot inputs of one overlay channel for data binding. The constructor creates
 * each slot as a TextOverlaySingleInput with its position label and the channel number.
 * HasRealTime asks all six slots whether any is real-time, PreviousFormat keeps a video format
 * alongside them, and every setter raises PropertyChanged with its property name.
 */
using System;
using System.ComponentModel;
using MvvmFoundation.Wpf;
using System.Windows;
using System.Windows.Controls;
using Model914.Diagnostics.Utilities;


namespace Model914.Diagnostics.Models
{
    public class TextOverlayInputs : INotifyPropertyChanged
    {
        /// <summary>
        /// Handles inputs for a single overlay.  Overlay is defined by 6 inputs
        /// </summary>
        public TextOverlayInputs(int Ch)
        {
            // Each slot receives the channel number only at construction; setting Channel later
            // does not update the six slots.
            Channel = Ch;
            _upLeft = new TextOverlaySingleInput("Upper Left", Ch);
            _upCenter = new TextOverlaySingleInput("Upper Middle", Ch);
            _upRight = new TextOverlaySingleInput("Upper Right", Ch);
            _botLeft = new TextOverlaySingleInput("Bottom Left", Ch);
            _botCenter = new TextOverlaySingleInput("Bottom Middle", Ch);
            _botRight = new TextOverlaySingleInput("Bottom Right", Ch);
        }

        private int _channel;
        /// <summary>
        /// Channel #
        /// </summary>
        public int Channel
        {
            get { return _channel; }
            set { _channel = value; OnPropertyChanged("Channel"); }
        }

        /// <summary>
        /// Replacing a slot through its setter raises PropertyChanged for that slot, but the new
        /// object keeps whatever label and channel it was created with.
        /// </summary>
        private TextOverlaySingleInput _upLeft;
        /// <summary>
        /// Upper Left Text Slot
        /// </summary>
        public TextOverlaySingleInput UpLeft
        {
            get { return _upLeft; }
            set { _upLeft = value; OnPropertyChanged("UpLeft"); }
        }

        private TextOverlaySingleInput _upCenter;
        /// <summary>
        /// Upper Center Text Slot
        /// </summary>
        public TextOverlaySingleInput UpCenter
        {
            get { return _upCenter; }
            set { _upCenter = value; OnPropertyChanged("UpCenter"); }
        }

        private TextOverlaySingleInput _upRight;
        /// <summary>
        /// Upper Right Text Slot
        /// </summary>
        public TextOverlaySingleInput UpRight
        {
            get { return _upRight; }
            set { _upRight = value; OnPropertyChanged("UpRight"); }
        }

        private TextOverlaySingleInput _botLeft;
        /// <summary>
        /// Bottom Left Text Slot
        /// </summary>
        public TextOverlaySingleInput BotLeft
        {
            get { return _botLeft; }
            set { _botLeft = value; OnPropertyChanged("BotLeft"); }
        }

        private TextOverlaySingleInput _botCenter;
        /// <summary>
        /// Bottom Center Text Slot
        /// </summary>
        public TextOverlaySingleInput BotCenter
        {
            get { return _botCenter; }
            set { _botCenter = value; OnPropertyChanged("BotCenter"); }
        }

        private TextOverlaySingleInput _botRight;
        /// <summary>
        /// Bottom Right Text Slot
        /// </summary>
        public TextOverlaySingleInput BotRight
        {
            get { return _botRight; }
            set { _botRight = value; OnPropertyChanged("BotRight"); }
        }

        public VideoFormats _previousFormat;
        /// <summary>
        /// Stores previous format for blanking purposes
        /// </summary>
        public VideoFormats PreviousFormat
        {
            get { return _previousFormat; }
            set
            {
                _previousFormat = value;
                OnPropertyChanged("PreviousFormat");
            }
        }

        public bool HasRealTime
        {
            get
            {
                // The non-short-circuit | evaluates all six IsRealTime values and returns true if
                // any one is set. This property raises no change notification of its own.
                return (_upLeft.IsRealTime | _upCenter.IsRealTime | _upRight.IsRealTime | _botLeft.IsRealTime | _botCenter.IsRealTime | _botRight.IsRealTime);
            }
        }

        #region "INotify Properties"

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when at least one handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
