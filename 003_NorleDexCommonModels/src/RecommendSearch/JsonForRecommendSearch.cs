/*
 * ItemForRecommendSearch list under applist, with paging under pager.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.RecommendSearch
{
    public class JsonForRecommendSearch
    {
        public List<ItemForRecommendSearch> applist { get; set; }
        public Pager pager { get; set; }
    }
}
