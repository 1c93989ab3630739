// Stand-in for the StandaloneFileBrowser plug-in (SFB): a console chooser that reads the answer as one line of standard input.
using System;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
    }

    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) =>
            OpenFilePanel(title, directory, Filters(extension), multiselect);

        /// <summary>
        /// Directory and multiselect are ignored, so at most one path comes back; the real panel
        /// opens in that directory and can return several.
        /// </summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var line = Ask("Open", title, extensions);
            return line == "" ? new string[0] : new[] { line };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            Ask("Save", title + " (" + defaultName + ")", Filters(extension));

        static ExtensionFilter[] Filters(string ext) => string.IsNullOrEmpty(ext) ? new ExtensionFilter[0] : new[] { new ExtensionFilter("", ext) };

        static string Ask(string verb, string title, ExtensionFilter[] filters)
        {
            var exts = filters == null || filters.Length == 0 ? "*" :
                string.Join("; ", filters.Select(f => (string.IsNullOrEmpty(f.Name) ? "" : f.Name + ": ") + string.Join(", ", f.Extensions ?? new string[0])));
            Console.WriteLine(verb + " file: " + title + " [" + exts + "]");
            return (Console.In.ReadLine() ?? "").Trim();
        }
    }
}
