/*
 * Tests VolumeController and the audio endpoint enumerator. The master volume is clamped to 0 to
 * 100, each active endpoint keeps its own volume, and the default communications capture endpoint
 * is the one with the capture ID. Looking up an unknown ID throws with a set HResult.
 */
namespace DALVERA.Common.Utilities.Tests;

public class VolumeControllerTests
{
    [Fact]
    public void MasterVolumeIsClampedToPercent()
    {
        VolumeController.Instance.MasterVolume = 42;
        // The third argument compares the float volumes to three decimal places.
        Assert.Equal(42f, VolumeController.Instance.MasterVolume, 3);
        VolumeController.Instance.MasterVolume = 150;
        Assert.Equal(100f, VolumeController.Instance.MasterVolume, 3);
        VolumeController.Instance.MasterVolume = -5;
        Assert.Equal(0f, VolumeController.Instance.MasterVolume, 3);
    }

    [Fact]
    public void EachEndpointHasItsOwnVolume()
    {
        MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
        MMDeviceCollection endpoints = enumerator.EnumerateAudioEndPoints(EDataFlow.eAll, EDeviceState.DEVICE_STATE_ACTIVE);
        // The test expects exactly two active endpoints, one render and one capture, as the
        // lookups by ID below show.
        Assert.Equal(2, endpoints.Count);
        endpoints[0].MasterVolume = 10;
        endpoints[1].MasterVolume = 20;
        Assert.Equal(10f, endpoints[0].MasterVolume, 3);
        Assert.Equal(20f, endpoints[1].MasterVolume, 3);

        enumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eCommunications).MasterVolume = 33;
        Assert.Equal(33f, enumerator.GetDevice("{0.0.1.00000000}.{capture}").MasterVolume, 3);
        // Setting the capture volume to 33 must leave the render endpoint's volume unchanged.
        Assert.NotEqual(33f, enumerator.GetDevice("{0.0.0.00000000}.{render}").MasterVolume, 3);
        Assert.Equal(1, enumerator.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE).Count);
    }

    [Fact]
    public void UnknownDeviceIdThrows()
    {
        MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
        Exception error = Assert.ThrowsAny<Exception>(() => enumerator.GetDevice("{0.0.0.00000000}.{unknown}"));
        // The literal 0x80070490 is larger than int.MaxValue, so unchecked is needed. The cast
        // keeps its bits as a negative int to match HResult.
        Assert.Equal(unchecked((int)0x80070490), error.HResult);
    }
}
