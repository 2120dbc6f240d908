/*
 * Holds a name and integer value pair and raises PropertyChanged on each set, so a bound view can
 * show the name and use the value.
 */
using System;
using System.ComponentModel;

namespace Model914.Diagnostics.Models
{
    public class VideoFormat : INotifyPropertyChanged
    {
        private string _name;
        private int _val;

        public VideoFormat(string name, int val)
        {
            Name = name;
            Val = val;
        }

        public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }
        public int Val { get { return _val; } set { _val = value; OnPropertyChanged("Val"); } }



	    #region INotifyPropertyChanged Implementation
	    [field:NonSerialized]
	    public event PropertyChangedEventHandler PropertyChanged;
	    /// <summary>
	    /// Raises the event only when a handler is attached.
	    /// </summary>
	    protected virtual void OnPropertyChanged(string propertyName)
	    {
		    if (PropertyChanged != null)
		    {
			    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		    }
	    }
        #endregion
    }
}
