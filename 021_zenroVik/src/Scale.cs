/*
 * Builds, for a chosen key and named scale, the ascending list of every MIDI note number from the
 * key's semitone offset up to 127 that belongs to the scale, then answers questions against that
 * list: membership, neighbouring notes, random picks and frequencies. The constructor turns the
 * key name into a semitone offset and the scale name into an entry of the static step table. Init
 * then walks that entry's step pattern to fill the list. Every query method reads only that list,
 * and the constructor throws on an unknown name, so a constructed object always has a filled list.
 * A static method also returns a table entry's steps without creating an instance.
 */
using System;
using System.Collections.Generic;

namespace zenroVik
{
  /// <summary>
  /// After construction the key, scale and note list are only read; m_random is the only state that
  /// changes from call to call.
  /// </summary>
  public class Scale
  {
    #region Public But Pretend It's Private
    /// <summary>
    /// Pairs a scale name with its step pattern in semitones. The pattern is read from the start up
    /// to the first zero, and the trailing zeros only pad the array. Init repeats the nonzero steps
    /// from the first one again.
    /// </summary>
    public struct ScaleInfo
    {
      public string m_name;
      /// <summary>
      /// Every table entry has 13 slots with at least one trailing zero, and Init needs to hit a
      /// zero before it runs past the end of the array.
      /// </summary>
      public int[] m_intervals;
      public ScaleInfo(string name, int[] intervals)
      {
        m_name = name;
        m_intervals = intervals;
      }
    };
    #endregion

    #region Private Fields

    /// <summary>
    /// A name's position in this array is its semitone offset above C, and that offset is also the
    /// lowest MIDI note the scale list starts from; for example, "Eb" is at 3. Keys must use these
    /// exact spellings, so the constructor rejects "D#" or "Db".
    /// </summary>
    private string[] m_keys = new string[12]
    { "C", "C#", "D", "Eb", "E", "F", "F#", "G", "Ab", "A", "Bb", "B" };

    /// <summary>
    /// Index into m_scales of the selected scale; Init sets it, and the constructor throws before
    /// an object could keep the -1.
    /// </summary>
    private int m_scale = -1;
    /// <summary>
    /// The -1 also serves as the not-found marker that the constructor checks after its key search.
    /// </summary>
    private SByte m_key = -1;
    /// <summary>
    /// Ascending MIDI note numbers of the scale, filled once by Init. GetNextNoteInScale's interval
    /// and GetRandomValidNote's random index both count positions in this list, not semitones.
    /// </summary>
    private List<Byte> m_validNotes = new List<Byte>();

    /// <summary>
    /// Used only by GetRandomValidNote.
    /// </summary>
    private Random m_random = new Random();

    #endregion

    #region Constructor

