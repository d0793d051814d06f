// Stand-in for UnityEngine's Resources and TextAsset (engine, not rebuilt): text files read from Assets/Resources beside the program.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        // Every file under <program folder>/Assets/Resources/<path>, sub-folders included, as a TextAsset named after the file.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path.Trim('/'));
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(file => !file.EndsWith(".meta"))
                .OrderBy(file => file, StringComparer.Ordinal)
                .Select(file => (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) })
                .ToArray();
        }
    }
}
