/*
 * Tile entry whose image path and count colour both follow from its name.
 */
namespace NorleDex.Common.Models.MainPage
{
    public class AppTypeModel
    {
        private string _name;
        /// <summary>
        /// Computed from name on each read. For example, name 游戏 gives ../Assets/MainPage/游戏.png,
        /// and a null name gives ../Assets/MainPage/.png.
        /// </summary>
        public string imageUri
        {
            get
            {
                return "../Assets/MainPage/" + name + ".png";
            }
        }
        public string id { get; set; }
        public string name
        {
            get { return _name; }
            set
            {
                // Assigning the current value again does nothing. A name outside the listed cases
                // still updates _name but leaves countColor as it was, which stays null if it was
                // never set.
                if (_name != value)
                {
                    _name = value;
                    switch (_name)
                    {
                        case "每日推荐":
                            countColor = "#97cf34";
                            break;
                        case "大家推荐":
                            countColor = "#f98863";
                            break;
                        case "游戏":
                        case "软件":
                            countColor = "#77c8bf";
                            break;
                        case "活动专题":
                            countColor = "#65bede";
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        public string count { get; set; }
        public string countColor { get; set; }
    }
}
