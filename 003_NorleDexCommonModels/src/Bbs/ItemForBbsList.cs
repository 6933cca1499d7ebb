/*
 * Holds one row of the forum post list. Only praise and is_praise notify, and they do so only when
 * their value changes, so a like can update the row in place. question and user_medal are plain
 * Lists, so changes inside them are not reported. uid and user_grade are strings here, while the
 * detail model holds them as ints.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace NorleDex.Common.Models.Bbs
{
    public class ItemForBbsList : INotifyPropertyChanged
    {
        public int _id { get; set; }

        public int reply_count { get; set; }

        public int cid { get; set; }
        public string cname { get; set; }

        public int is_best { get; set; }

        public int is_top { get; set; }

        public string addtime_date { get; set; }

        public int is_show_img { get; set; }

        public string breviary_img { get; set; }

        public List<DtaComtContent> question { get; set; }

        public string uid { get; set; }

        public string username { get; set; }

        public string face { get; set; }

        public string user_grade { get; set; }

        public List<User_Medal> user_medal { get; set; }

        /// <summary>
        /// Backing field for the like count. It starts at 0 and is changed only through the setter
        /// below, so every real change raises "praise".
        /// </summary>
        private int _praise;
        public int praise
        {
            get
            {
                return _praise;
            }
            set
            {
                if (_praise != value)
                {
                    _praise = value;
                    OnPropertyChanged("praise");
                }
            }
        }

        /// <summary>
        /// Like state of the current row. The setter fires "is_praise" only on a real change, so
        /// toggling it together with praise yields two separate notifications.
        /// </summary>
        private int _is_praise;
        public int is_praise
        {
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

        /// <summary>
        /// 帖子类型 （0待审1通过，2未通过）
        /// </summary>
        public int is_check { get; set; }

        /// <summary>
        /// 资料类型
        /// </summary>
        public int resource { get; set; }

        #region 通知
        //事件声明
        public event PropertyChangedEventHandler PropertyChanged;

        //方法声明
        public void OnPropertyChanged(string propertyName = "")
        {
            // Skips raising while nothing is subscribed. An empty name tells listeners to re-read
            // every property.
            if (this.PropertyChanged != null)
            {
                //通知propertyname 值改变
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
