/*
 * Creates the character from a prefab under a spawn parent, then initializes it with the camera
 * tracker before returning it.
 */
using FENLEVIA.Libraries;
using UnityEngine;

namespace LineBomb.Ingame
{
    public class CharacterFactory : Singleton<CharacterFactory>
    {
        [SerializeField] private Character _characterPrefab;
        [SerializeField] private Transform _spawnParentTrs;

        public Character CreateCharacter(CameraTracking _cameraTracking)
        {
            // Passing false keeps the prefab's local transform values under the parent.
            var newCharacter = Instantiate(_characterPrefab, _spawnParentTrs, false);
            newCharacter.InitCharacter(_cameraTracking);
            return newCharacter;
        }
    }
}
