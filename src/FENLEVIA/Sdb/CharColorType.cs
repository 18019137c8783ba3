/*
 * Lists the six colors a character can take.
 */
namespace FENLEVIA.Sdb
{
    public enum CharColorType
    {
        Blue,
        Red,
        Purple,
        Green,
        Yellow,
        Orange
    }
}
