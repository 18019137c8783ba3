/*
 * Views holder that takes the ChallengeCell from the parent of the collected views.
 */
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;

namespace FENLEVIA.UI
{
	public class ChallengeViewsHolder : CellViewsHolder
	{
		public ChallengeCell challengeCell;

		public override void CollectViews()
		{
			base.CollectViews();

            challengeCell = views.parent.GetComponent<ChallengeCell>();
		}				
	}
}
