/*
 * Synthesises a stereo magic effect sample by sample from five layers: electricity, bubbles,
 * particles, noise and wind. Each layer is driven by envelopes on the MagicPatch. Init must run
 * first, because it stores the patch, converts each layer's duration to a sample count and builds
 * the final filters. Start then keys the envelopes on, resets the sample index and rebuilds the
 * bubble radius table, comb buffer and wind deflectors. Process mixes every enabled layer that is
 * still inside its own sample count into interleaved left/right frames. Stop keys the envelopes
 * off, and IsFinished compares the shared index with the longest layer length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Magic {
	public enum Switch {
		Off,
		On
	};

	public enum ParticlesType {
		Fire_Sparks,
		Ice_Break,
		Rocks_Drop,
		Rocks_Slide
	};

	public enum NoiseModel {
		Fire1,
		Avalanche
	};

	public class MagicVoice : Voice {
		/// <summary>
		/// The patch from this voice's Init. Start and Stop also write KeyOn and Duration on its
		/// envelopes.
		/// </summary>
		private MagicPatch m_patch = null;

		private List<Bubble> m_bubbles = new List<Bubble>();
		/// <summary>
		/// Bubble radii, filled geometrically in Start; GenerateBubbles draws one of the 50 entries
		/// at random for each new bubble.
		/// </summary>
		private float[] m_radius = new float[50];
		private PoissonEventGenerator m_eventGenerator = new PoissonEventGenerator();
		private Random m_random = new Random();

		private float m_startVelocity = 1f;

		/// <summary>
		/// Samples left until the next bubble is spawned; a new bubble is created when this reaches
		/// zero.
		/// </summary>
		private uint m_nextBubbleTicks;
		private int m_numSamples;
		/// <summary>
		/// Frame counter shared by all layers, reset in Start; each layer stops once it passes its
		/// own sample count.
		/// </summary>
		private uint m_index;

		private int m_numBubblesSamples;
		private int m_numElecSamples;
		private int m_numParticlesSamples;
		private int m_numNoiseSamples;
		private int m_numWindSamples;
		private float m_startPitch;

		private Lowpass m_chirpLP1 = new Lowpass(0.1f);
		private Lowpass m_chirpLP2 = new Lowpass(0.1f);

		private CombFilter m_combFilter = new CombFilter();
		/// <summary>
		/// Created anew in each Start, so Process must not run before Start.
		/// </summary>
		private Electricity m_elec1;
		private Electricity m_elec2 = new Electricity(3f, 105.8f);
		private Electricity m_elec3 = new Electricity(2f, 90.8f);

		private List<Spark> m_sparks = new List<Spark>();

		private List<MagicEvent> m_particles = new List<MagicEvent>();
		private PoissonEventGenerator m_particlesGenerator = new PoissonEventGenerator();
		private uint m_nextParticleTicks;

		private Lowpass m_windLowpassAm = new Lowpass(1f);
		private Bandpass m_windFinalBandpass = new Bandpass(1000f, 7);
		private List<WindDeflector> m_windDeflectors = new List<WindDeflector>();

		private Noise m_flameNoise = new Noise();
		private Bandpass m_flameBandpass = new Bandpass(30f, 5f);
		private Highpass m_flameHighpass1 = new Highpass(25f);
		private Highpass m_flameHighpass2 = new Highpass(25f);

		private Noise m_hissingNoise = new Noise();
		private Lowpass m_hissingLowpass = new Lowpass(1f);
		private Highpass m_hissingHighpass = new Highpass(1000f);

		private Lowpass m_rocksLowpass = new Lowpass(50f);

		private static float PAN_LAW_ATTENUATION = -3f;
		/// <summary>
		/// Curve coefficient for the -3 dB pan law: 10^(-3/20) is about 0.708, so this is about 2 -
		/// 2.832 = -0.832.
		/// </summary>
		private static float m_panScale = 2f - 4f * (float)Math.Pow(10, (PAN_LAW_ATTENUATION / 20.0));

		private Noise m_noise = new Noise();

		private MultiModeFilter m_filter1L;
		private MultiModeFilter m_filter1R;

		public override void Init(Patch patch) {
			m_patch = (MagicPatch)patch;

			// The total length is the longest of the bubbles, electricity, particles and wind
			// durations. NoiseDuration is not part of that maximum, so the noise layer also ends
			// when m_index reaches m_numSamples.
			float maxDur = (float)Math.Max(m_patch.BubblesDuration, m_patch.ElecDuration);
			maxDur = (float)Math.Max(maxDur, m_patch.ParticlesDuration);
			maxDur = (float)Math.Max(maxDur, m_patch.WindDuration);
			// Durations are in seconds; for example, 1.5 s at a sample rate of 44100 gives 66150
			// samples.
			m_numSamples = (int)(Settings.SampleRate * maxDur);
			m_numBubblesSamples = (int)(Settings.SampleRate * m_patch.BubblesDuration);
			m_numElecSamples = (int)(Settings.SampleRate * m_patch.ElecDuration);
			m_numParticlesSamples = (int)(Settings.SampleRate * m_patch.ParticlesDuration);
			m_numWindSamples = (int)(Settings.SampleRate * m_patch.WindDuration);
			m_numNoiseSamples = (int)(Settings.SampleRate * m_patch.NoiseDuration);

			// There is one filter per channel so that left and right keep separate filter state.
			m_filter1L = new MultiModeFilter(m_patch.Filter1Mode);
			m_filter1R = new MultiModeFilter(m_patch.Filter1Mode);
		}
		
		public override void Start(StartVoiceParams startParams) {			
			object obj;
			startParams.StartParameters.TryGetValue("Pitch", out obj);
			m_startPitch = (float)obj;
			startParams.StartParameters.TryGetValue("Velocity", out obj);
			m_startVelocity = (float)obj;

			// Every layer's envelopes are keyed on and stretched to that layer's duration. Stop
			// later resets them to KeyOn false and Duration 1.
			m_patch.BubblesRateEnv.KeyOn = true;
			m_patch.BubblesRisingEnv.KeyOn = true;
			m_patch.BubblesAmpEnv.KeyOn = true;
			m_patch.BubblesPanEnv.KeyOn = true;
			m_patch.BubblesRateEnv.Duration = m_patch.BubblesDuration;
			m_patch.BubblesRisingEnv.Duration = m_patch.BubblesDuration;
			m_patch.BubblesAmpEnv.Duration = m_patch.BubblesDuration;
			m_patch.BubblesPanEnv.Duration = m_patch.BubblesDuration;

			m_patch.ElecAmpEnv.KeyOn = true;
			m_patch.ElecPanEnv.KeyOn = true;
			m_patch.ElecToneEnv.KeyOn = true;
			m_patch.ElecRateEnv.KeyOn = true;
			m_patch.ElecAmpEnv.Duration = m_patch.ElecDuration;
			m_patch.ElecPanEnv.Duration = m_patch.ElecDuration;
			m_patch.ElecToneEnv.Duration = m_patch.ElecDuration;
			m_patch.ElecRateEnv.Duration = m_patch.ElecDuration;

			m_patch.ParticlesAmpEnv.KeyOn = true;
			m_patch.ParticlesPanEnv.KeyOn = true;
			m_patch.ParticlesRateEnv.KeyOn = true;
			m_patch.ParticlesAmpEnv.Duration = m_patch.ParticlesDuration;
			m_patch.ParticlesPanEnv.Duration = m_patch.ParticlesDuration;
			m_patch.ParticlesRateEnv.Duration = m_patch.ParticlesDuration;

			m_patch.NoiseAmpEnv.KeyOn = true;
			m_patch.NoisePanEnv.KeyOn = true;
			m_patch.NoiseAmpEnv.Duration = m_patch.NoiseDuration;
			m_patch.NoisePanEnv.Duration = m_patch.NoiseDuration;

			m_patch.WindAmpEnv.KeyOn = true;
			m_patch.WindAmpEnv.Duration = m_patch.WindDuration;

			m_index = 0;

			// Radii are scaled down by 10000 and swapped if min exceeds max, so the table always
			// runs upward.
			float rMin = m_patch.BubblesMinRadius / 10000f;
			float rMax = m_patch.BubblesMaxRadius / 10000f;
			float tmp;
			if (rMin > rMax) {
				tmp = rMin;
				rMin = rMax;
				rMax = tmp;
			}
			for (int i = 0; i < 50; ++i)
				m_radius[i] = rMin * (float)Math.Pow(rMax / rMin, (i - 1) / 49.0f);

			m_elec1 = new Electricity();

			// Electricity comb filter
			float[] buffer = new float[1184];
			// A new buffer of 1184 samples is handed to the comb filter on each Start.
			m_combFilter.SetBuffer(buffer, buffer.Length);
			m_combFilter.Feedback = 0.1f;
			m_combFilter.Damping = 0.9f;


			// Clear lists
			m_bubbles.Clear();
			m_particles.Clear();
			m_windDeflectors.Clear();
			// The list is rebuilt rather than reused, so each Start begins with the same three
			// deflectors.
			m_windDeflectors.Add(new WindDeflector(0.0f, 100.0f, 3.5f));
			m_windDeflectors.Add(new WindDeflector(0.09f, 300.0f, 10.0f));
			m_windDeflectors.Add(new WindDeflector(0.14f, 500.0f, 15.0f));
		}

		public override void UpdateInternals() {

		}

		/// <summary>
		/// The data array holds interleaved stereo frames, and the loop writes index i*2 and i*2+1.
		/// Frames before offset are left unchanged. From offset on, each frame inside the voice's
		/// length is overwritten with the mix, and frames past the end are left as they were.
		/// m_index advances once for every frame from offset onward.
		/// </summary>
		public override void Process(uint offset, ref float[] data, int channels) {
			for (int i = 0; i < (long)offset; ++i) {
				data[i * 2] += 0.0f;
				data[i * 2 + 1] += 0.0f;
			}
			for (int i = (int)offset; i < data.Length / 2; ++i) {
				// Each layer runs only when its switch is On and m_index is still below that
				// layer's own sample count, so layers can end at different times.
				if (m_index < m_numSamples) {
					// Electricity
					float elecL = 0.0f;
					float elecR = 0.0f;
					if (m_patch.ElecSwitch == Switch.On && m_index < m_numElecSamples)
						GenerateElectricity(ref elecL, ref elecR);

					// Bubbles
					float bubblesL = 0.0f;
					float bubblesR = 0.0f;
					if (m_patch.BubblesSwitch == Switch.On && m_index < m_numBubblesSamples)
						GenerateBubbles(ref bubblesL, ref bubblesR);

					// Particles
					float particlesL = 0.0f;
					float particlesR = 0.0f;
					if (m_patch.ParticlesSwitch == Switch.On && m_index < m_numParticlesSamples)
						GenerateParticles(ref particlesL, ref particlesR);


					// Noise
					float noiseL = 0.0f;
					float noiseR = 0.0f;
					if (m_patch.NoiseSwitch == Switch.On && m_index < m_numNoiseSamples)
						GenerateNoise(ref noiseL, ref noiseR);


					// Wind
					float windL = 0.0f;
					float windR = 0.0f;
					if (m_patch.WindSwitch == Switch.On && m_index < m_numWindSamples)
						GenerateWind(ref windL, ref windR);

					// Sum all
					float left = bubblesL + elecL + particlesL + noiseL + windL;
					float right = bubblesR + elecR + particlesR + noiseR + windR;

					// Apply filter 1
					if (m_patch.Filter1Switch == Switch.On) {
						// The cutoff is normalised by the sample rate and clamped to 0..1; for
						// example, 1000 Hz at 44100 gives about 0.0227.
						float finalBandpassCf = m_patch.Filter1Cutoff;
						finalBandpassCf /= Settings.SampleRate;
						if (finalBandpassCf < 0.0f)
							finalBandpassCf = 0.0f;
						if (finalBandpassCf > 1.0f)
							finalBandpassCf = 1.0f;
						m_filter1L.Fc = finalBandpassCf;
						m_filter1R.Fc = finalBandpassCf;

						float finalBandpassQ = m_patch.Filter1Q;
						// Q is kept within 0.001 to 4.
						if (finalBandpassQ <= 0.0f)
							finalBandpassQ = 0.001f;
						if (finalBandpassQ > 4.0f)
							finalBandpassQ = 4.0f;
						m_filter1L.Q = finalBandpassQ;
						m_filter1R.Q = finalBandpassQ;

						left = m_filter1L.Process(left);
						right = m_filter1R.Process(right);
					}

					data[i * 2] = left * m_patch.FinalGain;
					data[i * 2 + 1] = right * m_patch.FinalGain;

				} else {
					data[i * 2] += 0.0f;
					data[i * 2 + 1] += 0.0f;
				}

				++m_index;
			}
		}

		/// <summary>
		/// Sums the three deflectors, boosts the sum by 1 + whistling and band-passes it around
		/// 1000 Hz. It then applies the amplitude envelope and sends the same mono value to both
		/// channels.
		/// </summary>
		private void GenerateWind(ref float windL, ref float windR) {
			// Wind amplitude envelope
			float windAmEnv = m_patch.WindAmpEnv.Tick();

			// Deflectors output sum
			float wind = 0.0f;
			foreach (WindDeflector deflector in m_windDeflectors) {
				wind += deflector.Tick(m_patch.WindSpeed, m_patch.WindGustiness, m_patch.WindVariation, m_patch.WindWhistling);
			}

			// Apply whistling version
			wind = wind * (1.0f + m_patch.WindWhistling);

			// Wind final bandpass filter
			wind = m_windFinalBandpass.Tick(wind);

			// Apply wind amplitude envelope
			wind *= windAmEnv;
			windL = wind;
			windR = wind;
		}

		/// <summary>
		/// All four envelopes are ticked once per sample. The rate envelope maps to 1..10 and the
		/// tone envelope maps to 90..110 for m_elec1, when the envelopes span 0..1.
		/// </summary>
		private void GenerateElectricity(ref float elecL, ref float elecR) {
			float elecAmEnv = m_patch.ElecAmpEnv.Tick();
			float elecPanEnv = m_patch.ElecPanEnv.Tick();
			float elecToneEnv = m_patch.ElecToneEnv.Tick();
			float elecRateEnv = m_patch.ElecRateEnv.Tick();



			// Electricity
			m_elec1.Update(1.0f + 9.0f * elecRateEnv, 90.0f + 20.0f * elecToneEnv);
			float elec = 5.0f * m_elec1.Tick();


			// Sparks
			foreach (Spark spark in m_sparks) {
				elec += 0.4f * spark.Tick();
			}
			// Finished sparks are removed after they have been ticked in this sample.
			for (int j = 0; j < m_sparks.Count; ++j) {
				if (m_sparks[j].IsFinished())
					m_sparks.RemoveAt(j);
			}


			// Electricity comb filter
			elec = m_combFilter.Tick(elec);


			// Apply envelope
			elec *= elecAmEnv;


			// Panner
			float pan = elecPanEnv;
			// Pan is clamped to 0..1, and 1 sends everything left. The gain curve s*p^2 + (1-s)*p
			// gives 0 at p=0 and 1 at p=1. At p=0.5 it gives 0.5 - 0.25*(-0.832), about 0.708,
			// which is the -3 dB centre.
			if (pan < 0.0f)
				pan = 0.0f;
			if (pan > 1.0f)
				pan = 1.0f;
			float panL = pan;
			float panR = 1.0f - pan;

			float gainL = m_panScale * panL * panL + (1.0f - m_panScale) * panL;
			float gainR = m_panScale * panR * panR + (1.0f - m_panScale) * panR;


			// Start velocity scales only the final output of this layer, after the comb filter and
			// the envelope.
			float output = elec * m_patch.ElecFinalGain * m_startVelocity;
			elecL = output * gainL;
			elecR = output * gainR;
		}

		private void GenerateParticles(ref float particlesL, ref float particlesR) {
			float particlesRateEnv = m_patch.ParticlesRateEnv.Tick();
			float particlesAmEnv = m_patch.ParticlesAmpEnv.Tick();
			float particlesPanEnv = m_patch.ParticlesPanEnv.Tick();


			// Particles rate env range: 1 - 101 particles/s
			float ratePoissonHz = 1 + particlesRateEnv * 100;


			// Particles
			if (m_nextParticleTicks == 0) {
				// A random entry index is taken from the MagicPatch table that matches
				// ParticlesType. The pitch and amplitude are drawn uniformly between their patch
				// minimum and maximum.
				int eventIndex = -1;
				if (m_patch.ParticlesType == ParticlesType.Fire_Sparks)
					eventIndex = m_random.Next(MagicPatch.FireSparkData.Count);
				else if (m_patch.ParticlesType == ParticlesType.Ice_Break)
					eventIndex = m_random.Next(MagicPatch.IceBreakData.Count);
				else if (m_patch.ParticlesType == ParticlesType.Rocks_Drop)
					eventIndex = m_random.Next(MagicPatch.RockDropData.Count);
				else if (m_patch.ParticlesType == ParticlesType.Rocks_Slide)
					eventIndex = m_random.Next(MagicPatch.RockSlideData.Count);


				// Pitch
				float pitch = m_patch.ParticlesPitchMin + ((float)m_random.NextDouble() * (m_patch.ParticlesPitchMax - m_patch.ParticlesPitchMin));

				// Pan
				float pan = particlesPanEnv + (2.0f * (float)m_random.NextDouble() - 1) * m_patch.ParticlesPanVariation;
				if (pan < 0.0f)
					pan = 0.0f;
				if (pan > 1.0f)
					pan = 1.0f;

				// Amplitude
				float amplitude = m_patch.ParticlesAmpMin + ((float)m_random.NextDouble() * (m_patch.ParticlesAmpMax - m_patch.ParticlesAmpMin));
				m_particles.Add(new MagicEvent(m_patch.ParticlesType, eventIndex, pitch, amplitude, pan));

				// The Poisson interval in seconds is converted to samples. It is forced to at
				// least 1 so that the decrement below brings it back to zero instead of wrapping
				// the unsigned counter.
				m_nextParticleTicks = (uint)(m_particlesGenerator.NextInterval(ratePoissonHz) * Settings.SampleRate);
				if (m_nextParticleTicks == 0)
					m_nextParticleTicks = 1;
			}


			float particles = 0.0f;
			float particlesPan = 0.0f;
			// Each event returns its own left/right pair; the left parts sum into particles and
			// the right parts into particlesPan.
			foreach (MagicEvent particle in m_particles) {
				float partLeft = 0.0f;
				float partRight = 0.0f;
				particle.Tick(ref partLeft, ref partRight);
				particles += partLeft;
				particlesPan += partRight;
			}


			particlesL = particles * particlesAmEnv * m_patch.ParticlesFinalGain;
			particlesR = particlesPan * particlesAmEnv * m_patch.ParticlesFinalGain;

			// Decrease particle counter
			--m_nextParticleTicks;


			// Remove finished particles
			for (int j = 0; j < m_particles.Count; ++j) {
				if (m_particles[j].Done)
					m_particles.Remove(m_particles[j]);
			}
		}

		private void GenerateBubbles(ref float bubblesL, ref float bubblesR) {
			float bubblesRateEnv = m_patch.BubblesRateEnv.Tick();
			float bubblesRisingEnv = m_patch.BubblesRisingEnv.Tick();
			float bubblesAmEnv = m_patch.BubblesAmpEnv.Tick();
			float bubblesPanEnv = m_patch.BubblesPanEnv.Tick();


			// Bubbles rising speed range in us/s
			float bubbleRisingSpeed = bubblesRisingEnv * 50.0f;

			// Bubbles rate env range: 1 - 300 bubbles/s
			float ratePoissonHz = 1 + bubblesRateEnv * 300;



			// Bubbles
			if (m_nextBubbleTicks == 0) {
				float radius = m_radius[m_random.Next(50)];
				float delay = (float)m_random.NextDouble() * bubbleRisingSpeed;
				m_bubbles.Add(new Bubble(radius, delay));
				// Same scheduling as particles: the interval is converted to samples and held at a
				// minimum of 1 before the decrement.
				m_nextBubbleTicks = (uint)(m_eventGenerator.NextInterval(ratePoissonHz) * Settings.SampleRate);
				if (m_nextBubbleTicks == 0)
					m_nextBubbleTicks = 1;
			}


			float bubbles = 0.0f;
			foreach (Bubble bubble in m_bubbles) {
				bubbles += bubble.Tick();
			}


			// Apply amplitude envelope
			bubbles *= bubblesAmEnv;

			// Panner
			float pan = bubblesPanEnv;
			if (pan < 0.0f)
				pan = 0.0f;
			if (pan > 1.0f)
				pan = 1.0f;
			float panL = pan;
			float panR = 1.0f - pan;

			float gainL = m_panScale * panL * panL + (1.0f - m_panScale) * panL;
			float gainR = m_panScale * panR * panR + (1.0f - m_panScale) * panR;

			float output = bubbles * m_patch.BubblesFinalGain * m_startVelocity;
			// These add to the values passed in; Process always passes zero, so the result matches
			// plain assignment there.
			bubblesL += output * gainL;
			bubblesR += output * gainR;

			// Decrease bubble counter
			--m_nextBubbleTicks;


			// Remove finished bubbles
			for (int j = 0; j < m_bubbles.Count; ++j) {
				if (m_bubbles[j].Done)
					m_bubbles.Remove(m_bubbles[j]);
			}
		}

		private void GenerateNoise(ref float noiseL, ref float noiseR) {
			// Noise env. vars.
			float noiseAmEnv = m_patch.NoiseAmpEnv.Tick();
			float noisePanEnv = m_patch.NoisePanEnv.Tick();


			// Noise + filters
			float noise = 0.0f;
			// Uniform 0..1 noise is band-passed, boosted by 100, high-passed, clipped to ±0.9 and
			// high-passed again. Fire1 scales the result by 0.6 before the envelope. Avalanche
			// scales it by 2, applies the envelope and then low-passes it at 50.
			if (m_patch.NoiseModel == NoiseModel.Fire1) {
				// + filters
				float flameNoise = (float)m_random.NextDouble();
				flameNoise = m_flameBandpass.Tick(flameNoise);
				flameNoise *= 100.0f;
				flameNoise = m_flameHighpass1.Tick(flameNoise);
				if (flameNoise < -0.9f)
					flameNoise = -0.9f;
				if (flameNoise > 0.9)
					flameNoise = 0.9f;
				flameNoise = m_flameHighpass2.Tick(flameNoise);
				flameNoise *= 0.6f;

				// Apply envelope
				flameNoise *= noiseAmEnv;

				noise = flameNoise;
			} else if (m_patch.NoiseModel == NoiseModel.Avalanche) {
				float hissingNoise = (float)m_random.NextDouble();
				hissingNoise = m_flameBandpass.Tick(hissingNoise);
				hissingNoise *= 100.0f;
				hissingNoise = m_flameHighpass1.Tick(hissingNoise);
				if (hissingNoise < -0.9f)
					hissingNoise = -0.9f;
				if (hissingNoise > 0.9)
					hissingNoise = 0.9f;
				hissingNoise = m_flameHighpass2.Tick(hissingNoise);
				hissingNoise *= 2f;

				// Apply envelope
				hissingNoise *= noiseAmEnv;

				hissingNoise = m_rocksLowpass.Tick(hissingNoise);

				noise = hissingNoise;
			}


			// Panner
			float pan = noisePanEnv;
			if (pan < 0.0f)
				pan = 0.0f;
			if (pan > 1.0f)
				pan = 1.0f;
			float panL = pan;
			float panR = 1.0f - pan;

			float gainL = m_panScale * panL * panL + (1.0f - m_panScale) * panL;
			float gainR = m_panScale * panR * panR + (1.0f - m_panScale) * panR;


			float output = noise * m_patch.NoiseFinalGain * m_startVelocity;
			noiseL = output * gainL;
			noiseR = output * gainR;
		}

		/// <summary>
		/// Resets every envelope that Start keyed on. Process keeps rendering until m_index reaches
		/// the layer lengths set in Init.
		/// </summary>
		public override void Stop(StopVoiceParams stopParams) {
			m_patch.BubblesRateEnv.KeyOn = false;
			m_patch.BubblesRisingEnv.KeyOn = false;
			m_patch.BubblesAmpEnv.KeyOn = false;
			m_patch.BubblesPanEnv.KeyOn = false;
			m_patch.BubblesRateEnv.Duration = 1;
			m_patch.BubblesRisingEnv.Duration = 1;
			m_patch.BubblesAmpEnv.Duration = 1;
			m_patch.BubblesPanEnv.Duration = 1;

			m_patch.ElecAmpEnv.KeyOn = false;
			m_patch.ElecPanEnv.KeyOn = false;
			m_patch.ElecToneEnv.KeyOn = false;
			m_patch.ElecRateEnv.KeyOn = false;
			m_patch.ElecAmpEnv.Duration = 1;
			m_patch.ElecPanEnv.Duration = 1;
			m_patch.ElecToneEnv.Duration = 1;
			m_patch.ElecRateEnv.Duration = 1;

			m_patch.ParticlesAmpEnv.KeyOn = false;
			m_patch.ParticlesPanEnv.KeyOn = false;
			m_patch.ParticlesRateEnv.KeyOn = false;
			m_patch.ParticlesAmpEnv.Duration = 1;
			m_patch.ParticlesPanEnv.Duration = 1;
			m_patch.ParticlesRateEnv.Duration = 1;

			m_patch.NoiseAmpEnv.KeyOn = false;
			m_patch.NoisePanEnv.KeyOn = false;
			m_patch.NoiseAmpEnv.Duration = 1;
			m_patch.NoisePanEnv.Duration = 1;

			m_patch.WindAmpEnv.KeyOn = false;
			m_patch.WindAmpEnv.Duration = 1;
		}

		public override void Close() {
		}

		public override float GetLevel() {
			return 0.0f;
		}

		public override bool IsFinished() {
			// m_index is compared as a long against m_numSamples - 1. With 66150 samples, the
			// voice reports finished once m_index reaches 66149. With zero samples, it reports
			// finished at once.
			return (m_index >= m_numSamples - 1);
		}

		/// <summary>
		/// Swaps the two values so that min is no greater than max afterward.
		/// </summary>
		private void EnsureMinMax(ref float min, ref float max) {
			if (min > max) {
				float tmp = min;
				min = max;
				max = tmp;
			}
		}
	}
}
