namespace NorleDex.Common
{
    public class DebugHelper
    {
        /// <summary>
        /// 调试输出消息
        /// </summary>
        /// <param name="msg"></param>
        public static void PrintMsgInConsole(string msg)
        {
        }
    }
}
