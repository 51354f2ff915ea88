/*
 * Declares enumerations only, with no behaviour; each member gets an implicit integer counting up
 * from zero in declaration order, so inserting or reordering members renumbers those after it, and
 * the first member is the value an uninitialised field holds.
 */
using zenroVik;

namespace jallaTec.Analog1 {
	/// <summary>
	/// Off is 0 and On is 1, so casting to int gives a zero-or-one flag.
	/// </summary>
	public enum Switch {
		Off,
		On,
	}

	public enum OscShape {
		Sine,
		Saw,
		Pulse,
		Triangle,
		Noise,
		VocalAh1,
		VocalIh1,
		VocalOh1,
		VocalAh2,
		VocalIh2,
		VocalOh2,
		VocalAh3,
		VocalIh3,
		VocalOh3,
		Cat1,
		Cat2,
		Cat3,
		Monkey1,
		Monkey2,
		Monkey3,
		Brass,
	}

	/// <summary>
	/// None comes first here and in the next three enums, making it each one's default value, 0.
	/// </summary>
	public enum SampleShape {
		None,
		Punch1,
		Punch2,
		Punch3,
		Punch4,
		Block1,
		Brass,
	}

	public enum ModalShape {
		None,
		Metal1,
		Metal2,
		Wood1,
		Glass1,
	}

	public enum ModulationSource {
		None,
		Env1,
		Env2,
		Lfo1,
		Lfo2,
	}

	/// <summary>
	/// The members run from 0 to 29 in order, so Pan is 29.
	/// </summary>
	public enum ModulationDest {
		None,
		Osc1Pitch,
		Osc2Pitch,
		Osc3Pitch,
		Osc4Pitch,
		Osc1Phase,
		Osc2Phase,
		Osc3Phase,
		Osc4Phase,
		Osc1Level,
		Osc2Level,
		Osc3Level,
		Osc4Level,
		ModalLevel,
		ModalTuning,
		SampleOsc1Level,
		SampleOsc1Pitch,
		MainTuning,
		LFO1Pitch,
		LFO2Pitch,
		Filter1Cutoff,
		Filter2Cutoff,
		Filter3Cutoff,
		Filter4Cutoff,
		Filter1Resonance,
		Filter2Resonance,
		Filter3Resonance,
		Filter4Resonance,
		Amp,
		Pan,
	}

	/// <summary>
	/// Custom is 0, so it is the default.
	/// </summary>
	public enum ArpeggiatorScale
	{
		Custom,
		Aeolian,
		Arabian,
		Blues,
		Chinese,
		Dorian,
		Enigmatic,
		Hawaiian,
		Ionian,
		JapaneseA,
		JapaneseB,
		Locrian,
		Lydian,
		Major,
		Minor,
		Mixolydian,
		PentatonicMajor,
		PentatonicMinor,
		WholeTone,
	}

	public enum ArpeggiatorVolume
	{
		Up,
		Down,
		Steady,
	}

	public enum ArpeggiatorRhythm
	{
		SlowDown,
		SpeedUp,
		SteadyNormal,
	}

	public enum ArpeggiatorMelody
	{
		Up,
		Down,
		UpUpDown,
		DownDownUp,
		SameNote,
	}

	/// <summary>
	/// NoFilter is 0, so it is the default.
	/// </summary>
	public enum FilterStructure
	{
		NoFilter,
		Filter1Only,
		TwoOscillatorsPerFilter,
		Parallel,
		Series,
	}
}
