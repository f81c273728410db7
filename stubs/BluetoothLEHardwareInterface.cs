// Stand-in for a device and its plug-in: the Bluetooth LE plug-in's static class, simulating one
// Earstim peripheral (no radio here). Callbacks run at once, inside the call. The peripheral has a LED
// characteristic, which keeps the byte written last, and a button characteristic, which notifies its
// subscriber when the button is pressed or released.
using System;
using System.Collections.Generic;

public static class BluetoothLEHardwareInterface
{
    public const string Address = "EA:57:1D:00:00:01";
    public const string ServiceUUID = "be940f00-c74d-baba-6fe3-a8493a78ea00";
    private static string[] characteristics = { "A9E90001-194C-4523-A473-5FDF36AA4D20", "A9E90002-194C-4523-A473-5FDF36AA4D20" };
    private static Dictionary<string, byte> bytes = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { { characteristics[0], 0 }, { characteristics[1], 0 } };
    private static bool connected = false;
    private static string subscribed = null;
    private static Action<string, string, byte[]> subscriber = null;

    // The device's side, for the example and tests
    public static string DeviceName = "Earstim";
    public static int Rssi = -58;
    public static byte LedByte { get { return bytes[characteristics[0]]; } }

    public static void PushButton(bool pushed)
    {
        bytes[characteristics[1]] = (byte)(pushed ? 1 : 0);
        if (subscriber != null && IsEqual(subscribed, characteristics[1]))
        {
            subscriber(Address, subscribed, new byte[] { bytes[characteristics[1]] });
        }
    }

    // The plug-in's side, as BLE.cs calls it
    public static void Log(string message)
    {
        Console.WriteLine("BLE: " + message);
    }

    /// <summary>
    /// Ignores both role flags and never calls errorAction, whereas the plug-in reports failures
    /// through it.
    /// </summary>
    public static void Initialize(bool asCentral, bool asPeripheral, Action action, Action<string> errorAction)
    {
        action();
    }

    public static void ScanForPeripheralsWithServices(string[] serviceUUIDs, Action<string, string> action, Action<string, string, int, byte[]> actionAdvertisingInfo, bool rssiOnly)
    {
        action(Address, DeviceName);
    }

    public static void StopScan()
    {
    }

    /// <summary>
    /// Only characteristicAction is called, once per characteristic; the plug-in also calls
    /// connectAction and serviceAction, which this stub never does.
    /// </summary>
    public static void ConnectToPeripheral(string name, Action<string> connectAction, Action<string, string> serviceAction, Action<string, string, string> characteristicAction, Action<string> disconnectAction)
    {
        if (name != Address)
        {
            return;
        }
        connected = true;
        foreach (string characteristic in characteristics)
        {
            characteristicAction(Address, ServiceUUID, characteristic);
        }
    }

    public static void RequestMtu(string name, int mtu, Action<string, int> action)
    {
        if (Reaches(name))
        {
            action(name, mtu);
        }
    }

    public static void SubscribeCharacteristicWithDeviceAddress(string name, string service, string characteristic, Action<string, string> notificationAction, Action<string, string, byte[]> action)
    {
        if (Reaches(name, service, characteristic))
        {
            subscribed = characteristic;
            subscriber = action;
            notificationAction(name, characteristic);
        }
    }

    public static void ReadCharacteristic(string name, string service, string characteristic, Action<string, byte[]> action)
    {
        if (Reaches(name, service, characteristic))
        {
            action(characteristic, new byte[] { bytes[characteristic] });
        }
    }

    /// <summary>
    /// Stores only data[0] and ignores withResponse, whereas the plug-in writes the whole array.
    /// </summary>
    public static void WriteCharacteristic(string name, string service, string characteristic, byte[] data, int length, bool withResponse, Action<string> action)
    {
        if (Reaches(name, service, characteristic) && length > 0)
        {
            bytes[characteristic] = data[0];
            action(characteristic);
        }
    }

    public static void ReadRSSI(string name, Action<string, int> action)
    {
        if (Reaches(name))
        {
            action(name, Rssi);
        }
    }

    public static void UnSubscribeCharacteristic(string name, string service, string characteristic, Action<string> action)
    {
        if (Reaches(name, service, characteristic) && IsEqual(subscribed, characteristic))
        {
            subscribed = null;
            subscriber = null;
            action?.Invoke(characteristic);
        }
    }

    public static void DisconnectPeripheral(string name, Action<string> action)
    {
        if (Reaches(name))
        {
            connected = false;
            subscriber = null;
            action?.Invoke(name);
        }
    }

    public static void DeInitialize(Action action)
    {
        connected = false;
        subscriber = null;
        action?.Invoke();
    }

    private static bool Reaches(string name, string service = ServiceUUID, string characteristic = null)
    {
        return connected && name == Address && IsEqual(service, ServiceUUID) && (characteristic == null || bytes.ContainsKey(characteristic));
    }

    private static bool IsEqual(string uuid1, string uuid2)
    {
        return string.Equals(uuid1, uuid2, StringComparison.OrdinalIgnoreCase);
    }
}
