/*
 * Stage record that adds an item count, serialized through a private field.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeData : StageData
{
    [SerializeField] private int itemcount;

    public int Itemcount
    {
        get { return itemcount; }
        set { itemcount = value; }
    }
}
