/*
 * Runs a voice-based synthesizer patch block by block, keeps its settings in reflected properties,
 * and saves and loads them as XML preset files. Process clears an interleaved stereo buffer and
 * applies pending kill requests. It then drives envelope-linked meta parameters, renders live
 * voices, starts queued voices whose tick falls inside the block, drops finished ones, runs
 * effects and keeps a running RMS. StartVoice only queues requests by absolute tick; the voice
 * objects are created and started inside Process. Parameters are public properties with a
 * PatchParameter attribute, addressed by their position in that reflected list, which the indexer,
 * SetMetaParameter, ReadInternal and Write all share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using zenroVik.Modules;

namespace zenroVik
{
    /// <summary>
    /// Subclasses supply voice creation, effects and duration; this base owns the voice list, the
    /// start queue, meta parameters, events and RMS state, which Process, StartVoice, the kill and
    /// stop methods and ReadInternal all change.
    /// </summary>
    public abstract class Patch
    {
        /// <summary>
        /// StartVoice checks this limit against the live voice list only; queued starts in
        /// m_voicesToStart are not counted, so one block can start more voices than this.
        /// </summary>
        private uint m_maxVoices = 30u;

        public uint MaxVoices
        {
            get { return m_maxVoices; }
            set { m_maxVoices = value; }
        }

        /// <summary>
        /// Chooses what StartVoice does when the live voice count has reached MaxVoices.
        /// </summary>
        public enum PolyphonicMode
        {
            RejectNew,
            StopOldest,
            StopQuietest
        }

        /// <summary>
        /// Never initialized, so it holds the enum's default value, RejectNew, until set.
        /// </summary>
        private PolyphonicMode m_polyphonyMode;

        public PolyphonicMode Mode
        {
            get { return m_polyphonyMode; }
            set { m_polyphonyMode = value; }
        }

        private List<Voice> m_voices = new List<Voice>();
        /// <summary>
        /// Running position in frames, advanced by Process after each block and used to turn
        /// relative start ticks into absolute queue keys; while it is zero, Process restarts the
        /// RMS window.
        /// </summary>
        private uint m_patchTick;

        // A dictionary {startTick, startParams} that gives the next voices that need to be started
        // and keeps them in a sorted order, with the tick as the lookup key
        private SortedDictionary<uint, List<StartVoiceParams>> m_voicesToStart = new SortedDictionary<uint, List<StartVoiceParams>>();

        /// <summary>
        /// ReadInternal replaces its contents, and UpdateMetaParameters ticks each entry that has
        /// an envelope.
        /// </summary>
        private List<MetaParameter> m_metaParameters = new List<MetaParameter>();

        public List<Voice> Voices
        {
            get { return m_voices; }
            set { m_voices = value; }
        }

        public abstract void Init();
        public abstract void Close();
        public abstract bool Playing();

        // Virtual methods 

        public abstract Voice CreateNewVoice();
        /// <summary>
        /// StartVoice calls this on a voice it is about to remove when the polyphony limit forces a
        /// steal.
        /// </summary>
        public abstract void ReleaseVoice(Voice voice);
        public abstract void ProcessEffects(ref float[] data, int channels);
        public abstract void KillEffects();
        public abstract void ProcessVoiceTriggers();
        public abstract void Randomize(List<String> parameterNames, float randomFactor);
        /// <summary>
        /// Seconds; Render sizes its buffer from this value, and UpdateMetaParameters calls it once
        /// per block.
        /// </summary>
        public abstract float GetPatchDuration();

        // Killing / RMS       

        private bool m_bKillAllVoices = false;
        /// <summary>
        /// KillAllVoices sets both kill flags and the next Process call consumes them, so the voice
        /// list and effects change only between blocks.
        /// </summary>
        private bool m_bKillAllEffects = false;

        /// <summary>
        /// Sum of squared samples over the current RMS window; with m_rmsIndex it can span several
        /// Process calls until m_rmsSize samples are gathered.
        /// </summary>
        private float m_rmsSum = 0;
        private float m_rmsValue = 0;
        public uint RMSSize
        {
            get { return m_rmsSize; }
            set { m_rmsSize = value; }
        }
        /// <summary>
        /// Window length counted in floats, not frames: with interleaved stereo, 1000 covers 500
        /// frames of both channels.
        /// </summary>
        private uint m_rmsSize = 1000u;
        private uint m_rmsIndex;

        // Patch Parameters
        //--------------------------------------------------------------------------------------------

        // Total number of parameters
        public uint NumParameters
        {
            // Each attribute on a public property whose type is exactly PatchParameter adds one;
            // an attribute of a derived type is not counted.
            get
            {
                uint numParams = 0;

                Type t = GetType();
                PropertyInfo [] fields = t.GetProperties();
                foreach (PropertyInfo info in fields)
                {
                    object[] attributes = info.GetCustomAttributes(false);
                    foreach (object o in attributes)
                    {
                        if (o.GetType() == typeof(PatchParameter))
                        {
                            numParams++;
                        }
                    }
                }
                return numParams;
            }
        }

        // All the parameters definitions
        public List<PatchParameter> ParameterDefinitions
        {
            // Built in the same property and attribute order as GetParameter(ushort), so position
            // p in this list describes the property that this[p] reads and writes; a new list is
            // built on every call.
            get
            {
                List<PatchParameter> paramList = new List<PatchParameter>();
                Type t = GetType();
                PropertyInfo[] fields = t.GetProperties();
                
                foreach (PropertyInfo info in fields)
                {
                    object[] attributes = info.GetCustomAttributes(false);
                    foreach (object o in attributes)
                    {
                        if (o.GetType() == typeof(PatchParameter))
                        {
                            PatchParameter pa = (PatchParameter) o;
                            paramList.Add(pa);
                        }
                    }
                }
                return paramList;
            }
        }

        // Get the property corresponding to a parameter
        public PropertyInfo GetParameter(ushort index)
        {
            // Walks the properties in GetProperties order and counts only PatchParameter matches,
            // returning the index-th one, or null when index is past the end; in that case the
            // indexer below throws a NullReferenceException.
            uint foundIndex = 0;
            Type t = GetType();
            PropertyInfo [] fields = t.GetProperties();

            foreach (PropertyInfo info in fields)
            {
                object[] attributes = info.GetCustomAttributes(false);
                foreach (object o in attributes)
                {
                    if (o.GetType() == typeof(PatchParameter))
                    {
                        if (foundIndex == index)
                        {
                            return info;
                        }
                        foundIndex++;
                    }
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------------------------
        // Get the property corresponding to a parameter, by its property name
        public PropertyInfo GetParameter(string name)
        {
            // Matches the C# property name, not the attribute's m_name, which GetParameterIndex
            // and the XML files use.
            Type t = GetType();
            PropertyInfo[] fields = t.GetProperties();

            foreach (PropertyInfo info in fields)
            {
                object[] attributes = info.GetCustomAttributes(false);
                foreach (object o in attributes)
                {
                    if (o.GetType() == typeof(PatchParameter))
                    {
                        if (info.Name == name)
                        {
                            return info;
                        }
                    }
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------------------------

        public object this[ushort index]
        {
            // Reads and writes go through reflection, so a value being set must already have the
            // property's type; ReadInternal and SetMetaParameter convert to int, float or the enum
            // type first for that reason.
            get
            {
                return GetParameter(index).GetValue(this, null);
            }

            set
            {
                GetParameter(index).SetValue(this, value, null);
            }
        }

        /// <summary>
        /// Returns the position of the parameter whose attribute m_name equals name, counted the
        /// same way as GetParameter(ushort), or -1 when none matches.
        /// </summary>
        public int GetParameterIndex(string name)
        {
            int foundIndex = 0;
            Type t = GetType();
            PropertyInfo[] fields = t.GetProperties();

            foreach (PropertyInfo info in fields)
            {
                object[] attributes = info.GetCustomAttributes(false);
                foreach (object o in attributes)
                {
                    if (o.GetType() == typeof(PatchParameter))
                    {
                        PatchParameter pa = (PatchParameter)o;
                        if (name == pa.m_name)
                        {
                           return foundIndex;
                        }
                        foundIndex++;
                    }
                }
            }
            return -1;
        }

        //--------------------------------------------------------------------------------------------


        // Processes 
        //--------------------------------------------------------------------------------------------

        public void Process(ref float[] data, int channels)
        {
            // A tick of zero marks the first block since the patch started, so the RMS window
            // starts fresh.
            if (m_patchTick == 0)
            {
                m_rmsIndex = 0;
                m_rmsSum = 0;
            }

            // Each block begins from silence; whatever the caller passed in is overwritten.
            Array.Clear(data, 0, data.Length);

            // The voice list is emptied without calling ReleaseVoice, unlike the polyphony
            // stealing in StartVoice.
            if (m_bKillAllVoices)
            {
                m_voices.Clear();
                m_bKillAllVoices = false;
            }

            if (m_bKillAllEffects)
            {
                KillEffects();
                m_bKillAllEffects = false;
            }

            // Modify the meta parameters, and voice internals
            //-------------------------------------------------

            UpdateMetaParameters();

            // Process all voice and trigger effect processes, one by one, at the same time.
            //---------------------------------------------------------------------------
            foreach (Voice v in m_voices)
            {
                // The channels argument is not passed on; voices always get a channel count of 2
                // and an offset of 0, so the buffer is treated as interleaved stereo from its
                // first frame.
                v.Process(0, ref data, 2);
            }

            {
                // Keys of due entries are collected here and removed after the loop, because
                // removing from a SortedDictionary while enumerating it throws
                // InvalidOperationException.
                List<uint> voicesFound = new List<uint>();
                foreach (KeyValuePair<uint, List<StartVoiceParams>> p in m_voicesToStart)
                {
                    // A queued entry is due when its absolute tick falls within this block.
                    // Example: at tick 1000, a 512-float buffer covers 256 frames, so keys up to
                    // 1256 start now and key 1100 starts its voice at offset 100.
                    if (p.Key <= m_patchTick + (data.Length / 2))
                    {
                        foreach (StartVoiceParams startParams in p.Value)
                        {
                            // Connect: 'patch' - 'start voice'
                            RaiseEvent("patch", "start voice", null);

                            // Each request gets a fresh voice from the subclass, which is
                            // initialised with this patch and started before it joins the live
                            // list.
                            Voice v = CreateNewVoice();
                            v.Init(this);

                            v.Start(startParams);

                            m_voices.Add(v);
                            // The offset makes the voice begin at its own tick instead of the
                            // block start; it was added after the earlier voice loop ran, so it is
                            // processed once in this block.
                            v.Process(p.Key - m_patchTick, ref data, 2);
                        }
                        voicesFound.Add(p.Key);
                    }
                }

                for (int v = 0; v < voicesFound.Count; v++)
                {
                    m_voicesToStart.Remove(voicesFound[v]);
                }
            }

            // Cleanup
            //---------
            for (int v = m_voices.Count - 1; v >= 0; v--)
            {
                // Walks backwards so that removing an entry does not shift the ones still to be
                // checked.
                if (m_voices[v].IsFinished())
                {
                    m_voices.Remove(m_voices[v]);
                }
            }

            // Effects run on the summed voices after finished voices are dropped, again with a
            // fixed channel count of 2.
            ProcessEffects(ref data, 2);

            // Advances by frames (half the float count), matching the frame offsets used for the
            // queued starts above.
            m_patchTick += ((uint)data.Length ) / 2;

            // Takes floats until the window is full, and the rest of a block that completes the
            // window is not counted in the next one. Example: with m_rmsSize 1000 and 512-float
            // blocks, the first block adds 512, the second adds 488 and its remaining 24 are
            // skipped.
            for (uint i = 0; (m_rmsIndex < m_rmsSize) && (i < data.Length); i++)
            {
                m_rmsSum += data[i] * data[i];
                m_rmsIndex++;
            }

            if (m_rmsIndex == m_rmsSize)
            {
                // RMS is the square root of the mean square over the whole window; the event goes
                // straight to PatchEvent without the activation check that RaiseEvent applies.
                m_rmsValue = (float)Math.Sqrt(m_rmsSum / m_rmsIndex);
                m_rmsIndex = 0;
                m_rmsSum = 0;

                if (PatchEvent != null)
                {
                    PatchEvent(this, new PatchEventArgs("rmsLevel", "new value", m_rmsValue));
                }
            }
        }

        /// <summary>
        /// Each meta parameter with an envelope is keyed on once and ticked once per Process block,
        /// not per sample, and its value is pushed through SetMetaParameter(string, float); all
        /// live voices then refresh their internals, once for each such meta parameter.
        /// </summary>
        private void UpdateMetaParameters()
        {
            float patchDuration = GetPatchDuration();

            foreach (MetaParameter m in this.m_metaParameters)
            {
                if (m.Envelope != null)
                {
                    if (!m.Envelope.KeyOn)
                    {
                        m.Envelope.KeyOn = true;
                    }

                    float envelopeValue = m.Envelope.Tick();
                    SetMetaParameter(m.Name, envelopeValue);

                    // Update voice internals
                    foreach (Voice v in m_voices)
                    {
                        v.UpdateInternals();
                    }
                }
            }
        }

        // Voice Management
        //----------------------------------------------------------------------
        public Voice StartVoice(uint startTick, StartVoiceParams startParams)
        {
            // Stealing applies only when the live list is full: RejectNew returns at once and
            // queues nothing, while the other modes release and remove one live voice and then
            // queue the request.
            if (m_voices.Count >= MaxVoices)
            {
                // Get the oldest voice
                //-----------------
                int index;
                switch (Mode)
                {
                    case PolyphonicMode.RejectNew:
                        return null;
                    case PolyphonicMode.StopOldest:
                        // The lowest StartTick wins; on ties the earliest list position is kept
                        // because the comparison is strict.
                        index = GetOldestVoice();
                        ReleaseVoice(m_voices[index]);
                        m_voices.RemoveAt(index);
                        break;
                    case PolyphonicMode.StopQuietest:
                        // GetLevel is compared with a strict less-than, so among equally quiet
                        // voices the first in the list is chosen.
                        int quietest =  GetQuietestVoice();
                        ReleaseVoice(m_voices[quietest]);
                        m_voices.RemoveAt(quietest);
                        break;
                }
            }

            // The key is an absolute tick. Requests for the same tick, such as a chord, share its
            // list and start together.
            if (!m_voicesToStart.ContainsKey(startTick + m_patchTick))
            {
                // Example: a startTick of 50 requested at patch tick 1000 is stored under key 1050
                // and starts in the first block whose range reaches that frame.
                m_voicesToStart.Add(startTick + m_patchTick, new List<StartVoiceParams>());
            }
            m_voicesToStart[startTick + m_patchTick].Add(startParams);
            // Always null, even on success: the voice object is created later inside Process, so
            // callers get no handle to it here.
            return null;
        }

        public void StopVoice(Voice voice, StopVoiceParams stopParams)
        {
            voice.Stop(stopParams);
        }

        /// <summary>
        /// Every live voice gets the same stop parameters at once; stopTick is not read and queued
        /// starts stay queued. The RMS window restarts.
        /// </summary>
        public void StopAllVoices(uint stopTick, StopVoiceParams stopParams)
        {
            foreach (Voice v in m_voices)
            {
                StopVoice(v, stopParams);
            }
            m_rmsIndex = 0;
            m_rmsSum = 0;
        }

        /// <summary>
        /// Pending starts are dropped at once, while live voices and effects are cleared only at
        /// the start of the next Process call through the two kill flags.
        /// </summary>
        public void KillAllVoices()
        {
            m_voicesToStart.Clear();
            m_bKillAllVoices = true;
            m_bKillAllEffects = true;
            m_rmsIndex = 0;
            m_rmsSum = 0;
        }

        /// <summary>
        /// Returns -1 on an empty list; StartVoice calls it only when the list holds at least
        /// MaxVoices entries.
        /// </summary>
        private int GetOldestVoice()
        {
            int foundIndex = -1;
            uint lowestTick = UInt32.MaxValue;
            for (int i = 0; i < m_voices.Count; i++)
            {
                if (m_voices[i].StartTick < lowestTick)
                {
                    lowestTick = m_voices[i].StartTick;
                    foundIndex = i;
                }
            }
            return foundIndex;
        }

        private int GetQuietestVoice()
        {
            int foundIndex = -1;
            float lowestLevel = float.MaxValue;
            for (int i = 0; i < m_voices.Count; i++)
            {
                if (m_voices[i].GetLevel() < lowestLevel)
                {
                    lowestLevel = m_voices[i].GetLevel();
                    foundIndex = i;
                }
            }
            return foundIndex;
        }

        //--------------------------------------------------------------------------------------------
        public float[] Render()
        {
            // The duration is in seconds and the buffer holds two floats per frame. Example: 2.0
            // seconds at a rate of 44100 gives 88200 frames and 176400 floats, all rendered in a
            // single Process call.
            float length = GetPatchDuration();
            uint smplCount = ((uint)(length * Settings.SampleRate)) * 2;
            float[] data = new float[smplCount];
            Process(ref data, 2);
            return data;
        }

        //--------------------------------------------------------------------------------------------
        public bool Read(Stream stream)
        {
            // A null stream returns false without a message, unlike parse errors, which
            // ReadInternal reports.
            if (stream == null) return false;
            return ReadInternal(stream);
        }

        //--------------------------------------------------------------------------------------------
        public bool Read(string fileName)
        {
            // A missing file returns false silently; all other failures are reported by
            // ReadInternal in a message box.
            if (!File.Exists(fileName)) return false;
            return ReadInternal(fileName);
        }

        //--------------------------------------------------------------------------------------------

        public static string GetSynthName(object obj)
        {
            // Runs the same root and patch checks as ReadInternal but only returns the stored
            // patch name, without changing any patch.
            XmlDocument doc = new XmlDocument();
            // External resources such as DTDs are not resolved while loading.
            doc.XmlResolver = null;

            try
            {
                if (obj is string)
                {
                    doc.Load((string)obj);
                }
                else if (obj is Stream)
                {
                    doc.Load((Stream)obj);
                }
                else
                {
                    // Any argument other than a path or a Stream goes to the catch block, which
                    // shows the exception message and returns null.
                    throw new Exception();   // Something else ?
                }

                // Check if it's a preset file
                XmlNode root = doc.DocumentElement;

                if (root == null) throw new Exception();

                if (!root.Name.Equals("preset")) throw new Exception();

                XmlNodeList patchList = root.SelectNodes("patch");
                // Exactly one patch element directly under preset is required; zero or several
                // fail.
                if (patchList.Count != 1) throw new Exception();
                XmlNode patchNode = patchList[0];

                // Check the patch name
                string patchName = patchNode.Attributes["name"].Value;

                // The stream is rewound on success so it can be read again; on failure its
                // position is left where loading stopped.
                if (obj is Stream)
                {
                    ((Stream)obj).Position = 0;
                }
                return patchName;
            }
            catch (Exception ex)
            {
                // For file paths the user sees a fixed hint with the path; for streams, the raw
                // exception message. Either way null is returned.
                if (obj is string)
                    MessageBox.Show("Error while reading the XML file: \n" + (string)obj + "\nIf you edited it, please make sure it is a valid XML file." , "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(ex.Message);
                
                return null;
            }
        }

        //--------------------------------------------------------------------------------------------
        private bool ReadInternal(object obj)
        {
            // Loads a path or a stream and checks it is a preset for this runtime type, then
            // applies parameters and replaces meta parameters and events. Any exception shows a
            // message box and returns false; changes made before the failure stay applied.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                // An argument that is neither a string nor a Stream leaves the document empty, so
                // DocumentElement is null and the root check below fails.
                if (obj is string)
                {
                    doc.Load((string)obj);
                }
                else if (obj is Stream)
                {
                    doc.Load((Stream)obj);
                }

                // Check if it's a preset file
                XmlNode root = doc.DocumentElement;

                if (root == null) throw new Exception();

                if (!root.Name.Equals("preset")) throw new Exception();
               
                XmlNodeList patchList = root.SelectNodes("patch");
                if (patchList.Count != 1) throw new Exception();
                XmlNode patchNode = patchList[0];
               
                // Check the patch name
                string patchName = patchNode.Attributes["name"].Value;
                // Compared with the concrete runtime class name, which Write stores, so a preset
                // saved by one subclass is refused by another; this path returns false with its
                // own message and changes nothing.
                if (!patchName.Equals(this.GetType().Name))
                {
                    MessageBox.Show("Not a preset for a patch of type: " + this.GetType().Name + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Read the parameters
                XmlNodeList parametersList = root.SelectNodes("parameters");
                // Exactly one parameters element is required; otherwise no parameter is applied
                // and the catch reports an error.
                if (parametersList.Count != 1) throw new Exception();
                XmlNode parametersNode = parametersList[0];
                XmlNodeList nodeList = parametersNode.SelectNodes("param");

                // Parameters in the file that this type does not define are skipped, and
                // parameters missing from the file keep their current values.
                List<PatchParameter> paramList = ParameterDefinitions;

                foreach (XmlNode node in nodeList)
                {
                    string paramName = node.Attributes["name"].Value;
                    int paramIndex = -1;
                    // The loop has no break, so if two definitions share an m_name the last one is
                    // used.
                    for (int p = 0; p < paramList.Count; p++)
                    {
                        if (paramName == paramList[p].m_name)
                        {
                            paramIndex = p;
                        }
                    }

                    if (paramIndex != -1)
                    {
                        if (paramList[paramIndex].m_type == ParameterType.Integer)
                        {
                            // Values are parsed with the invariant culture, as Write formats them,
                            // so a decimal point reads the same under any system locale.
                            this[(ushort)paramIndex] = Convert.ToInt32(node.Attributes["value"].Value, CultureInfo.InvariantCulture);
                        }
                        if (paramList[paramIndex].m_type == ParameterType.Float)
                        {
                            this[(ushort)paramIndex] = Convert.ToSingle(node.Attributes["value"].Value, CultureInfo.InvariantCulture);
                        }
                        if (paramList[paramIndex].m_type == ParameterType.Enum)
                        {
                            // Enum names are parsed case-insensitively; an unknown name is
                            // swallowed here and leaves the property unchanged instead of failing
                            // the whole read.
                            try
                            {
                                PropertyInfo info = GetParameter((ushort)paramIndex);
                                object toUse = Enum.Parse(info.PropertyType, node.Attributes["value"].Value, true);
                                this[(ushort)paramIndex] = toUse;
                            }
                            catch
                            {

                            }
                            
                        }
                        // Envelope parameters are read into the envelope object the property
                        // already holds; the property itself is not reassigned.
                        if (paramList[paramIndex].m_type == ParameterType.MultiSegmentsEnvelope)
                        {
                            ((MultiSegmentEnvelope)this[(ushort)paramIndex]).Read(node);
                        }
                    }
                      
                }

                // Read meta parameters
                m_metaParameters.Clear();
                // Only the first metaparameters element is read; a file without one leaves the
                // list empty.
                XmlNodeList metaParamList = root.SelectNodes("metaparameters");
                if (metaParamList.Count != 0)
                {
                    // Get the patch
                    XmlNode metaParamNode = metaParamList[0];
                    XmlNodeList metaMetaParamList = metaParamNode.SelectNodes("metaparameter");

                    // Read each meta parameter
                    foreach (XmlNode mpnode in metaMetaParamList)
                    {
                        MetaParameter m = new MetaParameter();
                        m.Read(mpnode);
                        m_metaParameters.Add(m);
                    }
                }

                // Read events
                m_events.Clear();
                // The event table was cleared above, so events not listed in the file disappear
                // and ActivateEvent will no longer find them.
                XmlNodeList eventsList = root.SelectNodes("events");
                if (eventsList.Count != 0)
                {
                    // Get the patch
                    XmlNode eventsNode = eventsList[0];
                    XmlNodeList eventList = eventsNode.SelectNodes("event");

                    foreach (XmlNode node in eventList)
                    {
                        string eventName = node.Attributes["name"].Value;
                        // Convert.ToBoolean accepts the True and False text that Write produces,
                        // ignoring case.
                        bool isActive = Convert.ToBoolean(node.Attributes["active"].Value);

                        // Add throws on a repeated event name; that lands in the catch and fails
                        // the read after parameters and meta parameters were already applied.
                        m_events.Add(eventName, isActive);
                    }
                }

                if (obj is Stream)
                {
                    ((Stream)obj).Position = 0;
                }
            }
            catch (Exception ex)
            {
                if (obj is string)
                    MessageBox.Show("Error while reading the XML file: \n" + (string)obj + "\nIf you edited it, please make sure it is a valid XML file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(ex.Message);
                
                return false;
            }
            return true;
        }

        //--------------------------------------------------------------------------------------------
        public bool Write(string filename)
        {
            // A file that cannot be opened for writing returns false with a message; exceptions
            // after that point are not caught here.
            XmlTextWriter writer = null;

            try
            {  
                writer = new XmlTextWriter(filename, Encoding.UTF8);
            }
            catch
            {
                MessageBox.Show("Unable to write the file: \n" + filename + "\nMake sure that the file is not read-only, and that you have access rights.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
           
            // Xml Writing

            writer.Formatting = Formatting.Indented;
            // The output is a preset root holding patch, parameters, metaparameters and events
            // elements, the layout ReadInternal and GetSynthName expect.
            writer.Indentation = 4;

            writer.WriteStartDocument(); 

            // Header comment

            writer.WriteComment("zenroVik Preset File");
            
            writer.WriteStartElement("preset");

            // Internal patch definition
            //-----------------------------
            writer.WriteStartElement("patch");
            // Stores the runtime class name, which ReadInternal and GetSynthName check on load.
            writer.WriteAttributeString("name", this.GetType().Name);
            writer.WriteEndElement();
            //-----------------------------

            // Parameters
            //-----------------------------
            writer.WriteStartElement("parameters");

            List<PatchParameter> paramList = ParameterDefinitions;

            // Written in ParameterDefinitions order; ReadInternal matches by name, so the order
            // does not matter when reading.
            for (ushort p = 0; p < paramList.Count; p++)
            {
                writer.WriteStartElement("param");
                writer.WriteAttributeString("name", paramList[p].m_name);

                if (paramList[p].m_type == ParameterType.MultiSegmentsEnvelope)
                {
                    MultiSegmentEnvelope envelope = (MultiSegmentEnvelope)this[p];
                    envelope.Write(ref writer);
                }
                else
                {
                    // The invariant culture keeps decimal points stable for ReadInternal; enums
                    // are written by name, which ReadInternal parses back with Enum.Parse.
                    writer.WriteAttributeString("value", Convert.ToString(this[p], CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            //-----------------------------



            // Meta Parameters
            //-----------------------------

            writer.WriteStartElement("metaparameters");

            foreach (MetaParameter m in this.m_metaParameters)
            {
                m.Write(ref writer);
            }

            writer.WriteEndElement();
            //-----------------------------

            // Events
            //-----------------------------

            writer.WriteStartElement("events");

            // EventNames and EventFlags are both built from the same dictionary's Keys and Values,
            // so position e in each refers to the same entry.
            for (int e = 0; e < m_events.Keys.Count; e++)
            {
                writer.WriteStartElement("event");
                writer.WriteAttributeString("name", EventNames[e]);
                writer.WriteAttributeString("active", EventFlags[e].ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            //-----------------------------

            // End of file

            writer.WriteEndElement();
            writer.WriteEndDocument(); 
            // Closing flushes the writer and releases the file.
            writer.Close();
           
            return true;
        }
   

        //--------------------------------------------------------------------------------------------

        // Meta Parameters
        //--------------------------------------------------------------------------------------------

        public List<MetaParameter> MetaParameters
        {
            get { return this.m_metaParameters; }
            set { this.m_metaParameters = value; }
        }

        // Change the values of a parameter regarding the parameter variations
        public void SetMetaParameter(string name, int step)
        {
            // Every meta parameter with this name is applied, not just the first.
            foreach (MetaParameter m in this.m_metaParameters)
            {
                if (m.Name == name)
                {
                    // Calculate the range (between 0 and 1)
                    float valueToApply = (float) step / (float)m.Steps;
                    // The step becomes a position by float division. Example: Steps 10 and step 5
                    // give 0.5; Steps 0 gives infinity or NaN rather than an exception.
                    List<PatchParameter> parameterDefinitions = ParameterDefinitions;

                    foreach (ParameterVariation variation in m.Variations)
                    {
                        // index counts every definition in ParameterDefinitions order, so it is
                        // the same position the indexer and GetParameter(ushort) use.
                        ushort index = 0;
                        foreach (PatchParameter definition in parameterDefinitions)
                        {
                            if (variation.ParameterName == definition.m_name)
                            {
                                // Each variation maps the step's position through its own curve.
                                float mapped = valueToApply;
                                Mapping (ref mapped, variation.ParameterMapping);

                                switch (definition.m_type)
                                {
                                    case ParameterType.Integer:
                                        // Example: MinRange 0, MaxRange 100, step 5 of 10: Linear
                                        // gives 50, while Exponential gives 0.5 cubed = 0.125, so
                                        // 12.5 is truncated to 12.
                                        this[index] = (int)(variation.MinRange + (variation.MaxRange - variation.MinRange) * mapped);
                                        break;
                                    case ParameterType.Float:
                                        this[index] = variation.MinRange + (variation.MaxRange - variation.MinRange) * mapped;
                                        break;
                                    case ParameterType.Enum:
                                        // The position picks an entry from the valid list by
                                        // scaling. With 3 values, a position of 0.5 picks index 1,
                                        // and the last step picks the last value.
                                        int indexEnum = Math.Min((int)(variation.ValidEnumValues.Count * mapped), variation.ValidEnumValues.Count - 1);
                                        int enumToApply = variation.ValidEnumValues[indexEnum];

                                        PropertyInfo info2 = GetParameter(index);
                                        // Only the low byte of the stored value is used when
                                        // converting it to the property's enum type.
                                        object toUse = Enum.ToObject(info2.PropertyType, (byte)enumToApply);
                                        this[index] = toUse;
                                        break;

                                    case ParameterType.MultiSegmentsEnvelope:
                                        // Uses the same scaling and clamping as the enum case; the
                                        // chosen object from ValidObjects is assigned itself, not
                                        // a copy.
                                        int indexObject = Math.Min((int)(variation.ValidObjects.Count * mapped), variation.ValidObjects.Count - 1);
                                        this[index] = (MultiSegmentEnvelope)variation.ValidObjects[indexObject];
                                        break;
                                }
                            }
                            index++;
                        }
                    }
                }
            }
        }

        // Change the values of a parameter regarding the parameter variations
        public void SetMetaParameter(string name, float value)
        {
            // Takes value as a position already between 0 and 1, applies no mapping curve and has
            // no envelope case, so MultiSegmentsEnvelope variations are left unchanged;
            // UpdateMetaParameters drives meta parameters through this overload.
            foreach (MetaParameter m in this.m_metaParameters)
            {
                if (m.Name == name)
                {
                    List<PatchParameter> parameterDefinitions = ParameterDefinitions;

                    foreach (ParameterVariation variation in m.Variations)
                    {
                        ushort index = 0;
                        foreach (PatchParameter definition in parameterDefinitions)
                        {
                            if (variation.ParameterName == definition.m_name)
                            {

                                switch (definition.m_type)
                                {
                                    case ParameterType.Integer:
                                        // Example: MinRange 10, MaxRange 20 and value 0.25 give
                                        // 12.5, stored as 12.
                                        this[index] = (int)(variation.MinRange + (variation.MaxRange - variation.MinRange) * value);
                                        break;
                                    case ParameterType.Float:
                                        this[index] = variation.MinRange + (variation.MaxRange - variation.MinRange) * value;
                                        break;
                                    case ParameterType.Enum:
                                        // Example: with 4 valid values, 0.6 picks index 2, and 1.0
                                        // would give 4, which is clamped to index 3.
                                        int indexEnum = Math.Min((int)(variation.ValidEnumValues.Count * value), variation.ValidEnumValues.Count - 1);
                                        int enumToApply = variation.ValidEnumValues[indexEnum];

                                        PropertyInfo info2 = GetParameter(index);
                                        object toUse = Enum.ToObject(info2.PropertyType, (byte)enumToApply);
                                        this[index] = toUse;
                                        break;
                                }
                            }
                            index++;
                        }
                    }
                }
            }
        }

        // Linking Envelope to a meta-parameter
        public void SetMetaParameter(string name, MultiSegmentEnvelope envelope)
        {
            // Only the first meta parameter with this name receives the envelope; from then on
            // UpdateMetaParameters drives it every block.
            foreach (MetaParameter m in this.m_metaParameters)
            {
                if (m.Name == name)
                {
                    m.Envelope = envelope;
                    break;
                }
            }
        }

        /// <summary>
        /// Reshapes a position between 0 and 1; every curve keeps 0 at 0 and 1 at 1. Values not
        /// listed leave the position unchanged, as Linear does.
        /// </summary>
        public void Mapping(ref float value, ParameterVariation.Mapping mapping)
        {
            switch (mapping)
            {
                case ParameterVariation.Mapping.Exponential:
                    // Example: 0.5 becomes 0.125, so low positions change the result slowly.
                    value = (float)Math.Pow(value, 3);
                    break;

                case ParameterVariation.Mapping.ExponentialInverse:
                    // Mirror of Exponential: 0.5 becomes 1 - 0.125 = 0.875.
                    value = 1.0f - (float)Math.Pow(1.0f - value, 3);
                    break;

                case ParameterVariation.Mapping.HalfSine:
                    // Equals 0.5 - 0.5·cos(πx), an S-curve where 0.5 stays 0.5 and 0.25 becomes
                    // about 0.146.
                    value = 0.5f + 0.5f * (float)(Math.Sin(Math.PI * value - .5 * Math.PI));
                    break;

                case ParameterVariation.Mapping.HalfSineInverse:
                    // Inverse of HalfSine: 0.146 maps back to 0.25. Inputs outside 0 to 1 make
                    // Asin return NaN.
                    value = (float) ((Math.PI + 2.0f * (float)Math.Asin((value - 0.5f) / 0.5f)) / (2.0f * Math.PI));
                    break;
                
                case ParameterVariation.Mapping.Linear:
                    break;
            }
        }

        //--------------------------------------------------------------------------------------------
        // Synth Events
        //--------------------------------------------------------------------------------------------
        public delegate void PatchEventHandler(object sender, PatchEventArgs e);
        /// <summary>
        /// Receives rmsLevel updates directly from Process; other named events arrive only through
        /// RaiseEvent's activation check.
        /// </summary>
        public event PatchEventHandler PatchEvent;

        /// <summary>
        /// Carries the object and event name pair, which RaiseEvent joins as "object - event" to
        /// look up the activation flag, plus an optional payload.
        /// </summary>
        public class PatchEventArgs : EventArgs
        {
            private string m_objectName = "";
            private string m_eventName = "";
            private object m_extraInfo ;

            public string ObjectName
            {
                get { return m_objectName; }
                set { m_objectName = value; }
            }
            public string EventName
            {
                get { return m_eventName; }
                set { m_eventName = value; }
            }
            public object ExtraInfo
            {
                get { return m_extraInfo; }
                set { m_extraInfo = value; }
            }

            public PatchEventArgs(string objectName, string eventName, object extraInfo)
            {
                m_objectName = objectName;
                m_eventName = eventName;
                m_extraInfo = extraInfo;
            }
        }

        //--------------------------------------------------------------------------------------------
        public List<string> EventNames { get { return m_events.Keys.ToList(); } }
        public List<bool> EventFlags { get { return m_events.Values.ToList(); } }
        /// <summary>
        /// Keys have the "object - event" form that IsActivated builds; the flag decides whether
        /// RaiseEvent forwards the event. ReadInternal fills it, and being protected, subclasses
        /// can too.
        /// </summary>
        protected Dictionary<string, bool> m_events = new Dictionary<string, bool>();
        //--------------------------------------------------------------------------------------------

        public bool ActivateEvent(string eventName, bool bActive)
        {
            // Only changes names already present; an unknown name returns false and is not added.
            bool isActive = false;
            if (m_events.TryGetValue(eventName, out isActive))
            {
                m_events[eventName] = bActive;
                return true;
            }
            return false;
        }

        //--------------------------------------------------------------------------------------------
        public bool IsActivated(string objectName, string eventName)
        {
            bool isActive = false;

            // Example: object "patch" and event "start voice" look up "patch - start voice"; a
            // name not in the table counts as inactive.
            string tempEventName = objectName + " - " + eventName;
            if (m_events.TryGetValue(tempEventName, out isActive))
            {
                return isActive;
            }
            return false;
        }

        //--------------------------------------------------------------------------------------------
        public void EventHandler(object sender, PatchEventArgs e)
        {
            // Relays incoming events so they pass the same activation check before reaching
            // PatchEvent.
            RaiseEvent(e.ObjectName, e.EventName, e.ExtraInfo);
        }

        //--------------------------------------------------------------------------------------------
        public void RaiseEvent(string objectName, string eventName, object extraInfo)
        {
            // Nothing is built when there are no subscribers; an event fires only if its joined
            // name is present and set to true.
            if (PatchEvent != null)
            {
                if (IsActivated(objectName, eventName))
                {
                    PatchEvent(this, new PatchEventArgs(objectName, eventName, extraInfo));
                }
            }
        }
    }



    //--------------------------------------------------------------------------------------------
    // Meta Parameters
    //--------------------------------------------------------------------------------------------
    public class MetaParameter
    {
        /// <summary>
        /// Groups several ParameterVariation entries under one named control, so that a single step
        /// or envelope value moves all of them through Patch.SetMetaParameter.
        /// </summary>
        private string m_name = "";
        /// <summary>
        /// Divisor in Patch.SetMetaParameter(string, int): step number Steps maps to position 1.
        /// </summary>
        private UInt32 m_steps = 10;
        private float m_minStepValue = 1;
        private float m_maxStepValue = 10;
        private string m_defaultValue = "";
        private List<string> m_stepStrings = new List<string>();
        private List<ParameterVariation> m_variations = new List<ParameterVariation>();

        public enum StepType
        {
            Integer,
            Float,
            String,
            // The program's names.
            Real = Float,
            /// <summary>
            /// Real and Descrete share the numeric values of Float and String, so either name
            /// parses in Read to the same StepType.
            /// </summary>
            Descrete = String,
        }
        /// <summary>
        /// Written by name in Write and parsed case-sensitively in Read.
        /// </summary>
        private StepType m_stepType;

        // When the step is modulated by an envelope
        MultiSegmentEnvelope m_envelope = null;

        //-------------------------------------------------
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public UInt32 Steps
        {
            get { return m_steps; }
            set { m_steps = value; }
        }
        public StepType DisplayType
        {
            get { return m_stepType; }
            set { m_stepType = value; }
        }
        public float MinStepValue
        {
            get { return m_minStepValue; }
            set { m_minStepValue = value; }
        }

        public float MaxStepValue
        {
            get { return m_maxStepValue; }
            set { m_maxStepValue = value; }
        }

        public string Default
        {
            get { return m_defaultValue; }
            set { m_defaultValue = value; }
        }

        public List<string> StepStrings
        {
            get { return m_stepStrings; }
            set { m_stepStrings = value; }
        }
        public List<ParameterVariation> Variations
        {
            get { return m_variations; }
            set { m_variations = value; }
        }

        public MultiSegmentEnvelope Envelope
        {
            get { return m_envelope; }
            set { m_envelope = value; }
        }

        //---------------------------------------------------------------------

        public MetaParameter Clone ()
        {
            MetaParameter newMeta = new MetaParameter();
            newMeta.m_name = this.m_name;
            newMeta.m_maxStepValue = this.m_maxStepValue;
            newMeta.m_minStepValue = this.m_minStepValue;
            newMeta.m_steps = this.m_steps;
            newMeta.m_stepType = this.m_stepType;
            // Assigned by reference, so the clone and the original share one step string list; the
            // variations are cloned one by one below. The envelope is not copied, so the clone
            // starts without one.
            newMeta.m_stepStrings = this.m_stepStrings;
            newMeta.m_defaultValue = this.m_defaultValue;
            newMeta.m_variations = new List<ParameterVariation>();

            foreach (ParameterVariation pv in this.m_variations)
            {
                ParameterVariation pv_clone = pv.Clone();
                newMeta.m_variations.Add(pv_clone);
            }
            return newMeta;
        }

        //-------------------------------------------------
        public void Write(ref XmlTextWriter writer)
        {
            // Writes the attributes and then a variations child, the layout Read expects; numbers
            // use the invariant culture, as Patch.Write does.
            writer.WriteStartElement("metaparameter");
            writer.WriteAttributeString("name", m_name );
            writer.WriteAttributeString("steps", m_steps.ToString());
            writer.WriteAttributeString("type", m_stepType.ToString());
            writer.WriteAttributeString("min", m_minStepValue.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("max", m_maxStepValue.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("default", m_defaultValue);
           
            // Labels are joined with commas, so a label containing a comma becomes two labels when
            // Read splits the string.
            string stringsValue = "";
            for (int i = 0; i < m_stepStrings.Count; i++)
            {
                stringsValue += m_stepStrings[i];
                if (i != (m_stepStrings.Count - 1))
                {
                   stringsValue += ",";
                }
            }

            writer.WriteAttributeString("strings", stringsValue);

            writer.WriteStartElement("variations");
            foreach (ParameterVariation p in this.m_variations)
            {
                p.Write(ref writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        //-------------------------------------------------
        public void Read(XmlNode node)
        {
         
            this.m_name = node.Attributes["name"].Value;
            this.m_steps = Convert.ToUInt32(node.Attributes["steps"].Value, CultureInfo.InvariantCulture);
            // Enum.Parse here is case-sensitive, unlike the enum parameters in Patch.ReadInternal;
            // a missing attribute throws and fails the enclosing preset read.
            this.m_stepType = (StepType) Enum.Parse(typeof(StepType), node.Attributes["type"].Value);
            this.m_minStepValue = Convert.ToSingle(node.Attributes["min"].Value, CultureInfo.InvariantCulture);
            this.m_maxStepValue = Convert.ToSingle(node.Attributes["max"].Value, CultureInfo.InvariantCulture);
            this.m_defaultValue = node.Attributes["default"].Value;
            this.m_stepStrings =  node.Attributes["strings"].Value.Split(',').ToList();

            // Splitting an empty attribute gives one empty string, which is removed so that no
            // labels means an empty list.
            if (m_stepStrings.Count == 1 && m_stepStrings[0] == "")
            {
                m_stepStrings.Clear();
            }

            // Exactly one variations child is required; otherwise the exception propagates to the
            // catch in Patch.ReadInternal.
            XmlNodeList nodeList = node.SelectNodes("variations");
            if (nodeList.Count != 1) throw new Exception();
            XmlNode variationNode = nodeList[0];
            XmlNodeList variationsNode = variationNode.SelectNodes("variation");

            // Variations are appended without clearing the existing list; Patch.ReadInternal
            // always reads into a new MetaParameter, so there the list starts empty.
            foreach (XmlNode variation in variationsNode)
            {
                ParameterVariation pv = new ParameterVariation();
                pv.Read(variation);
                m_variations.Add(pv);
            }
            
        }
    }
}
