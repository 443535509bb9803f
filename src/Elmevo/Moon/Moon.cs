/*
 * Works out a moon phase for a given year, month and day in the constructor. The date becomes a
 * whole day number, the fraction of a fixed cycle elapsed since a reference day is found, and the
 * resulting age in days is sorted into one of eight bands stored in Phase.
 */
using GardaNor;

namespace Elmevo.Moon
{
    public class Moon
    {
      public MoonPhases Phase;

        public Moon( int year, int month, int day)
        {
            // January and February count as months 10 and 11 of the previous year: (12 - month) /
            // 10 is 1 only for months 1 and 2, so March gives r = year and s = 0.
            int r = year - (12 - month) / 10;
            int s = month + 9;
            if (s >= 12) {
                s -= 12;
            }
            int yearDays = (int)(365.25 * (r + 4712));
            int monthDays = (int)(30.6 * s + 0.5);
            int gregorianCorrection = (int)((r / 100 + 49) * 0.75) - 38;
            int julianDay = yearDays + monthDays + day + 59;
            if (julianDay > 2299160) {
                julianDay -= gregorianCorrection;
            }
            // Only the fractional part is kept, and a negative fraction for days before the
            // reference is shifted into 0 to 1; for example, -0.003 becomes 0.997.
            double cycleFraction = (julianDay - 2451550.1) / 29.530588853;
            cycleFraction -= (int)cycleFraction;
            if (cycleFraction < 0.0) {
                cycleFraction += 1.0;
            }
            double moonAge = cycleFraction * 29.53;
            // Each band is one eighth of 29.530588853 wide, which is 3.6913236...; new moon spans
            // half a band on either side of age zero.
            if (moonAge > 27.6849270496875 || moonAge <= 1.8456618033125)
            {
                Phase = MoonPhases.newmoon;
            }
            else if (moonAge > 1.8456618033125 && moonAge <= 5.5369854099375) {
                Phase = MoonPhases.waxingcrescent;
            }
            else if (moonAge > 5.5369854099375 && moonAge <= 9.2283090165625) {
                Phase = MoonPhases.firstquarter;
            }
            else if (moonAge > 9.2283090165625 && moonAge <= 12.9196326231875) {
                Phase = MoonPhases.waxinggibbous;
            }
            else if (moonAge > 12.9196326231875 && moonAge <= 16.6109562298125) {
                Phase = MoonPhases.fullmoon;
            }
            else if (moonAge > 16.6109562298125 && moonAge <= 20.3022798364375) {
                Phase = MoonPhases.waninggibbous;
            }
            else if (moonAge > 20.3022798364375 && moonAge <= 23.9936034430625) {
                Phase = MoonPhases.lastquarter;
            }
            else if (moonAge > 23.9936034430625 && moonAge <= 27.6849270496875)
            {
                Phase = MoonPhases.waningcrescent;
            }
            else {
                Phase = MoonPhases.fullmoon;
            }
        }
    }
}
