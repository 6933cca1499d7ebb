/*
 * Holds one wallpaper picker tile's picture, file path, click command and add-tile flag as plain
 * properties, and raises PropertyChanged only for IsSelected, so a bound view sees selection
 * changes but not later edits to the other properties.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NorleDex.WindowViews.WanJi
{
    public class WallPaperImageItem : INotifyPropertyChanged
    {
        public bool IsAdd
        {
            get;
            set;
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // Compares first, so assigning the current value again raises no event.
                if(this.isSelected!=value)
                {
                    this.isSelected = value;
                    OnNotifyPropertyChanged("IsSelected");
                }
            }
        }


        public BitmapSource Image
        {
            get;
            set;
        } 

        public string ImagePath
        {
            get;
            set;
        }

        public ICommand Command
        {
            get;
            set;
        } 

        public WallPaperImageItem(bool IsAdd, BitmapSource Image, string ImagePath, ICommand Command)
        {
            this.IsAdd = IsAdd;

            this.Image = Image;

            this.ImagePath = ImagePath;

            this.Command = Command;

            // The field already defaults to false, so this line never raises PropertyChanged.
            this.IsSelected = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnNotifyPropertyChanged(string propertyName = "")
        {
            // The null check keeps the call from throwing when no handler is attached.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
