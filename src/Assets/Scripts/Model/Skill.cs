/*
 * Hero skills as plain sequential values rather than flags, with Nothing first at zero.
 */
namespace Assets.Scripts.Model
{
    /// <summary>
    /// Hero skills
    /// </summary>
    public enum Skill
    {
        Nothing,
        ClimbIni,
        ClimbMo,
        ClimbIniMo,

        Ungroup,
        Swallow,
        Spit,
        KickFatMo,
        GimmeAHand
    }
}
