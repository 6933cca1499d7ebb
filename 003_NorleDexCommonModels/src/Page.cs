/*
 * Paging numbers as ints: current page, total rows and total pages.
 */
namespace NorleDex.Common.Models
{
    public class Page
    {
        public int current { get; set; }
        public int totalRows { get; set; }
        public int totalPages { get; set; }
    }
}
