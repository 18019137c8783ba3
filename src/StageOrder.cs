/*
 * A ScriptableObject asset whose only content is an array of StageOrderData records.
 */
using UnityEngine;

public class StageOrder : ScriptableObject
{
    public StageOrderData[] dataArray;
}
