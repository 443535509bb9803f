/*
 * Holds two names plus start and end dates and hours, all as strings. ToString returns Name1, so
 * lists show that name.
 */
namespace Elmevo.db;

public class New_Map
{
    public string Name1 { get; set; }
    public string Name2 { get; set; }
    public string DateStart { get; set; }
    public string HourStart { get; set; }
    public string DateEnd { get; set; }
    public string HourEnd { get; set; }

    public override string ToString()
    {
        return Name1;
    }
}
