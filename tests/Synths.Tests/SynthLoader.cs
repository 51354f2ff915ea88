using System;
using System.IO;
using System.Reflection;
using zenroVik;

// The program renders one sound at a time; tests started at once on several threads have
// crashed the test host under Mono.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Synths.Tests
{
    /// <summary>
    /// Finds a synth in the built Synths/ folder by its SynthPatch name, as the program's SynthManager does.
    /// </summary>
    public static class SynthLoader
    {
        public static string BuildRoot
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Norvevik.sln")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "build");
            }
        }

        public static Patch Load(string synthName)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(BuildRoot, "Synths"), "*.dll"))
            {
                foreach (Type t in Assembly.UnsafeLoadFrom(file).GetTypes())
                {
                    object[] attributes = t.GetCustomAttributes(typeof(SynthPatch), true);
                    if (!t.IsAbstract && attributes.Length == 1 && ((SynthPatch)attributes[0]).m_name == synthName)
                        return (Patch)Activator.CreateInstance(t);
                }
            }
            throw new FileNotFoundException(synthName);
        }

        public static Stream Xml(string text)
        {
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
        }
    }
}
