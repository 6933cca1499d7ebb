namespace NorleDex.Controls
{
    /// <summary>
    /// Numeric values are fixed explicitly, so they must stay stable wherever they are stored or
    /// compared as integers.
    /// </summary>
    public enum WanJiType
    {
        /// <summary>
        /// 加速
        /// </summary>
        SpeedUp = 0,

        /// <summary>
        /// 系统瘦身
        /// </summary>
        SystenClean = 1,

        /// <summary>
        /// 电池管理
        /// </summary>
        BatteryManager = 2,

        ShortCut = 3,

        DeviceInfo = 4,

        /// <summary>
        /// 指南针
        /// </summary>
        Compass = 5,

        /// <summary>
        /// 壁纸
        /// </summary>
        WallPaper = 6,

        /// <summary>
        /// 网速测试
        /// </summary>
        NetworkSpeedTest = 7,

        /// <summary>
        /// 屏幕检测
        /// </summary>
        ScreenCheck = 8,

        /// <summary>
        /// 手势
        /// </summary>
        Gesture = 9,
    }

    /// <summary>
    /// 壁纸控件事件参数
    /// </summary>
    public class WallPaperEventArgs : System.EventArgs
    {
        public WallPaperEventArgs(WallPaperEventType eventType, object tag)
        {
            EventType = eventType;
            WallPaperItem = tag;
        }

        public WallPaperEventType EventType { get; private set; }

        public object WallPaperItem { get; private set; }
    }

    /// <summary>
    /// Values follow declaration order from zero, so inserting a member shifts later numbers.
    /// </summary>
    public enum WallPaperEventType
    {
        ImageDelete,
        SetWallPaper,
        AddWallPaper
    }

}
