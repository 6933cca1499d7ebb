/*
 * Search results list under applist, with paging under pager.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.Search
{
    public class JsonForSearch
    {
        public List<ItemForSearch> applist { get; set; }
        public Pager pager { get; set; }
    }
}
