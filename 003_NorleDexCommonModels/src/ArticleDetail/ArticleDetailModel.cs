/*
 * Describes one article. ArticleDetailModel holds the text fields, an ordered list of ContentModel
 * blocks and one embedded Appinfo record. Counts, price, size and time are all strings, so callers
 * must parse them before doing any arithmetic.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.ArticleDetail
{
    public class ArticleDetailModel
    {
        public string id { get; set; }
        public string type { get; set; }
        public string title { get; set; }
        public string note { get; set; }
        public List<ContentModel> content { get; set; }
        public string uid { get; set; }
        public string cover_img { get; set; }
        public string logo { get; set; }
        public string top_count { get; set; }
        public string reply_count { get; set; }
        public string addtime { get; set; }
        public string username { get; set; }
        public string face { get; set; }
        public Appinfo appinfo { get; set; }
        /// <summary>
        /// is_favorite is the only int field here; if no value is set it stays 0.
        /// </summary>
        public int is_favorite { get; set; }
    }

    public class Appinfo
    {
        public string id { get; set; }
        public string ms_id { get; set; }
        public string productid { get; set; }
        public string title { get; set; }
        public string logo { get; set; }
        public string price { get; set; }
        public string app_size { get; set; }
        public string version { get; set; }
    }

    public class ContentModel
    {
        public string type { get; set; }
        public string str { get; set; }
        public string img { get; set; }
        /// <summary>
        /// width and height are nullable, so a block with no size leaves them null rather than 0.
        /// </summary>
        public double? width { get; set; }
        public double? height { get; set; }
    }
}
