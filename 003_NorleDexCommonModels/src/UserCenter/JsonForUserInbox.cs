/*
 * Message list with Page paging. Each message has int ids and flags alongside string text and
 * times, with two time fields side by side.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForUserInbox
    {
        public List<ItemForUserInbox> items { get; set; }
        public Page page { get; set; }
    }
    public class ItemForUserInbox
    {
        public int _id { get; set; }
        public int uid { get; set; }
        public string username { get; set; }
        public string message_t { get; set; }
        public string message_c { get; set; }
        public int parent_id { get; set; }
        /// <summary>
        /// is_check is an int, so it defaults to 0 when no value is given.
        /// </summary>
        public int is_check { get; set; }
        public string source { get; set; }
        public string addtime { get; set; }
        public string addtime_date { get; set; }
        public string user_img { get; set; }
    }
}
