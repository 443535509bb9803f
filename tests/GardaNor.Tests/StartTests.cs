/*
 * Checks that the first screen, reached by waiting for "Zaloguj", shows empty login and password
 * fields and preset entries.
 */
using Xunit;

namespace GardaNor.Tests;

public class StartTests
{
    [Fact]
    public void StartShowsLoginWithItsFields()
    {
        using var app = new Harness();
        var screen = app.WaitFor("Zaloguj");
        Assert.Contains("[login: ]", screen);
        Assert.Contains("[password: ]", screen);
        Assert.Contains("[strttolower: demo]", screen);
        // Only the prefix is matched, so any district value passes.
        Assert.Contains("[district:", screen);
    }
}
