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
using System.Xml.Serialization; // for xml serialization
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    /// <summary>
    /// Model for an expansion card. This class provides storage of data for the expansion card, as well as the logic to refresh
    /// that data from the card.
    /// </summary>
    public class VDXExpansion : FormattedData, IExpansionCard
    {
        #region private bools and helper vars

#pragma warning disable

        private bool _isOpen;
        private VDXFpga _vdxFpga;
        #endregion
        #region public properties
        /// <summary>
        /// IExpansionCard implementation
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                OnPropertyChanged("IsOpen");
            }
        }

        public string DisplayName
        {
            get
            {
                // Reads VDXFpga with no null check. The constructor always assigns it, but setting
                // it to null later makes this throw.
                if (!VDXFpga.IsConsole)
                {
                    return "Expansion " + VDXFpga.Slot.ToString() + ": VDX - Remote";
                }
                return "Expansion " + VDXFpga.Slot.ToString() + ": VDX - Console";
            }
        }

        public VDXFpga VDXFpga
        {
            get
            {
                return _vdxFpga;
            }
            set
            {
                _vdxFpga = value;
                OnPropertyChanged("VDXFpga");
            }
        }
        #endregion

        /// <summary>
        /// Constructor for the expansion card that takes a comm controller and whether this is a far card along with the slot number
        /// </summary>
        public VDXExpansion(CommController comms, bool isFarCard, Slots slot)
        {
            // Every card owns its VDXFpga from construction, so DisplayName and RefreshData can
            // rely on it.
            this.VDXFpga = new VDXFpga(comms, isFarCard, slot);
        }
        /// <summary>
        /// Refreshes the local data values from the hardware.
        /// </summary>
        public bool RefreshData(bool isFirstRefresh)
        {
            bool isRack = true;
            // The non-short-circuit & makes both FPGA refreshes always run. The result is true
            // only if both return true.
            isRack = isRack & this.VDXFpga.RefreshFPGA0(this.VDXFpga.IsFarCard) & this.VDXFpga.RefreshFPGA1(this.VDXFpga.IsFarCard);
            // DisplayName has no setter of its own, so it is announced after each refresh to make
            // bindings re-read it.
            OnPropertyChanged("DisplayName");
            if (isFirstRefresh)
            {
                // Runs only on the first refresh, even if either FPGA refresh returned false.
                this.VDXFpga.RestoreConfigSettingsToCurrent();
            }
            return isRack;
        }
    }
}
