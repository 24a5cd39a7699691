using System;

namespace ZALRELIN.AppData.Common
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Copies size bytes from src to dest; the two blocks may overlap.
        /// </summary>
        public static unsafe void MoveMemory(IntPtr dest, IntPtr src, int size)
        {
            Buffer.MemoryCopy((void*)src, (void*)dest, size, size);
        }
    }
}
