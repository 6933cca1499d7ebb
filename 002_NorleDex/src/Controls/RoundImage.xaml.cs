using System.Windows.Controls;

namespace NorleDex.Controls
{
    /// <summary>
    /// Interaction logic for RoundImage.xaml
    /// </summary>
    public partial class RoundImage : UserControl
    {
        public RoundImage()
        {
            InitializeComponent();
        }
    }
}
