namespace ZALRELIN.AppData.Common
{
    public static class BitConverterHelper
    {
        /// <summary>
        /// Reads count bytes from start as an unsigned number, most significant byte first.
        /// </summary>
        public static uint ToUInt32(byte[] bytes, int start, int count)
        {
            uint value = 0;
            for (int i = start; i < start + count; i++)
            {
                value = (value << 8) | bytes[i];
            }
            return value;
        }
    }
}
