/*
 * Declares four movement values numbered zero to three, with Center as default.
 */
namespace jallaTec.Footsteps
{
    public enum MovementType { Center, FirstPerson, LeftToRight, RightToLeft }
}
