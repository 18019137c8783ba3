/*
 * Concrete serializable dictionary mapping each SceneType to its scene component.
 */
using System;
using UnityEngine;

namespace FENLEVIA.UI
{
    [Serializable]
    public class SceneDictionary : SerializableDictionary<SceneType, Base.SceneBase>
    {

    }
}
