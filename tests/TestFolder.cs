using System;
using System.IO;

namespace Security.Tests
{
    /// <summary>
    /// A new empty folder for one test, and the folder of the shipped test data.
    /// </summary>
    internal static class TestFolder
    {
        public static string DataPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        public static string Create()
        {
            string folder = Path.Combine(Path.GetTempPath(), "security-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
