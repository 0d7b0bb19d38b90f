using System.Globalization;

namespace DALVERA.Common.Utilities.Tests;

public class ObjectStateTests
{
    private enum Mode { Off, Standby, Run }
    /// <summary>
    /// A byte-backed enum, used to show that an underlying type other than Int32 is refused.
    /// </summary>
    private enum ByteMode : byte { Off }

    [Fact]
    public void TypedPropertiesComeBackAsSet()
    {
        ObjectState state = new ObjectState();
        state.SetProperty("Text", "abc");
        state.SetProperty("Flag", true);
        state.SetProperty("Count", -7);
        // 4000000000 is above int.MaxValue, so it comes back whole only if it is never read as a
        // signed Int32.
        state.SetProperty("Size", 4000000000u);
        state.SetProperty("Ratio", 0.25);
        state.SetProperty("Mode", Mode.Run);

        Assert.Equal("abc", state.GetProperty("Text", "x"));
        Assert.True(state.GetProperty("Flag", false));
        Assert.Equal(-7, state.GetProperty("Count", 0));
        Assert.Equal(4000000000u, state.GetProperty("Size", 0u));
        Assert.Equal(0.25, state.GetProperty("Ratio", 0.0));
        Assert.Equal(Mode.Run, state.GetProperty("Mode", Mode.Off));
    }

    [Fact]
    public void NumbersSavedUnderOneCultureReadBackUnderAnother()
    {
        // Decimal comma and minus sign U+2212, as in Swedish
        CultureInfo savingCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        savingCulture.NumberFormat.NumberDecimalSeparator = ",";
        savingCulture.NumberFormat.NumberGroupSeparator = ".";
        savingCulture.NumberFormat.NegativeSign = "\u2212";
        ObjectState state = new ObjectState();
        CultureInfo originalCulture = CultureInfo.CurrentCulture;
        try
        {
            // With the culture switched before SetProperty, any culture-dependent formatting would
            // store "0,25" and "−7".
            CultureInfo.CurrentCulture = savingCulture;
            state.SetProperty("Ratio", 0.25);
            state.SetProperty("Count", -7);
            // Reading under another culture shows that the stored text is culture independent.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(0.25, state.GetProperty("Ratio", 0.0));
            Assert.Equal(-7, state.GetProperty("Count", 0));
        }
        finally
        {
            // Restores the culture so that later tests on this thread are not affected.
            CultureInfo.CurrentCulture = originalCulture;
        }
    }

    [Fact]
    public void AbsentPropertiesGiveTheDefaults()
    {
        ObjectState state = new ObjectState();
        Assert.Equal("x", state.GetProperty("Text", "x"));
        // A default of true shows that an absent bool is not read back as false.
        Assert.True(state.GetProperty("Flag", true));
        Assert.Equal(5, state.GetProperty("Count", 5));
        Assert.Equal(6u, state.GetProperty("Size", 6u));
        Assert.Equal(1.5, state.GetProperty("Ratio", 1.5));
        Assert.Equal(Mode.Standby, state.GetProperty("Mode", Mode.Standby));
    }

    [Fact]
    public void EnumPropertyRejectsNonEnumAndNonInt32Types()
    {
        ObjectState state = new ObjectState();
        // Guid is not an enum; the type argument is explicit for that reason.
        Assert.Throws<ArgumentException>(() => state.GetProperty<Guid>("Mode", Guid.Empty));
        // An enum is still refused when its underlying type is byte and not Int32.
        Assert.Throws<ArgumentException>(() => state.GetProperty("Mode", ByteMode.Off));
    }
}
