/*
 * Declares three enums that give access, section and protection options fixed integer values, with
 * the AccessTypes members set as separate bits so they can be combined.
 */
namespace ZALRELIN.AppData.Common
{
    /// <summary>
    /// AccessTypes class.
    /// </summary>   
    public enum AccessTypes
    {
        Copy = 1,
        Write = 2,
        Read = 4,
        /// <summary>
        /// Read (4) OR Write (2) gives 6.
        /// </summary>
        ReadWrite = (Read | Write),
        Full = 983071
    }

    /// <summary>
    /// SectionTypes class.
    /// </summary>    
    public enum SectionTypes
    {
        SecCommit = 134217728,
        SecImage = 16777216,
        SecNoCache = 268435456,
        SecReserve = 67108864
    }

    /// <summary>
    /// ProtectionTypes class.
    /// </summary>    
    public enum ProtectionTypes
    {
        PageReadOnly = 2,
        PageReadWrite = 4,
        PageWriteCopy = 8        
    }
}
