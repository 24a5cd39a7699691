/*
 * Checks that AppDataManager.ParseBackup reads a backup folder's Manifest.plist into DevInfo, for
 * a binary plist, an XML plist and a folder without one.
 */
using System;
using System.IO;
using Xunit;
using ZALRELIN.AppData.IOS;

namespace Security.Tests
{
    public class ParseBackupTests
    {
        [Fact]
        public void BinaryManifestGivesDeviceFields()
        {
            string folder = TestFolder.Create();
            // Shipped binary plist, copied under the file name ParseBackup reads.
            File.Copy(Path.Combine(TestFolder.DataPath, "Manifest.binary.plist"), Path.Combine(folder, "Manifest.plist"));

            DevInfo info = AppDataManager.ParseBackup(folder);

            Assert.Equal("00008030-001A2B3C4D5E", info.UUID);
            Assert.Equal("F2LXK0ABCD", info.SerialNumber);
            Assert.Equal("16.4", info.ProductVersion);
            Assert.Equal("iPhone13,2", info.ProductType);
            Assert.Equal("Test iPhone", info.DeviceName);
            Assert.True(info.IsEncrypted);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0).ToString(), info.Time);
        }

        [Fact]
        public void XmlManifestGivesDeviceFields()
        {
            string folder = TestFolder.Create();
            // Lockdown fields sit in a nested dict; SerialNumber is left out and expected null.
            File.WriteAllText(Path.Combine(folder, "Manifest.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>" +
                "<key>IsEncrypted</key><false/><key>Date</key><date>2023-01-02T03:04:05Z</date>" +
                "<key>Lockdown</key><dict><key>UniqueDeviceID</key><string>udid-1</string>" +
                "<key>DeviceName</key><string>Phone &amp; Co</string><key>BuildVersion</key><integer>20</integer></dict>" +
                "</dict></plist>");

            DevInfo info = AppDataManager.ParseBackup(folder);

            Assert.Equal("udid-1", info.UUID);
            // The &amp; entity is expected to be unescaped.
            Assert.Equal("Phone & Co", info.DeviceName);
            Assert.Null(info.SerialNumber);
            Assert.False(info.IsEncrypted);
            // Expected as the current culture's string of the same wall-clock values as the Z
            // date, with no time-zone shift.
            Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5).ToString(), info.Time);
        }

        [Fact]
        public void FolderWithoutManifestGivesNull()
        {
            // A folder with no Manifest.plist is expected to give null rather than throw.
            Assert.Null(AppDataManager.ParseBackup(TestFolder.Create()));
        }
    }
}
