// Stand-in for the ASCOM platform's ASCOM.Helper (the platform cannot be had here): the profile
// in which drivers register for the host's chooser. The platform's profile store is replaced by a
// plain file, ASCOM/Profile/<device type>.txt under the user's application data folder, one line
// "id<TAB>description" for each registered driver.
namespace ASCOM.Helper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public interface Profile
    {
        string DeviceTypeV { get; set; }
        void Register(string DriverID, string DescriptiveName);
        void Unregister(string DriverID);
    }

    public class ProfileClass : Profile
    {
        private string m_DeviceType = "Telescope";

        public string DeviceTypeV
        {
            get { return m_DeviceType; }
            set { m_DeviceType = value; }
        }

        private string StoreFile()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASCOM", "Profile");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, m_DeviceType + ".txt");
        }

        private List<string> Others(string file, string DriverID)
        {
            if (!File.Exists(file)) return new List<string>();
            return File.ReadAllLines(file).Where(line => line.Split('\t')[0] != DriverID).ToList();
        }

        public void Register(string DriverID, string DescriptiveName)
        {
            string file = StoreFile();
            List<string> lines = Others(file, DriverID);
            lines.Add(DriverID + "\t" + DescriptiveName);
            File.WriteAllLines(file, lines);
        }

        public void Unregister(string DriverID)
        {
            string file = StoreFile();
            File.WriteAllLines(file, Others(file, DriverID));
        }
    }
}
