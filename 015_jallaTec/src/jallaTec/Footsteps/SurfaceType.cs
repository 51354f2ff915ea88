/*
 * Declares seven surface values, numbered zero through six in listed order.
 */
namespace jallaTec.Footsteps
{
    /// <summary>
    /// Carpet is zero, so an unassigned SurfaceType field reads as Carpet.
    /// </summary>
    public enum SurfaceType { Carpet, 
                                Concrete, 
                                Dirt, 
                                Grass, 
                                Gravel, 
                                Metal, 
                                Wood }
}
