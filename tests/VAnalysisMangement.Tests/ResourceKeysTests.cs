/*
 * Checks that every text key the program looks up by name has non-empty text in both the zh-cn and
 * en-us dictionaries, and that App.xaml merges both files. It finds the program's source folder,
 * collects DynamicResource keys from XAML and FindResource string literals from C#, then compares
 * them with each dictionary's x:Key attributes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace VAnalysisMangement.Tests
{
    /// <summary>
    /// 窗口与代码按键取文字：每个用到的键须在中英两份字典里，App.xaml 须按 WinLogin 查找的 Source 合并两份字典
    /// </summary>
    public class ResourceKeysTests
    {
        /// <summary>
        /// Walks up from the test binary folder one parent at a time and returns the first
        /// VAnalysisMangement subfolder it finds. Reaching the filesystem root without one fails
        /// the test with DirectoryNotFoundException.
        /// </summary>
        private static string ProgramSource()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string src = Path.Combine(dir.FullName, "VAnalysisMangement");
                if (Directory.Exists(src))
                {
                    return src;
                }
            }
            throw new DirectoryNotFoundException("VAnalysisMangement");
        }

        [Fact]
        public void EveryKeyUsedIsInBothDictionaries()
        {
            string src = ProgramSource();
            // Build output under bin and obj is skipped so that generated copies of XAML or code
            // are not scanned.
            var files = Directory.GetFiles(src, "*.*", SearchOption.AllDirectories)
                .Where(f => !f.Contains($"{Path.DirectorySeparatorChar}bin{Path.DirectorySeparatorChar}")
                         && !f.Contains($"{Path.DirectorySeparatorChar}obj{Path.DirectorySeparatorChar}"));
            var used = files.Where(f => f.EndsWith(".xaml"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"\{DynamicResource\s+([^}]+?)\s*\}").Select(m => m.Groups[1].Value))
                .Concat(files.Where(f => f.EndsWith(".cs"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"FindResource\(""([^""]+)""\)").Select(m => m.Groups[1].Value)))
                .ToHashSet();
            // Guards the regexes: if they stopped matching, an empty set would pass the dictionary
            // checks without testing anything.
            Assert.Contains("NO Report Selected", used);

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            foreach (string lang in new[] { "zh-cn", "en-us" })
            {
                var keys = XDocument.Load(Path.Combine(src, "Resources", lang + ".xaml")).Root
                    .Elements().Where(e => !string.IsNullOrWhiteSpace(e.Value)).Select(e => (string)e.Attribute(x + "Key")).ToHashSet();
                Assert.Empty(used.Except(keys));
            }

            string app = File.ReadAllText(Path.Combine(src, "App.xaml"));
            Assert.Contains(@"Source=""Resources\zh-cn.xaml""", app);
            Assert.Contains(@"Source=""Resources\en-us.xaml""", app);
        }
    }
}
