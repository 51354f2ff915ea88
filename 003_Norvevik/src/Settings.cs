/*
 * Holds user preferences as plain properties over private fields: tool executable paths, default
 * folders, export options, the last window placement and the license key. The constructor sets
 * defaults and looks for two editors' executables under the 32-bit Program Files folder. Read
 * overlays those defaults with values stored under the current user's registry, and any value
 * missing there keeps its current value. Write stores the settings under one key and the window
 * state under a separate last-session key. Both methods open and close their keys each time, so
 * they may be called in any order and more than once.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Norvevik
{
    public class Settings
    {
        /// <summary>
        /// Write stores the member name and Read parses it with Enum.Parse. Renaming a member
        /// therefore makes a stored name fail to parse, while reordering members is harmless.
        /// </summary>
        public enum Exporter
        {
            ADX2,
            FMOD,
            Wwise,
            GameMaker,
            Unity
        };

        public Settings()
        {
            ADX2Executable = "";
            GameMakerExecutable = "";
            // The path is assigned only when the file exists; otherwise the field keeps its empty
            // initializer.
            string fMOD_Installation_Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\FMOD SoundSystem\\FMOD Studio\\fmod studio.exe";
            if (File.Exists(fMOD_Installation_Path))
            {
                FMODExecutable = fMOD_Installation_Path;
            }
            string wwiseAudiokineticPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Audiokinetic";
            if (Directory.Exists(wwiseAudiokineticPath))
            {
                // The subfolder with the newest creation time is chosen, and on a tie the first
                // one listed wins. With no subfolders, mostRecentDirectory stays empty and both
                // candidate paths start at the root of the current drive.
                string[] directories = Directory.GetDirectories(wwiseAudiokineticPath);
                DateTime newestTime = DateTime.MinValue;
                string mostRecentDirectory = "";

                foreach (string dir in directories)
                {
                    DirectoryInfo info = new DirectoryInfo(dir);
                    if (info.CreationTime > newestTime)
                    {
                        mostRecentDirectory = dir;
                        newestTime = info.CreationTime;
                    }
                }

                string wwiseInstallationPath64 = mostRecentDirectory + "\\Authoring\\x64\\release\\bin\\Wwise.exe";
                string wwiseInstallationPath32 = mostRecentDirectory + "\\Authoring\\win32\\release\\bin\\Wwise.exe";
                // The 64-bit build is preferred; the 32-bit path is tried only when the 64-bit
                // file is absent.
                if (File.Exists(wwiseInstallationPath64))
                {
                    WwiseExecutable = wwiseInstallationPath64;
                }
                else if (File.Exists(wwiseInstallationPath32))
                {
                    WwiseExecutable = wwiseInstallationPath32;
                }
            }
            SampleEditor = "";
            DefaultSoundFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DefaultAudioFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DefaultExporter = Exporter.ADX2;
            NumVariations = 5;
            VariationsForGameExportOnly = true;
            m_hasLastPosition = false;
            m_wasMinimized = false;
            m_wasMaximized = false;
            // The animation flag is not set here and relies on its field initializer, true.
            m_licenseKey = "";
        }

        private string m_defaultSoundFolder = "";
        private string m_defaultAudioFilesFolder = "";
        private string m_FMODExecutable = "";
        private string m_WwiseExecutable = "";
        private string m_ADX2Executable = "";
        private string m_GameMakerExecutable = "";
        private string m_UnityProjects = "";
        private string m_sampleEditor = "";
        private uint m_numVariations = 5;
        private bool m_bVariationsForGameExportOnly = true;
        private bool m_bAnimationEnabled = true;
        private Exporter m_defaultExporter;
        /// <summary>
        /// Both paths are relative to HKEY_CURRENT_USER; Write and Read use Registry.CurrentUser
        /// for them.
        /// </summary>
        private string m_settingsKey = "SOFTWARE\\Cylerel\\DSP Anime\\Settings";
        private string m_lastSessionKey = "SOFTWARE\\Cylerel\\DSP Anime\\LastSession";
        private bool m_hasLastPosition;
        private Rectangle m_lastPosition;
        private bool m_wasMinimized;
        private bool m_wasMaximized;
        private string m_licenseKey = "";

        public Exporter DefaultExporter
        {
            get => m_defaultExporter;
            set => m_defaultExporter = value;
        }
        public string FMODExecutable
        {
            get => m_FMODExecutable;
            set => m_FMODExecutable = value;
        }
        public string WwiseExecutable
        {
            get => m_WwiseExecutable;
            set => m_WwiseExecutable = value;
        }
        public string ADX2Executable
        {
            get => m_ADX2Executable;
            set => m_ADX2Executable = value;
        }
        public string GameMakerExecutable
        {
            get => m_GameMakerExecutable;
            set => m_GameMakerExecutable = value;
        }
        public string UnityProjects
        {
            get => m_UnityProjects;
            set => m_UnityProjects = value;
        }
        public string SampleEditor
        {
            get => m_sampleEditor;
            set => m_sampleEditor = value;
        }

        public string DefaultSoundFolder
        {
            get => m_defaultSoundFolder;
            set => m_defaultSoundFolder = value;
        }
        public string DefaultAudioFilesFolder
        {
            get => m_defaultAudioFilesFolder;
            set => m_defaultAudioFilesFolder = value;
        }
        public uint NumVariations
        {
            get => m_numVariations;
            set => m_numVariations = value;
        }
        public bool VariationsForGameExportOnly
        {
            get => m_bVariationsForGameExportOnly;
            set => m_bVariationsForGameExportOnly = value;
        }

        public bool AnimationEnabled
        {
            get => m_bAnimationEnabled;
            set => m_bAnimationEnabled = value;
        }
        public bool HasLastPosition
        {
            get => m_hasLastPosition;
            set => m_hasLastPosition = value;
        }
        public Rectangle LastPosition
        {
            get => m_lastPosition;
            set => m_lastPosition = value;
        }
        public bool WasMinimized
        {
            get => m_wasMinimized;
            set => m_wasMinimized = value;
        }
        public bool WasMaximized
        {
            get => m_wasMaximized;
            set => m_wasMaximized = value;
        }
        public string LicenseKey
        {
            get => m_licenseKey;
            set => m_licenseKey = value;
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it, so this also works on a first run. The flags
        /// are stored as text, for example "True". RegistryKey.SetValue stores a uint as a string,
        /// and Convert in Read parses it back.
        /// </summary>
        public void Write()
        {
            RegistryKey settingsRegistryKey = Registry.CurrentUser.CreateSubKey(m_settingsKey);
            if (settingsRegistryKey != null)
            {
                settingsRegistryKey.SetValue("LicenseKey", m_licenseKey);
                // Despite its name, the Paths subkey also holds the exporter, the variation
                // options and the animation flag.
                RegistryKey pathsRegistryKey = settingsRegistryKey.CreateSubKey("Paths");
                pathsRegistryKey.SetValue("DefaultExporter", m_defaultExporter.ToString());
                pathsRegistryKey.SetValue("DefaultAudioFilesFolder", m_defaultAudioFilesFolder);
                pathsRegistryKey.SetValue("DefaultSoundFolder", m_defaultSoundFolder);
                pathsRegistryKey.SetValue("WwiseExecutable", m_WwiseExecutable);
                pathsRegistryKey.SetValue("FMODExecutable", m_FMODExecutable);
                pathsRegistryKey.SetValue("ADX2Executable", m_ADX2Executable);
                pathsRegistryKey.SetValue("GameMakerExecutable", m_GameMakerExecutable);
                pathsRegistryKey.SetValue("UnityProjects", m_UnityProjects);
                pathsRegistryKey.SetValue("SampleEditor", m_sampleEditor);
                pathsRegistryKey.SetValue("NumVariations", m_numVariations);
                pathsRegistryKey.SetValue("VariationsForGameExportOnly", m_bVariationsForGameExportOnly.ToString());
                pathsRegistryKey.SetValue("AnimationEnabled", m_bAnimationEnabled.ToString());
                pathsRegistryKey.Close();
                settingsRegistryKey.Close();
            }
            RegistryKey lastSessionRegistryKey = Registry.CurrentUser.CreateSubKey(m_lastSessionKey);
            if (lastSessionRegistryKey != null)
            {
                RectangleConverter rectangleConverter = new RectangleConverter();
                // The rectangle is stored as the converter's text form of X, Y, Width and Height.
                // HasLastPosition itself is not stored, because Read derives it from whether this
                // value exists.
                lastSessionRegistryKey.SetValue("LastPosition", rectangleConverter.ConvertToString(m_lastPosition));
                lastSessionRegistryKey.SetValue("WasMinimized", m_wasMinimized.ToString());
                lastSessionRegistryKey.SetValue("WasMaximized", m_wasMaximized.ToString());
                lastSessionRegistryKey.Close();
            }
        }
        /// <summary>
        /// A missing key leaves every field as it was. A missing Paths subkey still lets the
        /// license key load. Each GetValue default is the field's current value, so a value that is
        /// absent is left unchanged.
        /// </summary>
        public void Read()
        {
            RegistryKey settingsRegistryKey = Registry.CurrentUser.OpenSubKey(m_settingsKey);
            if (settingsRegistryKey != null)
            {
                // The cast throws if a value was stored with a type other than string.
                m_licenseKey = (string)settingsRegistryKey.GetValue("LicenseKey", "");
                RegistryKey pathsRegistryKey = settingsRegistryKey.OpenSubKey("Paths");
                if (pathsRegistryKey != null)
                {
                    // Enum.Parse throws on a name that matches no member, and nothing in Read
                    // catches that.
                    m_defaultExporter = (Exporter)Enum.Parse(typeof(Exporter), (string)pathsRegistryKey.GetValue("DefaultExporter", m_defaultExporter.ToString()));
                    m_defaultAudioFilesFolder = (string)pathsRegistryKey.GetValue("DefaultAudioFilesFolder", m_defaultAudioFilesFolder);
                    m_defaultSoundFolder = (string)pathsRegistryKey.GetValue("DefaultSoundFolder", m_defaultSoundFolder);
                    m_WwiseExecutable = (string)pathsRegistryKey.GetValue("WwiseExecutable", m_WwiseExecutable);
                    m_FMODExecutable = (string)pathsRegistryKey.GetValue("FMODExecutable", m_FMODExecutable);
                    m_ADX2Executable = (string)pathsRegistryKey.GetValue("ADX2Executable", m_ADX2Executable);
                    m_GameMakerExecutable = (string)pathsRegistryKey.GetValue("GameMakerExecutable", m_GameMakerExecutable);
                    m_UnityProjects = (string)pathsRegistryKey.GetValue("UnityProjects", m_UnityProjects);
                    m_sampleEditor = (string)pathsRegistryKey.GetValue("SampleEditor", m_sampleEditor);
                    // Accepts both the string form that Write stores and a DWORD number. A
                    // negative DWORD throws OverflowException.
                    m_numVariations = Convert.ToUInt32(pathsRegistryKey.GetValue("NumVariations", m_numVariations));
                    // These two default to true rather than to the field's current value, so a
                    // missing value resets them to true even if they were changed before Read.
                    m_bVariationsForGameExportOnly = Convert.ToBoolean(pathsRegistryKey.GetValue("VariationsForGameExportOnly", true));
                    m_bAnimationEnabled = Convert.ToBoolean(pathsRegistryKey.GetValue("AnimationEnabled", true));
                    pathsRegistryKey.Close();
                }
                settingsRegistryKey.Close();
            }
            RegistryKey lastSessionRegistryKey = Registry.CurrentUser.OpenSubKey(m_lastSessionKey);
            if (lastSessionRegistryKey != null)
            {
                // Convert.ToBoolean parses the "True" and "False" text that Write stores, ignoring
                // case.
                m_wasMinimized = Convert.ToBoolean(lastSessionRegistryKey.GetValue("WasMinimized", false));
                m_wasMaximized = Convert.ToBoolean(lastSessionRegistryKey.GetValue("WasMaximized", false));
                // HasLastPosition only records whether the value exists, and the value is fetched
                // again below to be parsed.
                if (lastSessionRegistryKey.GetValue("LastPosition") != null)
                {
                    RectangleConverter rectangleConverter = new RectangleConverter();
                    string lastPositionText = (string)lastSessionRegistryKey.GetValue("LastPosition");
                    // ConvertFromString throws if the text isn't four numbers in the converter's
                    // format.
                    m_lastPosition = (Rectangle)rectangleConverter.ConvertFromString(lastPositionText);
                    m_hasLastPosition = true;
                }
                else
                    m_hasLastPosition = false;
                lastSessionRegistryKey.Close();
            }
        }
    }
}
