/*
 * The same three int paging fields as Page, declared as a separate type.
 */
namespace NorleDex.Common.Models
{
    public class Pager
    {
        public int current { get; set; }
        public int totalRows { get; set; }
        public int totalPages { get; set; }
    }
}
