/*
 * Presents one DX expansion card built around a DXFpga for the given comm controller, slot and
 * near or far side, and raises property-change notifications for views. RefreshData runs two FPGA
 * refresh calls, announces the computed display name and, on the first refresh only, restores
 * configuration settings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    public class DXExpansion : FormattedData, IExpansionCard
    {
        private bool _isOpen;
        private DXFpga _dXFpga;

        public DXExpansion(CommController comms, bool isFarCard, Slots slot)
        {
            DXFpga   = new DXFpga(comms, isFarCard, slot);
        }
        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; OnPropertyChanged("IsOpen"); }
        }

        public string DisplayName
        {
            get
            {
                // The name is computed on every read from the FPGA's slot and console flag, for
                // example "Expansion <slot>: DX - Console".
                if (!DXFpga.IsConsole)
                {
                    return "Expansion " + DXFpga.Slot.ToString() + ": DX - Remote";
                }
                else
                {
                    return "Expansion " + DXFpga.Slot.ToString() + ": DX - Console";
                }
            }
        }

        public DXFpga DXFpga
        {
            get { return _dXFpga; }
            set { _dXFpga = value; OnPropertyChanged("DXFpga"); }
        }

        public bool RefreshData(bool isFirstRefresh)
        {
            bool success = true;
            // On bools, &= does not short-circuit, so RefreshUnlock still runs after RefreshFPGA0
            // fails, and success stays true only if both calls return true.
            success &= DXFpga.RefreshFPGA0(DXFpga.IsFarCard);
            success &= DXFpga.RefreshUnlock(DXFpga.IsFarCard);
            

            // DisplayName has no setter, so its change is announced here, after the refresh calls
            // that may have changed the FPGA values it reads.
            OnPropertyChanged("DisplayName");
            if (isFirstRefresh)
            {
                DXFpga.RestoreConfigSettingsToCurrent();
            }
            return success;
        }
    }
}
