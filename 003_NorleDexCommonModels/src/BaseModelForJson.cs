/*
 * Base pair of an int code and a string msg, inherited by the wrapper types that add a data
 * member.
 */
namespace NorleDex.Common.Models
{
    public class BaseModelForJson
    {
        public int code { get; set; }
        public string msg { get; set; }
    }
}
