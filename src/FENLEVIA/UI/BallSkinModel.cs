/*
 * Per-skin data behind one cell of the ball skin grid: its button type, sprite, id, and owned and
 * in-use flags.
 */
using UnityEngine;

namespace FENLEVIA.UI
{
    public class BallSkinModel
    {
        public BallSkinButtonType skinButtonType;
        public Sprite skinSprite;
        public int skinIdx;
        public bool isUsing;
        public bool isHaving;
    }
}