    /// <summary>
    /// The key is resolved first, so a bad key is reported even when the scale name is also bad.
    /// </summary>
    public Scale(string scale, string key)
    {
      // Twelve keys fit easily in an SByte index, and the matching index is stored directly as
      // m_key.
      for (SByte i = 0; i < m_keys.Length; ++i)
      {
        // Exact, case-sensitive comparison; keys are distinct, so the first match is the only one.
        if (m_keys[i] == key)
        {
          m_key = i;
          break;
        }
      }

      // Still -1 means no key name matched.
      if (m_key == -1)
      {
        throw new Exception(key + " is not a valid key.");
      }

      // m_scales is static, so it is initialized before any instance constructor runs, and its
      // place lower in the file does not matter. The first entry whose name matches is the one
      // used.
      for (UInt16 i = 0; i < m_scales.Length; ++i)
      {
        if (scale == m_scales[i].m_name)
        {
          // Returning right after Init means the final throw is reached only when no scale name
          // matched.
          Init(i, m_key);
          return;
        }
      }

      throw new Exception(scale + " is not a valid scale.");
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Starts at the key offset and adds the pattern's steps in turn, adding each note to the list,
    /// until the next note would pass 127. A zero slot sends idx back to the first step. Trace for
    /// key "D" (2) and "Major" {2,2,1,2,2,2,1}: 2, 4, 6, 7, 9, 11, 13. The zero at slot 7 then
    /// resets idx, giving 14, 16, 18 and so on, up to 122, 124, 126 and 127. The next candidate,
    /// 129, ends the loop.
    /// </summary>
    private void Init(UInt16 scale, SByte key)
    {
      m_scale = scale;
      // Rewrites the value the constructor already stored, so Init gives the same result for any
      // key passed in.
      m_key = key;

      // A Byte is enough: the note passes 127 by only one step before the loop stops, which is far
      // below the 255 limit.
      Byte note = (Byte)m_key;
      Byte idx = 0;
      // The loop test runs before each add, so no note above 127 is ever stored.
      while (note <= (Byte)127) // 127 is max midi number.
      {
        m_validNotes.Add(note);
        // The zero test comes after the add and before the step. A zero slot is therefore never
        // used as a step; it only restarts the pattern, so the scale repeats across the whole MIDI
        // range.
        if (m_scales[m_scale].m_intervals[idx] == 0)
          idx = 0;
        // The step is added after the reset, so on a wrap the first step of the pattern follows
        // the last nonzero one.
        note += (Byte)m_scales[m_scale].m_intervals[idx];
        // After the last nonzero step is used, idx points at a zero slot, and the next pass resets
        // it.
        ++idx;
      }
    }

    #endregion

    #region Members

    /// <summary>
    /// Linear scan of the list. Any note below the key offset, above 127 or off the pattern returns
    /// false.
    /// </summary>
    public bool IsNoteInScale(Byte note)
    {
      for (Byte i = 0; i < m_validNotes.Count; ++i)
      {
        if (m_validNotes[i] == note)
          return true;
      }
      return false;
    }

    // Given a note, return what would be the next note in the scale.  Useful for
    // cellular automata.  Return -1 if the note passed in is invalid.
    public SByte GetNextNoteInScale(Byte note, SByte interval)
    {
      // Check gamut.
      for (Int16 i = 0; i < m_validNotes.Count; ++i)
      {
        // Once the note's position i is found, the answer is the note interval positions further
        // along the list, so interval counts scale degrees, not semitones. In D major, note 6 sits
        // at position 2, and interval 2 gives position 4, which is note 9. A negative interval
        // moves down.
        if (m_validNotes[i] == note)
        {
          // Landing before the first or after the last entry returns -1. Scale notes never exceed
          // 127, so an in-range result always fits in an SByte.
          if (((i + interval) < 0) || ((i + interval) > (m_validNotes.Count - 1)))
            return (-1);
          else
            return ((SByte)m_validNotes[i + interval]);
        }
      }
      // Also -1 when the note itself is not in the scale, so callers get the same value for both
      // cases.
      return (-1);
    }

    // Given a note, return what thhe nearest note NOT in the scale.
    public Byte GetNearestInvalidNote(Byte note, bool up)
    {
      // Starts from note itself, so a note already outside the scale comes back unchanged. In C
      // major, 60 going up returns 61.
      while (IsNoteInScale(note))
      {
        // Byte increments and decrements are unchecked here and wrap at 255 and 0, and every value
        // above 127 is outside the scale, so the loop always ends.
        if (up)
          ++note;
        else
          --note;
      }

      // The result may be above 127 when stepping up from the top scale note.
      return note;
    }

    // Given a note, return the nearest note in the scale.
    public Byte GetNearestValidNote(Byte note, bool up)
    {
      // Mirror of GetNearestInvalidNote: a scale note comes back unchanged; otherwise the search
      // moves one semitone at a time until it lands on a scale note. In C major, 61 gives 62 going
      // up and 60 going down.
      while (!IsNoteInScale(note))
      {
        // Because Byte wraps, searching up from above the highest scale note carries on through
        // 255 to 0 and ends at the lowest scale note. Searching down from below the lowest scale
        // note wraps the other way and ends at the highest one.
        if (up)
          ++note;
        else
          --note;
      }

      return note;
    }

    // Given a range of notes, return a note between the max and min that is valid for
    // the active scale/key.
    public Byte GetRandomValidNote(Byte min, Byte max)
    {
      // min snaps up and max snaps down, so both ends become scale notes inside the requested
      // range. In C major, 61 to 66 becomes 62 to 65.
      min = GetNearestValidNote(min, true);
      max = GetNearestValidNote(max, false);

      // Positions are drawn instead of note numbers, so every scale note in the range is equally
      // likely whatever the semitone gaps. In C major, 62 and 65 sit at positions 36 and 38. Both
      // notes were just snapped onto the scale, so neither lookup returns -1.
      SByte first = GetNoteIndex(min);
      SByte last = GetNoteIndex(max);

      // Random.Next excludes its upper bound, hence last + 1. Positions 36 to 38 give 36, 37 or
      // 38, which are 62, 64 or 65.
      Byte idx = (Byte)(m_random.Next(first, last + 1));

      return m_validNotes[idx];
    }

    /// <summary>
    /// Depends only on the key offset and the pattern, because Init always runs up to 127.
    /// </summary>
    public int GetNumValidNotes() { return m_validNotes.Count; }

     /// <summary>
     /// Always the key offset, 0 to 11, since Init adds it first.
     /// </summary>
     public Byte GetFirstValidNote() { return m_validNotes[0]; }
     /// <summary>
     /// The highest scale note not above 127.
     /// </summary>
     public Byte GetLastValidNote() { return m_validNotes[m_validNotes.Count - 1]; }

    /// <summary>
    /// Instance lookup of the selected name. The static GetScale(string) below returns steps
    /// instead.
    /// </summary>
    public string GetScale() { return m_scales[m_scale].m_name; }
    /// <summary>
    /// m_key is the index found in the constructor, so this returns the same spelling that was
    /// passed in.
    /// </summary>
    public string GetKey() { return m_keys[m_key]; }

    /// <summary>
    /// Frequencies in hertz, one per scale note, in the same ascending order and positions as
    /// m_validNotes.
    /// </summary>
    public float[] GetValidPitches()
    {
      // Sized from the current list; the list does not change after Init, so the arrays stay
      // aligned.
      float[] pitches = new float[m_validNotes.Count];
      for (int i = 0; i < m_validNotes.Count; ++i)
        pitches[i] = MidiToPitch(m_validNotes[i]);
      return pitches;
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Linear search returning the note's position in the ascending list, or -1. The list is below
    /// 128 entries in size, so the position fits in an SByte.
    /// </summary>
    private SByte GetNoteIndex(Byte note)
    {
      for (Byte i = 0; i < m_validNotes.Count; ++i)
      {
        if (m_validNotes[i] == note)
          return (SByte)i;
      }

      // Not reached from GetRandomValidNote, whose arguments are already scale notes.
      return (-1);
    }

    /// <summary>
    /// Equal-temperament conversion: the frequency is 8.175799 Hz times 2 raised to note/12. Each
    /// semitone multiplies it by the twelfth root of two, and every 12 notes double it. Note 69
    /// gives about 440 Hz and note 60 about 261.6 Hz.
    /// </summary>
    private float MidiToPitch(int note)
    {
      float pitch;     /* Pitch in hz */

      double exp;
      // The frequency ratio of one semitone, about 1.0595.
      exp = Math.Pow(2.0, (double)1.0 / 12.0);
      // The frequency of note 0, the base that the semitone ratio scales up from.
      pitch = 8.175799f;	/* C0 */
      // Raising the semitone ratio to the note number equals 2^(note/12). The double result is
      // narrowed to float for the return.
      pitch *= (float)(Math.Pow(exp, (float)note));

      return (pitch);
    }

    #endregion

    #region Static Variables

    /// <summary>
    /// Every scale name the constructor and the static GetScale accept, each with a 13-slot
    /// semitone step pattern. The nonzero prefix is one cycle of the scale; for example, "Whole
    /// Tone" steps by 2 six times. Names are matched exactly, so entries with the same steps under
    /// different names, such as "Ionian" and "Major", are separate choices.
    /// </summary>
    static ScaleInfo[] m_scales =
      { new ScaleInfo("8 tone Spanish",new int [] {1,2,1,1,1,2,2,2,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode II",new int [] {2,1,1,1,2,2,2,1,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode III",new int [] {1,1,1,2,2,2,1,2,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode IV",new int [] {1,1,2,2,2,1,2,1,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode V",new int [] {1,2,2,2,1,2,1,1,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode VI",new int [] {2,2,2,1,2,1,1,1,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode VII",new int [] {2,2,1,2,1,1,1,2,0,0,0,0,0}),
      new ScaleInfo("8 tone Spanish Mode VIII",new int [] {2,1,2,1,1,1,2,2,0,0,0,0,0}),
      new ScaleInfo("Aeolian",new int [] {2,1,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Aeolian bb7",new int [] {2,1,2,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Algerian",new int [] {2,1,2,1,1,1,3,1,0,0,0,0,0}),
      new ScaleInfo("Alt Alt",new int [] {1,1,2,2,1,2,3,0,0,0,0,0,0}),
      new ScaleInfo("Alt bb3",new int [] {1,1,2,2,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Alt bb3 bb7",new int [] {1,1,2,2,2,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Alt bb6 bb7",new int [] {1,2,1,2,1,2,3,0,0,0,0,0,0}),
      new ScaleInfo("Alt bb7",new int [] {1,2,1,2,2,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Alt n2",new int [] {2,1,1,2,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Alt n5 bb7",new int [] {1,2,1,3,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Alt n6",new int [] {1,2,1,2,3,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Arabian n2",new int [] {2,2,1,1,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Arabian",new int [] {2,1,2,1,2,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Augmented",new int [] {3,1,3,1,3,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Augmented Mode II",new int [] {1,3,1,3,1,3,0,0,0,0,0,0,0}),
      new ScaleInfo("Balinese",new int [] {1,2,4,1,4,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Bebop Dominant",new int [] {2,2,1,2,2,1,1,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dominant Mode IV",new int [] {2,2,1,1,1,2,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dominant Mode V",new int [] {2,1,1,1,2,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Dominant Mode VI",new int [] {1,1,1,2,2,1,2,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Dominant Mode VII",new int [] {1,1,2,2,1,2,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dominant Mode VIII",new int [] {1,2,2,1,2,2,1,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian",new int [] {2,1,2,2,2,1,1,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode II",new int [] {1,2,2,2,1,1,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode III",new int [] {2,2,2,1,1,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode IV",new int [] {2,2,1,1,1,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode V",new int [] {2,1,1,1,2,1,2,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode VI",new int [] {1,1,1,2,1,2,2,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode VII",new int [] {1,1,2,1,2,2,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Dorian Mode VIII",new int [] {1,2,1,2,2,2,1,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian Add5",new int [] {1,2,2,1,1,1,2,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2",new int [] {2,1,2,1,2,2,1,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode II",new int [] {1,2,1,2,2,1,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode III",new int [] {2,1,2,2,1,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode IV",new int [] {1,2,2,1,1,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode V",new int [] {2,2,1,1,2,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode VI",new int [] {2,1,1,2,1,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode VII",new int [] {1,1,2,1,2,1,2,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Locrian n2 Mode VIII",new int [] {1,2,1,2,1,2,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Major",new int [] {2,2,1,2,1,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode II",new int [] {2,1,2,1,1,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode III",new int [] {1,2,1,1,2,1,2,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode IV",new int [] {2,1,1,2,1,2,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode V",new int [] {1,1,2,1,2,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode VI",new int [] {1,2,1,2,2,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode VII",new int [] {2,1,2,2,1,2,1,1,0,0,0,0,0}),
      new ScaleInfo("Bebop Major Mode VIII",new int [] {1,2,2,1,2,1,1,2,0,0,0,0,0}),
      new ScaleInfo("Bebop Minor",new int [] {2,1,2,2,1,1,1,2,0,0,0,0,0}),
      new ScaleInfo("Blues",new int [] {3,2,1,1,3,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3",new int [] {3,1,1,1,1,3,2,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3 Mode II",new int [] {1,1,1,1,3,2,3,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3 Mode III",new int [] {1,1,1,3,2,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3 Mode IV",new int [] {1,1,3,2,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3 Mode V",new int [] {1,3,2,3,1,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3 Mode VI",new int [] {3,2,3,1,1,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Blues M3 Mode VII",new int [] {2,3,1,1,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Blues Mode II",new int [] {2,1,1,3,2,3,0,0,0,0,0,0,0}),
      new ScaleInfo("Blues Mode III",new int [] {1,1,3,2,3,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Blues Mode IV",new int [] {1,3,2,3,2,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Blues Mode V",new int [] {3,2,3,2,1,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Blues Mode VI",new int [] {2,3,2,1,1,3,0,0,0,0,0,0,0}),
      new ScaleInfo("Byzantine",new int [] {1,3,1,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Chinese",new int [] {4,2,1,4,1,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Chinese Mongolian",new int [] {2,2,3,2,3,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Composite II",new int [] {1,3,2,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Composite II Mode II",new int [] {3,2,1,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Composite II Mode III",new int [] {2,1,1,3,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Composite II Mode IV",new int [] {1,1,3,1,1,3,2,0,0,0,0,0,0}),
      new ScaleInfo("Composite II Mode V",new int [] {1,3,1,1,3,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Composite II Mode VI",new int [] {3,1,1,3,2,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Composite II Mode VII",new int [] {1,1,3,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Diminished",new int [] {2,1,2,1,2,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Dominant #2",new int [] {3,1,1,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Augmented",new int [] {2,2,1,3,1,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Sus",new int [] {2,3,2,2,1,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Sus Mode II",new int [] {3,2,2,1,2,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Sus Mode III",new int [] {2,2,1,2,2,3,0,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Sus Mode IV",new int [] {2,1,2,2,3,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Sus Mode V",new int [] {1,2,2,3,2,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Dominant Sus Mode VI",new int [] {2,2,3,2,2,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Dominant b2",new int [] {1,3,1,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian #4",new int [] {2,1,3,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian",new int [] {2,1,2,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian Augmented",new int [] {2,1,2,3,1,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian b2",new int [] {1,2,2,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian b2,#4",new int [] {1,2,3,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian b4",new int [] {2,1,1,3,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Dorian b5",new int [] {2,1,2,1,3,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Double Harmonic",new int [] {1,3,1,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Egyptian",new int [] {2,3,2,3,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic",new int [] {1,3,2,2,2,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor",new int [] {1,2,3,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor Mode II",new int [] {2,3,1,3,1,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor Mode III",new int [] {3,1,3,1,1,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor Mode IV",new int [] {1,3,1,1,1,2,3,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor Mode V",new int [] {3,1,1,1,2,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor Mode VI",new int [] {1,1,1,2,3,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Minor Mode VII",new int [] {1,1,2,3,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Mode II",new int [] {3,2,2,2,1,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Mode III",new int [] {2,2,2,1,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Mode IV",new int [] {2,2,1,1,1,3,2,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Mode V",new int [] {2,1,1,1,3,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Mode VI",new int [] {1,1,1,3,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Enigmatic Mode VII",new int [] {1,1,3,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Ethiopian ARaray",new int [] {2,2,1,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Ethiopian Geez",new int [] {2,1,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Half Whole Diminished",new int [] {1,2,1,2,1,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Harmonic Major",new int [] {2,2,1,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Harmonic Minor",new int [] {2,1,2,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Hawaiian",new int [] {2,1,2,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Hindu",new int [] {2,2,1,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Hindustan",new int [] {2,2,1,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Hirojoshi",new int [] {2,1,4,1,4,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Hirojoshi Mode II",new int [] {1,4,1,4,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Hirojoshi Mode III",new int [] {4,1,4,2,1,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Hirojoshi Mode IV",new int [] {1,4,2,1,4,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Hirojoshi Mode V",new int [] {4,2,1,4,1,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Hungarian Gypsy",new int [] {2,1,3,1,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Hungarian Gypsy (2)",new int [] {2,1,3,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Hungarian Gypsy Persian",new int [] {1,3,1,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Hungarian Major",new int [] {3,1,2,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Hungarian Minor",new int [] {2,1,3,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Ionian #2",new int [] {3,1,1,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Ionian #5",new int [] {2,2,1,3,1,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Ionian #6",new int [] {2,2,1,2,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Ionian",new int [] {2,2,1,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Ionian Augmented #2",new int [] {3,1,1,3,1,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Ionian b5",new int [] {2,2,1,1,3,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Japanese A",new int [] {1,4,2,1,4,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Japanese B",new int [] {2,3,2,1,4,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Japanese Ichikosucho",new int [] {2,2,1,1,1,2,2,1,0,0,0,0,0}),
      new ScaleInfo("Japanese Taishikicho",new int [] {2,2,1,1,1,2,1,1,1,0,0,0,0}),
      new ScaleInfo("Javaneese",new int [] {1,2,2,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Jewish Adonai Malakh",new int [] {1,1,1,2,2,2,1,2,0,0,0,0,0}),
      new ScaleInfo("Jewish Ahaba Rabba",new int [] {1,3,1,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Jewish Magen Abot",new int [] {1,2,1,2,2,2,1,1,0,0,0,0,0}),
      new ScaleInfo("Kumoi",new int [] {2,1,4,2,3,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Kumoi Mode II",new int [] {1,4,2,3,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Kumoi Mode III",new int [] {4,2,3,2,1,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Kumoi Mode IV",new int [] {2,3,2,1,4,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Kumoi Mode V",new int [] {3,2,1,4,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Locrian",new int [] {1,2,2,1,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Locrian bb3 bb7",new int [] {1,1,3,1,2,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Locrian bb6",new int [] {1,2,2,1,1,3,2,0,0,0,0,0,0}),
      new ScaleInfo("Locrian bb7",new int [] {1,2,2,1,2,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Locrian n2",new int [] {2,1,2,1,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Locrian n2 n7",new int [] {2,1,2,1,2,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Locrian n3",new int [] {1,3,1,1,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Locrian n6",new int [] {1,2,2,1,3,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Locrian n7",new int [] {1,2,2,1,2,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian #2",new int [] {3,1,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian #3",new int [] {2,3,1,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian #6",new int [] {2,2,2,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian #6,#2",new int [] {3,1,2,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian",new int [] {2,2,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Augmented #3",new int [] {2,3,1,2,1,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Augmented #6",new int [] {2,2,2,2,2,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Augmented",new int [] {2,2,2,2,1,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Augmented #2",new int [] {3,1,2,2,1,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Dominant",new int [] {2,2,2,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Dominant Augmented",new int [] {2,2,2,2,1,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Lydian Minor",new int [] {2,2,2,1,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Lydian b2",new int [] {1,3,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Lydian b3",new int [] {2,1,3,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Major",new int [] {2,2,1,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Major Locrian",new int [] {2,2,1,1,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Major Pentatonic",new int [] {2,2,3,2,3,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Mela Bhavapriya",new int [] {1,1,3,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Chakravakam",new int [] {1,3,1,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Chalanata",new int [] {3,1,1,2,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Charukesi",new int [] {2,2,1,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Chitrambari",new int [] {2,2,2,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Dharmavati",new int [] {2,1,3,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Dhatuvardhani",new int [] {3,1,2,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Dhavalambari",new int [] {1,3,2,1,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Dhenuka",new int [] {1,2,2,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Dhirasankarabharana",new int [] {2,2,1,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Divyamani",new int [] {1,2,3,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Gamanasrama",new int [] {1,3,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Ganamurti",new int [] {1,1,3,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Gangeyabhusani",new int [] {3,1,1,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Gaurimanohari",new int [] {2,1,2,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Gavambodhi",new int [] {1,2,3,1,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Gayakapriya",new int [] {1,3,1,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Hanumattodi",new int [] {1,2,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Harikambhoji",new int [] {2,2,1,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Hatakambari",new int [] {1,3,1,2,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Hemavati",new int [] {2,1,3,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Jalarnavam",new int [] {1,1,4,1,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Jhalavarali",new int [] {1,1,4,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Jhankaradhvani",new int [] {2,1,2,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Jyotisvarupini",new int [] {3,1,2,1,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kamavardhani",new int [] {1,3,2,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kanakangi",new int [] {1,1,3,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kantamani",new int [] {2,2,2,1,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kharaharapriya",new int [] {2,1,2,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kiravani",new int [] {2,1,2,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kokilapriya",new int [] {1,2,2,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Kosalam",new int [] {3,1,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Latangi",new int [] {2,2,2,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Manavati",new int [] {1,1,3,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Mararanjani",new int [] {2,2,1,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Mayamalavagaula",new int [] {1,3,1,2,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Mela Mechakalyani",new int [] {2,2,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Naganandini",new int [] {2,2,1,2,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Namanarayani",new int [] {1,3,2,1,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Nasikabhusani",new int [] {3,1,2,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Natabhairavi",new int [] {2,1,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Natakapriya",new int [] {1,2,2,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Navanitam",new int [] {1,1,4,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Nitimati",new int [] {2,1,3,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Pavani",new int [] {1,1,4,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Ragavardhani",new int [] {3,1,1,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Raghupriya",new int [] {1,1,4,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Ramapriya",new int [] {1,3,2,1,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Mela Rasikapriya",new int [] {3,1,2,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Mela Ratnangi",new int [] {1,1,3,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Melodic Augmented",new int [] {2,1,2,3,1,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Melodic Minor",new int [] {2,1,2,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Minor",new int [] {2,1,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Minor Pentatonic",new int [] {3,2,2,3,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Minor Pentatonic Mode III",new int [] {2,3,2,3,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Minor Pentatonic Mode IV",new int [] {3,2,3,2,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Minor Pentatonic Mode V",new int [] {2,3,2,2,3,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Mixolydian",new int [] {2,2,1,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Natural Minor",new int [] {2,1,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Neapolitan Major",new int [] {1,2,2,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Neapolitan Minor",new int [] {1,2,2,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Oriental",new int [] {1,3,1,1,3,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Pelog",new int [] {1,2,1,3,1,4,0,0,0,0,0,0,0}),
      new ScaleInfo("Pelog Mode II",new int [] {2,1,3,1,4,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Pelog Mode III",new int [] {1,3,1,4,1,2,0,0,0,0,0,0,0}),
      new ScaleInfo("Pelog Mode IV",new int [] {3,1,4,1,2,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Pelog Mode V",new int [] {1,4,1,2,1,3,0,0,0,0,0,0,0}),
      new ScaleInfo("Pelog Mode VI",new int [] {4,1,2,1,3,1,0,0,0,0,0,0,0}),
      new ScaleInfo("Pentatonic Major",new int [] {2,2,3,2,3,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Pentatonic Minor",new int [] {3,2,2,3,2,0,0,0,0,0,0,0,0}),
      new ScaleInfo("Persian",new int [] {1,3,1,1,2,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Persian Mode II",new int [] {3,1,1,2,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Persian Mode III",new int [] {1,1,2,3,1,1,3,0,0,0,0,0,0}),
      new ScaleInfo("Persian Mode IV",new int [] {1,2,3,1,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("Persian Mode V",new int [] {2,3,1,1,3,1,1,0,0,0,0,0,0}),
      new ScaleInfo("Persian Mode VI",new int [] {3,1,1,3,1,1,2,0,0,0,0,0,0}),
      new ScaleInfo("Persian Mode VII",new int [] {1,1,3,1,1,2,3,0,0,0,0,0,0}),
      new ScaleInfo("Phrygian #4",new int [] {1,2,3,1,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Phrygian",new int [] {1,2,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Phrygian b4",new int [] {1,2,1,3,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Phrygian bb3",new int [] {1,1,3,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Phrygian n3",new int [] {1,3,1,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Super Locrian",new int [] {1,2,1,2,2,2,2,0,0,0,0,0,0}),
      new ScaleInfo("Super Lydian Augmented",new int [] {3,2,1,2,2,1,1,0,0,0,0,0,0}),
      new ScaleInfo("ThetaAsavari",new int [] {2,1,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("ThetaBhairav",new int [] {1,3,1,2,1,3,1,0,0,0,0,0,0}),
      new ScaleInfo("ThetaBhairavi",new int [] {1,2,2,2,1,2,2,0,0,0,0,0,0}),
      new ScaleInfo("ThetaBilaval",new int [] {2,2,1,2,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("ThetaKafi",new int [] {2,1,2,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("ThetaKalyan",new int [] {2,2,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("ThetaKhamaj",new int [] {2,2,1,2,2,1,2,0,0,0,0,0,0}),
      new ScaleInfo("ThetaMarva",new int [] {1,3,2,1,2,2,1,0,0,0,0,0,0}),
      new ScaleInfo("Whole Half Diminished",new int [] {2,1,2,1,2,1,2,1,0,0,0,0,0}),
      new ScaleInfo("Whole Tone",new int [] {2,2,2,2,2,2,0,0,0,0,0,0,0}) };

    /// <summary>
    /// Returns a table entry's nonzero steps without building a Scale; for example, "Blues" gives
    /// 3, 2, 1, 1, 3, 2. An unknown name gives an empty list rather than an exception.
    /// </summary>
    public static List<int> GetScale(string name)
    {
      // A new list on every call, so the caller can change it without touching the table.
      List<int> intervals = new List<int>();
      // The search does not stop at the first match, so a name listed twice would get the second
      // entry's steps appended after the first entry's.
      for (UInt16 i = 0; i < m_scales.Length; ++i)
      {
        if (name == m_scales[i].m_name)
        {
          for (int d = 0; d < m_scales[i].m_intervals.Length; ++d)
          {
            // Zeros are only padding, so dropping them leaves exactly one cycle of the pattern.
            if (m_scales[i].m_intervals[d] != 0)
              intervals.Add(m_scales[i].m_intervals[d]);
          }
        }
      }

      return intervals;
    }

    #endregion
  }
}
