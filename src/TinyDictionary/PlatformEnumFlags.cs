/*
 * A flags enum, so platforms can be combined bitwise; Windows is 1.
 */
using System;

namespace TinyDictionary
{
    [Flags]
    public enum PlatformEnumFlags
    {
        Windows = 1
    }
}
