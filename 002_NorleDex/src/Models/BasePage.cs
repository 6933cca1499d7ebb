/*
 * A Page that is its own binding source and can raise PropertyChanged for whichever member calls
 * its notifier.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace NorleDex.Models
{
    public class BasePage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// From a property setter with no argument, the compiler passes that property's name, so
        /// XAML bindings on this page refresh.
        /// </summary>
        public void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public BasePage()
        {
            this.DataContext = this;
        }
    }
}
