/*
 * Presents an EX expansion card through IExpansionCard. The constructor creates the EXFpga that
 * performs all of the card's reads. RefreshData reads both FPGA pages through that object and then
 * raises a change notification for DisplayName. On the first refresh it also calls
 * RestoreConfigSettingsToCurrent.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
  public class EXExpansion : FormattedData, IExpansionCard
  {

    #region Constructor

    public EXExpansion(CommController comms, bool isFarCard, Slots slot)
    {
      EXFpga = new EXFpga(comms, isFarCard, slot);  
    }

    #endregion

    #region Fields


    private bool _isOpen;

    #endregion

    #region Properties

    public bool IsOpen
    {
      get { return _isOpen; }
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
        // The label is built by joining the Slot value, in its string form, with a role suffix
        // taken from IsConsole.
        return EXFpga.IsConsole 
          ? "Expansion " + EXFpga.Slot + ": EX - Console" 
          : "Expansion " + EXFpga.Slot + ": EX - Remote";
      }
    }

    private EXFpga _exFpga;
    public EXFpga EXFpga
    {
      get { return _exFpga; }
      set
      {
        _exFpga = value;
        OnPropertyChanged("EXFpga");
      }
    }
    #endregion

    #region Methods

    public bool RefreshData(bool isFirstRefresh)
    {
      bool success = true;
      // The non-short-circuit & means RefreshFPGA1 still runs after RefreshFPGA0 fails, and the
      // result is true only when both calls succeed.
      success = success & EXFpga.RefreshFPGA0(EXFpga.IsFarCard);
      success = success & EXFpga.RefreshFPGA1(EXFpga.IsFarCard);
      
      // The console/remote role may change after a refresh.
      OnPropertyChanged("DisplayName");

      // RestoreConfigSettingsToCurrent runs only after the first refresh's reads, and it runs even
      // if those reads failed.
      if (isFirstRefresh)
      {
        EXFpga.RestoreConfigSettingsToCurrent();
      }

      return success;
    }
    #endregion
  }
}
