/*
 * Search hit that may be an app or an article, told apart by type, with a display price and button
 * text.
 */
namespace NorleDex.Common.Models.Search
{
    public class ItemForAppOrArticle
    {
        public string id { get; set; }
        public string type { get; set; }
        public string content { get; set; }
        public string title { get; set; }
        public string ms_id { get; set; }
        public string price { get; set; }
        public string logo { get; set; }
        public string down_count { get; set; }
        public string localPrice
        {
            get
            {
                // Only the exact text 0.00 shows 免费; any other price, including 0 or null, gets
                // the ￥ prefix.
                if (price != "0.00")
                    return "￥ " + price;
                return "免费";
            }
        }
        public string btnTitle { get; set; }
    }
}
