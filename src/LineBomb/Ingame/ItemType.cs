/*
 * Lists the kinds of item and the ways an item can be spawned.
 */
namespace LineBomb.Ingame {
    public enum ItemType {
        Fever,
        Gem
    }
    
    public enum ItemSpawnType {
        Left,
        Right,
        Jump
    }
}
