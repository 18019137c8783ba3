namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string gem { get { return LocalizationManager.GetTranslation("gem"); } }
		public static string removeAdTitle { get { return LocalizationManager.GetTranslation("removeAdTitle"); } }
		public static string lackGemTitle { get { return LocalizationManager.GetTranslation("lackGemTitle"); } }
		public static string storeTitle { get { return LocalizationManager.GetTranslation("storeTitle"); } }
		public static string reviewClose { get { return LocalizationManager.GetTranslation("reviewClose"); } }
		public static string reviewDesc { get { return LocalizationManager.GetTranslation("reviewDesc"); } }
		public static string reviewFeedback { get { return LocalizationManager.GetTranslation("reviewFeedback"); } }
		public static string reviewRate { get { return LocalizationManager.GetTranslation("reviewRate"); } }
		public static string reviewTitle { get { return LocalizationManager.GetTranslation("reviewTitle"); } }
		public static string push1 { get { return LocalizationManager.GetTranslation("push1"); } }
		public static string appName { get { return LocalizationManager.GetTranslation("appName"); } }
	}
}
