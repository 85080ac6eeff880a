namespace CyriRen
{
    /// <summary>
    /// Type codes of resources that the engine builds in code.
    /// </summary>
    public static class ResourceKind
    {
        public const ushort Unknown = 0;
        public const ushort Mesh = 4;
    }
}
