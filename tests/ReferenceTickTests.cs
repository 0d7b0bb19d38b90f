namespace DALVERA.Common.Utilities.Tests;

public class ReferenceTickTests
{
    [Fact]
    public void TicksCountFromTheStartOfTheYear()
    {
        // The before and after readings bracket Elapsed, so it must fall between them.
        long before = DateTime.Now.Ticks;
        long elapsed = ReferenceTick.Elapsed;
        long after = DateTime.Now.Ticks;

        Assert.Equal(new DateTime(DateTime.Now.Year, 1, 1).Ticks, ReferenceTick.Value);
        Assert.InRange(elapsed, before - ReferenceTick.Value, after - ReferenceTick.Value);
        (DateTime dateTime, long elapsedTicks) = ReferenceTick.DateTimeAndElapsed();
        Assert.Equal(dateTime.Ticks - ReferenceTick.Value, elapsedTicks);
        // A tick count before the reference gives a negative result: (Value − 5) − Value = −5.
        Assert.Equal(-5, ReferenceTick.ElapsedFrom(ReferenceTick.Value - 5));
        // Any year can be given, not only the current one.
        Assert.Equal(new DateTime(2024, 1, 1).Ticks, ReferenceTick.GetReferenceYearTicks(2024));
    }
}
