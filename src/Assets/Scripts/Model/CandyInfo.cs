/*
 * One collected candy as the score counts it: its id in the level and the points it is worth.
 */
namespace Assets.Scripts.Model
{
    public class CandyInfo
    {
        public int Id;

        public int Score;
    }
}
