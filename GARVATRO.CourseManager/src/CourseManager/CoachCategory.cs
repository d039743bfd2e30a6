/*
 * Enumerates coach categories; CC_COUNT comes last, so its value, 3, equals the member count
 * before it.
 */
namespace GARVATRO.CourseManager
{
    public enum CoachCategory
    {
        CC_BASIC,
        CC_LIBID,
        CC_SPEED,
        CC_COUNT
    }
}
