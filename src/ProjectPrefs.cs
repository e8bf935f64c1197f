/*
 * Read-only project settings, such as the points each candy kind is worth, kept as key=value lines
 * in the plain file Settings/ProjectPrefs.txt that ships inside the game assembly.
 */
using System.Collections.Generic;
using System.IO;

namespace Bottle
{
    public static class ProjectPrefs
    {
        private static Dictionary<string, string> values;

        public static int GetInt(string key, int defaultValue)
        {
            values = values ?? ReadTable("ProjectPrefs.txt");
            string value;
            int result;
            return values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        // key=value lines of a text file embedded in the game assembly; an unknown file gives none.
        internal static Dictionary<string, string> ReadTable(string file)
        {
            var table = new Dictionary<string, string>();
            var stream = typeof(ProjectPrefs).Assembly.GetManifestResourceStream(file);
            if (stream == null) return table;
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int i = line.IndexOf('=');
                    if (i > 0) table[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
            return table;
        }
    }
}
