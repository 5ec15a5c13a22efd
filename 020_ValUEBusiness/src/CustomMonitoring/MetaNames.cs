/*
 * String constants naming custom monitoring metadata entries. VALUE and VAL are separate names,
 * and the two _ATTR constants are lowercase.
 */
namespace ValUE.Business.CustomMonitoring
{
    public static class MetaNames
    {
        public const string INFO = "Info";
        public const string GROUP = "Group";
        public const string ITEM = "Item";
        public const string VALUE = "Value";
        public const string VAL = "Val";
        public const string NAME_ATTR = "name";
        public const string VALUE_ATTR = "value";
    }
}
