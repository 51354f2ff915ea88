/*
 * Abstract base for a sound-producing voice. Subclasses implement setup from a Patch, start and
 * stop with parameter bags, processing into a float array, internal updates, and level and
 * finished queries. The base class itself only stores the start and stop tick counters.
 */
namespace zenroVik
{
    public abstract class Voice
    {
        private uint m_startTick;
        public uint StartTick
        {
            get { return m_startTick; }
            set { m_startTick = value; }
        }
        private uint m_stopTick;
        public uint StopTick
        {
            get { return m_stopTick; }
            set { m_stopTick = value; }
        }

        public abstract void Init(Patch patch);
        public abstract void Start(StartVoiceParams startParams);
        public abstract void Process(uint offset, ref float[] data, int channels);
        public abstract void UpdateInternals();
        public abstract void Stop(StopVoiceParams stopParams);
        public abstract void Close();
        public abstract float GetLevel();
        public abstract bool IsFinished();
    }
}
