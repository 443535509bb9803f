using GardaNor;

namespace Elmevo.Moon
{
    /// <summary>
    /// Works out the moon phase for a calendar date. Phase is set once, in the constructor.
    /// </summary>
    public class Moon
    {
      public MoonPhases Phase;

        public Moon( int year, int month, int day)
        {
            // January and February count as months 10 and 11 of the year before. For month 1,
            // (12-1)/10 = 1, so r = year-1 and s = 10.
            int r = year - (12 - month) / 10;
            int s = month + 9;
            if (s >= 12) {
                s -= 12;
            }
            int num = (int)(365.25 * (r + 4712));
            int num2 = (int)(30.6 * s + 0.5);
            int num3 = (int)((r / 100 + 49) * 0.75) - 38;
            int num4 = num + num2 + day + 59;
            if (num4 > 2299160) {
                num4 -= num3;
            }
            double num5 = (double)(num4 - 2451550.1) / 29.530588853;
            // Casting to int truncates toward zero, so dates before the reference day give a
            // negative fraction. Adding 1 moves it back into [0, 1).
            num5 -= (double)((int)num5);
            if (num5 < 0.0) {
                num5 += 1.0;
            }
            double num6 = num5 * 29.53;
            // Eight equal bins, each about 3.69 days wide. The new-moon bin wraps round the cycle
            // start and covers both ends.
            if (num6 > 27.6849270496875 || num6 <= 1.8456618033125)
            {
                Phase = MoonPhases.newmoon;
            }
            else if (num6 > 1.8456618033125 && num6 <= 5.5369854099375) {
                Phase = MoonPhases.waxingcrescent;
            }
            else if (num6 > 5.5369854099375 && num6 <= 9.2283090165625) {
                Phase = MoonPhases.firstquarter;
            }
            else if (num6 > 9.2283090165625 && num6 <= 12.9196326231875) {
                Phase = MoonPhases.waxinggibbous;
            }
            else if (num6 > 12.9196326231875 && num6 <= 16.6109562298125) {
                Phase = MoonPhases.fullmoon;
            }
            else if (num6 > 16.6109562298125 && num6 <= 20.3022798364375) {
                Phase = MoonPhases.waninggibbous;
            }
            else if (num6 > 20.3022798364375 && num6 <= 23.9936034430625) {
                Phase = MoonPhases.lastquarter;
            }
            else if (num6 > 23.9936034430625 && num6 <= 27.6849270496875)
            {
                Phase = MoonPhases.waningcrescent;
            }
            else {
                Phase = MoonPhases.fullmoon;
            }
        }
    }
}
