/*
 * Finds synth plug-ins: every DLL under the Synths folder next to the running assembly is loaded,
 * and each non-abstract type with exactly one SynthPatch attribute is created once and stored
 * under that attribute's name. LoadPatch has the single stored instance read the stream.
 * RegisterSynthesizers must therefore run first, and repeated loads of one name reuse and
 * overwrite the same object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using zenroVik;

namespace Norvevik
{
    public class SynthManager
    {
		Dictionary<String, Patch> m_synths = new Dictionary<string, Patch>();

        public void RegisterSynthesizers()
        {
			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			String oscFolder = Path.Combine(Path.GetDirectoryName(currentAssembly.Location), "Synths");

			if (Directory.Exists(oscFolder))
			{
				String[] oscFiles = Directory.GetFiles(oscFolder, "*.dll", SearchOption.AllDirectories);
				foreach (String oscFile in oscFiles)
				{ 
					LoadSynth(oscFile); 
				}
			}
		}

		public Patch LoadPatch(String synthName, Stream patchData)
		{
			Patch synth;
			if (m_synths.TryGetValue(synthName, out synth))
            {
				synth.Read(patchData);
				return synth;
            }

			return null;
		}

		private void LoadSynth(string synthFile)
		{
			try
			{
				Assembly assembly = Assembly.UnsafeLoadFrom(synthFile);
				if (assembly != null)
				{
					foreach (Type t in assembly.GetTypes())
					{
						if (t.IsAbstract == true)
							continue;

						Object[] attributes = t.GetCustomAttributes(typeof(SynthPatch), true);
						if (attributes.Length != 1)
							continue;

						string name = ((SynthPatch)(attributes[0])).m_name;

						Patch newInstance = Activator.CreateInstance(t) as Patch;

						// A duplicate name makes Add throw, and the empty catch then skips the
						// remaining types of that DLL.
						m_synths.Add(name, newInstance);
					}
				}
			}
			catch
			{ }
		}
	}
}
