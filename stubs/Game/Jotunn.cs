// Stand-in for Jotunn: the attribute its network handshake reads. The handshake is not rebuilt.
using System;

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }
    public enum VersionStrictness { Minor }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel level, VersionStrictness strictness)
        {
            Level = level;
            Strictness = strictness;
        }
        public CompatibilityLevel Level { get; }
        public VersionStrictness Strictness { get; }
    }
}
