/*
 * Identifies the user as an id plus the kind of account it belongs to, with Anonymous as the
 * default kind when none is given.
 */
namespace Autodesk.Analytics.Core
{
    public enum UserIdType
    {
        Anonymous,
        Oxygen,

        Ldap,

        Facebook,
    }

    public class UserInfo
    {
        public UserInfo(string id, UserIdType type = UserIdType.Anonymous)
        {
            Id = id;
            IdType = type;
        }

        public string Id { get; set; }
        public UserIdType IdType { get; set; }
    }
}
