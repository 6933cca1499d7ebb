/*
 * Holds the detail of one forum post or reply. It implements INotifyPropertyChanged, but every
 * property is auto-implemented, so the event only fires when outside code calls OnPropertyChanged
 * with a property name after setting a value. user_medal and content are ObservableCollections, so
 * bound lists see items added or removed inside them. Assigning a new collection to either
 * property is not reported. Status fields are ints with coded values, and parent_id 0 marks an
 * item that answers no other comment.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace NorleDex.Common.Models.Bbs
{
    public class BBSDetailsContentDM : INotifyPropertyChanged
    {
        /// <summary>
        /// 资料类型
        /// </summary>
        public int resource { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        public int _id { get; set; }

        /// <summary>
        /// 回复评论-父id，0表示没有父id
        /// </summary>
        public int parent_id { get; set; }

        /// <summary>
        /// 回复评论-父评论内容
        /// </summary>
        public string question { get; set; }

        /// <summary>
        /// 专区id
        /// </summary>
        public int cid { get; set; }

        /// <summary>
        /// 发帖时附带应用ID
        /// </summary>
        public string app_content { get; set; }

        /// <summary>
        /// 发帖时附带应用Appid
        /// </summary>
        public string app_id { get; set; }

        /// <summary>
        /// 评论数量
        /// </summary>
        public int reply_count { get; set; }
        /// <summary>
        /// This plain auto-property raises nothing when set, unlike praise in ItemForBbsList. A
        /// view bound to it refreshes only if OnPropertyChanged("praise") is called after the count
        /// changes.
        /// </summary>
        public int praise { get; set; }
        /// <summary>
        /// 1精华2置顶3普通
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 0待审核1通过2未通过
        /// </summary>
        public int is_check { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        public int uid { get; set; }

        /// <summary>
        /// 发表者
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// 发表者头像
        /// </summary>
        public string face { get; set; }

        /// <summary>
        /// 用户等级
        /// </summary>
        public int user_grade { get; set; }

        /// <summary>
        /// 用户勋章
        /// </summary>
        public ObservableCollection<DetailsUser_Medal> user_medal { get; set; }

        /// <summary>
        /// 专区名称
        /// </summary>
        public string cname { get; set; }
        /// <summary>
        /// Raw post time, kept separately from addtime_date, which holds the text prepared for
        /// display. Nothing here keeps the two in step, so whoever sets one must set the other.
        /// </summary>
        public string addtime { get; set; }

        /// <summary>
        /// 评论时间展示处理
        /// </summary>
        public string addtime_date { get; set; }

        /// <summary>
        /// 最好的答案,0不是1是
        /// </summary>
        public int is_best { get; set; }

        /// <summary>
        /// 本人是否该收藏,0没收藏1已收藏
        /// </summary>
        public int is_favorite { get; set; }
        /// <summary>
        /// 是否置顶,0不,1是
        /// </summary>
        public int is_top { get; set; }

        /// <summary>
        /// 帖子内容
        /// </summary>
        public ObservableCollection<DetailsContent> content { get; set; }


        /// <summary>
        /// 活动id
        /// </summary>
        public string ms_id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// logo
        /// </summary>
        public string logo { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }

        #region 通知
        //事件声明
        public event PropertyChangedEventHandler PropertyChanged;

        //方法声明
        public void OnPropertyChanged(string propertyName = "")
        {
            // The event is skipped when no handler is subscribed. The name passed must be spelled
            // exactly as the property for bindings to match it.
            if (this.PropertyChanged != null)
            {
                //通知propertyname 值改变
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
