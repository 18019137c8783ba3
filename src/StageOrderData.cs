/*
 * Serializable row holding one stagegroups integer behind a plain get/set property.
 */
using UnityEngine;

[System.Serializable]
public class StageOrderData
{
    [SerializeField] private int stagegroups;


    public int Stagegroups
    {
        get { return stagegroups; }
        set { stagegroups = value; }
    }
}
