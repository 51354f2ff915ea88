/*
 * Option lists for the impact patch's enumerated parameters. ImpactsVoice casts ModalShape and
 * ContactType to int as table indices, so their declaration order matters.
 */
namespace jallaTec.Impacts
{    
    // Enums
    ///////////////////////////////////////
    public enum ModalShape
    {
        Plastic,
        Metal1,
        Metal2,
        Wood1,
        Glass1
    }

    public enum MovementType
    {
        Center,
        LeftToRight,
        RightToLeft,
    }

    public enum Switch
    {
        Off,
        On,
    } 
    
    public enum ContactType
    {
        Flat1,
        Flat2,
        Flat3,
        Bumpy1,
        Bumpy2,
        Bumpy3
    }
}
