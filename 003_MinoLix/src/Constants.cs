/*
 * Holds the string names of the URL, default property, tips and stair parameter configurations,
 * plus the version file name.
 */
namespace MinoLix
{
    public static class Constants
    {
        public const string kUrlConfigFile = "URLConfig";
        public const string kDefaultPropertyConfigFile = "DefaultProperty";
        public const string kTipsConfigFile = "TipsConfig";
        public const string kVersionName = "version.ini";
        public const string kDefaultStairParameter = "StairParameter";
    }
}
