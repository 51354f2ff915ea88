/*
 * Checks the add-on categories the program loads: their names, order and sound counts, each
 * sound's images, patch, render and sliders, how far a slider's two ends change a render, and how
 * the loader treats generated add-on assemblies. Tests that open a main form stop Program.Engine
 * in a finally block, and the first one also resets PatchInfo's static current category and sound,
 * because that state is shared with every other test. BuildAddOn writes throwaway assemblies with
 * Reflection.Emit, while CheckParametersRead and Render drive a Patch directly, without any form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;
using zenroVik;
using zenroVik.Modules;

namespace Norvevik.Tests
{
    /// <summary>
    /// The add-on categories (004-013) as the program loads them from AddOns/, and their sounds.
    /// </summary>
    public class AddOnsTests
    {
        /// <summary>
        /// The expected category names in load order; the loader's list is compared with this array
        /// as a sequence, and the image and patch test walks the categories in the same order.
        /// </summary>
        static readonly string[] Categories = { "Magicalpowers", "Fight", "Events", "Facialexpression", "Moves", "Pets", "Location", "Elements", "Foley" };

        [Fact]
        public void TheLoaderFindsTheNineCategoriesInOrderAndOnlyDllsInAddOns()
        {
            // The loaded form holds the category manager, and its private list is read by
            // reflection rather than through the form's display methods.
            using (MainForm form = TestSupport.LoadedMainForm())
            {
                try
                {
                    var manager = TestSupport.Field<CategoryManager>(form, "m_categoryManager");
                    List<NorvevikCategory> categories = TestSupport.Field<List<NorvevikCategory>>(manager, "m_categories");
                    Assert.Equal(Categories, categories.Select(c => c.Name));
                    // Orders are 1-based, so the nine categories must carry Order 1 through 9 in
                    // the same sequence as their names.
                    Assert.Equal(Enumerable.Range(1, 9), categories.Select(c => c.Order));
                    // 41 is the total number of sounds over all nine categories together.
                    Assert.Equal(41, categories.Sum(c => c.SoundDictionay.Count));

                    // Every sound's order is its place in the category, as PatchInfo's default file names expect.
                    foreach (NorvevikCategory category in categories)
                    {
                        // Comparing the sorted orders with 1..Count proves a gapless set with no
                        // duplicates; a category of 5 sounds must have exactly 1,2,3,4,5.
                        Assert.Equal(Enumerable.Range(1, category.SoundDictionay.Count), category.SoundDictionay.Values.Select(s => s.Order).OrderBy(o => o));
                        // Pointing at the last sound of each category checks that a default file
                        // name exists at the top end of every category's range.
                        PatchInfo.CurrentCategory = category.Order;
                        PatchInfo.CurrentSound = category.SoundDictionay.Count;
                        Assert.NotEmpty(PatchInfo.GetDefaultNameFileName());
                    }
                    // Category 7 is Location (index 6) and 9 is Foley (index 8); the English names
                    // have their own spelling, so sound "ClassRoom" gives "Locations_Classroom".
                    PatchInfo.CurrentCategory = 7;
                    PatchInfo.CurrentSound = categories[6].GetSound("ClassRoom").Order;
                    Assert.Equal("Locations_Classroom", PatchInfo.GetDefaultNameFileNameEN());
                    PatchInfo.CurrentCategory = 9;
                    PatchInfo.CurrentSound = categories[8].GetSound("Clothing").Order;
                    Assert.Equal("Foley_Clothing", PatchInfo.GetDefaultNameFileNameEN());

                    // The AddOns folder beside the program's assembly may hold only .dll files.
                    string addOns = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "AddOns");
                    Assert.All(Directory.GetFiles(addOns), f => Assert.Equal(".dll", Path.GetExtension(f)));
                }
                finally
                {
                    // PatchInfo's category and sound are static, so they go back to 1 and 1 here,
                    // or the next test would start from this test's last choice.
                    Program.Engine.Stop();
                    PatchInfo.CurrentCategory = 1;
                    PatchInfo.CurrentSound = 1;
                }
            }
        }

        [Fact]
        public void EverySoundHasItsImagesAndAPatchThatPlaysAndHasSliders()
        {
            // A standalone SynthManager, not the form's, loads the patches, so this test needs no
            // form at all.
            var synths = new SynthManager();
            synths.RegisterSynthesizers();
            Assembly program = typeof(MainForm).Assembly;
            // The sound button images must all match the size of the SoundNormal.png resource
            // embedded in the program assembly.
            Size soundSize;
            using (Stream dummy = program.GetManifestResourceStream(program.GetManifestResourceNames().First(n => n.Contains("SoundNormal.png"))))
            using (var image = new Bitmap(dummy))
                soundSize = image.Size;

            // Every category's normal image size goes into one set, and Assert.Single at the end
            // requires a single shared size; synthsUsed gathers synth names for the final
            // comparison.
            var categorySizes = new HashSet<Size>();
            var synthsUsed = new HashSet<string>();
            foreach (string name in Categories)
            {
                NorvevikCategory category = TestSupport.Category(name);
                NorvevikImages images = category.GetImages();
                Assert.All(new[] { images.Normal, images.Hover, images.Select, images.Illust }, i => Assert.NotNull(i));
                categorySizes.Add(images.Normal.Size);

                foreach (NorvevikSound sound in category.SoundDictionay.Values)
                {
                    string what = name + "." + sound.Name;
                    Assert.All(new[] { sound.Images.Normal, sound.Images.Hover, sound.Images.Select }, i => Assert.Equal(soundSize, i.Size));
                    Assert.NotNull(sound.Images.Illust);
                    Image anime = sound.AnimationData.AnimeImage;
                    Assert.NotNull(anime);
                    // The animation image at its initial location must lie wholly in the 1024x640
                    // frame: a 200x100 image at (900,0) reaches x=1100 and fails.
                    Assert.True(new Rectangle(0, 0, 1024, 640).Contains(new Rectangle(sound.AnimationData.InitialLocation, anime.Size)), what);

                    Patch patch = synths.LoadPatch(sound.Synth, sound.Data);
                    // LoadPatch gives null when no registered synth carries the sound's synth
                    // name, which this message names.
                    Assert.True(patch != null, what + ": no synth " + sound.Synth);
                    synthsUsed.Add(sound.Synth);
                    CheckParametersRead(patch, sound.Data, what);

                    // One voice at velocity 1 and pitch 0 must give only finite samples with a
                    // peak above 0.01.
                    float[] data = Render(patch);
                    Assert.True(data.All(x => !float.IsNaN(x) && !float.IsInfinity(x)), what);
                    Assert.True(data.Max(x => Math.Abs(x)) > 0.01f, what + " is silent");

                    // One slider a metaparameter, each moving the parameters it names.
                    Assert.InRange(patch.MetaParameters.Count, 2, 3);
                    // Step 0 is set again before each read, so the first value always comes from
                    // the low end even when an earlier variation left the slider at its last step.
                    foreach (MetaParameter meta in patch.MetaParameters)
                    {
                        foreach (ParameterVariation variation in meta.Variations)
                        {
                            int index = patch.ParameterDefinitions.FindIndex(d => d.m_name == variation.ParameterName);
                            Assert.True(index >= 0, what + ": " + variation.ParameterName);
                            patch.SetMetaParameter(meta.Name, 0);
                            object first = patch[(ushort)index];
                            patch.SetMetaParameter(meta.Name, (int)meta.Steps);
                            Assert.NotEqual(first, patch[(ushort)index]);
                        }
                    }
                }
            }
            Assert.Single(categorySizes);
            // Sorted so the set compares as a sequence: each of these seven synths is used at
            // least once, and no other synth is.
            Assert.Equal(new[] { "AmbientPatch", "Analog1Patch", "CreaturePatch", "FMPatch", "FootstepsPatch", "ImpactsPatch", "MagicPatch" }, synthsUsed.OrderBy(s => s));
        }

        [Fact]
        public void TheEndsOfVanishRoughnessAndOfContactAndClothingPitchRenderApart()
        {
            // SliderTests.Render takes the form, so each loaded patch is put into the form's
            // private m_patch before rendering.
            using (MainForm form = TestSupport.LoadedMainForm())
            {
                try
                {
                    List<NorvevikCategory> categories = TestSupport.Field<List<NorvevikCategory>>(TestSupport.Field<CategoryManager>(form, "m_categoryManager"), "m_categories");
                    // Each triple names a category, a sound in it, and the slider whose two ends
                    // are compared.
                    foreach (string[] slider in new[] { new[] { "Moves", "Vanish", "Roughness" }, new[] { "Foley", "Contact", "Pitch" }, new[] { "Foley", "Clothing", "Pitch" } })
                    {
                        NorvevikSound sound = categories.Single(c => c.Name == slider[0]).GetSound(slider[1]);
                        Patch patch = TestSupport.Field<SynthManager>(form, "m_synthManager").LoadPatch(sound.Synth, sound.Data);
                        typeof(MainForm).GetField("m_patch", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, patch);
                        // High-frequency energy of the render (scaled to a peak of 1) at the slider's first and last step: that of its second difference.
                        double[] energy = new[] { 0, (int)patch.MetaParameters.Single(m => m.Name == slider[2]).Steps }.Select(step =>
                        {
                            patch.SetMetaParameter(slider[2], step);
                            float[] data = SliderTests.Render(form);
                            // Second differences at a stride of two, summed from i=4 so that i-4
                            // stays in range. A constant or straight-line run adds 0, while
                            // samples alternating 1,1,-1,-1 add (1+2+1)^2=16 per point.
                            return Enumerable.Range(4, data.Length - 4).Sum(i => Math.Pow(data[i] - 2 * data[i - 2] + data[i - 4], 2));
                        }).ToArray();
                        // The contact noise is random: two renders at one step differ up to about fourfold.
                        Assert.True(energy.Max() >= 8 * energy.Min(), string.Join(" ", slider) + ": " + string.Join(" / ", energy));
                    }
                }
                finally
                {
                    Program.Engine.Stop();
                }
            }
        }

        [Fact]
        public void AnAddOnWithoutTheModuleMarkerIsIgnoredAndANewerOneRefusedWithItsMessage()
        {
            // A unique temp folder whose AddOns subfolder gets two generated assemblies: one
            // without the module marker, one marked with version 1.3.
            string folder = Path.Combine(Path.GetTempPath(), "norvevik-addons-" + Guid.NewGuid().ToString("N"));
            string addOns = Directory.CreateDirectory(Path.Combine(folder, "AddOns")).FullName;
            BuildAddOn(addOns, "Unmarked", false, 1, 0);
            BuildAddOn(addOns, "Newer", true, 1, 3);

            // A plain, unloaded form whose private folder and category manager are replaced, so
            // GetCategoriesFromAddOns reads the temp folder into a fresh, empty manager.
            using (var form = new MainForm(new string[0]))
            {
                try
                {
                    var manager = new CategoryManager();
                    typeof(MainForm).GetField("m_folder", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, folder);
                    typeof(MainForm).GetField("m_categoryManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, manager);
                    var shown = new List<string>();
                    TestSupport.Answering(() => typeof(MainForm).GetMethod("GetCategoriesFromAddOns", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null), shown);

                    // Neither assembly may add a category, and exactly one message text,
                    // containing the Japanese word for error, is expected in shown.
                    Assert.Empty(manager.GetDisplayingCategoryImages());
                    Assert.Single(shown);
                    Assert.Contains("エラー", shown[0]);
                }
                finally
                {
                    Program.Engine.Stop();
                }
            }
        }

        /// <summary>
        /// Saves DLC_name.dll with one category class of the given version, marked as an add-on module or not.
        /// </summary>
        static void BuildAddOn(string folder, string name, bool marked, int major, int minor)
        {
            // Both the assembly and its file are named DLC_<name>, and the save-only assembly is
            // written into the given folder.
            var assemblyName = new AssemblyName("DLC_" + name);
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = assembly.DefineDynamicModule(assemblyName.Name, assemblyName.Name + ".dll");
            // The marker is the module-level NorvevikDllAttribute carrying the assembly name; an
            // unmarked add-on simply leaves it out.
            if (marked)
                module.SetCustomAttribute(new CustomAttributeBuilder(typeof(NorvevikDllAttribute).GetConstructor(new[] { typeof(string) }), new object[] { assemblyName.Name }));
            // One public NorvevikCategory subclass with its category attribute and a public
            // default constructor.
            TypeBuilder type = module.DefineType(assemblyName.Name + "." + name, TypeAttributes.Public, typeof(NorvevikCategory));
            type.SetCustomAttribute(new CustomAttributeBuilder(typeof(NorvevikCategoryAttribute).GetConstructor(new[] { typeof(string), typeof(int), typeof(int), typeof(int) }), new object[] { name, 10, major, minor }));
            type.DefineDefaultConstructor(MethodAttributes.Public);
            type.CreateType();
            assembly.Save(assemblyName.Name + ".dll");
        }

        /// <summary>
        /// Each parameter the patch file sets names one of the synth's parameters and holds the value the file gives.
        /// </summary>
        static void CheckParametersRead(Patch patch, Stream data, string what)
        {
            // The patch file is read as XML, then the stream is set back to its start for any
            // later reader.
            var doc = new XmlDocument();
            doc.Load(data);
            data.Position = 0;
            foreach (XmlNode node in doc.SelectNodes("/preset/parameters/param"))
            {
                string name = node.Attributes["name"].Value;
                int index = patch.ParameterDefinitions.FindIndex(d => d.m_name == name);
                Assert.True(index >= 0, what + ": " + name);
                object value = patch[(ushort)index];
                // Envelope values are skipped, so only scalar and enum parameters are compared
                // with the file's text.
                if (value is MultiSegmentEnvelope)
                    continue;
                string text = node.Attributes["value"].Value;
                // Enums are parsed by name, ignoring case; other values use the invariant culture,
                // so "0.5" reads the same on every machine locale.
                object expected = value is Enum ? Enum.Parse(value.GetType(), text, true) : Convert.ChangeType(text, value.GetType(), CultureInfo.InvariantCulture);
                Assert.True(expected.Equals(value), what + ": " + name + " = " + value);
            }
        }

        static float[] Render(Patch patch)
        {
            // Init comes before StartVoice, and afterwards the voices are killed and the patch
            // closed, so no voice stays alive.
            patch.Init();
            var start = new StartVoiceParams();
            start.StartParameters.Add("Velocity", 1.0f);
            start.StartParameters.Add("Pitch", 0.0f);
            patch.StartVoice(0, start);
            float[] data = patch.Render();
            patch.KillAllVoices();
            patch.Close();
            return data;
        }
    }
}
