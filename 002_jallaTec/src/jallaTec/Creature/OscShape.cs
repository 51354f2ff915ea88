/*
 * Names the shape choices; values count up from zero in listed order, Sine being 0.
 */
namespace jallaTec.Creature
{
    public enum OscShape
    {
        Sine, Saw, Pulse, Triangle, Noise, VocalAh1, VocalIh1, VocalOh1, VocalAh2, VocalIh2, VocalOh2, VocalAh3, VocalIh3, VocalOh3, Cat1, Cat2, Cat3, Monkey1, Monkey2, Monkey3, Baby, NewCat, CatAngry, NewMonkey, Seagull
    }
}
