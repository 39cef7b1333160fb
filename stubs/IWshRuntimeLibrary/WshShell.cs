// Stand-in for the WScript.Shell COM object (WshShellClass) and its IWshShortcut. There is no COM on Mono: the code news
// WshShellClass up as it does with the real interop. Save() writes the shortcut as "Property=value" lines at its path
// instead of a binary .lnk.
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShellClass
    {
        /// <summary>Returns the shortcut for the path; nothing is written until Save.</summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    internal sealed class WshShortcut : IWshShortcut
    {
        private readonly string _fullName;

        public WshShortcut(string fullName)
        {
            _fullName = fullName;
            Arguments = Description = IconLocation = "";
        }

        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }

        public void Save()
        {
            File.WriteAllLines(_fullName, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "Description=" + Description,
                "IconLocation=" + IconLocation,
            });
        }
    }
}
