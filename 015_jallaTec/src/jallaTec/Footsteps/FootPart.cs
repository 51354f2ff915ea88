/*
 * Declares two foot parts, where Heel is zero and therefore the default value.
 */
namespace jallaTec.Footsteps
{
    public enum FootPart { Heel, Toe }
}
