/*
 * Item model holding a type, save path, title, icon, state and action, plus a display width
 * derived from the main window's current width.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace NorleDex.Models
{
    public class Speed : INotifyPropertyChanged
    {
        #region 属性
        public string type { get; set; }
        public string savepath { get; set; }
        public string title { get; set; }
        public ImageSource icon { get; set; }
        public bool state { get; set; }
        public string Action { get; set; }

        /// <summary>
        /// Worked out anew on every read, so PublicStatic.MainWindow must already hold a window; a
        /// width of 1000 yields 780.
        /// </summary>
        public double CurrentWidth => PublicStatic.MainWindow.Width - 220;
        #endregion

        #region 事件
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region 方法
        // 属性涉及变化时 执行通知
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
