/// <summary>
/// Returns localized text by indexing the string table first by the current language, then by ID; a
/// label is converted to its enum value first.
/// </summary>
public static class Strings
{
    #region members
    private static Language s_defaultLanguage = Language.En;
    /// <summary>
    /// Public and writable, so assigning it changes the table that every later lookup reads.
    /// </summary>
    public static Language currentLanguage = s_defaultLanguage;
    #endregion

    #region accessors
    public static Language DefaultLanguage { get { return s_defaultLanguage; } }
    #endregion

    #region methods
    public static string get(StringID id)
    {
         return StringTable.strings[currentLanguage][id];
    }

    public static string get(string stringLabel)
    {
        return get(EnumUtils.Str2Enum<StringID>(stringLabel));
    }
    #endregion
}
