/*
 * Holds one article of the daily recommendation list. It uses the same pattern as the other
 * recommendation item: top_count and is_praise raise PropertyChanged only on a real change, and
 * the other fields are plain auto-properties. Two read-only properties are worked out on every
 * read: week turns addtime_week into a weekday character, and localPrice turns price into display
 * text. Neither raises an event, so a view bound to them is not told when addtime_week or price
 * change after binding.
 */
using System.ComponentModel;

namespace NorleDex.Common.Models.EveryDayRecommend
{   
    /// <summary>
    /// 每日推荐--一段文章
    /// </summary>
    public class EveryDayArticle : INotifyPropertyChanged
    {
        public string id { get; set; }
        /// <summary>
        /// 音频标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string note { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 点赞数
        /// </summary>
        private string _top_count;
        /// <summary>
        /// A string compare decides whether to notify, so reassigning equal text such as "5" over
        /// "5" fires no event.
        /// </summary>
        public string top_count { 
            get
            {
                return _top_count;
            }
            set
            {
                if (_top_count != value)
                {
                    _top_count = value;
                    OnPropertyChanged("top_count");
                }
            }
        }
        /// <summary>
        /// 评论数
        /// </summary>
        public string reply_count { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// logo
        /// </summary>
        public string logo { get; set; }
        /// <summary>
        /// 发表时间
        /// </summary>
        public string addtime { get; set; }
        /// <summary>
        /// 封面
        /// </summary>
        public string cover_img { get; set; }
        /// <summary>
        /// 日
        /// </summary>
        public string addtime_day { get; set; }
        /// <summary>
        /// 星期几
        /// </summary>
        public string addtime_week { get; set; }
        private int _is_praise;
        /// <summary>
        /// The event is raised only on an actual transition, for example from 0 to 1 when a like is
        /// added.
        /// </summary>
        public int is_praise {
            get
            {
                return _is_praise;
            }
            set
            {
                if (_is_praise != value)
                {
                    _is_praise = value;
                    OnPropertyChanged("is_praise");
                }
            }
        }
        public string week
        {
            get
            {
                string s = "";
                // Maps "1" through "7", with "7" giving Sunday's 日. Any other value, including
                // "0", "8" or null, matches no case, so the empty string is returned. A null
                // string in a switch raises no exception. For example, addtime_week "3" returns
                // "三".
                switch (this.addtime_week)
                {
                    case "1": s = "一";
                        break;
                    case "2": s = "二";
                        break;
                    case "3": s = "三";
                        break;
                    case "4": s = "四"; 
                        break;
                    case "5": s = "五"; 
                        break;
                    case "6": s = "六"; 
                        break;
                    case "7": s = "日"; 
                        break;
                }
                return s;
            }
        }
        public string localPrice
        {
            get
            {
                // Only the exact text "0.00" shows as free. Every other value is prefixed with "￥
                // ", so "9.90" becomes "￥ 9.90".
                if (this.price == "0.00")
                {
                    return "免费";
                }
                else
                {
                    return "￥ " + this.price;
                }
            }
        }

        #region 通知
        //事件声明
        public event PropertyChangedEventHandler PropertyChanged;

        //方法声明
        public void OnPropertyChanged(string propertyName = "")
        {
            // No event is raised while nothing is subscribed. Calling with no argument sends the
            // empty name, which listeners read as every property having changed.
            if (this.PropertyChanged != null)
            {
                //通知propertyname 值改变
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
