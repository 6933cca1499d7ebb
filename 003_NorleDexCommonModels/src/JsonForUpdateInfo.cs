/*
 * Envelope of an int code, a string msg and a nested UpdateInfo whose name, version, content, size
 * and url are all strings.
 */
namespace NorleDex.Common.Models
{
    public class JsonForUpdateInfo
    {
        public int code { get; set; }
        public string msg { get; set; }

        public UpdateInfo data { get; set; }
        public class UpdateInfo
        {
            public string name { get; set; }
            public string version { get; set; }
            public string content { get; set; }
            public string soft_size { get; set; }
            public string url { get; set; }
        }
    }
}
