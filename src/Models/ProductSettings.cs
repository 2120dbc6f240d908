/*
 * Three bindable value types pair a display label with an integer key, and the pattern type also
 * carries an image path and description text. Each property setter stores the value and then
 * raises PropertyChanged with the property's name, so a bound view is told whenever any member is
 * reassigned. The constructors assign through those same setters, but no handler can be attached
 * yet, so nothing is raised during construction. The types share no state and need no call order
 * beyond construction.
 */
using System;
using System.ComponentModel;

namespace Model914.Diagnostics.Models
{
    //this class defines list items that are part of the visual setting buttons.
    //name is visual name shown on buttons and val is machine consumable key
    public class VideoMode : INotifyPropertyChanged
    {
        private string _name;
        private int _val;

        public VideoMode(string name, int val)
        {
            Name = name;
            Val = val;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public int Val
        {
            get { return _val; }
            set { _val = value; OnPropertyChanged("Val"); }
        }

        /// <summary>
        /// The field: target applies NonSerialized to the event's hidden delegate field, so the
        /// subscriber list is left out when the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscriber the event is null and nothing is raised; being virtual, a subclass
        /// can override it to add work on every change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Mirrors VideoMode member for member, with its own PropertyChanged event and raise method.
    /// </summary>
    public class VideoFrequency : INotifyPropertyChanged
    {
        private string _name;
        private int _val;

        public VideoFrequency(string name, int val)
        {
            Name = name;
            Val = val;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public int Val
        {
            get { return _val; }
            set { _val = value; OnPropertyChanged("Val"); }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Adds an image path and a description to the label and key pair; all four members notify on
    /// change.
    /// </summary>
    public class VideoPattern : INotifyPropertyChanged
    {
        private string _name;
        private string _image;
        private string _description;
        private int _val;

        /// <summary>
        /// The imagePath argument is stored as Image; no argument is checked for null and the path
        /// is not checked for existence.
        /// </summary>
        public VideoPattern(string name, string imagePath, string description, int val)
        {
            Name = name;
            Image = imagePath;
            Description = description;
            Val = val;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public string Image
        {
            get { return _image; }
            set { _image = value; OnPropertyChanged("Image"); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        public int Val
        {
            get { return _val; }
            set { _val = value; OnPropertyChanged("Val"); }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
