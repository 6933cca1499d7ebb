/*
 * Defines the three sort orders for forum posts and the event argument that carries a newly chosen
 * order.
 */
namespace NorleDex.PC_Pages.Bbs
{
    public enum PostOrder
    {
        New,
        Hot,
        Best,
    };
}

namespace NorleDex.PC_Pages.Bbs
{
    /// <summary>
    /// 帖子排序改变的事件参数
    /// </summary>
    public class PostOrderChangedArgs
    {
        public PostOrderChangedArgs(PostOrder orderId)
        {
            OrderId = orderId;
        }

        public PostOrder OrderId { get; private set; }
    }
}
