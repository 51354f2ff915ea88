/*
 * Declares an empty class with no fields or methods.
 */
namespace zenroVik
{
    public class zenroVikEvent
    {
    }
}
