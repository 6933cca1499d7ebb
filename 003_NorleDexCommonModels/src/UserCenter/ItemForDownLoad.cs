/*
 * App record with the same fields and price logic as ItemForRecommendSearch except productid.
 * Changes to one must be mirrored in the other by hand.
 */
namespace NorleDex.Common.Models.UserCenter
{
    public class ItemForDownLoad
    {
        public string id { get; set; }
        public string ms_id { get; set; }
        public string title { get; set; }
        public string logo { get; set; }
        public string price { get; set; }
        public string history_price { get; set; }
        public string fen { get; set; }
        public string fen_count { get; set; }
        public string publish_id { get; set; }
        public string app_size { get; set; }
        public string content { get; set; }
        public string update_time { get; set; }
        public string version { get; set; }
        public string down_count { get; set; }
        public string categoryId { get; set; }
        public string subCategoryId { get; set; }
        public string localPrice
        {
            get
            {
                // For example, 0.00 shows 免费 and 6.00 shows ￥ 6.00.
                if (price != "0.00")
                    return "￥ " + price;
                return "免费";
            }
        }

    }
}
