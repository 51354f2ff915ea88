// Stand-in for the maker's game-middleware export library. It does the file work for real: it
// copies the rendered files into the project folder that the options name (for GameMaker into the
// project's sounds/ folder, with a sound description carrying the chosen audio group, read from
// the .yyp project), and starts the given editor with the project when asked. The middleware
// programs themselves (ADX2, FMOD Studio, Wwise, GameMaker, Unity) are not rebuilt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace cylerelAudioExporter
{
	/// <summary>
	/// What every exporter needs: where the project is, and the editor to start after the export.
	/// </summary>
	public class Options
	{
		public string EditorPath { get; set; } = "";
		public string ExportPath { get; set; } = "";
		public bool RunEditorAfterExport { get; set; }
	}

	public class ADX2Options : Options { }
	public class FMODOptions : Options { }
	public class WwiseOptions : Options { }
	public class UnityOptions : Options { }

	public class GameMakerOptions : Options
	{
		public enum CompressionMode { Uncompressed, Compressed, UncompressedNonStream, Streamed }
		public enum PositioningTypes { Mono, Stereo, ThreeD }

		public static readonly uint[] SupportedBitRates = { 8, 16, 32, 64, 96, 128, 160, 192, 256, 320, 512 };
		public static readonly uint[] SupportedBitDepths = { 8, 16 };
		public static readonly uint[] SupportedSampleRates = { 5512, 11025, 22050, 32000, 44100, 48000 };

		public CompressionMode Compression { get; set; } = CompressionMode.Uncompressed;
		public uint SampleRate { get; set; } = 44100;
		public uint BitRate { get; set; } = 128;
		public uint BitDepth { get; set; } = 16;
		public PositioningTypes PositionType { get; set; } = PositioningTypes.Stereo;
		public string AudioGroup { get; set; } = "";
	}

	/// <summary>
	/// Reads a GameMaker project file (.yyp, JSON).
	/// </summary>
	public static class GameMakerUtils
	{
		public static bool IsValidProject(string projectFile)
		{
			if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile)
				|| !string.Equals(Path.GetExtension(projectFile), ".yyp", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return File.ReadAllText(projectFile).Contains("\"AudioGroups\"");
		}

		public static List<string> GetAudioGroups(string projectFile)
		{
			var groups = new List<string>();
			if (!IsValidProject(projectFile)) return groups;
			Match list = Regex.Match(File.ReadAllText(projectFile), "\"AudioGroups\"\\s*:\\s*\\[(.*?)\\]", RegexOptions.Singleline);
			foreach (Match name in Regex.Matches(list.Groups[1].Value, "\"name\"\\s*:\\s*\"([^\"]+)\""))
			{
				groups.Add(name.Groups[1].Value);
			}
			return groups;
		}
	}

	public static class AudioExporter
	{
		/// <summary>
		/// Copies the files into the project of the options and starts the editor when asked.
		/// Returns false, with the reason in info, when the project folder can't be used.
		/// </summary>
		public static bool Export(string[] files, Options options, out string info)
		{
			var report = new StringBuilder();
			try
			{
				if (options == null || string.IsNullOrEmpty(options.ExportPath))
				{
					info = "No project was given.";
					return false;
				}
				// A project given as a file (GameMaker's .yyp) stands for its folder.
				string projectFolder = File.Exists(options.ExportPath) ? Path.GetDirectoryName(options.ExportPath) : options.ExportPath;
				Directory.CreateDirectory(projectFolder);
				var gameMaker = options as GameMakerOptions;
				foreach (string file in files)
				{
					string name = Path.GetFileNameWithoutExtension(file);
					string folder = gameMaker == null ? projectFolder : Path.Combine(projectFolder, "sounds", name);
					Directory.CreateDirectory(folder);
					string target = Path.Combine(folder, Path.GetFileName(file));
					File.Copy(file, target, true);
					if (gameMaker != null)
					{
						File.WriteAllText(Path.Combine(folder, name + ".yy"), GameMakerSound(name, Path.GetFileName(file), gameMaker));
					}
					report.AppendLine(target);
				}
				if (options.RunEditorAfterExport && !string.IsNullOrEmpty(options.EditorPath))
				{
					Process.Start(new ProcessStartInfo(options.EditorPath, "\"" + options.ExportPath + "\"") { UseShellExecute = false });
					report.AppendLine("Started " + options.EditorPath);
				}
			}
			catch (Exception ex)
			{
				info = report + ex.Message;
				return false;
			}
			info = report.ToString();
			return true;
		}

		private static string GameMakerSound(string name, string soundFile, GameMakerOptions options)
		{
			return "{\n"
				+ "  \"resourceType\": \"GMSound\",\n"
				+ "  \"name\": \"" + name + "\",\n"
				+ "  \"soundFile\": \"" + soundFile + "\",\n"
				+ "  \"audioGroupId\": {\"name\": \"" + options.AudioGroup + "\", \"path\": \"audiogroups/" + options.AudioGroup + "\"},\n"
				+ "  \"compression\": " + (int)options.Compression + ",\n"
				+ "  \"type\": " + (int)options.PositionType + ",\n"
				+ "  \"sampleRate\": " + options.SampleRate + ",\n"
				+ "  \"bitRate\": " + options.BitRate + ",\n"
				+ "  \"bitDepth\": " + options.BitDepth + "\n"
				+ "}\n";
		}
	}
}
