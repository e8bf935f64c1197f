/*
 * Candy kinds. Their values fall into pairs that share the same high hex digit.
 */
namespace Assets.Scripts.Model
{
    public enum Candies
    {
        Lollypop = 0x11,
        GummyBear = 0x12,
        Banana = 0x21,
        CupCake = 0x22,
        Strawberry = 0x31,
        Cake = 0x32
    }
}
