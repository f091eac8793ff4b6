/*
 * Declares an iOS notifications wrapper class with no members.
 */
namespace BRIBEVEL.Modules.NotificationsModule
{
    public class NotificationsIosWrapper
    {
    }
}
