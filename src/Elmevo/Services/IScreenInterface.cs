namespace Elmevo.Services
{
    public interface IScreenInterface
    {
        void RequestWakeClock();
        void CancelRequest();
    }
}
