/*
 * ScriptableObject asset that holds an array of challenge stage records.
 */
using UnityEngine;

public class Challenge : ScriptableObject
{
    public ChallengeData[] dataArray;
}
