namespace CyriRen
{
    /// <summary>
    /// Type codes of resources that the package code checks for.
    /// </summary>
    public static class ResourceTypes
    {
        /// <summary>
        /// A resource that is missing or could not be read.
        /// </summary>
        public const ushort BAD = 65535;
    }
}
