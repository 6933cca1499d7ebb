/*
 * Small string-only record that identifies one app by an id, a second ms_id key, a title and a
 * logo.
 */
namespace NorleDex.Common.Models.ArticleDetail
{
    public class ShareAppModel
    {
        public string id { get; set; }
        public string ms_id { get; set; }
        public string title { get; set; }
        public string logo { get; set; }
    }
}
