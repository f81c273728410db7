/*
 * Runs the BLE manager against the simulated peripheral: connecting after StartProcess, button
 * notifications, LED writes, RSSI reads, and ignoring a device with another name. Tests that
 * change the stub's static DeviceName or Rssi put it back in finally so later tests see the
 * defaults.
 */
using UnityEngine.UI;
using Xunit;

public class DeviceTests
{
    private Scene scene = new Scene();

    private string Shown(string name)
    {
        return scene.Element(name).GetComponent<Text>().text;
    }

    [Fact]
    public void StartProcessConnectsAndKeepsReadingTheSignal()
    {
        scene.Run("StartProcess");
        Assert.True(scene.Element("BleutoothButtonBlue").activeSelf);
        Assert.False(scene.Element("BluetoothButtonGrey").activeSelf);
        Assert.True(scene.Element("DebugScroll").activeSelf);
        Assert.Equal("Not Pushed", Shown("ButtonPositionText"));
        Assert.Equal("Read RSSI: -58", Shown("StatusText"));

        // Any command runs 5 s of frames, so the new value shows up only if Update reads the RSSI
        // again.
        BluetoothLEHardwareInterface.Rssi = -70;
        try
        {
            scene.Run("PlayClickSound");
            Assert.Equal("Read RSSI: -70", Shown("StatusText"));
        }
        finally
        {
            BluetoothLEHardwareInterface.Rssi = -58;
        }
    }

    [Fact]
    public void ButtonPositionFollowsTheDevice()
    {
        scene.Run("StartProcess");
        scene.Run("button 1");
        Assert.Equal("Pushed", Shown("ButtonPositionText"));
        scene.Run("button 0");
        Assert.Equal("Not Pushed", Shown("ButtonPositionText"));
    }

    [Fact]
    public void OnLedTurnsTheLedOnThenOff()
    {
        scene.Run("StartProcess");
        scene.Run("OnLED");
        Assert.Equal(1, BluetoothLEHardwareInterface.LedByte);
        // A second OnLED writes 0, so the LED toggles between 1 and 0.
        scene.Run("OnLED");
        Assert.Equal(0, BluetoothLEHardwareInterface.LedByte);
    }

    [Fact]
    public void AnotherDeviceIsNeverConnected()
    {
        // The scan reports this name, so the manager should keep scanning and never connect.
        BluetoothLEHardwareInterface.DeviceName = "Heart Monitor";
        try
        {
            scene.Run("StartProcess");
        }
        finally
        {
            BluetoothLEHardwareInterface.DeviceName = "Earstim";
        }
        Assert.Equal("Scanning for Earstim", Shown("StatusText"));
        Assert.False(scene.Element("BleutoothButtonBlue").activeSelf);
    }
}
