/*
 * Names the two kinds of store cells: ad removal and gems.
 */
namespace FENLEVIA.BoomThrow.UI
{
    public enum StoreCellType
    {
        AdRemove,
        Gem
    }
}
