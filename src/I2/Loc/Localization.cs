/*
 * Declares localization enums for language load state, spreadsheet update mode, plural category
 * and translation origin, plus hooks that supply parameter values and load assets from bundles.
 */
namespace I2.Loc
{
    public enum eLanguageDataFlags
    {
        /// <summary>
        /// Each value is a separate bit, so several flags can be ORed into one field and tested
        /// with a mask.
        /// </summary>
        DISABLED	 = 0x01,
        KEEP_LOADED  = 0x02,
        NOT_LOADED   = 0x04
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public enum ePluralType
    {
        Zero,
        One,
        Two,
        Few,
        Many,
        Plural
    }

    /// <summary>
    /// Stored as a byte; its values are separate bits, so a term can carry both flags at once.
    /// </summary>
    public enum TranslationFlag : byte
    {
        Normal = 0x01,
        AutoTranslated = 0x02
    }

    #region Interfaces
    public interface ILocalizationParamsManager
    {
        string GetParameterValue( string Param );
    }

    #endregion


    public interface IResourceManager_Bundles
    {
        UnityEngine.Object LoadFromBundle(string path, System.Type assetType);
    }
}
