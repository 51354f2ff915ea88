/*
 * Two-state flag; Off is zero, so default values read as Off.
 */
namespace jallaTec.Creature
{
    public enum Switch
    {
        Off, On
    }
}
