namespace Elmevo.Utils
{
    /// <summary>
    /// Platform code supplies the foreground check by subclassing.
    /// </summary>
    public abstract class ForegroundBackgroundHelper
    {
        // Returns true if the application is running in the foreground
        public abstract bool IsForeground();
        

        protected ForegroundBackgroundHelper()
        {
        }
    }
}
