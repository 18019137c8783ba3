/*
 * Lists seven color choices, the last of which is Dark.
 */
namespace FENLEVIA.Sdb
{
    public enum ColorType
    {
        Yellow,
        YellowGreen,
        Green,
        SkyBlue,
        Purple,
        Pink, 
        Dark
    }
}
