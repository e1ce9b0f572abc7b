/*
 * Opens each dialog assembly's compiled WPF resource table and checks that the two dictionaries
 * loaded at start are embedded. WPF stores compiled XAML as BAML under lowercase paths, so the
 * keys end in .baml and differ in case from the file names.
 */
extern alias MelviTro;

using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace SuiteTests
{
    /// <summary>
    /// App.LoadLanguage loads LangString\DefaultLanuage.xaml and Resource\ResouceDictionary.xaml
    /// from the exe; without them the program logs "Start Exception!" and exits.
    /// </summary>
    public class LanguageDictionaryTests
    {
        [Fact]
        public void BothDialogsCarryTheDictionariesTheirStartLoads()
        {
            // The extern alias gives access to MelviTro's assembly alongside GallaNia's, and a
            // type from each serves only as a handle to its Assembly.
            foreach (Assembly exe in new[] { typeof(GallaNia.Base.ItemModel).Assembly, typeof(MelviTro::MelviTro.Base.ItemModel).Assembly })
            {
                using (var reader = new ResourceReader(exe.GetManifestResourceStream(exe.GetName().Name + ".g.resources")))
                {
                    var keys = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
                    Assert.Contains("langstring/defaultlanuage.baml", keys);
                    Assert.Contains("resource/resoucedictionary.baml", keys);
                }
            }
        }
    }
}
