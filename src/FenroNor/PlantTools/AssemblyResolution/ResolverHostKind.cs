/*
 * Declares three host kinds: AutoCad, Standalone and Unknown, with no behaviour attached.
 */
namespace FenroNor.PlantTools.AssemblyResolution
{
        internal enum ResolverHostKind
        {
            AutoCad,
            Standalone,
            Unknown
        }
}
