/*
 * Inspector-editable map from each obstacle type to its prefab.
 */
namespace LineBomb.Ingame
{
	[System.Serializable]
	public class ObstacleDictionary : SerializableDictionary<ObstacleType, ObstacleBase> { }
}
