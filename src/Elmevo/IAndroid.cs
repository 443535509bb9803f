/*
 * Declares two parameterless void operations for a platform-specific implementation to supply.
 */
namespace Elmevo
{
    public interface IAndroid
    {
        void Uaktualnienie();
        void Close();
    }
}
