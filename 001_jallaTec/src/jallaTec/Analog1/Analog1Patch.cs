/*
 * Holds every setting of one synth sound: four oscillators, a modal resonator, a one-shot sample,
 * four filters with their own envelopes, an amp envelope with hold, two more envelopes, two LFOs
 * and four modulation slots. Each value sits in a private field behind a property whose
 * PatchParameter attribute gives its name, group, unit, default and range. Settings for each
 * oscillator and each modulation slot live in fixed four-element arrays, which are also handed out
 * whole. The constructor decodes byte resources into double arrays, builds shared static wave
 * tables and sample players from them, and then registers named events. CreateNewVoice makes an
 * Analog1Voice bound to this patch, and Randomize rewrites the chosen parameters through the base
 * indexer.
 */
using System;
using zenroVik;
using zenroVik.Modules;
using System.Collections.Generic;


namespace jallaTec.Analog1
{
	/// <summary>
	/// Marks the class with a patch name and the number 1. The overrides further down fill in the
	/// Patch members, several of them with empty bodies.
	/// </summary>
	[SynthPatch("Analog1Patch", 1)]
	public class Analog1Patch : Patch
	{
		
		// single cycles for the vocal and animal oscillator shapes
		public static double[] waveA1;
		/// <summary>
		/// Like the other static arrays here, these hold doubles decoded in BuildResources and stay
		/// null until a patch has been constructed.
		/// </summary>
		public static double[] waveI1;
		public static double[] waveO1;
		public static double[] waveA2;
		public static double[] waveI2;
		public static double[] waveO2;
		public static double[] waveA3;
		public static double[] waveI3;
		public static double[] waveO3;
		public static double[] waveCat1;
		public static double[] waveCat2;
		public static double[] waveCat3;
		public static double[] waveMonkey1;
		public static double[] waveMonkey2;
		public static double[] waveMonkey3;
		public static double[] waveBrass;
		
		// one-shot samples
		public static double[] punch1;
		/// <summary>
		/// Data for the one-shot players below. BuildResources also stores each array's length in
		/// the matching Size field.
		/// </summary>
		public static double[] punch2;
		public static double[] punch3;
		public static double[] punch4;
		public static double[] block1;
		public static double[] brass;
		
		// wave tables for the oscillator shapes
		public static WaveTableOsc vocalAh1Osc;
		/// <summary>
		/// Built by WaveUtils.waveOsc from the matching cycle array, with that array's length as
		/// the table size.
		/// </summary>
		public static WaveTableOsc vocalIh1Osc;
		public static WaveTableOsc vocalOh1Osc;
		public static WaveTableOsc vocalAh2Osc;
		public static WaveTableOsc vocalIh2Osc;
		public static WaveTableOsc vocalOh2Osc;
		public static WaveTableOsc vocalAh3Osc;
		public static WaveTableOsc vocalIh3Osc;
		public static WaveTableOsc vocalOh3Osc;
		public static WaveTableOsc waveCat1Osc;
		public static WaveTableOsc waveCat2Osc;
		public static WaveTableOsc waveCat3Osc;
		public static WaveTableOsc waveMonkey1Osc;
		public static WaveTableOsc waveMonkey2Osc;
		public static WaveTableOsc waveMonkey3Osc;
		public static WaveTableOsc waveBrassOsc;
		
		// sample players for the sample shapes, and their lengths in samples
		public static SampleOsc punch1Osc;
		/// <summary>
		/// Built by WaveUtils.sampleOsc from the one-shot arrays, again with each array's full
		/// length.
		/// </summary>
		public static SampleOsc punch2Osc;
		public static SampleOsc punch3Osc;
		public static SampleOsc punch4Osc;
		public static SampleOsc block1Osc;
		public static SampleOsc brassOsc;
		/// <summary>
		/// Lengths in doubles, equal to the source array lengths; for example, a 16000-byte
		/// resource gives 2000.
		/// </summary>
		public static int punch1Size;
		public static int punch2Size;
		public static int punch3Size;
		public static int punch4Size;
		public static int block1Size;
		public static int brassSize;

		// Oscillators: the voice reads these arrays by oscillator index; each element is one parameter.

		private OscShape[] m_oscShapes = new OscShape[4];
		/// <summary>
		/// Returns the array itself, so writes through Osc1Shape to Osc4Shape and reads of this
		/// array share the same four elements. Index 0 is oscillator 1.
		/// </summary>
		public OscShape[] OscShapes
		{
			get
			{
				return m_oscShapes;
			}
		}

		/// <summary>
		/// Starts at 1, 0, 0, 0, so only oscillator 1 has a level above zero until the levels are
		/// set.
		/// </summary>
		private float[] m_oscLevels = { 1f, 0f, 0f, 0f };
		public float[] OscLevels
		{
			get
			{
				return m_oscLevels;
			}
		}

		/// <summary>
		/// All four pitches start at 440 Hz, the same as the attribute defaults.
		/// </summary>
		private float[] m_oscPitches = { 440f, 440f, 440f, 440f };
		public float[] OscPitches
		{
			get
			{
				return m_oscPitches;
			}
		}

		/// <summary>
		/// Zero-initialized, which matches the attribute default of choice 0, "None".
		/// </summary>
		private WaveShapeType[] m_waveShapeTypes = new WaveShapeType[4];
		public WaveShapeType[] WaveShapeTypes
		{
			get
			{
				return m_waveShapeTypes;
			}
		}

		/// <summary>
		/// The names follow the OscShape values the index is stored as.
		/// </summary>
		[PatchParameter("Osc1 Shape", "Oscillators", "Osc1", "", ParameterType.Choice, 0f, 0f, 20f, new string[] { "Sine", "Saw", "Pulse", "Triangle", "Noise", "VocalAh1", "VocalIh1", "VocalOh1", "VocalAh2", "VocalIh2", "VocalOh2", "VocalAh3", "VocalIh3", "VocalOh3", "Cat1", "Cat2", "Cat3", "Monkey1", "Monkey2", "Monkey3", "Brass" })]
		public OscShape Osc1Shape
		{
			get
			{
				return m_oscShapes[0];
			}
			set
			{
				// Writes slot 0 of the shared array; Osc2 to Osc4 use slots 1 to 3 in the same
				// way.
				m_oscShapes[0] = value;
			}
		}

