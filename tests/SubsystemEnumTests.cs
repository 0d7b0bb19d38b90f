/*
 * Tests SubsystemEnum<T> against two local enums: the item list and its display text, conversions
 * in both directions, items added at run time, and the filtered lists LimitedItems builds from a
 * range or an include list.
 */
namespace DALVERA.Common.Utilities.Tests;

public class SubsystemEnumTests
{
    public enum Subsystem { Invalid, Light, Pump, Laser, Fan }
    public enum Extendable { Invalid, Light }

    private static string[] Texts(Array items) => items.Cast<object>().Select(item => item.ToString()!).ToArray();

    [Fact]
    public void ItemsAndConversionsUseTheDisplayText()
    {
        Assert.Equal(new[] { "Invalid", "Light", "Pump", "Laser", "Fan" }, Texts(SubsystemEnum<Subsystem>.Items));
        SubsystemEnum<Subsystem> item = Subsystem.Laser;
        Assert.Equal("Laser", item.ToString());
        Assert.Equal(Subsystem.Laser, (Subsystem)item);
    }

    [Fact]
    public void AddedItemsAreFoundByValue_AndUnknownValuesGiveTheFirstItem()
    {
        // Using a separate enum keeps the added item out of the Subsystem item lists the other
        // tests check.
        SubsystemEnum<Extendable>.AddItem("Heater", 7);
        SubsystemEnum<Extendable> added = (Extendable)7;
        // Value 8 is neither declared nor added, so the conversion falls back to the first item,
        // Invalid.
        SubsystemEnum<Extendable> unknown = (Extendable)8;

        Assert.Equal("Heater", added.ToString());
        Assert.Equal((Extendable)7, (Extendable)added);
        Assert.Equal("Invalid", unknown.ToString());
    }

    [Fact]
    public void LimitedItemsKeepInvalidAndTheRange()
    {
        Assert.Equal(new[] { "Invalid", "Pump", "Laser" }, Texts(SubsystemEnum<Subsystem>.LimitedItems("Pump", "Laser")));
        // With one bound, the range runs from Laser through the last item, Fan, and Invalid stays
        // in front.
        Assert.Equal(new[] { "Invalid", "Laser", "Fan" }, Texts(SubsystemEnum<Subsystem>.LimitedItems("Laser")));
    }

    [Fact]
    public void LimitedItemsFromAnIncludeListAddNoRepeats()
    {
        // "Light:Pump" gives the range Light to Pump, so the later "Pump" adds no repeat.
        Assert.Equal(new[] { "Invalid", "Light", "Pump", "Fan" },
                     Texts(SubsystemEnum<Subsystem>.LimitedItems(new[] { "Light:Pump", "Pump", "Fan" })));
    }
}
