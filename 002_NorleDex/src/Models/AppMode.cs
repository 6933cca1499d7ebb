namespace NorleDex.Models
{
    /// <summary>
    /// 模式
    /// </summary>
    public enum AppMode
    {
        /// <summary>
        /// Desktop模式
        /// </summary>
        Desktop,

        /// <summary>
        /// PadMode
        /// </summary>
        Pad
    }
}
