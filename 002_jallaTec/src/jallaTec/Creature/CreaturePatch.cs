/*
 * Holds every setting for a creature-voice synth patch and hands out voices that play it.
 * Construction decodes embedded byte resources into arrays of doubles and wraps each array in a
 * wavetable oscillator kept in a static field. It then registers named envelope events and binds
 * each envelope's handler to them. The engine-facing overrides create CreatureVoice instances,
 * which receive this patch through Init, and report a duration that grows with the room size when
 * reverb is on. Randomize rewrites the named parameters by walking ParameterDefinitions in step
 * with the patch indexer.
 */
using System;
using zenroVik;
using zenroVik.Modules;
using System.Collections.Generic;


namespace jallaTec.Creature
{
	/// <summary>
	/// Parameters fall into groups: glottis oscillators, AM and FM modulation, reverb body,
	/// five-formant vocal tract filtering and global output. Each public property is a plain
	/// get/set over its backing field, so nothing is clamped or checked when a value is set.
	/// </summary>
	[SynthPatch("CreaturePatch", 1)]
	public class CreaturePatch : Patch
	{
					
		// pre built waves for vocal sounds
		public static double[] waveA1;
		/// <summary>
		/// These arrays and the one above are static, so every patch instance shares one set of
		/// decoded samples. Each constructor call decodes them again and replaces them.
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
		public static double[] waveBaby;
		public static double[] waveCat;
		public static double[] waveCatAngry;
		public static double[] waveMonkey;
		public static double[] waveSeagull;
		
		// wave tables for vocal sounds
		public static WaveTableOsc vocalAh1Osc;
		/// <summary>
		/// Each oscillator in this group, and vocalAh1Osc above, is built in BuildResources from
		/// the array with the matching name. The table size is that array's full length.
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
		public static WaveTableOsc waveBabyOsc;
		public static WaveTableOsc waveCatOsc;
		public static WaveTableOsc waveCatAngryOsc;
		public static WaveTableOsc waveMonkeyOsc;
		public static WaveTableOsc waveSeagullOsc;		
		
		// Glottis		
		private OscShape m_osc1Shape = OscShape.VocalAh1;
		
		/// <summary>
		/// The choice list holds 25 names at indices 0 to 24, which fits the maximum of 24.
		/// Randomize picks from the same list with rnd.Next(25), so every listed shape can be
		/// drawn.
		/// </summary>
		[PatchParameter("Osc1 Shape", "Glottis", "Osc1", "", ParameterType.Choice, 0f, 0f, 24f, 
						new string[]{ "Sine", "Saw", "Pulse", "Triangle", "Noise" , "VocalAh1", "VocalIh1","VocalOh1",
						"VocalAh2", "VocalIh2", "VocalOh2","VocalAh3", "VocalIh3", "VocalOh3",
						"Cat1", "Cat2", "Cat3", "Monkey1", "Monkey2", "Monkey3", "Baby", "New Cat", "Cat Angry", "New Monkey",
						"Seagull"})]
		public OscShape Osc1Shape
		{
			get
			{
				return m_osc1Shape;
			}
			set
			{
				m_osc1Shape = value;
			}
		}
		
		private float m_osc1MinFreq = 220f;
		private float m_osc1MaxFreq = 400f;
		
		/// <summary>
		/// The envelopes are created in field initializers, which run before the constructor body.
		/// This lets InitEvents bind handlers to them; a null envelope here would make that binding
		/// throw.
		/// </summary>
		private MultiSegmentEnvelope m_osc1AmpEnvelope = new MultiSegmentEnvelope();
		[PatchParameter("Osc1 Amp Env", "Glottis", "Osc1", "", ParameterType.Envelope, 0f, 0f, 60f)] 		
		public MultiSegmentEnvelope Osc1AmpEnvelope
		{
			get
			{
				return m_osc1AmpEnvelope;
			}
			set
			{
				// InitEvents binds a handler only to the instance created by the field
				// initializer. Randomize binds a handler to its replacement envelope before it
				// assigns it through this setter.
				m_osc1AmpEnvelope = value;
			}
		}
		
