/*
 * Holds one item of the personal recommendation list. Most fields are plain auto-properties.
 * top_count and is_praise use backing fields whose setters call OnPropertyChanged only when the
 * new value differs, so a like updates bound views without extra events. localPrice is worked out
 * from price on every read and raises no event of its own, so changing price after binding does
 * not refresh it. OnPropertyChanged is the only place the event fires, and the name passed must
 * match the property exactly for a binding to pick it up.
 */
using System.ComponentModel;

namespace NorleDex.Common.Models.PersonRecommend
{
    /// <summary>
    /// 个性化推荐页--item
    /// </summary>
    public class ItemForPersonRecommend : INotifyPropertyChanged
    {
        /// <summary>
        /// 个性化推荐页--item
        /// </summary>
        public ItemForPersonRecommend()
        {
        }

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
        /// The count is kept as text, and != on strings compares values, so setting the same text
        /// again raises nothing. Going from null to "" counts as a change.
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
        /// logo
        /// </summary>
        public string logo { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// 封面
        /// </summary>
        public string cover_img { get; set; }
        /// <summary>
        /// 发表时间
        /// </summary>
        public string addtime { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public string uid { get; set; }
        /// <summary>
        /// 发表者
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string face { get; set; }
        /// <summary>
        /// Starts at 0 until set. Going from 0 to 1 notifies once, and setting 1 again notifies
        /// nothing.
        /// </summary>
        private int _is_praise;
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
        public string localPrice
        {
            get
            {
                // This is an exact string match, so only "0.00" gives the free label. "0", "0.0"
                // or null go to the else branch. For example, "12.50" gives "￥ 12.50", and null
                // gives "￥ " because concatenation treats null as empty.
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
            // Skips raising when no handler is subscribed. With the empty default name, listeners
            // take it to mean that all properties changed.
            if (this.PropertyChanged != null)
            {
                //通知propertyname 值改变
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
