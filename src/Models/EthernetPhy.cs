/*
 * Models an Ethernet PHY by reading two 256-byte pages over I2C into the FormattedData raw store,
 * under the keys PHYREAD and PHYWRITE. Status properties decode bits of the PHYREAD page into link
 * state, capabilities, negotiated speed and duplex, forced settings and the master/slave role. The
 * static RawDataConfigs table gives the base constructor the page layout before the constructor
 * body runs. The decoding properties are meant to be read after RefreshPHYREAD has succeeded. The
 * advertise, force and master/slave properties only hold values and raise notifications; no code
 * in this class sends them to the device.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
  public class EthernetPhy : FormattedData
  {
    #region Constructor

    /// <summary>
    /// Stores the controller that both refresh methods use for their I2C reads.
    /// </summary>
    public EthernetPhy(CommController comms)
      : base(RawDataConfigs) // Pass the structure of our raw data as a collection of dictionaries
    {
      MyCommController = comms;

    }
    #endregion

    #region Fields


    private CommController _myCommController;
    private AdvertiseSetting _advertise10BTFull = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise100BTFull = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise1000BTFull = AdvertiseSetting.Enabled;

    private AdvertiseSetting _advertise10BTHalf = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise100BTHalf = AdvertiseSetting.Enabled;
    private AdvertiseSetting _advertise1000BTHalf;

    private EthernetMSSetting _phyManualSetting;
    private EthernetMSPreference _phyMSPreference;

    private KSZ9201LinkSpdSettings _ethernetForceSpeedSetting;
    private LinkDuplexSettings _ethernetForceDuplexSetting;

    #endregion
    
    #region Properties

    public CommController MyCommController
    {
      get { return _myCommController; }
      set
      {
        _myCommController = value;
        OnMyPropertyChanged("MyCommController");
      }
    }

    public bool LinkUp
    {
        get
        {
            // The link reads as down whenever byte 1 has bit 3 set, whatever byte 2 holds.
            // Otherwise the result follows bit 2 of byte 2.
            return (_rawData[PHYREAD][1]).BitIsSet(3) ? false : (_rawData[PHYREAD][2]).BitIsSet(2);
                   
        }
    }        
    /// <summary>
    /// Each capability flag comes from a fixed byte of the PHYREAD page: 100BT full from byte 9 bit
    /// 0, and 100BT half, 10BT full and 10BT half from byte 8 bits 7, 6 and 5.
    /// </summary>
    public bool Is100BTFullCapable
    {
        get
        {
            return (_rawData[PHYREAD][9]).BitIsSet(0);            
        }
    }

    public bool Is100BTHalfCapable
    {
        get
        {
            return (_rawData[PHYREAD][8]).BitIsSet(7);

        }
    }

    public bool Is10BTFullCapable
    {
        get
        {
            return (_rawData[PHYREAD][8]).BitIsSet(6);
        }
    }

    public bool Is10BTHalfCapable
    {
        get
        {
            return (_rawData[PHYREAD][8]).BitIsSet(5);

        }
    }

    /// <summary>
    /// Both 1000BT flags come from byte 19, bit 1 for full and bit 0 for half. The same byte
    /// supplies IsMasterPrefered from bit 2 and IsMSManual from bit 4.
    /// </summary>
    public bool Is1000BTFullCapable
    {
        get
        {
            return (_rawData[PHYREAD][19]).BitIsSet(1);
            
        }
    }

    public bool Is1000BTHalfCapable
    {
        get
        {
            return (_rawData[PHYREAD][19]).BitIsSet(0);            
        }
    }

    /// <summary>
    /// The single | on two bools evaluates both sides, and either duplex mode is enough for the
    /// speed to count as supported.
    /// </summary>
    public bool Is10BTCapable
    {
        get { return Is10BTFullCapable | Is10BTHalfCapable; }
    }

    public bool Is100BTCapable
    {
        get { return Is100BTFullCapable | Is100BTHalfCapable; }
    }

    public bool Is1000BTCapable
    {
        get { return Is1000BTFullCapable | Is1000BTHalfCapable; }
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

   public bool IsMasterPrefered
    {
        get
        {
            return(_rawData[PHYREAD][19]).BitIsSet(2);
        }
    }

    public bool IsMSManual
    {
        get
        {
            return (_rawData[PHYREAD][19]).BitIsSet(4);
        }
    }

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


    /// <summary>
    /// Speeds are tested from fastest to slowest, so when several bits of byte 62 are set the
    /// highest one wins; for example, bits 6 and 4 both set give Link1000BT. When the link is down,
    /// Unknown is returned without reading byte 62.
    /// </summary>
    public LinkSpeed EthernetLinkSpeed
    {
        get 
        {
          if (!LinkUp) return LinkSpeed.Unknown;
          if (_rawData[PHYREAD][62].BitIsSet(6)) return LinkSpeed.Link1000BT;  // PHY 0x1F bit 0x6 = 1000 Mbit
          if (_rawData[PHYREAD][62].BitIsSet(5)) return LinkSpeed.Link100BT;   // PHY 0x1F bit 0x5 = 100 Mbit
          if (_rawData[PHYREAD][62].BitIsSet(4)) return LinkSpeed.Link10BT;    // PHY 0x1F bit 0x4 = 10 Mbit

          return LinkSpeed.Unknown;
        }
    }
    
    public LinkDuplex EthernetDuplex
    {
        get 
        {
          // Any link that is up and has bit 3 of byte 62 clear reports Half.
          if (!LinkUp) return LinkDuplex.Unknown;
          if (_rawData[PHYREAD][62].BitIsSet(3)) return LinkDuplex.Full;     // PHY 0x1F bit 0x3 = Full Duplex
          return LinkDuplex.Half;
        }
    }

    public LinkSpeed ForcedSpeed
    {
      get
      {
        // Builds a two-bit code: byte 0 bit 6 adds 2 and byte 1 bit 5 adds 1. With only byte 1 bit
        // 5 set the code is 1, giving Link100BT, and with neither bit set the code is 0, giving
        // Link10BT. With both bits set the code is 3, which no case matches, so Unknown is
        // returned.
        int result = _rawData[PHYREAD][0].BitIsSet(6) ? 2 : 0; // 0x0 0x6 = Force 1000/1G
        result = _rawData[PHYREAD][1].BitIsSet(5) ? result | 1 : result; // 0x1 0x5 = Force 100M

        switch(result)
        {
          case 0: return LinkSpeed.Link10BT;
          case 1: return LinkSpeed.Link100BT;
          case 2: return LinkSpeed.Link1000BT;
        }
        return LinkSpeed.Unknown;
      }
    }

    public LinkDuplex ForcedDuplex
    {
      get
      {
        // Unlike EthernetDuplex, this property does not check LinkUp; the result depends only on
        // byte 1 bit 0.
        if (_rawData[PHYREAD][1].BitIsSet(0)) // 0x1 0x0 = Full Duplex Force
          return LinkDuplex.Full;
        return LinkDuplex.Half;
      }
    }
 
    public KSZ9201LinkSpdSettings EthernetForceSpeedSetting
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

    /// <summary>
    /// Returns text instead of an enum: "Unknown" while the link is down, and otherwise "Master" or
    /// "Slave" from byte 62 bit 2.
    /// </summary>
    public string IsMaster
    {
        get
        {
           if (!LinkUp) return "Unknown";
           return _rawData[PHYREAD][62].BitIsSet(2) ? "Master" : "Slave";
        }
    }
   
    public bool AutoNegotiateStatus
    {
        get
        {
            // Reads bit 4 of byte 1, the same byte whose bits 0, 3 and 5 feed ForcedDuplex, LinkUp
            // and ForcedSpeed.
            return (_rawData[PHYREAD][1]).BitIsSet(4);
        }

    }

    #endregion

    #region Methods

    public bool RefreshPHYREAD(bool isFarCard)
    {
      // Chooses the I2C address by card side: 100 for the far card and 68 otherwise.
      // RefreshPHYWRITE uses 101 and 69 in the same way.
      int cc = isFarCard ? 100 : 68;

      bool success = true;
      byte[] data = new byte[FullPageSize];

      // The && would skip the read if success were already false, but it is always true at this
      // point. The read passes 0 and FullPageSize.
      success = success && MyCommController.I2CRead(cc, 0, FullPageSize, out data);

      // The stored page is replaced only on success, so after a failed read every decoding
      // property keeps reporting from the last good page.
      if (success)
        this[PHYREAD] = data;

      return success;
    }

    public bool RefreshPHYWRITE(bool isFarCard)
    {
      int cc = isFarCard ? 101 : 69;

      bool success = true;
      byte[] data = new byte[FullPageSize];

      // This method also calls I2CRead, so the PHYWRITE page is read from the device rather than
      // written to it.
      success = success && MyCommController.I2CRead(cc, 0, FullPageSize, out data);

      if (success)
        this[PHYWRITE] = data;

      return success;
    }
    #endregion

    #region Constants

    /// <summary>
    /// Sets the byte size of each page; it is used for the read buffers, for the read calls and for
    /// both entries in RawDataConfigs.
    /// </summary>
    public const int FullPageSize = 256;

    /// <summary>
    /// These keys index the base raw-data store and must match the keys in RawDataConfigs.
    /// </summary>
    private const string PHYREAD = "PHYREAD";
    private const string PHYWRITE = "PHYWRITE";

    #endregion

    // PHYREAD and PHYWRITE fields
    #region Readonly

    private static readonly Dictionary<string, int>
      RawDataConfigs = new Dictionary<string, int>
                         {
                           { PHYREAD, FullPageSize },
                           { PHYWRITE, FullPageSize }
                         };
    #endregion
  }
}
