/*
 * Wraps a single identifier string behind the Ident property.
 */
namespace Elmevo.db;

public class Identyfikator {
    private string ident;

    public string Ident {
        get { return ident; }
        set { ident = value; }
    }
}
