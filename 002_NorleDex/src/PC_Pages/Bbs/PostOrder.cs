namespace NorleDex.PC_Pages.Bbs
{
    /// <summary>
    /// Values follow declaration order from zero; reordering changes their numbers.
    /// </summary>
    public enum PostOrder
    {
        New,
        Hot,
        Best,
    };
}
