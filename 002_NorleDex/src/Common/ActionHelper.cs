/*
 * Holds one shared static delegate that other code assigns and invokes.
 */
using System;

namespace NorleDex.Common
{
    public class ActionHelper
    {
        /// <summary>
        /// 获取开启项目方法
        /// </summary>
        public static Action GetRunProj;
    }
}
