/*
 * Escapes text for use inside single-quoted MySQL strings.
 */
namespace ZalriLio.GarvoRia.Mysql.PlanScripting
{
    internal static class CommentHelper
    {
        internal static string EscapeComment(string comment)
        {
            // Backslashes are doubled first, so the backslashes added before quotes are not
            // doubled again. O'Brien becomes O\'Brien, and null stays null.
            return comment?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