		/// <summary>
		/// Range 0 to 1 with default 1. The other oscillators default to 0, matching the
		/// initializer of m_oscLevels.
		/// </summary>
		[PatchParameter("Osc1 Level", "Oscillators", "Osc1", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float Osc1Level
		{
			get
			{
				return m_oscLevels[0];
			}
			set
			{
				m_oscLevels[0] = value;
			}
		}

		/// <summary>
		/// Absolute frequency in Hz, from 0.1 to 20000, default 440.
		/// </summary>
		[PatchParameter("Osc1 Pitch", "Oscillators", "Osc1", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float Osc1Pitch
		{
			get
			{
				return m_oscPitches[0];
			}
			set
			{
				m_oscPitches[0] = value;
			}
		}

		/// <summary>
		/// Choice values run from 0 to 3, one for each of the four names, and the chosen index is
		/// stored as a WaveShapeType.
		/// </summary>
		[PatchParameter("Osc1 Wave Shaper", "Oscillators", "Osc1", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "None", "SoftClip", "HardClip", "Fold" })]
		public WaveShapeType Osc1WaveShaper
		{
			get
			{
				return m_waveShapeTypes[0];
			}
			set
			{
				m_waveShapeTypes[0] = value;
			}
		}

		/// <summary>
		/// Uses the same 21-name list and 0 to 20 range as Osc1 Shape; a change to the list has to
		/// be copied to all four oscillators.
		/// </summary>
		[PatchParameter("Osc2 Shape", "Oscillators", "Osc2", "", ParameterType.Choice, 0f, 0f, 20f, new string[] { "Sine", "Saw", "Pulse", "Triangle", "Noise", "VocalAh1", "VocalIh1", "VocalOh1", "VocalAh2", "VocalIh2", "VocalOh2", "VocalAh3", "VocalIh3", "VocalOh3", "Cat1", "Cat2", "Cat3", "Monkey1", "Monkey2", "Monkey3", "Brass" })]
		public OscShape Osc2Shape
		{
			get
			{
				return m_oscShapes[1];
			}
			set
			{
				m_oscShapes[1] = value;
			}
		}

		/// <summary>
		/// Default 0, unlike Osc1 Level, which starts at 1.
		/// </summary>
		[PatchParameter("Osc2 Level", "Oscillators", "Osc2", "[0...1]", ParameterType.Float, 0f, 0f, 1f)]
		public float Osc2Level
		{
			get
			{
				return m_oscLevels[1];
			}
			set
			{
				m_oscLevels[1] = value;
			}
		}

		/// <summary>
		/// Same range and default as Osc1 Pitch, stored in slot 1.
		/// </summary>
		[PatchParameter("Osc2 Pitch", "Oscillators", "Osc2", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float Osc2Pitch
		{
			get
			{
				return m_oscPitches[1];
			}
			set
			{
				m_oscPitches[1] = value;
			}
		}

		/// <summary>
		/// Same four shaper choices as oscillator 1, stored in slot 1.
		/// </summary>
		[PatchParameter("Osc2 Wave Shaper", "Oscillators", "Osc2", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "None", "SoftClip", "HardClip", "Fold" })]
		public WaveShapeType Osc2WaveShaper
		{
			get
			{
				return m_waveShapeTypes[1];
			}
			set
			{
				m_waveShapeTypes[1] = value;
			}
		}

		/// <summary>
		/// Oscillator 3 repeats the shape list and range of oscillators 1 and 2, stored in slot 2.
		/// </summary>
		[PatchParameter("Osc3 Shape", "Oscillators", "Osc3", "", ParameterType.Choice, 0f, 0f, 20f, new string[] { "Sine", "Saw", "Pulse", "Triangle", "Noise", "VocalAh1", "VocalIh1", "VocalOh1", "VocalAh2", "VocalIh2", "VocalOh2", "VocalAh3", "VocalIh3", "VocalOh3", "Cat1", "Cat2", "Cat3", "Monkey1", "Monkey2", "Monkey3", "Brass" })]
		public OscShape Osc3Shape
		{
			get
			{
				return m_oscShapes[2];
			}
			set
			{
				m_oscShapes[2] = value;
			}
		}

		/// <summary>
		/// Default 0, matching the third element of m_oscLevels.
		/// </summary>
		[PatchParameter("Osc3 Level", "Oscillators", "Osc3", "[0...1]", ParameterType.Float, 0f, 0f, 1f)]
		public float Osc3Level
		{
			get
			{
				return m_oscLevels[2];
			}
			set
			{
				m_oscLevels[2] = value;
			}
		}

		[PatchParameter("Osc3 Pitch", "Oscillators", "Osc3", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float Osc3Pitch
		{
			get
			{
				return m_oscPitches[2];
			}
			set
			{
				m_oscPitches[2] = value;
			}
		}

		[PatchParameter("Osc3 Wave Shaper", "Oscillators", "Osc3", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "None", "SoftClip", "HardClip", "Fold" })]
		public WaveShapeType Osc3WaveShaper
		{
			get
			{
				return m_waveShapeTypes[2];
			}
			set
			{
				m_waveShapeTypes[2] = value;
			}
		}

		/// <summary>
		/// Oscillator 4 uses slot 3 of each array in the same pattern.
		/// </summary>
		[PatchParameter("Osc4 Shape", "Oscillators", "Osc4", "", ParameterType.Choice, 0f, 0f, 20f, new string[] { "Sine", "Saw", "Pulse", "Triangle", "Noise", "VocalAh1", "VocalIh1", "VocalOh1", "VocalAh2", "VocalIh2", "VocalOh2", "VocalAh3", "VocalIh3", "VocalOh3", "Cat1", "Cat2", "Cat3", "Monkey1", "Monkey2", "Monkey3", "Brass" })]
		public OscShape Osc4Shape
		{
			get
			{
				return m_oscShapes[3];
			}
			set
			{
				m_oscShapes[3] = value;
			}
		}

		[PatchParameter("Osc4 Level", "Oscillators", "Osc4", "[0...1]", ParameterType.Float, 0f, 0f, 1f)]
		public float Osc4Level
		{
			get
			{
				return m_oscLevels[3];
			}
			set
			{
				m_oscLevels[3] = value;
			}
		}

		[PatchParameter("Osc4 Pitch", "Oscillators", "Osc4", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float Osc4Pitch
		{
			get
			{
				return m_oscPitches[3];
			}
			set
			{
				m_oscPitches[3] = value;
			}
		}

		[PatchParameter("Osc4 Wave Shaper", "Oscillators", "Osc4", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "None", "SoftClip", "HardClip", "Fold" })]
		public WaveShapeType Osc4WaveShaper
		{
			get
			{
				return m_waveShapeTypes[3];
			}
			set
			{
				m_waveShapeTypes[3] = value;
			}
		}

		/// <summary>
		/// Measured in cents, up to 4800 either way: four octaves at 1200 cents per octave.
		/// </summary>
		private float m_mainTuning = 0f;
		[PatchParameter("Main Tuning", "Oscillators", "Tuning", "cents", ParameterType.Float, 0f, -4800f, 4800f)]
		public float MainTuning
		{
			get
			{
				return m_mainTuning;
			}
			set
			{
				m_mainTuning = value;
			}
		}

		/// <summary>
		/// Choice from 0 to 4 over five names, default None.
		/// </summary>
		private ModalShape m_modalShape = ModalShape.None;
		[PatchParameter("Modal Shape", "Modal", "Modal", "", ParameterType.Choice, 0f, 0f, 4f, new string[] { "None", "Metal1", "Metal2", "Wood1", "Glass1" })]
		public ModalShape Mod1Shape
		{
			get
			{
				return m_modalShape;
			}
			set
			{
				m_modalShape = value;
			}
		}

		/// <summary>
		/// Default 1 within the range 0.1 to 4.
		/// </summary>
		private float m_modalDamping = 1f;
		[PatchParameter("Modal Damping", "Modal", "Modal", "[0.1...4]", ParameterType.Float, 1f, 0.1f, 4f)]
		public float ModalDamping
		{
			get
			{
				return m_modalDamping;
			}
			set
			{
				m_modalDamping = value;
			}
		}

		/// <summary>
		/// Measured in cents like MainTuning, default 0; +1200 doubles the frequency.
		/// </summary>
		private float m_modalTuning = 0f;
		[PatchParameter("Modal Tuning", "Modal", "Modal", "cents", ParameterType.Float, 0f, -4800f, 4800f)]
		public float ModalTuning
		{
			get
			{
				return m_modalTuning;
			}
			set
			{
				m_modalTuning = value;
			}
		}

		/// <summary>
		/// Level from 0 to 1, default 1.
		/// </summary>
		private float m_modalLevel = 1f;
		[PatchParameter("Modal Level", "Modal", "Modal", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float ModalLevel
		{
			get
			{
				return m_modalLevel;
			}
			set
			{
				m_modalLevel = value;
			}
		}

		/// <summary>
		/// Default None, which is choice 0 of the seven names, 0 to 6.
		/// </summary>
		private SampleShape m_sample1Shape = SampleShape.None;
		/// <summary>
		/// The sample always plays through filter 4, whatever the filter path.
		/// </summary>
		[PatchParameter("Sample Shape", "Sample", "Sample", "", ParameterType.Choice, 0f, 0f, 6f, new string[] { "None", "Punch1", "Punch2", "Punch3", "Punch4", "Block1", "Brass" })]
		public SampleShape Sample1Shape
		{
			get
			{
				return m_sample1Shape;
			}
			set
			{
				m_sample1Shape = value;
			}
		}

		/// <summary>
		/// Same four shaper choices as the oscillators, kept in its own field.
		/// </summary>
		private WaveShapeType m_sample1WaveShaper = WaveShapeType.None;
		[PatchParameter("Sample Wave Shaper", "Sample", "Sample", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "None", "SoftClip", "HardClip", "Fold" })]
		public WaveShapeType Sample1WaveShaper
		{
			get
			{
				return m_sample1WaveShaper;
			}
			set
			{
				m_sample1WaveShaper = value;
			}
		}

		/// <summary>
		/// Level from 0 to 1, default 1.
		/// </summary>
		private float m_sample1Level = 1f;
		[PatchParameter("Sample Level", "Sample", "Sample", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float Sample1Level
		{
			get
			{
				return m_sample1Level;
			}
			set
			{
				m_sample1Level = value;
			}
		}

		/// <summary>
		/// Measured in cents, up to 4800 either way; +1200 doubles the playback rate and -1200
		/// halves it.
		/// </summary>
		private float m_sample1Pitch = 0f;
		/// <summary>
		/// At 0 the whole sample plays once at its recorded speed.
		/// </summary>
		[PatchParameter("Sample Pitch", "Sample", "Sample", "cents", ParameterType.Float, 0f, -4800f, 4800f)]
		public float Sample1Pitch
		{
			get
			{
				return m_sample1Pitch;
			}
			set
			{
				m_sample1Pitch = value;
			}
		}

		/// <summary>
		/// Default NoFilter, which is choice 0 of the five routes.
		/// </summary>
		private FilterStructure m_filterPath = FilterStructure.NoFilter;
		/// <summary>
		/// Routes the oscillators through filters 1 and 2; filter 3 serves the modal resonator and
		/// filter 4 the sample.
		/// </summary>
		[PatchParameter("Filter Path", "Filters", "Routing", "", ParameterType.Choice, 0f, 0f, 4f, new string[] { "NoFilter", "Filter1Only", "TwoOscillatorsPerFilter", "Parallel", "Series" })]
		public FilterStructure FilterPath
		{
			get
			{
				return m_filterPath;
			}
			set
			{
				m_filterPath = value;
			}
		}

		/// <summary>
		/// Default Lowpass12dB, which is choice 0 of the four modes.
		/// </summary>
		private MultiModeFilter.Type m_filter1Mode = MultiModeFilter.Type.Lowpass12dB;
		[PatchParameter("Filter1 Mode", "Filters", "Filter1", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "Lowpass12dB", "Lowpass24dB", "Highpass", "Bandpass" })]
		public MultiModeFilter.Type Filter1Mode
		{
			get
			{
				return m_filter1Mode;
			}
			set
			{
				m_filter1Mode = value;
			}
		}

		/// <summary>
		/// Default 10000 Hz within the range 10 to 20000.
		/// </summary>
		private float m_filter1Cutoff = 10000f;
		/// <summary>
		/// The filter envelope scales the cutoff, so its sustain level sets the cutoff reached.
		/// </summary>
		[PatchParameter("Filter1 Cutoff", "Filters", "Filter1", "Hz", ParameterType.Float, 10000f, 10f, 20000f)]
		public float Filter1Cutoff
		{
			get
			{
				return m_filter1Cutoff;
			}
			set
			{
				m_filter1Cutoff = value;
			}
		}

		/// <summary>
		/// Default 0.707, about 1 divided by the square root of 2, within the range 0.1 to 4.
		/// </summary>
		private float m_filter1Q = 0.707f;
		[PatchParameter("Filter1 Q", "Filters", "Filter1", "[0.1...4]", ParameterType.Float, 0.707f, 0.1f, 4f)]
		public float Filter1Q
		{
			get
			{
				return m_filter1Q;
			}
			set
			{
				m_filter1Q = value;
			}
		}

		/// <summary>
		/// Attack, decay and release default to 0 s and sustain to 1. With those values, an ADSR as
		/// defined here reaches 1 on its first sample and holds it there.
		/// </summary>
		private float m_filter1Attack = 0f;
		[PatchParameter("Filter1 Attack", "Filters", "Filter1", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter1Attack
		{
			get
			{
				return m_filter1Attack;
			}
			set
			{
				m_filter1Attack = value;
			}
		}

		private float m_filter1Decay = 0f;
		[PatchParameter("Filter1 Decay", "Filters", "Filter1", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter1Decay
		{
			get
			{
				return m_filter1Decay;
			}
			set
			{
				m_filter1Decay = value;
			}
		}

		/// <summary>
		/// Used as the sustain level, from 0 to 1, default 1.
		/// </summary>
		private float m_filter1Sustain = 1f;
		[PatchParameter("Filter1 Sustain", "Filters", "Filter1", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float Filter1Sustain
		{
			get
			{
				return m_filter1Sustain;
			}
			set
			{
				m_filter1Sustain = value;
			}
		}

		private float m_filter1Release = 0f;
		[PatchParameter("Filter1 Release", "Filters", "Filter1", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter1Release
		{
			get
			{
				return m_filter1Release;
			}
			set
			{
				m_filter1Release = value;
			}
		}

		/// <summary>
		/// Filter 2 matches filter 1 field for field, with the same defaults and ranges.
		/// </summary>
		private MultiModeFilter.Type m_filter2Mode = MultiModeFilter.Type.Lowpass12dB;
		[PatchParameter("Filter2 Mode", "Filters", "Filter2", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "Lowpass12dB", "Lowpass24dB", "Highpass", "Bandpass" })]
		public MultiModeFilter.Type Filter2Mode
		{
			get
			{
				return m_filter2Mode;
			}
			set
			{
				m_filter2Mode = value;
			}
		}

		/// <summary>
		/// Default 10000 Hz, the same as filter 1.
		/// </summary>
		private float m_filter2Cutoff = 10000f;
		[PatchParameter("Filter2 Cutoff", "Filters", "Filter2", "Hz", ParameterType.Float, 10000f, 10f, 20000f)]
		public float Filter2Cutoff
		{
			get
			{
				return m_filter2Cutoff;
			}
			set
			{
				m_filter2Cutoff = value;
			}
		}

		private float m_filter2Q = 0.707f;
		[PatchParameter("Filter2 Q", "Filters", "Filter2", "[0.1...4]", ParameterType.Float, 0.707f, 0.1f, 4f)]
		public float Filter2Q
		{
			get
			{
				return m_filter2Q;
			}
			set
			{
				m_filter2Q = value;
			}
		}

		/// <summary>
		/// The envelope times of filter 2 also start at 0 s, with sustain at 1.
		/// </summary>
		private float m_filter2Attack = 0f;
		[PatchParameter("Filter2 Attack", "Filters", "Filter2", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter2Attack
		{
			get
			{
				return m_filter2Attack;
			}
			set
			{
				m_filter2Attack = value;
			}
		}

		private float m_filter2Decay = 0f;
		[PatchParameter("Filter2 Decay", "Filters", "Filter2", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter2Decay
		{
			get
			{
				return m_filter2Decay;
			}
			set
			{
				m_filter2Decay = value;
			}
		}

		private float m_filter2Sustain = 1f;
		[PatchParameter("Filter2 Sustain", "Filters", "Filter2", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float Filter2Sustain
		{
			get
			{
				return m_filter2Sustain;
			}
			set
			{
				m_filter2Sustain = value;
			}
		}

		private float m_filter2Release = 0f;
		[PatchParameter("Filter2 Release", "Filters", "Filter2", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter2Release
		{
			get
			{
				return m_filter2Release;
			}
			set
			{
				m_filter2Release = value;
			}
		}

		/// <summary>
		/// Filter 3 settings follow the same layout and defaults as filters 1 and 2.
		/// </summary>
		private MultiModeFilter.Type m_filter3Mode = MultiModeFilter.Type.Lowpass12dB;
		[PatchParameter("Filter3 Mode", "Filters", "Filter3", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "Lowpass12dB", "Lowpass24dB", "Highpass", "Bandpass" })]
		public MultiModeFilter.Type Filter3Mode
		{
			get
			{
				return m_filter3Mode;
			}
			set
			{
				m_filter3Mode = value;
			}
		}

		private float m_filter3Cutoff = 10000f;
		[PatchParameter("Filter3 Cutoff", "Filters", "Filter3", "Hz", ParameterType.Float, 10000f, 10f, 20000f)]
		public float Filter3Cutoff
		{
			get
			{
				return m_filter3Cutoff;
			}
			set
			{
				m_filter3Cutoff = value;
			}
		}

		private float m_filter3Q = 0.707f;
		[PatchParameter("Filter3 Q", "Filters", "Filter3", "[0.1...4]", ParameterType.Float, 0.707f, 0.1f, 4f)]
		public float Filter3Q
		{
			get
			{
				return m_filter3Q;
			}
			set
			{
				m_filter3Q = value;
			}
		}

		/// <summary>
		/// Envelope times for filter 3, in seconds from 0 to 10.
		/// </summary>
		private float m_filter3Attack = 0f;
		[PatchParameter("Filter3 Attack", "Filters", "Filter3", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter3Attack
		{
			get
			{
				return m_filter3Attack;
			}
			set
			{
				m_filter3Attack = value;
			}
		}

		private float m_filter3Decay = 0f;
		[PatchParameter("Filter3 Decay", "Filters", "Filter3", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter3Decay
		{
			get
			{
				return m_filter3Decay;
			}
			set
			{
				m_filter3Decay = value;
			}
		}

		private float m_filter3Sustain = 1f;
		[PatchParameter("Filter3 Sustain", "Filters", "Filter3", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float Filter3Sustain
		{
			get
			{
				return m_filter3Sustain;
			}
			set
			{
				m_filter3Sustain = value;
			}
		}

		private float m_filter3Release = 0f;
		[PatchParameter("Filter3 Release", "Filters", "Filter3", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter3Release
		{
			get
			{
				return m_filter3Release;
			}
			set
			{
				m_filter3Release = value;
			}
		}

		/// <summary>
		/// Filter 4 settings follow the same layout and defaults as the other three filters.
		/// </summary>
		private MultiModeFilter.Type m_filter4Mode = MultiModeFilter.Type.Lowpass12dB;
		[PatchParameter("Filter4 Mode", "Filters", "Filter4", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "Lowpass12dB", "Lowpass24dB", "Highpass", "Bandpass" })]
		public MultiModeFilter.Type Filter4Mode
		{
			get
			{
				return m_filter4Mode;
			}
			set
			{
				m_filter4Mode = value;
			}
		}

		private float m_filter4Cutoff = 10000f;
		[PatchParameter("Filter4 Cutoff", "Filters", "Filter4", "Hz", ParameterType.Float, 10000f, 10f, 20000f)]
		public float Filter4Cutoff
		{
			get
			{
				return m_filter4Cutoff;
			}
			set
			{
				m_filter4Cutoff = value;
			}
		}

		private float m_filter4Q = 0.707f;
		[PatchParameter("Filter4 Q", "Filters", "Filter4", "[0.1...4]", ParameterType.Float, 0.707f, 0.1f, 4f)]
		public float Filter4Q
		{
			get
			{
				return m_filter4Q;
			}
			set
			{
				m_filter4Q = value;
			}
		}

		/// <summary>
		/// Envelope times for filter 4, in seconds from 0 to 10.
		/// </summary>
		private float m_filter4Attack = 0f;
		[PatchParameter("Filter4 Attack", "Filters", "Filter4", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter4Attack
		{
			get
			{
				return m_filter4Attack;
			}
			set
			{
				m_filter4Attack = value;
			}
		}

		private float m_filter4Decay = 0f;
		[PatchParameter("Filter4 Decay", "Filters", "Filter4", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter4Decay
		{
			get
			{
				return m_filter4Decay;
			}
			set
			{
				m_filter4Decay = value;
			}
		}

		private float m_filter4Sustain = 1f;
		[PatchParameter("Filter4 Sustain", "Filters", "Filter4", "[0...1]", ParameterType.Float, 1f, 0f, 1f)]
		public float Filter4Sustain
		{
			get
			{
				return m_filter4Sustain;
			}
			set
			{
				m_filter4Sustain = value;
			}
		}

		private float m_filter4Release = 0f;
		[PatchParameter("Filter4 Release", "Filters", "Filter4", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float Filter4Release
		{
			get
			{
				return m_filter4Release;
			}
			set
			{
				m_filter4Release = value;
			}
		}

		/// <summary>
		/// Default attack of 0.01 s; at a rate of 44100 that is 441 samples.
		/// </summary>
		private float m_ampAttack = 0.01f;
		/// <summary>
		/// The amp envelope sets the length of the sound: attack, decay, hold and release.
		/// </summary>
		[PatchParameter("Amp Attack", "Amp", "Envelope", "s", ParameterType.Float, 0.01f, 0f, 10f)]
		public float AmpAttack
		{
			get
			{
				return m_ampAttack;
			}
			set
			{
				m_ampAttack = value;
			}
		}

		/// <summary>
		/// Default decay of 0.1 s.
		/// </summary>
		private float m_ampDecay = 0.1f;
		[PatchParameter("Amp Decay", "Amp", "Envelope", "s", ParameterType.Float, 0.1f, 0f, 10f)]
		public float AmpDecay
		{
			get
			{
				return m_ampDecay;
			}
			set
			{
				m_ampDecay = value;
			}
		}

		/// <summary>
		/// Default sustain level of 0.5.
		/// </summary>
		private float m_ampSustain = 0.5f;
		[PatchParameter("Amp Sustain", "Amp", "Envelope", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float AmpSustain
		{
			get
			{
				return m_ampSustain;
			}
			set
			{
				m_ampSustain = value;
			}
		}

		/// <summary>
		/// Default hold of 0.2 s. Given to an ADSHR at a rate of 44100, that becomes 8820 samples
		/// of sustain before the release starts.
		/// </summary>
		private float m_ampHold = 0.2f;
		/// <summary>
		/// How long the sustain level is held before the release starts by itself.
		/// </summary>
		[PatchParameter("Amp Hold", "Amp", "Envelope", "s", ParameterType.Float, 0.2f, 0f, 10f)]
		public float AmpHold
		{
			get
			{
				return m_ampHold;
			}
			set
			{
				m_ampHold = value;
			}
		}

		/// <summary>
		/// Default release of 0.1 s.
		/// </summary>
		private float m_ampRelease = 0.1f;
		[PatchParameter("Amp Release", "Amp", "Envelope", "s", ParameterType.Float, 0.1f, 0f, 10f)]
		public float AmpRelease
		{
			get
			{
				return m_ampRelease;
			}
			set
			{
				m_ampRelease = value;
			}
		}

		/// <summary>
		/// Env1 defaults to a 0.01 s attack, 0.1 s decay, 0.5 sustain and 0.1 s release, the same
		/// as the amp envelope but without a hold.
		/// </summary>
		private float m_env1Attack = 0.01f;
		[PatchParameter("Env1 Attack", "Modulation", "Env1", "s", ParameterType.Float, 0.01f, 0f, 10f)]
		public float Env1Attack
		{
			get
			{
				return m_env1Attack;
			}
			set
			{
				m_env1Attack = value;
			}
		}

		private float m_env1Decay = 0.1f;
		[PatchParameter("Env1 Decay", "Modulation", "Env1", "s", ParameterType.Float, 0.1f, 0f, 10f)]
		public float Env1Decay
		{
			get
			{
				return m_env1Decay;
			}
			set
			{
				m_env1Decay = value;
			}
		}

		private float m_env1Sustain = 0.5f;
		[PatchParameter("Env1 Sustain", "Modulation", "Env1", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float Env1Sustain
		{
			get
			{
				return m_env1Sustain;
			}
			set
			{
				m_env1Sustain = value;
			}
		}

		private float m_env1Release = 0.1f;
		[PatchParameter("Env1 Release", "Modulation", "Env1", "s", ParameterType.Float, 0.1f, 0f, 10f)]
		public float Env1Release
		{
			get
			{
				return m_env1Release;
			}
			set
			{
				m_env1Release = value;
			}
		}

		/// <summary>
		/// Env2 repeats the defaults and ranges of Env1.
		/// </summary>
		private float m_env2Attack = 0.01f;
		[PatchParameter("Env2 Attack", "Modulation", "Env2", "s", ParameterType.Float, 0.01f, 0f, 10f)]
		public float Env2Attack
		{
			get
			{
				return m_env2Attack;
			}
			set
			{
				m_env2Attack = value;
			}
		}

		private float m_env2Decay = 0.1f;
		[PatchParameter("Env2 Decay", "Modulation", "Env2", "s", ParameterType.Float, 0.1f, 0f, 10f)]
		public float Env2Decay
		{
			get
			{
				return m_env2Decay;
			}
			set
			{
				m_env2Decay = value;
			}
		}

		private float m_env2Sustain = 0.5f;
		[PatchParameter("Env2 Sustain", "Modulation", "Env2", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float Env2Sustain
		{
			get
			{
				return m_env2Sustain;
			}
			set
			{
				m_env2Sustain = value;
			}
		}

		private float m_env2Release = 0.1f;
		[PatchParameter("Env2 Release", "Modulation", "Env2", "s", ParameterType.Float, 0.1f, 0f, 10f)]
		public float Env2Release
		{
			get
			{
				return m_env2Release;
			}
			set
			{
				m_env2Release = value;
			}
		}

		/// <summary>
		/// Rate in Hz from 0.01 to 1000, default 1.
		/// </summary>
		private float m_lfo1Pitch = 1f;
		[PatchParameter("LFO1 Pitch", "Modulation", "LFO1", "Hz", ParameterType.Float, 1f, 0.01f, 1000f)]
		public float LFO1Pitch
		{
			get
			{
				return m_lfo1Pitch;
			}
			set
			{
				m_lfo1Pitch = value;
			}
		}

		/// <summary>
		/// The attribute default, choice 5, is "Sine" in the names list, matching the field's
		/// starting value.
		/// </summary>
		private LFO.Shape m_lfo1Shape = LFO.Shape.Sine;
		[PatchParameter("LFO1 Shape", "Modulation", "LFO1", "", ParameterType.Choice, 5f, 0f, 6f, new string[] { "Pulse", "Random", "SampleAndHold", "SawDown", "SawUp", "Sine", "Triangle" })]
		public LFO.Shape LFO1Shape
		{
			get
			{
				return m_lfo1Shape;
			}
			set
			{
				m_lfo1Shape = value;
			}
		}

		/// <summary>
		/// Fade-in time in seconds from 0 to 10, default 0.
		/// </summary>
		private float m_lfo1FadeIn = 0f;
		[PatchParameter("LFO1 Fade In", "Modulation", "LFO1", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float LFO1FadeIn
		{
			get
			{
				return m_lfo1FadeIn;
			}
			set
			{
				m_lfo1FadeIn = value;
			}
		}

		/// <summary>
		/// Phase in degrees from 0 to 360; 90 is a quarter cycle.
		/// </summary>
		private float m_lfo1Phase = 0f;
		[PatchParameter("LFO1 Phase", "Modulation", "LFO1", "degrees", ParameterType.Float, 0f, 0f, 360f)]
		public float LFO1Phase
		{
			get
			{
				return m_lfo1Phase;
			}
			set
			{
				m_lfo1Phase = value;
			}
		}

		/// <summary>
		/// LFO2 repeats the rate, shape, fade-in and phase settings of LFO1.
		/// </summary>
		private float m_lfo2Pitch = 1f;
		[PatchParameter("LFO2 Pitch", "Modulation", "LFO2", "Hz", ParameterType.Float, 1f, 0.01f, 1000f)]
		public float LFO2Pitch
		{
			get
			{
				return m_lfo2Pitch;
			}
			set
			{
				m_lfo2Pitch = value;
			}
		}

		private LFO.Shape m_lfo2Shape = LFO.Shape.Sine;
		[PatchParameter("LFO2 Shape", "Modulation", "LFO2", "", ParameterType.Choice, 5f, 0f, 6f, new string[] { "Pulse", "Random", "SampleAndHold", "SawDown", "SawUp", "Sine", "Triangle" })]
		public LFO.Shape LFO2Shape
		{
			get
			{
				return m_lfo2Shape;
			}
			set
			{
				m_lfo2Shape = value;
			}
		}

		private float m_lfo2FadeIn = 0f;
		[PatchParameter("LFO2 Fade In", "Modulation", "LFO2", "s", ParameterType.Float, 0f, 0f, 10f)]
		public float LFO2FadeIn
		{
			get
			{
				return m_lfo2FadeIn;
			}
			set
			{
				m_lfo2FadeIn = value;
			}
		}

		private float m_lfo2Phase = 0f;
		[PatchParameter("LFO2 Phase", "Modulation", "LFO2", "degrees", ParameterType.Float, 0f, 0f, 360f)]
		public float LFO2Phase
		{
			get
			{
				return m_lfo2Phase;
			}
			set
			{
				m_lfo2Phase = value;
			}
		}

		// Modulation slots: the enum values are the matrix indices the voice asks for.

		private ModulationSource[] m_modSources = new ModulationSource[4];
		/// <summary>
		/// Returned by reference, like the oscillator arrays, so the slot properties below and any
		/// reader of this array share the same storage.
		/// </summary>
		public ModulationSource[] ModSources
		{
			get
			{
				return m_modSources;
			}
		}

		/// <summary>
		/// Zero-initialized, matching choice 0, "None", in the attributes.
		/// </summary>
		private ModulationDest[] m_modDests = new ModulationDest[4];
		public ModulationDest[] ModDests
		{
			get
			{
				return m_modDests;
			}
		}

		/// <summary>
		/// All four amounts start at 0.
		/// </summary>
		private float[] m_modAmount = new float[4];
		public float[] ModAmount
		{
			get
			{
				return m_modAmount;
			}
		}

		/// <summary>
		/// Five sources from 0 to 4, with None first and as the default.
		/// </summary>
		[PatchParameter("Mod1 Source", "Modulation", "Mod1", "", ParameterType.Choice, 0f, 0f, 4f, new string[] { "None", "Env1", "Env2", "Lfo1", "Lfo2" })]
		public ModulationSource Modulation1Source
		{
			get
			{
				return m_modSources[0];
			}
			set
			{
				m_modSources[0] = value;
			}
		}

		/// <summary>
		/// Thirty destinations from 0 to 29; the chosen index is stored as a ModulationDest in slot
		/// 0.
		/// </summary>
		[PatchParameter("Mod1 Destination", "Modulation", "Mod1", "", ParameterType.Choice, 0f, 0f, 29f, new string[] { "None", "Osc1Pitch", "Osc2Pitch", "Osc3Pitch", "Osc4Pitch", "Osc1Phase", "Osc2Phase", "Osc3Phase", "Osc4Phase", "Osc1Level", "Osc2Level", "Osc3Level", "Osc4Level", "ModalLevel", "ModalTuning", "SampleOsc1Level", "SampleOsc1Pitch", "MainTuning", "LFO1Pitch", "LFO2Pitch", "Filter1Cutoff", "Filter2Cutoff", "Filter3Cutoff", "Filter4Cutoff", "Filter1Resonance", "Filter2Resonance", "Filter3Resonance", "Filter4Resonance", "Amp", "Pan" })]
		public ModulationDest Modulation1Destination
		{
			get
			{
				return m_modDests[0];
			}
			set
			{
				m_modDests[0] = value;
			}
		}

		/// <summary>
		/// In the destination's own unit: Hz for pitches and cutoffs, cents for tunings, levels
		/// for levels, Q, amp and pan.
		/// </summary>
		[PatchParameter("Mod1 Amount", "Modulation", "Mod1", "", ParameterType.Float, 0f, -20000f, 20000f)]
		public float Modulation1Amount
		{
			get
			{
				return m_modAmount[0];
			}
			set
			{
				m_modAmount[0] = value;
			}
		}

		/// <summary>
		/// Slot 2 repeats slot 1 at index 1 of each array.
		/// </summary>
		[PatchParameter("Mod2 Source", "Modulation", "Mod2", "", ParameterType.Choice, 0f, 0f, 4f, new string[] { "None", "Env1", "Env2", "Lfo1", "Lfo2" })]
		public ModulationSource Modulation2Source
		{
			get
			{
				return m_modSources[1];
			}
			set
			{
				m_modSources[1] = value;
			}
		}

		[PatchParameter("Mod2 Destination", "Modulation", "Mod2", "", ParameterType.Choice, 0f, 0f, 29f, new string[] { "None", "Osc1Pitch", "Osc2Pitch", "Osc3Pitch", "Osc4Pitch", "Osc1Phase", "Osc2Phase", "Osc3Phase", "Osc4Phase", "Osc1Level", "Osc2Level", "Osc3Level", "Osc4Level", "ModalLevel", "ModalTuning", "SampleOsc1Level", "SampleOsc1Pitch", "MainTuning", "LFO1Pitch", "LFO2Pitch", "Filter1Cutoff", "Filter2Cutoff", "Filter3Cutoff", "Filter4Cutoff", "Filter1Resonance", "Filter2Resonance", "Filter3Resonance", "Filter4Resonance", "Amp", "Pan" })]
		public ModulationDest Modulation2Destination
		{
			get
			{
				return m_modDests[1];
			}
			set
			{
				m_modDests[1] = value;
			}
		}

		[PatchParameter("Mod2 Amount", "Modulation", "Mod2", "", ParameterType.Float, 0f, -20000f, 20000f)]
		public float Modulation2Amount
		{
			get
			{
				return m_modAmount[1];
			}
			set
			{
				m_modAmount[1] = value;
			}
		}

		/// <summary>
		/// Slot 3 uses index 2 of each array.
		/// </summary>
		[PatchParameter("Mod3 Source", "Modulation", "Mod3", "", ParameterType.Choice, 0f, 0f, 4f, new string[] { "None", "Env1", "Env2", "Lfo1", "Lfo2" })]
		public ModulationSource Modulation3Source
		{
			get
			{
				return m_modSources[2];
			}
			set
			{
				m_modSources[2] = value;
			}
		}

		[PatchParameter("Mod3 Destination", "Modulation", "Mod3", "", ParameterType.Choice, 0f, 0f, 29f, new string[] { "None", "Osc1Pitch", "Osc2Pitch", "Osc3Pitch", "Osc4Pitch", "Osc1Phase", "Osc2Phase", "Osc3Phase", "Osc4Phase", "Osc1Level", "Osc2Level", "Osc3Level", "Osc4Level", "ModalLevel", "ModalTuning", "SampleOsc1Level", "SampleOsc1Pitch", "MainTuning", "LFO1Pitch", "LFO2Pitch", "Filter1Cutoff", "Filter2Cutoff", "Filter3Cutoff", "Filter4Cutoff", "Filter1Resonance", "Filter2Resonance", "Filter3Resonance", "Filter4Resonance", "Amp", "Pan" })]
		public ModulationDest Modulation3Destination
		{
			get
			{
				return m_modDests[2];
			}
			set
			{
				m_modDests[2] = value;
			}
		}

		[PatchParameter("Mod3 Amount", "Modulation", "Mod3", "", ParameterType.Float, 0f, -20000f, 20000f)]
		public float Modulation3Amount
		{
			get
			{
				return m_modAmount[2];
			}
			set
			{
				m_modAmount[2] = value;
			}
		}

		/// <summary>
		/// Slot 4 uses index 3 of each array.
		/// </summary>
		[PatchParameter("Mod4 Source", "Modulation", "Mod4", "", ParameterType.Choice, 0f, 0f, 4f, new string[] { "None", "Env1", "Env2", "Lfo1", "Lfo2" })]
		public ModulationSource Modulation4Source
		{
			get
			{
				return m_modSources[3];
			}
			set
			{
				m_modSources[3] = value;
			}
		}

		[PatchParameter("Mod4 Destination", "Modulation", "Mod4", "", ParameterType.Choice, 0f, 0f, 29f, new string[] { "None", "Osc1Pitch", "Osc2Pitch", "Osc3Pitch", "Osc4Pitch", "Osc1Phase", "Osc2Phase", "Osc3Phase", "Osc4Phase", "Osc1Level", "Osc2Level", "Osc3Level", "Osc4Level", "ModalLevel", "ModalTuning", "SampleOsc1Level", "SampleOsc1Pitch", "MainTuning", "LFO1Pitch", "LFO2Pitch", "Filter1Cutoff", "Filter2Cutoff", "Filter3Cutoff", "Filter4Cutoff", "Filter1Resonance", "Filter2Resonance", "Filter3Resonance", "Filter4Resonance", "Amp", "Pan" })]
		public ModulationDest Modulation4Destination
		{
			get
			{
				return m_modDests[3];
			}
			set
			{
				m_modDests[3] = value;
			}
		}

		[PatchParameter("Mod4 Amount", "Modulation", "Mod4", "", ParameterType.Float, 0f, -20000f, 20000f)]
		public float Modulation4Amount
		{
			get
			{
				return m_modAmount[3];
			}
			set
			{
				m_modAmount[3] = value;
			}
		}

		/// <summary>
		/// Same four shaper choices as the oscillators, applied to the whole patch.
		/// </summary>
		private WaveShapeType m_waveShaperType = WaveShapeType.None;
		[PatchParameter("Wave Shaper", "Global", "Global", "", ParameterType.Choice, 0f, 0f, 3f, new string[] { "None", "SoftClip", "HardClip", "Fold" })]
		public WaveShapeType WaveShaperType
		{
			get
			{
				return m_waveShaperType;
			}
			set
			{
				m_waveShaperType = value;
			}
		}

		/// <summary>
		/// Default 0.5, the midpoint of the range 0 to 1.
		/// </summary>
		private float m_pan = 0.5f;
		[PatchParameter("Pan", "Global", "Global", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float Pan
		{
			get
			{
				return m_pan;
			}
			set
			{
				m_pan = value;
			}
		}

		/// <summary>
		/// An Int parameter from 1 to 32, default 1.
		/// </summary>
		private int m_downsampling = 1;
		/// <summary>
		/// The output is held for this many samples; 1 leaves it untouched.
		/// </summary>
		[PatchParameter("Downsampling", "Global", "Global", "[1...32]", ParameterType.Int, 1f, 1f, 32f)]
		public int Downsampling
		{
			get
			{
				return m_downsampling;
			}
			set
			{
				m_downsampling = value;
			}
		}

		/// <summary>
		/// Gain from 0 to 10, default 1.
		/// </summary>
		private float m_finalGain = 1f;
		[PatchParameter("Final Gain", "Global", "Global", "[0...10]", ParameterType.Float, 1f, 0f, 10f)]
		public float FinalGain
		{
			get
			{
				return m_finalGain;
			}
			set
			{
				m_finalGain = value;
			}
		}
		
		
		private void BuildResources()
		{
			// Each resource is a byte array read as packed 8-byte doubles, so a resource of N
			// bytes gives N/8 values.
			waveA1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.Ahsample1_64bits);
			waveI1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.Ihsample1_64bits);
			waveO1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.ohsample1_64bits);
			waveA2 = ConvertByteToDouble(AnimeSynth.Properties.Resources.Ahsample2_64bits);
			waveI2 = ConvertByteToDouble(AnimeSynth.Properties.Resources.Ihsample2_64bits);
			waveO2 = ConvertByteToDouble(AnimeSynth.Properties.Resources.ohsample2_64bits);
			waveA3 = ConvertByteToDouble(AnimeSynth.Properties.Resources.Ahsample3_64bits);
			waveI3 = ConvertByteToDouble(AnimeSynth.Properties.Resources.Ihsample3_64bits);
			waveO3 = ConvertByteToDouble(AnimeSynth.Properties.Resources.ohsample3_64bits);
			waveCat1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.cat_cycle_1);
			waveCat2 = ConvertByteToDouble(AnimeSynth.Properties.Resources.cat_cycle_2);
			waveCat3 = ConvertByteToDouble(AnimeSynth.Properties.Resources.cat_cycle_3);
			waveMonkey1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.monkey_cycle_1);
			waveMonkey2 = ConvertByteToDouble(AnimeSynth.Properties.Resources.monkey_cycle_2);
			waveMonkey3 = ConvertByteToDouble(AnimeSynth.Properties.Resources.monkey_cycle_3);
			waveBrass = ConvertByteToDouble(AnimeSynth.Properties.Resources.brass_cycle);
			punch1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.punch_sample_001);
			punch2 = ConvertByteToDouble(AnimeSynth.Properties.Resources.punch_sample_002);
			punch3 = ConvertByteToDouble(AnimeSynth.Properties.Resources.punch_sample_003);
			punch4 = ConvertByteToDouble(AnimeSynth.Properties.Resources.punch_sample_004);
			block1 = ConvertByteToDouble(AnimeSynth.Properties.Resources.block_sample_001);
			brass = ConvertByteToDouble(AnimeSynth.Properties.Resources.brass_sample);
			
			// Each table must be a power of two long, as the transform needs.
			vocalAh1Osc = WaveUtils.waveOsc(waveA1, waveA1.Length);
			vocalIh1Osc = WaveUtils.waveOsc(waveI1, waveI1.Length);
			vocalOh1Osc = WaveUtils.waveOsc(waveO1, waveO1.Length);
			vocalAh2Osc = WaveUtils.waveOsc(waveA2, waveA2.Length);
			vocalIh2Osc = WaveUtils.waveOsc(waveI2, waveI2.Length);
			vocalOh2Osc = WaveUtils.waveOsc(waveO2, waveO2.Length);
			vocalAh3Osc = WaveUtils.waveOsc(waveA3, waveA3.Length);
			vocalIh3Osc = WaveUtils.waveOsc(waveI3, waveI3.Length);
			vocalOh3Osc = WaveUtils.waveOsc(waveO3, waveO3.Length);
			waveCat1Osc = WaveUtils.waveOsc(waveCat1, waveCat1.Length);
			waveCat2Osc = WaveUtils.waveOsc(waveCat2, waveCat2.Length);
			waveCat3Osc = WaveUtils.waveOsc(waveCat3, waveCat3.Length);
			waveMonkey1Osc = WaveUtils.waveOsc(waveMonkey1, waveMonkey1.Length);
			waveMonkey2Osc = WaveUtils.waveOsc(waveMonkey2, waveMonkey2.Length);
			waveMonkey3Osc = WaveUtils.waveOsc(waveMonkey3, waveMonkey3.Length);
			waveBrassOsc = WaveUtils.waveOsc(waveBrass, waveBrass.Length);
			// Each sample player gets the whole array, and the next line stores the same length in
			// a public static field.
			punch1Osc = WaveUtils.sampleOsc(punch1, punch1.Length);
			punch1Size = punch1.Length;
			punch2Osc = WaveUtils.sampleOsc(punch2, punch2.Length);
			punch2Size = punch2.Length;
			punch3Osc = WaveUtils.sampleOsc(punch3, punch3.Length);
			punch3Size = punch3.Length;
			punch4Osc = WaveUtils.sampleOsc(punch4, punch4.Length);
			punch4Size = punch4.Length;
			block1Osc = WaveUtils.sampleOsc(block1, block1.Length);
			block1Size = block1.Length;
			brassOsc = WaveUtils.sampleOsc(brass, brass.Length);
			brassSize = brass.Length;
		}
		
		/// <summary>
		/// Runs the base constructor, then builds resources and events.
		/// </summary>
		public Analog1Patch() : base()
		{
			// Resources are built before events. Both run on every construction, so each new patch
			// rebuilds the shared static tables and overwrites them.
			BuildResources();  InitEvents();
		}
					
		public override void Init()
		{
			// Calls ProcessVoiceTriggers, whose body here is empty.
			ProcessVoiceTriggers();
		}
		
		/// <summary>
		/// Frees nothing; the static tables stay in place after Close.
		/// </summary>
		public override void Close()
		{
		}
		
		public override bool Playing()
		{
			// Reports playing no matter what the voices are doing.
			return true;
		}
		                
		public override void ProcessVoiceTriggers()
		{  
		}
		
		/// <summary>
		/// Leaves the data and channels untouched; this patch applies no effects.
		/// </summary>
		public override void ProcessEffects(ref float[] data, int channels)
		{
		}
		
		public override void KillEffects()
		{
		}
		
		public override Voice CreateNewVoice()
		{
			// Init(this) hands the patch to the new voice, which reads its arrays and values.
			Analog1Voice voice = new Analog1Voice();
			voice.Init(this);
			return voice;
		}
	               
		public override void ReleaseVoice(Voice voice)
		{
			// Closes the voice that is handed back.
			voice.Close();
		}
		
		/// <summary>
		/// Registers the events of the voice's envelopes, LFOs and the patch, all starting false.
		/// The names must match the names the voice gives SetEventHandler.
		/// </summary>
		private void InitEvents()
		{
			// Seven envelopes with two events each give 14 keys, and the four added below make 18.
			// ADSR raises "new segment" or "finished" together with its Name, which are the two
			// suffixes used here.
			string[] envelopes = { "env1", "env2", "env filter 1", "env filter 2", "env filter 3", "env filter 4", "env amp" };
			foreach (string envelope in envelopes)
			{
				m_events.Add(envelope + " - new segment", false);
				m_events.Add(envelope + " - finished", false);
			}
			// The LFO and patch events use suffixes of their own.
			m_events.Add("lfo1 - new period", false);
			m_events.Add("lfo2 - new period", false);
			m_events.Add("patch - start voice", false);
			m_events.Add("patch - end voice", false);
		}
		
		public override void Randomize(List<String> parameterNames, float randomFactor)
		{
			// Seeded anew on every call.
			Random rnd = new Random();
			// Counts every definition, whether it matches or not, so it stays equal to the
			// parameter's position for the indexer and for GetParameter.
			ushort index = 0;
			
			foreach (PatchParameter parameter in ParameterDefinitions)
			{
				// Names are matched exactly against m_name, and parameters not in the list keep
				// their values.
				if (parameterNames.Contains(parameter.m_name))
				{
					if (parameter.m_type == ParameterType.Int)
					{
						// Random.Next excludes the upper bound, so for Downsampling, with a range
						// of 1 to 32, the draw is 1 to 31.
						this[index] = rnd.Next((int)parameter.m_minValue, (int)parameter.m_maxValue);
					}
					else if (parameter.m_type == ParameterType.Float)
					{
						// Uniform over the range. For Filter1 Q, with a range of 0.1 to 4 and a
						// draw of 0.5, the value is 0.1 + 3.9 × 0.5 = 2.05.
						this[index] = (float)(parameter.m_minValue + (parameter.m_maxValue - parameter.m_minValue) * rnd.NextDouble());
					}
					else if (parameter.m_type == ParameterType.Choice)
					{
						// Picks a name index from 0 to the count minus 1 and turns it into a value
						// of the property's enum type; for an oscillator shape with 21 names that
						// is 0 to 20.
						this[index] = Enum.ToObject(GetParameter(index).PropertyType, rnd.Next(parameter.m_valueNames.Length));
					}
				}
				index++;
			}
		}
		
		/// <summary>
		/// The amp envelope ends the sound: attack, decay, hold and release, in seconds.
		/// </summary>
		public override float GetPatchDuration()
		{
			// With the defaults this is 0.01 + 0.1 + 0.2 + 0.1 = 0.41 s.
			return m_ampAttack + m_ampDecay + m_ampHold + m_ampRelease;
		}
		
		/// <summary>
		/// Reads the byte array as consecutive 8-byte doubles in the machine's byte order
		/// (BitConverter). Any trailing bytes short of a full 8 are dropped.
		/// </summary>
		public static Double[] ConvertByteToDouble(byte[] array)
		{
			// Integer division: 20 bytes give 2 doubles, read from offsets 0 and 8.
			Double[] dArray = new Double[array.Length / 8];
			for (int i = 0; i < dArray.Length; i++)
			{
				// The offset i × 8 steps through whole doubles, and the last read ends inside the
				// array.
				dArray[i] = BitConverter.ToDouble(array, i * 8);
			}
			return dArray;
		}
	}
}
