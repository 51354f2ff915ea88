/*
 * Declares two part orderings, where ToeHeel is zero and therefore the default value.
 */
namespace jallaTec.Footsteps
{
    public enum FootPartOrder { ToeHeel, HeelToe }
}
