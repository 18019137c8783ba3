/*
 * Declares a callback that starts an obstacle moving between two positions.
 */
using UnityEngine;

namespace LineBomb.Ingame {
    public interface IMovingObstacle {
        void OnStartMoving(Vector2 aPos, Vector2 bPos);
    }
}
