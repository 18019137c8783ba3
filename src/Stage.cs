/*
 * A ScriptableObject asset whose only content is an array of StageData records.
 */
using UnityEngine;

public class Stage : ScriptableObject
{
    public StageData[] dataArray;
}
