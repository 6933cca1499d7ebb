/*
 * Pairs a file name with that file's contents, held in memory as a byte array.
 */
namespace NorleDex.SinaOAuth2
{
    public class MemoryFileContent
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
