using System.IO;
using System.Reflection;

namespace GARVERA.UnitInfo.Helper
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Writes every file embedded in the library beside GARVERA.UnitInfo.dll, leaving a file
        /// that is already there.
        /// </summary>
        public static void ExtractFiles()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string dir = Path.GetDirectoryName(assembly.Location);
            foreach (string name in assembly.GetManifestResourceNames())
            {
                string path = Path.Combine(dir, name);
                if (File.Exists(path))
                    continue;
                using (Stream resource = assembly.GetManifestResourceStream(name))
                using (FileStream file = File.Create(path))
                {
                    resource.CopyTo(file);
                }
            }
        }
    }
}
