/*
 * Declares contracts for interval generation from a frequency, envelopes stepped by Tick, and
 * shapes with length and position-dependent radius.
 */
namespace zenroVik.Modules
{
    internal interface IEventGenerator
    {
        float NextInterval(float frequency);
    }

    public interface IEnvelope
    {
        bool KeyOn { get; set; }
        float Duration { get; set; }

        float Tick();
    }

    public interface TubeShape
    {
        double getLength();
        double getRadius(double x);
    }
}
