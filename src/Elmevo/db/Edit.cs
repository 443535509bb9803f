/*
 * Carries the fields of one edited entry, with dates as DateTime, the hour as a TimeSpan and the
 * rest as text. ToString returns Name, so a list of Edit objects shows their names.
 */
using System;

namespace Elmevo.db;

public class Edit
{
    public DateTime StartDate { get; set; }
    public string Name { get; set; }
    public string Exhunting { get; set; }
    public DateTime Date { get; set; }
    public TimeSpan Hour { get; set; }
    public string Comments { get; set; }
    public string Book { get; set; }
    public string Animals { get; set; }
    public string Shoots { get; set; }
    public string Nazwa_Low_Miejsce { get; set; }
    public string Miejsce_Pol { get; set; }

    public override string ToString()
    {
        return Name;
    }
}