		private MultiSegmentEnvelope m_osc1FreqEnvelope = new MultiSegmentEnvelope();
		[PatchParameter("Osc1 Freq Env", "Glottis", "Osc1", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Osc1FreqEnvelope
		{
			get
			{
				return m_osc1FreqEnvelope;
			}
			set
			{
				m_osc1FreqEnvelope = value;
			}
		}
		
		[PatchParameter("Osc1 Min Freq", "Glottis", "Osc1", "Hz", ParameterType.Float, 440f, 0.1f, 2000f)]
		public float Osc1MinFreq
		{
			get
			{
				return m_osc1MinFreq;
			}
			set
			{
				m_osc1MinFreq = value;
			}
		}	
	
		[PatchParameter("Osc1 Max Freq", "Glottis", "Osc1", "Hz", ParameterType.Float, 440f, 0.1f, 2000f)]
		public float Osc1MaxFreq
		{
			get
			{
				return m_osc1MaxFreq;
			}
			set
			{
				m_osc1MaxFreq = value;
			}     
		}
		
		private float m_osc1Level = 1f;
		[PatchParameter("Osc1 Level", "Glottis", "Osc1", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Osc1Level
		{
			get
			{
				return m_osc1Level;
			}
			set
			{
				m_osc1Level = value;
			}
		}	
		
		private float m_osc2MinFreq = 220f;
		private float m_osc2MaxFreq = 400f;
		private MultiSegmentEnvelope m_osc2AmpEnvelope = new MultiSegmentEnvelope();
		/// <summary>
		/// Besides amp and frequency envelopes, the second oscillator has opening and closing
		/// envelopes. Each gets its own event name in InitEvents.
		/// </summary>
		private MultiSegmentEnvelope m_osc2OpeningEnvelope = new MultiSegmentEnvelope();
		private MultiSegmentEnvelope m_osc2ClosingEnvelope = new MultiSegmentEnvelope();
		
		[PatchParameter("Osc2 Opening Time", "Glottis", "Osc2", "", ParameterType.Envelope, 0f, 0f, 60f)]  
		public MultiSegmentEnvelope Osc2OpeningEnvelope
		{
			get
			{
				return m_osc2OpeningEnvelope;
			}
			set
			{
				m_osc2OpeningEnvelope = value;
			}
		}
		
		[PatchParameter("Osc2 Closing Time", "Glottis", "Osc2", "", ParameterType.Envelope, 0f, 0f, 60f)]  
		public MultiSegmentEnvelope Osc2ClosingEnvelope
		{
			get
			{
				return m_osc2ClosingEnvelope;
			}
			set
			{
				m_osc2ClosingEnvelope = value;
			}
		}
		
		[PatchParameter("Osc2 Amp Env", "Glottis", "Osc2", "", ParameterType.Envelope, 0f, 0f, 60f)]  
		public MultiSegmentEnvelope Osc2AmpEnvelope
		{
			get
			{
				return m_osc2AmpEnvelope;
			}
			set
			{
				m_osc2AmpEnvelope = value;
			}
		}
		
		private MultiSegmentEnvelope m_osc2FreqEnvelope = new MultiSegmentEnvelope();
		[PatchParameter("Osc2 Freq Env", "Glottis", "Osc2", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Osc2FreqEnvelope
		{
			get
			{
				return m_osc2FreqEnvelope;
			}
			set
			{
				m_osc2FreqEnvelope = value;
			}
		}
		
		[PatchParameter("Osc2 Min Freq", "Glottis", "Osc2", "Hz", ParameterType.Float, 440f, 0.1f, 2000f)]
		public float Osc2MinFreq
		{
			get
			{
				return m_osc2MinFreq;
			}
			set
			{
				m_osc2MinFreq = value;
			}
		}	
	
		[PatchParameter("Osc2 Max Freq", "Glottis", "Osc2", "Hz", ParameterType.Float, 440f, 0.1f, 2000f)]
		public float Osc2MaxFreq
		{
			get
			{
				return m_osc2MaxFreq;
			}
			set
			{
				m_osc2MaxFreq = value;
			}     
		}	
		
		private float m_osc2Level = 1f;
		[PatchParameter("Osc2 Level", "Glottis", "Osc2", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Osc2Level
		{
			get
			{
				return m_osc2Level;
			}
			set
			{
				m_osc2Level = value;
			}
		}	
		
		private float m_mainTuning;
		
		/// <summary>
		/// Tuning is in cents, 1200 per octave, so the range -4800 to 4800 spans four octaves down
		/// or up. For example, +1200 is one octave up.
		/// </summary>
		[PatchParameter("MainTuning", "Glottis", "Tuning", "cents", ParameterType.Float, 0f, -4800f, 4800f)]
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
		
		// AM		
		private LFO.Shape m_amShape = LFO.Shape.Sine;
		
		/// <summary>
		/// Randomize treats this as a choice and sets it to rnd.Next(7), an index into the seven
		/// names listed here.
		/// </summary>
		[PatchParameter("AM Shape", "Modulations", "AMFreqEnvelope", "", ParameterType.Choice, 
		                (float)LFO.Shape.Sine, (float)LFO.Shape.Pulse, (float)LFO.Shape.Triangle, 
		                new string[]{"Pulse", "Random", "SampleAndHold", "SawDown", 
						"SawUp", "Sine", "Triangle"})]
		public LFO.Shape AMShape
		{
			get
			{
				return m_amShape;
			}
			set
			{
				m_amShape = value;
			}
		}
		
		private MultiSegmentEnvelope m_amFreqEnvelope = new MultiSegmentEnvelope();
		
		private MultiSegmentEnvelope m_amAmpEnvelope = new MultiSegmentEnvelope();
		
		[PatchParameter("AM Amount", "Modulations", "AMFreqEnvelope", "", ParameterType.Envelope, 0f, 0f, 60f)] 								   
		public MultiSegmentEnvelope AMAmpEnvelope
		{
			get
			{
				return m_amAmpEnvelope;
			}
			set
			{
				m_amAmpEnvelope = value;
			}
		}
		
		[PatchParameter("AM Freq Env", "Modulations", "AMFreqEnvelope", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope AMFreqEnvelope
		{
			get
			{
				return m_amFreqEnvelope;
			}
			set
			{
				m_amFreqEnvelope = value;
			}
		}
		
		private float m_amMinFreq = 1f;
		[PatchParameter("AM Min Freq", "Modulations", "AMFreqEnvelope", "Hz", ParameterType.Float, 1f, 0.1f, 200f)]
		public float AMMinFreq
		{
			get
			{
				return m_amMinFreq;
			}
			set
			{
				m_amMinFreq = value;
			}
		}	
	
		private float m_amMaxFreq = 100f;
		[PatchParameter("AM Max Freq", "Modulations", "AMFreqEnvelope", "Hz", ParameterType.Float, 50f, 0.1f, 200f)]
		public float AMMaxFreq
		{
			get
			{
				return m_amMaxFreq;
			}
			set
			{
				m_amMaxFreq = value;
			}     
		}
		
		//FM
		private MultiSegmentEnvelope m_fmAmpEnvelope = new MultiSegmentEnvelope();
		
		private float m_smoothness;
		[PatchParameter("FM Smoothness", "Modulations", "FMAmpEnvelope", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float Smoothness
		{
			get
			{
				return m_smoothness;
			}
			set
			{
				m_smoothness= value;
			}
		}
		
		private float m_breathiness;
		/// <summary>
		/// Randomize narrows this to a draw between 0 and 100, not the full 0 to 1000 declared
		/// here.
		/// </summary>
		[PatchParameter("FM Breathiness", "Modulations", "FMAmpEnvelope", "[0...1000]", ParameterType.Float, 0f, 0f, 1000f)]
		public float Breathiness
		{
			get
			{
				return m_breathiness;
			}
			set
			{
				m_breathiness = value;
			}
		}
		
		private float m_fmAmount = 1f;
		/// <summary>
		/// Randomize draws this between 0 and 2, not over the full 0 to 100 declared here.
		/// </summary>
		[PatchParameter("FM Amount", "Modulations", "FMAmpEnvelope", "[0...100]", ParameterType.Float, 1f, 0f, 100f)]
		public float FMAmount
		{
			get
			{
				return m_fmAmount;
			}
			set
			{
				m_fmAmount = value;
			}
		}
		
		[PatchParameter("FM Amp Env", "Modulations", "FMAmpEnvelope", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope FMAmpEnvelope
		{
			get
			{
				return m_fmAmpEnvelope;
			}
			set
			{
				m_fmAmpEnvelope = value;
			}
		}
		
		
		// reverb
		private Switch m_reverbSwitch;
		
		/// <summary>
		/// When this is On, GetPatchDuration adds RoomSize to Duration. When it is Off, the
		/// reported length is Duration alone.
		/// </summary>
		[PatchParameter("Reverberation", "Body", "Reverb", "", ParameterType.Choice, (float)Switch.Off, (float)Switch.Off, (float)Switch.On
						, new string[]{"Off", "On"})]
		public Switch ReverbSwitch
		{
			get
			{
				return m_reverbSwitch;
			}
			set
			{
				m_reverbSwitch = value;
			}
		}
		
		// reverb
		private float m_roomSize = 1f;
		/// <summary>
		/// GetPatchDuration also counts RoomSize as extra seconds of tail. At the maximum of 2, a 2
		/// s patch with reverb on reports 4 s.
		/// </summary>
		[PatchParameter("RoomSize", "Body", "Reverb", "[0...2]", ParameterType.Float, 1f, 0f, 2f)]
		public float RoomSize
		{
			get
			{
				return m_roomSize;
			}
			set
			{
				m_roomSize = value;
			}       
		}
       
		private float m_reverbDryLevel = 0.5f;
		[PatchParameter("ReverbDryLevel", "Body", "Reverb", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float ReverbDryLevel
		{
			get
			{
				return m_reverbDryLevel;
			}
			set
			{
				m_reverbDryLevel = value;
			}
		}
		
		private float m_reverbWetLevel = 0.5f;
		[PatchParameter("ReverbWetLevel", "Body", "Reverb", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float ReverbWetLevel
		{
			get
			{
				return m_reverbWetLevel;
			}
			set
			{
				m_reverbWetLevel = value;
			}
		}	
		
		private float m_reverbDamping = 0.1f;
		[PatchParameter("ReverbDamping", "Body", "Reverb", "[0...10]", ParameterType.Float, 0.1f, 0f, 10f)]
		public float ReverbDamping
		{
			get
			{
				return m_reverbDamping;
			}
			set
			{
				m_reverbDamping = value;
			}
		}	
		
		private float m_reverbWidth = 0.5f;
		[PatchParameter("ReverbWidth", "Body", "Reverb", "[0...1]", ParameterType.Float, 0.5f, 0f, 1f)]
		public float ReverbWidth
		{
			get
			{
				return m_reverbWidth;
			}
			set
			{
				m_reverbWidth = value;
			}
		}	
		
		// Filter
		private Switch m_tractSwitch;
		[PatchParameter("Tract Filtering", "Vocal Tract", "General", "", ParameterType.Choice, (float)Switch.Off, (float)Switch.Off, (float)Switch.On
						, new string[]{"Off", "On"})]
		public Switch TractSwitch
		{
			get
			{
				return m_tractSwitch;
			}
			set
			{
				m_tractSwitch = value;
			}
		}
		
		private MultiSegmentEnvelope m_f1FreqEnv = new MultiSegmentEnvelope();
		[PatchParameter("F1 Freq Env", "Vocal Tract", "Formant1", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Formant1FreqEnv
		{
			get
			{
				return m_f1FreqEnv;
			}
			set
			{
				m_f1FreqEnv = value;
			}
		}
		
		private MultiSegmentEnvelope m_f2FreqEnv = new MultiSegmentEnvelope();
		[PatchParameter("F2 Freq Env", "Vocal Tract", "Formant2", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Formant2FreqEnv
		{
			get
			{
				return m_f2FreqEnv;
			}
			set
			{
				m_f2FreqEnv = value;
			}
		}
		
		private MultiSegmentEnvelope m_f3FreqEnv = new MultiSegmentEnvelope();
		[PatchParameter("F3 Freq Env", "Vocal Tract", "Formant3", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Formant3FreqEnv
		{
			get
			{
				return m_f3FreqEnv;
			}
			set
			{
				m_f3FreqEnv = value;
			}
		}
		
		private MultiSegmentEnvelope m_f4FreqEnv = new MultiSegmentEnvelope();
		[PatchParameter("F4 Freq Env", "Vocal Tract", "Formant4", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Formant4FreqEnv
		{
			get
			{
				return m_f4FreqEnv;
			}
			set
			{
				m_f4FreqEnv = value;
			}
		}
		
		private MultiSegmentEnvelope m_f5FreqEnv = new MultiSegmentEnvelope();
		[PatchParameter("F5 Freq Env", "Vocal Tract", "Formant5", "", ParameterType.Envelope, 0f, 0f, 60f)] 	
		public MultiSegmentEnvelope Formant5FreqEnv
		{
			get
			{
				return m_f5FreqEnv;
			}
			set
			{
				m_f5FreqEnv = value;
			}
		}
		
		private float m_f1Level = 1f;
		[PatchParameter("F1 Level", "Vocal Tract", "Formant1", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Formant1Level
		{
			get
			{
				return m_f1Level;
			}
			set
			{
				m_f1Level = value;
			}
		}	
		
		private float m_f2Level = 1f;
		[PatchParameter("F2 Level", "Vocal Tract", "Formant2", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Formant2Level
		{
			get
			{
				return m_f2Level;
			}
			set
			{
				m_f2Level = value;
			}
		}	
		
		private float m_f3Level = 0.04f;
		[PatchParameter("F3 Level", "Vocal Tract", "Formant3", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Formant3Level
		{
			get
			{
				return m_f3Level;
			}
			set
			{
				m_f3Level = value;
			}
		}
		
		private float m_f4Level = 0.07f;
		[PatchParameter("F4 Level", "Vocal Tract", "Formant4", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Formant4Level
		{
			get
			{
				return m_f4Level;
			}
			set
			{
				m_f4Level = value;
			}
		}	
		
		private float m_f5Level = 0.09f;
		[PatchParameter("F5 Level", "Vocal Tract", "Formant5", "", ParameterType.Float, 1f, 0f, 1f)]
		public float Formant5Level
		{
			get
			{
				return m_f5Level;
			}
			set
			{
				m_f5Level = value;
			}
		}	
		
		/// <summary>
		/// The default formant bands rise and do not overlap: F1 200–700, F2 800–1300, F3
		/// 2200–3000, F4 3300–4800 and F5 5200–11200 Hz.
		/// </summary>
		private float m_f1MinFreq = 200f;
		[PatchParameter("F1 Min Freq", "Vocal Tract", "Formant1", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F1MinFreq
		{
			get
			{
				return m_f1MinFreq;
			}
			set
			{
				m_f1MinFreq = value;
			}
		}	
	
		private float m_f1MaxFreq = 700f;
		[PatchParameter("F1 Max Freq", "Vocal Tract", "Formant1", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F1MaxFreq
		{
			get
			{
				return m_f1MaxFreq;
			}
			set
			{
				m_f1MaxFreq = value;
			}     
		}	
		
		private float m_f2MinFreq = 800f;
		[PatchParameter("F2 Min Freq", "Vocal Tract", "Formant2", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F2MinFreq
		{
			get
			{
				return m_f2MinFreq;
			}
			set
			{
				m_f2MinFreq = value;
			}
		}	
	
		private float m_f2MaxFreq = 1300f;
		[PatchParameter("F2 Max Freq", "Vocal Tract", "Formant2", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F2MaxFreq
		{
			get
			{
				return m_f2MaxFreq;
			}
			set
			{
				m_f2MaxFreq = value;
			}     
		}	
		
		private float m_f3MinFreq = 2200f;
		[PatchParameter("F3 Min Freq", "Vocal Tract", "Formant3", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F3MinFreq
		{
			get
			{
				return m_f3MinFreq;
			}
			set
			{
				m_f3MinFreq = value;
			}
		}	
	
		private float m_f3MaxFreq = 3000f;
		[PatchParameter("F3 Max Freq", "Vocal Tract", "Formant3", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F3MaxFreq
		{
			get
			{
				return m_f3MaxFreq;
			}
			set
			{
				m_f3MaxFreq = value;
			}     
		}	
		
		private float m_f4MinFreq = 3300f;
		[PatchParameter("F4 Min Freq", "Vocal Tract", "Formant4", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F4MinFreq
		{
			get
			{
				return m_f4MinFreq;
			}
			set
			{
				m_f4MinFreq = value;
			}
		}	
	
		private float m_f4MaxFreq = 4800f;
		[PatchParameter("F4 Max Freq", "Vocal Tract", "Formant4", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F4MaxFreq
		{
			get
			{
				return m_f4MaxFreq;
			}
			set
			{
				m_f4MaxFreq = value;
			}     
		}	
		
		private float m_f5MinFreq = 5200f;
		[PatchParameter("F5 Min Freq", "Vocal Tract", "Formant5", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F5MinFreq
		{
			get
			{
				return m_f5MinFreq;
			}
			set
			{
				m_f5MinFreq = value;
			}
		}	
	
		private float m_f5MaxFreq = 11200f;
		[PatchParameter("F5 Max Freq", "Vocal Tract", "Formant5", "Hz", ParameterType.Float, 440f, 0.1f, 20000f)]
		public float F5MaxFreq
		{
			get
			{
				return m_f5MaxFreq;
			}
			set
			{
				m_f5MaxFreq = value;
			}     
		}	
				
		private float m_duration = 2f;
		/// <summary>
		/// With reverb off, GetPatchDuration returns this value unchanged.
		/// </summary>
		[PatchParameter("Duration", "Global", "Global", "s", ParameterType.Float, 2, 0.1f, 15f)]
		public float Duration
		{
			get
			{
				return m_duration;
			}
			set
			{
				m_duration = value;
			}
		}	
			
	
		/// <summary>
		/// When Randomize replaces this envelope, it allows at most 3 points instead of the 10 used
		/// for the other envelopes.
		/// </summary>
		private MultiSegmentEnvelope m_panEnvelope = new MultiSegmentEnvelope();
		
		[PatchParameter("Pan Env", "Global", "Global", "", ParameterType.Envelope, 0f, 0f, 60f)] 
		public MultiSegmentEnvelope PanEnvelope
		{
			get
			{
				return m_panEnvelope;
			}
			set
			{
				m_panEnvelope = value;
			}
		}
		
		private float m_finalGain = 1f;
		
		/// <summary>
		/// Randomize draws this between 0.3 and 1, not over the full 0 to 10 declared here.
		/// </summary>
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
		
		private float m_resonance = 1f;
		/// <summary>
		/// Randomize never changes Lowpass Q or Lowpass Cutoff, even when they are named, so they
		/// keep their current values.
		/// </summary>
		[PatchParameter("Lowpass Q", "Global", "Filter", "[0...4]", ParameterType.Float, 1f, 0f, 4f)]
		public float Resonance
		{
			get
			{
				return m_resonance;
			}
			set
			{
				m_resonance = value;
			}     
		}
		
		private float m_cutoff = 22050;
		[PatchParameter("Lowpass Cutoff", "Global", "Filter", "Hz", ParameterType.Float, 22050f, 0.1f, 22050f)]
		public float Cutoff
		{
			get
			{
				return m_cutoff;
			}
			set
			{
				m_cutoff = value;
			}
		}	
		
		
		// delay
		FourTapDelay m_delay = null;

		
		
		/// <summary>
		/// Each resource is converted with ConvertByteToDouble first, and then wrapped. The decode
		/// must come before the wrap because waveOsc is passed each array's Length. Every call
		/// reassigns all twenty static arrays and all twenty static oscillators, which replaces
		/// whatever an earlier instance built.
		/// </summary>
		private void BuildResources()
		{
			waveA1 = ConvertByteToDouble(CreatureSynth.Properties.Resources.Ahsample1_64bits);
			waveI1 = ConvertByteToDouble(CreatureSynth.Properties.Resources.Ihsample1_64bits);
			waveO1 = ConvertByteToDouble(CreatureSynth.Properties.Resources.ohsample1_64bits);
			waveA2 = ConvertByteToDouble(CreatureSynth.Properties.Resources.Ahsample2_64bits);
			waveI2 = ConvertByteToDouble(CreatureSynth.Properties.Resources.Ihsample2_64bits);
			waveO2 = ConvertByteToDouble(CreatureSynth.Properties.Resources.ohsample2_64bits);
			waveA3 = ConvertByteToDouble(CreatureSynth.Properties.Resources.Ahsample3_64bits);
			waveI3 = ConvertByteToDouble(CreatureSynth.Properties.Resources.Ihsample3_64bits);
			waveO3 = ConvertByteToDouble(CreatureSynth.Properties.Resources.ohsample3_64bits);
			waveCat1 = ConvertByteToDouble(CreatureSynth.Properties.Resources.cat_cycle_1);
			waveCat2 = ConvertByteToDouble(CreatureSynth.Properties.Resources.cat_cycle_2);		
			waveCat3 = ConvertByteToDouble(CreatureSynth.Properties.Resources.cat_cycle_3);
			waveMonkey1 = ConvertByteToDouble(CreatureSynth.Properties.Resources.monkey_cycle_1);
			waveMonkey2 = ConvertByteToDouble(CreatureSynth.Properties.Resources.monkey_cycle_2);
			waveMonkey3 = ConvertByteToDouble(CreatureSynth.Properties.Resources.monkey_cycle_3);
			waveBaby = ConvertByteToDouble(CreatureSynth.Properties.Resources.baby_cycle);
			waveCat = ConvertByteToDouble(CreatureSynth.Properties.Resources.cat_cycle);
			waveCatAngry = ConvertByteToDouble(CreatureSynth.Properties.Resources.cat_angry_cycle);
			waveMonkey = ConvertByteToDouble(CreatureSynth.Properties.Resources.monkey_cycle);
			waveSeagull = ConvertByteToDouble(CreatureSynth.Properties.Resources.seagull_cycle);
			
			// The table size is the decoded length. For example, a resource of 16384 bytes would
			// decode to 2048 doubles and give a table of 2048.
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
			waveBabyOsc = WaveUtils.waveOsc(waveBaby, waveBaby.Length);
			waveCatOsc =  WaveUtils.waveOsc(waveCat, waveCat.Length);
			waveCatAngryOsc = WaveUtils.waveOsc(waveCatAngry, waveCatAngry.Length);
			waveMonkeyOsc = WaveUtils.waveOsc(waveMonkey, waveMonkey.Length);
			waveSeagullOsc = WaveUtils.waveOsc(waveSeagull, waveSeagull.Length);
		}
		
		/// <summary>
		/// BuildResources runs first, so the static tables exist before any voice can be created.
		/// InitEvents runs after the field initializers have created every envelope it binds.
		/// </summary>
		public CreaturePatch() : base()
		{
			BuildResources();  InitEvents();
		}
					
		public override void Init()
		{
			// Init forwards to ProcessVoiceTriggers, so any setup placed in that override also
			// runs when the patch initializes.
			ProcessVoiceTriggers();
		}
		
		public override void Close()
		{
			// m_delay starts as null, so Close flushes it only when something has assigned a
			// delay.
			if (m_delay != null)
			{
				m_delay.Flush();
			}
			
		}
		
		public override bool Playing()
		{
			// This reports playing in every case, whatever the state of any voice.
			return true;
		}
		                
		public override void ProcessVoiceTriggers()
		{  
		}
		
		public override void ProcessEffects(ref float[] data, int channels)
		{
		}
		
		public override void KillEffects()
		{
		}
		
		public override Voice CreateNewVoice()
		{
			// Each voice receives this patch through Init before it is returned, which lets it
			// reach the patch's parameters and shared oscillators.
			CreatureVoice voice = new CreatureVoice();
			voice.Init(this);
			return voice;
		}
	               
		public override void ReleaseVoice(Voice voice)
		{
			// Releasing a voice only closes it; this class keeps no pool or list of voices.
			voice.Close();
		}
		
		private void InitEvents()
		{
			// Each envelope gets two keys, "- new segment" and "- finished". The prefix of each
			// key equals the name that envelope is given in SetEventHandler below. That makes 15
			// envelopes times 2 keys, plus 2 patch-level keys, for 32 entries, all starting false.
			m_events.Add("osc amp env - new segment", false);
			m_events.Add("osc freq env - new segment", false);		
			m_events.Add("osc2 amp env - new segment", false);
			m_events.Add("osc2 freq env - new segment", false);		
			m_events.Add("osc2 opening time env - new segment", false);
			m_events.Add("osc2 closing time env - new segment", false);		
			m_events.Add("am amount env - new segment", false);
			m_events.Add("am freq env - new segment", false);	
			m_events.Add("fm amp env - new segment", false);	
			m_events.Add("pan env - new segment", false);
			m_events.Add("f1 freq env - new segment", false);	
			m_events.Add("f2 freq env - new segment", false);	
			m_events.Add("f3 freq env - new segment", false);	
			m_events.Add("f4 freq env - new segment", false);	
			m_events.Add("f5 freq env - new segment", false);	
			
			m_events.Add("osc amp env - finished", false);
			m_events.Add("osc freq env - finished", false);
			m_events.Add("osc2 amp env - finished", false);
			m_events.Add("osc2 freq env - finished", false);
			m_events.Add("osc2 opening time env - finished", false);
			m_events.Add("osc2 closing time env - finished", false);
			m_events.Add("am amount env - finished", false);
			m_events.Add("am freq env - finished", false);
			m_events.Add("fm amp env - finished", false);			
			m_events.Add("f1 freq env - finished", false);
			m_events.Add("f2 freq env - finished", false);
			m_events.Add("f3 freq env - finished", false);
			m_events.Add("f4 freq env - finished", false);
			m_events.Add("f5 freq env - finished", false);
			m_events.Add("pan env - finished", false);			
		
			
			// These two patch-level keys are not tied to any envelope in this class.
			m_events.Add("patch - sound finished", false);
			m_events.Add("patch - start voice", false);
			
			// All 15 envelopes share the one EventHandler callback and are told apart only by the
			// name passed here. Renaming one of them means renaming its two keys above to keep
			// them aligned.
			m_osc1AmpEnvelope.SetEventHandler("osc amp env", new Patch.PatchEventHandler(EventHandler));
			m_osc1FreqEnvelope.SetEventHandler("osc freq env", new Patch.PatchEventHandler(EventHandler));
			
			m_osc2AmpEnvelope.SetEventHandler("osc2 amp env", new Patch.PatchEventHandler(EventHandler));
			m_osc2FreqEnvelope.SetEventHandler("osc2 freq env", new Patch.PatchEventHandler(EventHandler));
			m_osc2OpeningEnvelope.SetEventHandler("osc2 opening time env", new Patch.PatchEventHandler(EventHandler));
			m_osc2ClosingEnvelope.SetEventHandler("osc2 closing time env", new Patch.PatchEventHandler(EventHandler));
			
			m_amAmpEnvelope.SetEventHandler("am amount env", new Patch.PatchEventHandler(EventHandler));
			m_amFreqEnvelope.SetEventHandler("am freq env", new Patch.PatchEventHandler(EventHandler));
			m_fmAmpEnvelope.SetEventHandler("fm amp env", new Patch.PatchEventHandler(EventHandler));
			m_panEnvelope.SetEventHandler("pan env", new Patch.PatchEventHandler(EventHandler));
			
			m_f1FreqEnv.SetEventHandler("f1 freq env", new Patch.PatchEventHandler(EventHandler));	
			m_f2FreqEnv.SetEventHandler("f2 freq env", new Patch.PatchEventHandler(EventHandler));		
			m_f3FreqEnv.SetEventHandler("f3 freq env", new Patch.PatchEventHandler(EventHandler));	
			m_f4FreqEnv.SetEventHandler("f4 freq env", new Patch.PatchEventHandler(EventHandler));	
			m_f5FreqEnv.SetEventHandler("f5 freq env", new Patch.PatchEventHandler(EventHandler));	
		}
		
		
		public override void Randomize(List<String> parameterNames, float randomFactor)
		{
			// A new generator is created on every call and seeded by the parameterless Random
			// constructor.
			Random rnd = new Random();
			//Randomize between the minimum and maximum values of each parameter
      		ushort index = 0;
      		
       		// index goes up once for every definition, including those not named and those skipped
       		// below. That keeps this[index] on the definition now being looked at. Because index
       		// is a ushort, it wraps after 65535.
       		foreach (PatchParameter parameter in ParameterDefinitions)
       		{
       			
       			// Only modify the parameters specified
       			if (parameterNames.Contains(parameter.m_name))
        		{
       		
			        if (parameter.m_type == ParameterType.Int)
				    {
				   		// Random.Next with two bounds excludes the upper one. For example, a range
				   		// of 0 to 4 yields only 0, 1, 2 or 3.
				   		this[index] = rnd.Next((int)parameter.m_minValue, (int)parameter.m_maxValue);
				    }
				    else if (parameter.m_type == ParameterType.Float)
				    {
				    	float minValue = parameter.m_minValue;
				    	float maxValue = parameter.m_maxValue;
				    	
				    	// The draw below is min + (max − min) × NextDouble. For Final Gain with a
				    	// draw of 0.5, that is 0.3 + 0.7 × 0.5 = 0.65.
				    	if (parameter.m_name == "Final Gain")
				    	{
				    		minValue = 0.3f;
				    		maxValue = 1f;	
				    	}
				    	
				    	if (parameter.m_name == "FM Amount")
				    	{
				    		minValue = 0f;
				    		maxValue = 2f;	
				    	}
				    	
				    	if (parameter.m_name == "FM Breathiness")
				    	{
				    		minValue = 0f;
				    		maxValue = 100f;	
				    	}
				    	
				    	// Any other float named in parameterNames is redrawn uniformly within its
				    	// declared range.
				    	if (parameter.m_name != "Lowpass Cutoff"
				    	   && parameter.m_name != "Lowpass Q")
				    	{
					   		this[index] = (float)(minValue + (maxValue - minValue) * rnd.NextDouble());	
				    	}
				    }
				    else if (parameter.m_type == ParameterType.Choice)
				    {
				   		// The result is an index from 0 to one less than the number of names, with
				   		// each name equally likely.
				   		this[index] = rnd.Next(parameter.m_valueNames.Length);
				    }
				    else if (parameter.m_type == ParameterType.Envelope)
				    {
				    	// Every replacement envelope is built with between 2 and 10 points, except
				    	// Pan Env, which gets between 2 and 3.
				    	int minPointCount = 2;
				    	int maxPointCount = 10;
				        if (parameter.m_name == "Pan Env")
				        {
				         	maxPointCount = 3;
				    	}
				    	// The new envelope takes over the old one's event name and handler.
				    	MultiSegmentEnvelope envelope = new MultiSegmentEnvelope(minPointCount, maxPointCount);
				    	// The old envelope is read through the indexer to get its name before the
				    	// new one overwrites it, so these two lines must stay in this order.
				    	envelope.SetEventHandler(((MultiSegmentEnvelope)this[index]).Name, new Patch.PatchEventHandler(EventHandler));
				    	this[index] = envelope;
				    }
				}
	            
				index++;
	            
	        }
		}
		
      	// the patch duration is the patch duration plus reverb tail
      	public override float GetPatchDuration()
      	{
      		// With reverb off, Duration 2 reports 2 s. With reverb on and RoomSize 1, it reports 3
      		// s.
      		float patchDuration = m_duration;
      		
      		if (m_reverbSwitch == Switch.On)
      		{
      			patchDuration = m_duration + m_roomSize;
      		}
      		return patchDuration;
      	}
      	
		public static Double[] ConvertByteToDouble(byte[] array)
		{
		    // Integer division drops any bytes past the last full group of 8. For example, 20
		    // bytes give 2 doubles and bytes 16 to 19 are ignored. An empty array gives an empty
		    // result, and a null array throws when Length is read.
		    Double[] dArray = new Double[array.Length / 8];
		    for (int i = 0; i < dArray.Length; i++)
		    {
		        dArray[i] = BitConverter.ToDouble(array, i * 8);
		    }
		    return dArray;
		}
	}
}
