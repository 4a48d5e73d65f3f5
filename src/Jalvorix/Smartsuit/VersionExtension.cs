using System;

namespace Jalvorix.Smartsuit
{
    public static class VersionExtension
    {
        /// <summary>
        /// Reads a version packed one byte a part: major in bits 16-23, minor in bits 8-15, build in
        /// bits 0-7, so 0x010002 prints as "1.0.2".
        /// </summary>
        public static Version ToVersion(this uint value)
        {
            return new Version((int)(value >> 16 & 0xFF), (int)(value >> 8 & 0xFF), (int)(value & 0xFF));
        }
    }
}
