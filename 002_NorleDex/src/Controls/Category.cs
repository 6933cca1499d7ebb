/*
 * Holds a category's identifier and display name as two settable strings.
 */
namespace NorleDex.Controls
{
    public class Category
    {

        public string id { get; set; }

        public string name { get; set; }
    }
}
