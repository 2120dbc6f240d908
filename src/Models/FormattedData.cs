/*
 * Holds named raw byte arrays, each sized from a name-to-length list, and decodes integers from
 * them at given offsets. Derived classes read values through the Get helpers, and replacing an
 * array through the indexer raises PropertyChanged. The Get helpers use BitConverter, so byte
 * order follows the machine. A null array yields 0 in every helper except Get21BitSigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    [Serializable]
    public abstract class FormattedData : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves _rawData null, so the indexer and RawDataNames fail until a derived class assigns
        /// it.
        /// </summary>
        public FormattedData()
        {
        }
        /// <summary>
        /// Each pair gives a name and a byte length, and each array starts zero-filled; a repeated
        /// name makes Dictionary.Add throw.
        /// </summary>
        public FormattedData(IEnumerable<KeyValuePair<string,int>> rawDataConfigs)
        {
            _rawData = new Dictionary<string, byte[]>(rawDataConfigs.Count());
            rawDataConfigs.ToList().ForEach(kvp => _rawData.Add(kvp.Key, new byte[kvp.Value]));
            _properties = GetType().GetProperties().ToList();
        }
        

        [Browsable(false)]
        public IEnumerable<string> RawDataNames
        {
            get
            {
                return _rawData.Select(kvp => kvp.Key);
            }
        }

        public byte[] this[string rawDataArrayName]
        {
            get => _rawData[rawDataArrayName];
            // The new array replaces the old one without any check against the configured length.
            set
            {
                _rawData[rawDataArrayName] = value;
                OnPropertyChanged("Item[" + rawDataArrayName + "]");
            }

        }

        public ushort GetUInt16(byte[] data, int startLoc)
        {
            if (data == null) return 0;
            return BitConverter.ToUInt16(data, startLoc);
        }

        public uint GetUInt32(byte[] data, int startLoc)
        {
            if (data == null) return 0;
            return BitConverter.ToUInt32(data, startLoc);
        }

        public short GetInt16(byte[] data, int startLoc)
        {
            if (data == null) return 0;
            return BitConverter.ToInt16(data, startLoc);
        }

        /// <summary>
        /// Reads three bytes low byte first as a 21-bit two's-complement value. For example, 0x34,
        /// 0x12, 0x0F gives 0x0F1234. When bit 4 of the third byte is set, bits 21 to 31 are filled
        /// with ones.
        /// </summary>
        public int Get21BitSigned(byte[] data, int startLoc)
        {
            byte b0 = data[startLoc + 0];
            byte b1 = data[startLoc + 1];
            byte b2 = data[startLoc + 2];

            if (b2.BitIsSet(4))
            {
                b2 |= 0xE0;
                return (int)(0xFF000000 | (uint)b2 << 16 | (uint)b1 << 8 | (uint)b0);
            }
            else
            {
                b2 &= 0x1F; //Clear msb bts that don't belong to 
                return (int)(0x000000 | (uint)b2 << 16 | (uint)b1 << 8 | (uint)b0);
            }
        }

        public ulong GetUInt64(byte[] data, int startLoc)
        {
            if (data == null) return 0;
            return BitConverter.ToUInt64(data, startLoc);
        }



        /// <summary>
        /// The attribute keeps subscribers out of the serialized object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        
        


        [field: NonSerialized]
        public event PropertyChangedEventHandler MyPropertyChanged;

        protected virtual void OnMyPropertyChanged(String propertyName)
        {
            if (MyPropertyChanged != null)
            {
                MyPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Keyed by the names given to the constructor; the indexer and RawDataNames read it
        /// directly.
        /// </summary>
        protected Dictionary<string, byte[]> _rawData;
        private List<PropertyInfo> _properties;
    }
}
