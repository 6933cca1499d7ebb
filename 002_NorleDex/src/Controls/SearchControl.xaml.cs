/*
 * Backs the search control's XAML view: the constructor loads its layout, and a handler receives
 * left-button releases on the search image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorleDex.Controls
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        public SearchControl()
        {
            InitializeComponent();
        }

        private void ImageForSearch_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           
        }
    }
}
