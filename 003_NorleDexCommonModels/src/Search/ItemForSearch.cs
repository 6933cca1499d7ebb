/*
 * Minimal search result: id, title, note and logo, all strings.
 */
namespace NorleDex.Common.Models.Search
{
    public class ItemForSearch
    {
        public string id { get; set; }
        public string title { get; set; }
        public string note { get; set; }
        public string logo { get; set; }
    }
}
