/*
 * Interop declarations for shell Recycle Bin calls: combinable SHERB option flags and an
 * SHQUERYRBINFO struct with fixed byte offsets.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleDex.Common
{
    [Flags]
    public enum SHERB : uint
    {
        SHERB_GENNERAL = 0x00000000,
        SHERB_NOCONFIRMATION = 0x00000001,
        SHERB_NOPROGRESSUI = 0x00000002,
        SHERB_NOSOUND = 0x00000004
    }

    [StructLayout(LayoutKind.Explicit, Pack = 2)]
    public struct SHQUERYRBINFO
    {
        [FieldOffset(0)]
        public int cbsize;
        [FieldOffset(4)]
        public Int64 i64Size;
        /// <summary>
        /// Offset 12 is 4 + 8, so no padding follows i64Size.
        /// </summary>
        [FieldOffset(12)]
        public Int64 i64NumItems;
    }
}
