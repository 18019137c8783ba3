/*
 * Holds localization term keys as string constants so code refers to terms through names the
 * compiler checks; each constant's value equals its own name.
 */
namespace I2.Loc
{
	public static class ScriptTerms
	{
		public const string gem = "gem";
		public const string removeAdTitle = "removeAdTitle";
		public const string lackGemTitle = "lackGemTitle";
		public const string storeTitle = "storeTitle";
		public const string reviewClose = "reviewClose";
		public const string reviewDesc = "reviewDesc";
		public const string reviewFeedback = "reviewFeedback";
		public const string reviewRate = "reviewRate";
		public const string reviewTitle = "reviewTitle";
		public const string push1 = "push1";
		public const string appName = "appName";
	}
}
