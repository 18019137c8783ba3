/*
 * Serializable map from each GoodsType to a GoodsArea.
 */
using FENLEVIA.Data;

namespace FENLEVIA.UI
{
    [System.Serializable]
    public class GoodsDictionary : SerializableDictionary<GoodsType,GoodsArea>{}
}
