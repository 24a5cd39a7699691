/*
 * Holds the device details that ParseBackup reads from a backup's Manifest.plist.
 */
using ZALRELIN.AppData.Serialization;

namespace ZALRELIN.AppData.IOS
{
    public class DevInfo
    {
        public string DeviceName;
        public string UUID;
        public string SerialNumber;
        public string ProductType;
        public string ProductVersion;
        public bool IsEncrypted;
        public string Time;
    }
}
