/*
 * Runs PluginEnumerator.Scan over a temporary folder that holds a copy of the library defining
 * ConfigurablePlugin and a text file named like a DLL. It checks that each dummy plugin lands in
 * the list for its kind. The folder list also names a missing subfolder, which the scan has to
 * pass over. A repeated Scan must not duplicate entries, and FillComboBox must leave only the
 * scanned production lines. The folder is deleted in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EVTAVAN.ARC.Engine.Configuration;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class PluginEnumeratorTests
    {
        /// <summary>
        /// Scan builds every public type with a parameterless constructor in every DLL of the
        /// folder, so it is given a folder holding the built library alone (and a file that is no
        /// assembly), not the test output folder with its test classes.
        /// </summary>
        [Fact]
        public void ScanListsTheDummyPluginsOfTheLibraryFolderByKindAndFillsAComboBox()
        {
            string library = typeof(ConfigurablePlugin).Assembly.Location;
            // A GUID in the folder name keeps repeated or parallel runs from sharing a folder.
            string folder = Path.Combine(Path.GetTempPath(), "arc-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.Copy(library, Path.Combine(folder, Path.GetFileName(library)));
                File.WriteAllText(Path.Combine(folder, "NotAnAssembly.dll"), "not a PE file");
                PluginEnumerator enumerator = new PluginEnumerator(new[] { Path.Combine(folder, "missing"), folder });

                enumerator.Scan();

                Assert.Equal(new[] { "DummyReader" }, TypeNames(enumerator.Readers));
                Assert.Equal(new[] { "DummyProductionLine" }, TypeNames(enumerator.ProductionLines));
                Assert.Equal(new[] { "DummyIODevice" }, TypeNames(enumerator.IOs));
                Assert.Equal(new[] { "DummyClient" }, TypeNames(enumerator.Clients));
                Assert.Equal(new[] { "DummyClientFilter" }, TypeNames(enumerator.ClientFilters));
                Assert.Equal(new[] { "DummyUnitFilter" }, TypeNames(enumerator.ReaderUnitFilter));
                PluginInfo line = enumerator.ProductionLines[0];
                Assert.Equal("Dummy Production Line", line.Name);
                Assert.Equal("2.0", line.Version);
                // Assembly holds the file name only, not the full path of the copy.
                Assert.Equal(Path.GetFileName(library), line.Assembly);

                // A second scan still yields one reader, so repeating Scan does not append to the
                // lists.
                enumerator.Scan();
                Assert.Single(enumerator.Readers);

                using (ComboBox combo = new ComboBox())
                {
                    // The stale item must be gone afterwards: the items equal just the scanned
                    // PluginInfo.
                    combo.Items.Add("stale");
                    enumerator.FillComboBox(combo, PluginTypeEnum.ProductionLine);
                    Assert.Equal(new object[] { line }, combo.Items.Cast<object>().ToArray());
                    Assert.StartsWith("Dummy Production Line   ['", combo.Items[0].ToString());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Keeps the part of the full type name after the last dot; a name with no dot gives
        /// LastIndexOf -1, and so the whole string.
        /// </summary>
        private static string[] TypeNames(System.Collections.Generic.List<PluginInfo> infos)
        {
            return infos.Select(i => i.Type.Substring(i.Type.LastIndexOf('.') + 1)).ToArray();
        }
    }
}
