/*
 * Holds a name, version and release time, with names and versions kept beside "original" copies.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Common
{
    public struct MateData
    {
        public string Name;
        public string OriginalName;
        public string Version;
        public string OriginalVersion;
        public DateTime ReleaseTime;
    }
}
