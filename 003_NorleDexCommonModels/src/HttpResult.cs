/*
 * Flat record that mixes user fields with two status pairs: code and msg as strings, error_code as
 * an int and error_msg as a string. All the other fields are strings.
 */
namespace NorleDex.Common.Models
{
    public class HttpResult
    {
        public string code { get; set; }
        public string name { get; set; }
        public string uid { get; set; }
        public string face { get; set; }
        public string integration { get; set; }
        public string grade { get; set; }
        public string msg { get; set; }
        public string reg_time { get; set; }
        public int error_code { get; set; }
        public string error_msg { get; set; }
    }
}
