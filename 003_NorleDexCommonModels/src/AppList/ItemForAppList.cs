/*
 * Holds one list item's fields as plain strings and raises change notifications only for the like
 * count and the liked flag. A bound view can therefore refresh those two values in place. The
 * other properties are auto-properties that never notify, so changes to them after binding are not
 * shown.
 */
using System;
using System.ComponentModel;

namespace NorleDex.Common.Models.AppList
{
    public class ItemForAppList : INotifyPropertyChanged
    {
        public string id { get; set; }
        public string title { get; set; }
        public string note { get; set; }
        public string content { get; set; }
        private string _top_count;
        public string top_count
        {
            get { return _top_count; }
            set
            {
                // Ordinal string comparison; assigning the same count skips the event, so the view
                // is not refreshed needlessly.
                if (_top_count != value)
                {
                    _top_count = value;
                    this.OnPropertyChanged("top_count");
                }
            }
        }
        public string reply_count { get; set; }
        public string logo { get; set; }
        public string price { get; set; }
        public string cover_img { get; set; }
        public string addtime { get; set; }
        public string uid { get; set; }
        public string username { get; set; }
        public string face { get; set; }

        /// <summary>
        /// 是否已点赞
        /// </summary>
        private int _is_praise;
        public int is_praise
        {
            get { return _is_praise; }
            set
            {
                // Notifies only on a real change, so setting the same flag again raises nothing.
                if (_is_praise != value)
                {
                    _is_praise = value;
                    this.OnPropertyChanged("is_praise");    //调用发送事件，传递参数
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;   //1、定义事件
        /// <summary>
        /// An empty name, the default, is conventionally read by bindings as "all properties
        /// changed".
        /// </summary>
        public void OnPropertyChanged(String propertyName = "")     //2、定义输出方法
        {
            // The event is null until a view subscribes.
            if (this.PropertyChanged != null)
            {
                //调用了一个事件时我们需要传递那个参数得时候只需要修改
                //PropertyChangedEventArgs这个参数就行了
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));    
            }
        }
    }
}
