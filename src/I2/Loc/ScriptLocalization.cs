namespace I2.Loc
{
	/// <summary>
	/// Each property looks up its term on every access, so values follow the current language.
	/// </summary>
	public static class ScriptLocalization
	{
		public static string gem { get { return LocalizationManager.GetTranslation("gem"); } }
		public static string removeAdTitle { get { return LocalizationManager.GetTranslation("removeAdTitle"); } }
		public static string lackGemTitle { get { return LocalizationManager.GetTranslation("lackGemTitle"); } }
		public static string storeTitle { get { return LocalizationManager.GetTranslation("storeTitle"); } }
	}
}
