/*
 * A list of ItemForPersonRecommend entries paired with a Page.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.PersonRecommend
{
    public class JsonForPersonRecommend
    {
        public List<ItemForPersonRecommend> items { get; set; }
        public Page page { get; set; }
    }
}
