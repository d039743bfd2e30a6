/*
 * Lists the actions a user can trigger, numbered implicitly from uaInvalid = 0, so every increase
 * is odd and every decrease is even; inserting a member renumbers the rest.
 */
namespace GARVATRO.DataModel
{
    public enum UserActions:int
    {
        uaInvalid,
        uaIncGear,
        uaDecGear,
        uaIncBackGear,
        uaDecBackGear,
        uaIncFrontGear,
        uaDecFrontGear,
        uaIncAutoGear,
        uaDecAutoGear,
        uaIncSpeed,
        uaDecSpeed,
        uaIncBrakeLevel,
        uaDecBrakeLevel,
        uaIncProgram1,
        uaDecProgram1,
        uaIncProgram2,
        uaDecProgram2,
        uaIncCamera,
        uaDecCamera,
        uaIncGraphScale,
        uaDecGraphScale
    }
}
