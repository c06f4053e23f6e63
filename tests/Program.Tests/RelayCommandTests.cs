/*
 * Checks that RelayCommand runs its given action, with or without a parameter, and that
 * CanExecute(null) is true.
 */
using Xunit;

public class RelayCommandTests
{
    [Fact]
    public void ExecuteRunsTheActionItWasGiven()
    {
        int calls = 0;
        object received = null;
        RelayCommand parameterless = new RelayCommand(() => calls++);
        RelayCommand withParameter = new RelayCommand(parameter => received = parameter);

        // The parameterless action ignores the argument it is given.
        parameterless.Execute("ignored");
        withParameter.Execute("value");

        Assert.Equal(1, calls);
        Assert.Equal("value", received);
        Assert.True(withParameter.CanExecute(null));
    }
}
