namespace NorleDex.Controls
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public class LoginResult
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 用户Uid
        /// </summary>
        public string uid { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string face { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public string integration { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public string grade { get; set; }

        /// <summary>
        /// 服务端提示信息
        /// </summary>
        public string msg { get; set; }
    }
}
