/*
 * Serializable row of stage tuning: a group number, integer values for seven spike kinds, ball
 * speed, minimal intervals and extra spacing for obstacles and for patterns, and a skin code. Each
 * private serialized field has a plain get/set property with no checks. GameSetting groups these
 * rows by Group.
 */
using UnityEngine; 


[System.Serializable]
public class StageData
{
    /// <summary>
    /// Any int is accepted, and rows with equal values share one list in
    /// GameSetting.stageGroupDictionary.
    /// </summary>
    [SerializeField] private int group;
    [SerializeField] private int smallspike;
    [SerializeField] private int smallmovingspike;
    [SerializeField] private int bigspike;
    [SerializeField] private int thinspike;
    [SerializeField] private int circlespike;
    [SerializeField] private int smallbothspike;
    [SerializeField] private int holespike;
    [SerializeField] private float ballspeed;
    /// <summary>
    /// These four floats are stored as given; no property clamps them, so zero or negative values
    /// pass through unchanged.
    /// </summary>
    [SerializeField] private float obstacleminimalinterval;
    [SerializeField] private float obstacleminimaladditional;
    [SerializeField] private float patternminimalinterval;
    [SerializeField] private float patternminimaladditional;
    /// <summary>
    /// Stored as free text with no check against any skin list.
    /// </summary>
    [SerializeField] private string skincode;

    public int Group
    {
        get { return group; }
        set { group = value; }
    }

    public int Smallspike
    {
        get { return smallspike; }
        set { smallspike = value; }
    }

    public int Smallmovingspike
    {
        get { return smallmovingspike; }
        set { smallmovingspike = value; }
    }

    public int Bigspike
    {
        get { return bigspike; }
        set { bigspike = value; }
    }

    public int Thinspike
    {
        get { return thinspike; }
        set { thinspike = value; }
    }

    public int Circlespike
    {
        get { return circlespike; }
        set { circlespike = value; }
    }

    public int Smallbothspike
    {
        get { return smallbothspike; }
        set { smallbothspike = value; }
    }

    public int Holespike
    {
        get { return holespike; }
        set { holespike = value; }
    }

    public float Ballspeed
    {
        get { return ballspeed; }
        set { ballspeed = value; }
    }

    public float Obstacleminimalinterval
    {
        get { return obstacleminimalinterval; }
        set { obstacleminimalinterval = value; }
    }

    public float Obstacleminimaladditional
    {
        get { return obstacleminimaladditional; }
        set { obstacleminimaladditional = value; }
    }

    public float Patternminimalinterval
    {
        get { return patternminimalinterval; }
        set { patternminimalinterval = value; }
    }

    public float Patternminimaladditional
    {
        get { return patternminimaladditional; }
        set { patternminimaladditional = value; }
    }

    public string Skincode
    {
        get { return skincode; }
        set { skincode = value; }
    }
}
