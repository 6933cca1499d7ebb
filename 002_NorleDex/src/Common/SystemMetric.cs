namespace NorleDex.Common
{
    /// <summary>
    /// GetSystemMetrics 的索引
    /// </summary>
    public enum SystemMetric
    {
        /// <summary>
        /// 0 表示平板模式
        /// </summary>
        SM_CONVERTABLESLATEMODE = 0x2003,

        /// <summary>
        /// 非 0 表示已连接底座
        /// </summary>
        SM_SYSTEMDOCKED = 0x2004,
    }

    /// <summary>
    /// 帖子来源
    /// </summary>
    public enum sourceResource
    {
        web,
        iOS,
        iPad
    }
}
