/*
 * Holds one set of Ethernet port configuration choices: auto-negotiation, remote speed sync, link
 * fault pass-through, forced speed and duplex, six advertise flags, and a master/slave setting
 * with its preference. Each value sits in a private backing field behind a property. Each setter
 * stores the value and then raises a change notification naming that property. No setter checks
 * the new value or compares it with the old one, so assigning the same value notifies again. No
 * code in the class reads or writes hardware, so values change only when a caller assigns them.
 */
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
  /// <summary>
  /// Unlike EthernetPhy, this class hands no raw-data layout to its FormattedData base, and none of
  /// its properties decode raw bytes.
  /// </summary>
  public class EXCuPort : FormattedData
  {
    #region Constructors

    /// <summary>
    /// Leaves all state at the field initializer values: auto-negotiation on, every advertise flag
    /// on, and the remaining settings at their types' default values.
    /// </summary>
    public EXCuPort()
    {
    }


    #endregion

    #region Fields

    /// <summary>
    /// Auto-negotiation starts as AutoNegEnabled, while the forced speed and duplex fields below
    /// keep their default values until a caller assigns them.
    /// </summary>
    private EthernetForceSetting _exAutoNegotiateSetting = EthernetForceSetting.AutoNegEnabled;
    /// <summary>
    /// These two fields have no initializer, so they start at the default value of their types.
    /// </summary>
    private EthernetSpeedSyncSetting _exRemoteLinkSpeedSyncSetting;
    private EthernetLfptSetting _exLinkFaultPassThroughSetting;
    /// <summary>
    /// All six advertise flags start Enabled, so a new object offers every speed and duplex
    /// combination until a caller clears one.
    /// </summary>
    private AdvertiseSetting _advertise10BTFull = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise100BTFull = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise1000BTFull = AdvertiseSetting.Enabled;

    private AdvertiseSetting _advertise10BTHalf = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise100BTHalf = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise1000BTHalf = AdvertiseSetting.Enabled;

    /// <summary>
    /// The master/slave setting and preference start at their types' default values.
    /// </summary>
    private EthernetMSSetting _phyManualSetting;
    private EthernetMSPreference _phyMSPreference;

    /// <summary>
    /// This field is typed LinkSpeedSettings, while EthernetPhy declares its same-named field as
    /// KSZ9201LinkSpdSettings, so copying a value between the two classes needs the types matched
    /// up.
    /// </summary>
    private LinkSpeedSettings _ethernetForceSpeedSetting;
    private LinkDuplexSettings _ethernetForceDuplexSetting;
    #endregion

    #region Properties
    
    /// <summary>
    /// The notification is raised after the field is written, so a handler that reads the property
    /// back sees the new value.
    /// </summary>
    public EthernetForceSetting ExAutoNegotiateSetting
    {
      get { return _exAutoNegotiateSetting; }
      set 
      { 
        _exAutoNegotiateSetting = value;
        OnMyPropertyChanged("ExAutoNegotiateSetting");
      }
    }

    public EthernetSpeedSyncSetting ExRemoteLinkSpeedSyncSetting
    {
      get { return _exRemoteLinkSpeedSyncSetting; }
      set 
      {
        _exRemoteLinkSpeedSyncSetting = value;
        OnMyPropertyChanged("ExRemoteLinkSpeedSyncSetting");
      }
    }

    public EthernetLfptSetting ExLinkFaultPassThroughSetting
    {
      get { return _exLinkFaultPassThroughSetting; }
      set
      {
        _exLinkFaultPassThroughSetting = value;
        OnMyPropertyChanged("ExLinkFaultPassThroughSetting");
      }
    }

    public LinkSpeedSettings EthernetForceSpeedSetting
    {
        get { return _ethernetForceSpeedSetting; }
        set
        {
            _ethernetForceSpeedSetting = value;
            OnMyPropertyChanged("EthernetForceSpeedSetting");
        }
    }

    public LinkDuplexSettings EthernetForceDuplexSetting
    {
        get { return _ethernetForceDuplexSetting; }
        set
        {
            _ethernetForceDuplexSetting = value;
            OnMyPropertyChanged("EthernetForceDuplexSetting");
        }
    }

    public AdvertiseSetting Advertise10BTFull
    {
      get { return _advertise10BTFull; }
      set 
      { 
        _advertise10BTFull = value;
        OnMyPropertyChanged("Advertise10BTFull");
      }
    }

    public AdvertiseSetting Advertise100BTFull
    {
      get { return _advertise100BTFull; }
      set 
      { 
        _advertise100BTFull = value;
        OnMyPropertyChanged("Advertise100BTFull");
      }
    }

    public AdvertiseSetting Advertise1000BTFull
    {
      get { return _advertise1000BTFull; }
      set 
      { 
        _advertise1000BTFull = value;
        OnMyPropertyChanged("Advertise1000BTFull");
      }
    }

    public AdvertiseSetting Advertise10BTHalf
    {
      get { return _advertise10BTHalf; }
      set 
      { 
        _advertise10BTHalf = value;
        OnMyPropertyChanged("Advertise10BTHalf");
      }
    }

    public AdvertiseSetting Advertise100BTHalf
    {
      get { return _advertise100BTHalf; }
      set 
      { 
        _advertise100BTHalf = value;
        OnMyPropertyChanged("Advertise100BTHalf");
      }
    }

    public AdvertiseSetting Advertise1000BTHalf
    {
      get { return _advertise1000BTHalf; }
      set 
      { 
        _advertise1000BTHalf = value;
        OnMyPropertyChanged("Advertise1000BTHalf");
      }
    }
    /// <summary>
    /// This setter and the next raise OnPropertyChanged, while the setters above raise
    /// OnMyPropertyChanged; both helpers take the property name as a string.
    /// </summary>
    public EthernetMSSetting PhyManualSetting
    {
        get { return _phyManualSetting; }
        set
        {
            _phyManualSetting = value;
            OnPropertyChanged("PhyManualSetting");
        }
    }

    public EthernetMSPreference PhyMSPreference
    {
        get { return _phyMSPreference; }
        set
        {
            _phyMSPreference = value;
            OnPropertyChanged("PhyMSPreference");
        }
    }
    #endregion
  }
}
