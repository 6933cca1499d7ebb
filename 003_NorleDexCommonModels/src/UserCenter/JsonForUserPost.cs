/*
 * Post list with Page paging. Each post's question is a list of DtaComtContent pieces, the same
 * type the comment models use.
 */
using System.Collections.Generic;
using NorleDex.Common.Models.Bbs;

namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForUserPost
    {
        public List<ItemForUserPost> items { get; set; }
        public Page page { get; set; }
    }
    public class ItemForUserPost
    {
        public int reply_count { get; set; }
        public string addtime { get; set; }
        public List<DtaComtContent> question { get; set; }
        public int id { get; set; }
    }
}
