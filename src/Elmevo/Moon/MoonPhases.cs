/*
 * Lists eight moon phases in cycle order from new moon, so their underlying integer values run
 * from 0 to 7.
 */
namespace Elmevo.Moon
{
    /// <summary>
    /// This enumeration gives the possible phases (ie, the
    /// graphic the consumer is supposed to show...)
    /// </summary>
    public enum MoonPhases
    {
        /// <summary>
        /// Being first, this member is zero and is the enum's default value.
        /// </summary>
        newmoon,           // between last quarter and new
        waxingcrescent,    // new to 1st quarter
        firstquarter,      // between new and full
        waxinggibbous,     // 1st quarter to full
        fullmoon,          // between waxing gibbous and waning gibbous
        waninggibbous,     // full to last quarter
        lastquarter,       // between full and new
        waningcrescent     // last quarter to new
    }
}
