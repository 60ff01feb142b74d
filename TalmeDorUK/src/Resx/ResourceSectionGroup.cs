namespace TalmeDor.UK.Resx
{
    /// <summary>
    /// Names of the resource groups pages load their texts from.
    /// </summary>
    public static class ResourceSectionGroup
    {
        public const string LanguageSelectionGroup = "LanguageSelectionGroup";
        public const string RestartAppGroup = "RestartAppGroup";
        public const string NoNetworkGroup = "NoNetworkGroup";
    }
}
