/*
 * Plain data pair of a challenge index and its progress state.
 */
namespace FENLEVIA.UI
{
	public class ChallengeModel
	{
		public int challengeIdx;
		public ChallengingState challengingState;
	}
}
