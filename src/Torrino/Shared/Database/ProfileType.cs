/*
 * Profile kinds; SqliteDatabase matches p.profile_type against each member's name.
 */
namespace Torrino.Shared.Database
{
    public enum ProfileType
    {
        Unknown,
        Profile,
        Music,
        Adverts,
        Events,
        User,
        PrimaryVisuals,
        SecondaryVisuals
    }
}
