/*
 * String-only record with id, logo, title and two counts kept as text.
 */
namespace NorleDex.Common.Models.UserCenter
{
    public class ItemForUserCenterCollection
    {
        public string id { get; set; }
        public string logo { get; set; }
        public string title { get; set; }
        public string top_count { get; set; }
        public string reply_count { get; set; }
    }
}
