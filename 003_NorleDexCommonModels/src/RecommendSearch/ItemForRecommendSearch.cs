/*
 * String-only app record with a localPrice value derived for display.
 */
namespace NorleDex.Common.Models.RecommendSearch
{
    public class ItemForRecommendSearch
    {
        public string id { get; set; }
        public string ms_id { get; set; }
        public string productid { get; set; }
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
        /// <summary>
        /// Recomputed from price on every read; there is no setter.
        /// </summary>
        public string localPrice
        {
            get
            {
                // An exact string compare decides: only "0.00" yields 免费. A price of "0" gives "￥
                // 0", and a null price gives "￥ " because concatenating null adds nothing.
                if (price != "0.00")
                    return "￥ " + price;
                return "免费";
            }
        }

    }
}
