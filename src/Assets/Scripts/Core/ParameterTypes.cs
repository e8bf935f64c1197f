/*
 * Lists the kinds a parameter value can be: none, string, bool, float or int.
 */
namespace Assets.Scripts.Core
{
    public enum ParameterTypes
    {
        None, String, Bool, Float, Int
    }
}
