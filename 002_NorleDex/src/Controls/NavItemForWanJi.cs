/*
 * Describes one navigation entry: its label, normal and highlighted icons, and tool type.
 */
using System.Windows.Media;
namespace NorleDex.Controls
{
    public class NavItemForWanJi
    {
        public string Name { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource ImageActive { get; set; }
        public WanJiType NavItemType { get; set; }
    }
}
