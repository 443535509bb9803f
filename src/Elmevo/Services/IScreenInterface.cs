/*
 * Lets shared code ask to keep the screen awake and cancel that request.
 */
namespace Elmevo.Services
{
    public interface IScreenInterface
    {
        void RequestWakeLock();
        void CancelRequest();
    }
}
