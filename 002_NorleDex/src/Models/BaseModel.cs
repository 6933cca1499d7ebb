/*
 * A base class that gives derived models a PropertyChanged event and a public way to raise it.
 */
using System.ComponentModel;

namespace NorleDex.Models
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called with no argument, it sends an empty name.
        /// </summary>
        public void OnPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
