/*
 * Counts consecutive single-side obstacle spawns; IsOverCount reports whether the current run on a
 * given side exceeds the limit.
 */
namespace LineBomb.Ingame
{
    /// <summary>
    /// 같은 방향으로 연속 생성된 장애물 수를 세어 최대치를 넘으면 알려줍니다.
    /// </summary>
    public class ObstacleSpawnDirChecker
    {
        private readonly int _maxDirStackCount;
        private bool _isInverse;
        private int _stackCount;

        public ObstacleSpawnDirChecker(int maxDirStackCount)
        {
            _maxDirStackCount = maxDirStackCount;
        }

        public void AddDirStack(bool isInverse, bool isBoth)
        {
            // A both-sided spawn or a side change restarts the run, and both-sided spawns add
            // nothing to it.
            if (isBoth || isInverse != _isInverse)
            {
                _stackCount = 0;
            }

            _isInverse = isInverse;
            if (!isBoth)
            {
                _stackCount++;
            }
        }

        public bool IsOverCount(bool isInverse)
        {
            // The check is strictly greater: with a limit of 2, the third same-side spawn makes
            // this true.
            return _isInverse == isInverse && _stackCount > _maxDirStackCount;
        }

        public void Clear()
        {
            _stackCount = 0;
        }
    }
}
