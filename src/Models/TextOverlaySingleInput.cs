/*
 * Holds the settings for one text-overlay input on one channel: a description, a group name built
 * from the description and channel, custom text, one flag per overlay kind, the chosen overlay
 * type and a previously seen video format. Each settable property stores its value and then raises
 * PropertyChanged with its own name, so any listener, such as a WPF binding, sees the change.
 * IsRealTime is computed from MyType alone on every read, ignoring the flags. The flags and MyType
 * are independent fields that this class never keeps in step.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO.Ports;
using System.Media;
using MvvmFoundation.Wpf;
using System.Windows.Threading;
using System.Text; // for string builder
using System.Xml.Serialization; // for xml serialization
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    public class TextOverlaySingleInput : INotifyPropertyChanged
    {
        /// <summary>
        /// GroupName is the description followed by the channel number. For example, "Input" and 3
        /// give "Input3". Different pairs can give the same name: "Input1" with 1 and "Input" with
        /// 11 both give "Input11".
        /// </summary>
        public TextOverlaySingleInput(string description, int ch)
        {
            this.Description = description;
            this.GroupName = description + ch.ToString();
            this.Channel = ch;
        }
        #region private bools and helper vars

#pragma warning disable

        private int _channel;
        private string _description = "";
        private string _groupName = "";
        private string _customText = "";
        /// <summary>
        /// A new instance starts with custom text selected and every other overlay flag false.
        /// Nothing here stops several flags from being true at once.
        /// </summary>
        private bool _isCustom = true;
        private bool _isDateTime = false;
        private bool _isCamLabel = false;
        private bool _isVidQual = false;
        private bool _isFPGATemp = false;
        private bool _isSFPTemp = false;
        private bool _isSFPRxPwr = false;
        /// <summary>
        /// Until MyType is assigned, this holds the enum's zero value.
        /// </summary>
        private ActiveOverlayType _myType;

        /// <summary>
        /// This field is public as well as backing PreviousFormat. Writing the field directly skips
        /// the PropertyChanged notification.
        /// </summary>
        public VideoFormats _previousFormat;
        #endregion
        #region public properties
        public int Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                // No setter compares the old and new values, so assigning the same value still
                // raises the event.
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                OnPropertyChanged("GroupName");
            }
        }
        public string CustomText
        {
            get
            {
                return _customText;
            }
            set
            {
                _customText = value;
                OnPropertyChanged("CustomText");
            }
        }
        public bool IsCustom
        {
            get
            {
                return _isCustom;
            }
            set
            {
                _isCustom = value;
                OnPropertyChanged("IsCustom");
            }
        }
        public bool IsDateTime
        {
            get
            {
                return _isDateTime;
            }
            set
            {
                _isDateTime = value;
                OnPropertyChanged("IsDateTime");
            }
        }
        public bool IsCamLabel
        {
            get
            {
                return _isCamLabel;
            }
            set
            {
                _isCamLabel = value;
                OnPropertyChanged("IsCamLabel");
            }
        }
        public bool IsVidQual
        {
            get
            {
                return _isVidQual;
            }
            set
            {
                _isVidQual = value;
                OnPropertyChanged("IsVidQual");
            }
        }
        public bool IsFPGATemp
        {
            get
            {
                return _isFPGATemp;
            }
            set
            {
                _isFPGATemp = value;
                OnPropertyChanged("IsFPGATemp");
            }
        }
        public bool IsSFPTemp
        {
            get
            {
                return _isSFPTemp;
            }
            set
            {
                _isSFPTemp = value;
                OnPropertyChanged("IsSFPTemp");
            }
        }
        public bool IsSFPRxPwr
        {
            get
            {
                return _isSFPRxPwr;
            }
            set
            {
                _isSFPRxPwr = value;
                OnPropertyChanged("IsSFPRxPwr");
            }
        }
        public ActiveOverlayType MyType
        {
            get
            {
                return _myType;
            }
            set
            {
                _myType = value;
                OnPropertyChanged("MyType");
            }
        }
        public bool IsRealTime
        {
            get
            {
                // Exactly five types count as real time: DateTime, FPGATemp, SFPRxPwr, SFPTemp and
                // VideoFormat. Any other value, such as a camera label type, returns false.
                // Because this is computed, changing MyType raises only "MyType" and never
                // "IsRealTime".
                if ((this.MyType == ActiveOverlayType.DateTime) || (this.MyType == ActiveOverlayType.FPGATemp) || (this.MyType == ActiveOverlayType.SFPRxPwr) ||
                    (this.MyType == ActiveOverlayType.SFPTemp) || (this.MyType == ActiveOverlayType.VideoFormat))
                {
                    return true;
                }
                return false;
            }
        }

        public VideoFormats PreviousFormat
        {
            get
            {
                return _previousFormat;
            }
            set
            {
                _previousFormat = value;
                OnPropertyChanged("PreviousFormat");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated delegate field behind the
        /// event. This keeps subscribers out of field-based serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check skips the raise. The method is
            // virtual, so a derived class can replace how notifications are sent.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
