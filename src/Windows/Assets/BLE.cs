/*
 * Drives a Bluetooth LE connection to a peripheral whose advertised name contains DeviceName,
 * using a timer-based state machine that Update polls. StartProcess resets the fields and
 * initializes the plugin. After that, each state schedules the next one with SetState, and Update
 * runs it once its countdown reaches zero: scan, connect, request MTU, subscribe, then read RSSI
 * repeatedly. Plugin callbacks and Update share _state, _timeout, _deviceAddress, ServiceUUID and
 * CharacteristicUUID. Button notifications reach ButtonPositionText through ProcessButton, and
 * OnLED writes a single byte to the LED characteristic.
 */
using UnityEngine;
using UnityEngine.UI;

public class BLE : MonoBehaviour
{
    public Text DebugText;              // For debugging purposes
    public GameObject DebugScroll;      // OnOff Debug text
    public GameObject BluetoothButtonGrey;
    public GameObject BleutoothButtonBlue;
    public string DeviceName= "Earstim";
    public string ServiceUUID = "be940f00-c74d-baba-6fe3-a8493a78ea00";

    // UART characteristics
    public string LedUUID = "A9E90001-194C-4523-A473-5FDF36AA4D20";
    public string ButtonUUID = "A9E90002-194C-4523-A473-5FDF36AA4D20";

    /// <summary>
    /// Set true by the connect callback; the Disconnect state checks it to decide whether to
    /// disconnect before deinitializing.
    /// </summary>
    private bool _connected = false;
    /// <summary>
    /// Seconds left before Update runs _state. Zero means nothing is pending, so a state left with
    /// a zero timeout never runs.
    /// </summary>
    private float _timeout = 0f;
    private States _state = States.None;
    /// <summary>
    /// Set by a scan callback; every later state connects, reads, subscribes and writes against
    /// this address.
    /// </summary>
    private string _deviceAddress;
    private bool _foundButtonUUID = false;
    private bool _foundLedUUID = false;
    /// <summary>
    /// Characteristic UUID from the most recent connect callback; the Subscribe state subscribes to
    /// it.
    /// </summary>
    private string CharacteristicUUID = "";

    /// <summary>
    /// When true, a matching advertisement only records its RSSI and never leads to Connect; Reset
    /// leaves this flag unchanged.
    /// </summary>
    private bool _rssiOnly = false;
    private int _rssi = 0;

    private enum States
    {
        None,
        Scan,
        ScanRSSI,
        ReadRSSI,
        Connect,
        RequestMTU,
        Subscribe,
        Unsubscribe,
        Disconnect,
    }

    public Text StatusText;

    /// <summary>
    /// Write-only. Each assignment is sent to the plugin log and replaces StatusText, so StatusText
    /// must be assigned before any state runs.
    /// </summary>
    private string StatusMessage
    {
        set
        {
            BluetoothLEHardwareInterface.Log(value);
            StatusText.text = value;
        }
    }
    public Text ButtonPositionText;

    /// <summary>
    /// Clears connection state before a new attempt. ServiceUUID, CharacteristicUUID and _rssiOnly
    /// are left as they are; the connect callback overwrites ServiceUUID, so StartProcess restores
    /// it separately.
    /// </summary>
    void Reset()
    {
        _connected = false;
        _timeout = 0f;
        _state = States.None;
        _deviceAddress = null;
        _foundButtonUUID = false;
        _foundLedUUID = false;
        _rssi = 0;
    }

    /// <summary>
    /// Schedules newState to run after timeout seconds. For example, SetState(States.Connect, 0.5f)
    /// makes Update run Connect on the first frame at least half a second later. Calling it again
    /// before then replaces both the state and the delay.
    /// </summary>
    void SetState(States newState, float timeout)
    {
        _state = newState;
        _timeout = timeout;
    }

    // Call this when you want to start connecting to EARSTIM
    public void StartProcess()
    {
        Reset();
        // Restores the default service, because an earlier connection replaced ServiceUUID with
        // the service the device reported.
        ServiceUUID = "be940f00-c74d-baba-6fe3-a8493a78ea00";

        // Initialize the BLE object, enter a closure that will handle the following:
        // OnInitSuccess - delegation code to state machine
        // OnInitError - handle errors
        BluetoothLEHardwareInterface.Initialize(true, false, () =>
        {
            StatusMessage = "Initializing";
            // Nothing touches the radio until Update counts this 0.1 s down and runs Scan.
            SetState(States.Scan, 0.1f);
        }, (error) =>
        {
            StatusMessage = "Error during initialize: " + error;
        });
    }
    void Start()
    {
        // Starting UI: the debug output is hidden and the grey Bluetooth button is shown. The
        // connect callback swaps these once a connection is reported.
        DebugScroll.SetActive(false);
        BluetoothButtonGrey.SetActive(true);
        BleutoothButtonBlue.SetActive(false);
    }

    /// <summary>
    /// Only the first byte is read: 0 shows Not Pushed and any other value shows Pushed. An empty
    /// array throws IndexOutOfRangeException.
    /// </summary>
    void ProcessButton(byte[] bytes)
    {
        if (bytes[0] == 0)
        {
            ButtonPositionText.text = "Not Pushed";
        }
        else
        {
            ButtonPositionText.text = "Pushed";
        }
    }
    void Update()
    {
        // A state runs only on the frame where the countdown crosses zero. _timeout is then
        // clamped to 0, so the state does not repeat unless it, or a callback, schedules itself
        // again.
        if (_timeout > 0f)
        {
            _timeout -= Time.deltaTime;
            if (_timeout <= 0f)
            {
                _timeout = 0f;

                switch (_state)
                {

                    case States.None:
                        break;

                    case States.Scan:
                        StatusMessage = "Scanning for " + DeviceName;
                        DebugText.text = "Scanning for " + DeviceName;
                        // The service filter is null, so matching is done by name in the
                        // callbacks. The first callback handles advertisements without RSSI, the
                        // second those with RSSI and manufacturer data. Either one can take the
                        // address and schedule Connect 0.5 s later, and another match before
                        // Connect runs overwrites _deviceAddress and restarts that delay.
                        BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(null, (address, name) =>
                        {

                            // only bind if name matches and RSSI is not enabled.
                            if (!_rssiOnly && name.Contains(DeviceName))
                            {
                                StatusMessage = "Found " + name;
                                DebugText.text += "\nFound " + name + ", response without advertise the rssi";

                                // found a device with the name we want
                                _deviceAddress = address;
                                SetState(States.Connect, 0.5f);
                            }
                        }, (address, name, rssi, bytes) => 
                        {
                            // only bind if name matches.
                            if (name.Contains(DeviceName))
                            {
                                StatusMessage = "Found " + name;
                                DebugText.text += "\nFound " + name + ", response with manufacturer specific data and rssi";
                                // if we are only scanning for RSSI, we just save the rssi value
                                if (_rssiOnly)
                                {
                                    _rssi = rssi;
                                }
                                else
                                {
                                    _deviceAddress = address;
                                    SetState(States.Connect, 0.5f);
                                }
                            }
                        }, _rssiOnly); // required for iOS to get RSSI instead of a 127 if true

                        // In RSSI-only mode the scan keeps running and the state moves to
                        // ScanRSSI, while the second scan callback keeps updating _rssi.
                        if (_rssiOnly)
                            SetState(States.ScanRSSI, 0.5f);
                        break;

                    case States.ScanRSSI:
                        DebugText.text += "\nScan RSSI";

                        // nothing here, the ScanForPeripheralsWithServices call just above will catch the RSSI
                        break;

                    // Reschedules itself every 2 seconds, so reads continue until some other
                    // SetState replaces it. The callback only reports the value and never changes
                    // state.
                    case States.ReadRSSI:
                        StatusMessage = "Call Read RSSI";
                        DebugText.text += "\nCall Read RSSI...";
                        BluetoothLEHardwareInterface.ReadRSSI(_deviceAddress, (address, rssi) =>
                        {
                            StatusMessage = string.Format("Read RSSI: {0}", rssi);
                            DebugText.text += "\nRead RSSI";
                        });

                        // always keep reading RSSI... even after disconnect to see changes in signal.
                        SetState(States.ReadRSSI, 2f);
                        break;

                    case States.Connect:
                        StatusMessage = "Connecting...";
                        DebugText.text += "\nConnecting...";


                        _foundButtonUUID = false;
                        _foundLedUUID = false;

                            // Each time this callback fires, it overwrites CharacteristicUUID and
                            // then ServiceUUID with the reported values, stops scanning, shows the
                            // connected UI and pushes RequestMTU 2 s further out. The
                            // characteristic later subscribed to is therefore the last one
                            // reported before RequestMTU runs, and Subscribe, Unsubscribe and
                            // SendByte use the reported service instead of the default.
                            BluetoothLEHardwareInterface.ConnectToPeripheral(_deviceAddress, null, null, (address, serviceUUID, characteristicUUID) =>
                        {
                            StatusMessage = "Connected...";
                            DebugText.text += "\nConnected...";
                            DebugScroll.SetActive(true);
                            BluetoothButtonGrey.SetActive(false);
                            BleutoothButtonBlue.SetActive(true);
                            DebugText.text += "\n _deviceAddress = " + _deviceAddress;
                            DebugText.text += "\nserviceUUID = " + serviceUUID + "\n ServiceUUID = " + ServiceUUID;
                            DebugText.text += "\n characteristicUUID = " + characteristicUUID;
                            CharacteristicUUID = characteristicUUID;
                            BluetoothLEHardwareInterface.StopScan();
                            DebugText.text += "\n BluetoothLEHardwareInterface.StopScan();";
                            DebugText.text += "\n characteristicUUID = " + characteristicUUID;

                            // For EARSTIM we just need to look at updateable versus non updateable characteristics

                            ServiceUUID = serviceUUID;

                            _connected = true;

                            if (IsEqual(serviceUUID, ServiceUUID))
                            {
                                StatusMessage = "Found Service UUID";
                                DebugText.text += "\nFound Service UUID";
                                _connected = true;
                                DebugText.text += "\n States.RequestMTU";
                                SetState(States.RequestMTU, 2f);
                            }

                        }, null);

                        break;

                    case States.RequestMTU:
                        StatusMessage = "Requesting MTU";
                        DebugText.text += "\nRequesting MTU";
                        // Requests an MTU of 185 bytes. Only the callback advances to Subscribe,
                        // so if it never fires the machine waits here with no timer running.
                        BluetoothLEHardwareInterface.RequestMtu(_deviceAddress, 185, (address, newMTU) =>
                        {
                            StatusMessage = "MTU set to " + newMTU.ToString();
                            DebugText.text += "\nMTU set to " + newMTU.ToString();
                            SetState(States.Subscribe, 0.1f);
                        });
                        break;

                    case States.Subscribe:
                        StatusMessage = "Subscribing to characteristics...";
                        DebugText.text += "\nSubscribing to characteristics...";

                        // Subscribes to the characteristic captured during Connect. The first
                        // callback marks the subscription done, reads ButtonUUID once to show the
                        // current button state, and starts RSSI polling after 1 s. The second
                        // callback runs for each notification.
                        BluetoothLEHardwareInterface.SubscribeCharacteristicWithDeviceAddress(_deviceAddress, ServiceUUID, CharacteristicUUID, (notifyAddress, notifyCharacteristic) =>
                        {
                         StatusMessage = "Waiting for user action (1)...";
                            DebugText.text += "\nWaiting for user action (1)...";
                            _state = States.None;	// we dont want to wait a time interval, we want to react to changes right away.

                            // read the initial state of the button
                        BluetoothLEHardwareInterface.ReadCharacteristic(_deviceAddress, ServiceUUID, ButtonUUID, (characteristic, bytes) => {
                            ProcessButton(bytes);
                        });

                            // kick the timer off again to keep reading the RSSI value while connected.
                            SetState( States.ReadRSSI, 1f );
                        }, ( address, characteristicUUID, bytes ) => 
                        {
                            // we dont want to do this when we are disconnecting and no longer connected!
                            if( _state != States.None )
                            {
                                // While a state is active, each notification pushes the next RSSI
                                // read one second further out.
                                StatusMessage = "Waiting for user action (2)...";
                                DebugText.text += "\nWaiting for user action (2)...";
                                SetState( States.ReadRSSI, 1f );
                            }
                            // Runs for every notification whatever _state is, so
                            // ButtonPositionText keeps following the device.
                            ProcessButton( bytes );
                        }) ;
                        break;

                    case States.Unsubscribe:
                        // Stops button notifications. The 4 s timer, not a callback, then moves on
                        // to Disconnect.
                        BluetoothLEHardwareInterface.UnSubscribeCharacteristic(_deviceAddress, ServiceUUID, ButtonUUID, null);
                        DebugText.text += "\nUnSubscribeCharacteristic()";
                        SetState(States.Disconnect, 4f);
                        break;

                    case States.Disconnect:
                        StatusMessage = "Commanded disconnect.";
                        DebugText.text += "\nCommanded disconnect.";
                        // When connected, the plugin is deinitialized only inside the disconnect
                        // callback; otherwise it is deinitialized at once. In both paths _state
                        // becomes None only in the deinitialize callback, and _timeout is already
                        // 0, so no further state runs.
                        if (_connected)
                        {
                            BluetoothLEHardwareInterface.DisconnectPeripheral(_deviceAddress, (address) => 
                            {
                                StatusMessage = "Device disconnected";
                                DebugText.text += "\nDevice disconnected";
                                BluetoothLEHardwareInterface.DeInitialize(() => 
                                {
                                    _connected = false;
                                    _state = States.None;
                                });

                            });
                        }
                        else
                        {
                            BluetoothLEHardwareInterface.DeInitialize(() => 
                            {
                                _state = States.None;
                            });
                        }

                        break;
                }
            }
        }
    }

    // Button Stuff  -------------------------------------------------------------------------------

    bool ledON = false;
    /// <summary>
    /// Flips ledON and sends it as one byte: the first call sends 0x01, the next 0x00, and so on.
    /// The flag changes before the write is issued, whatever the write's outcome.
    /// </summary>
    public void OnLED()
    {
        ledON = !ledON;
        if (ledON)	// turn on the LED
        {
            SendByte(0x01);
        }
        else		// turn off the LED
        {
            SendByte(0x00);
        }
    }




    // BLE Helper functions

    private string FullUUID(string uuid)
    {
        // Expands a 4-character UUID onto the Bluetooth base UUID, so "abcd" becomes
        // "0000abcd-0000-1000-8000-00805f9b34fb". Strings of any other length are returned
        // unchanged.
        string fullUUID = uuid;
        if (fullUUID.Length == 4)
            fullUUID = "0000" + uuid + "-0000-1000-8000-00805f9b34fb";

        return fullUUID;
    }

    private bool IsEqual(string uuid1, string uuid2)
    {
        // Both sides are expanded and then upper-cased, so "abcd" matches
        // "0000ABCD-0000-1000-8000-00805F9B34FB". A null argument throws.
        if (uuid1.Length == 4)
            uuid1 = FullUUID(uuid1);
        if (uuid2.Length == 4)
            uuid2 = FullUUID(uuid2);

        return uuid1.ToUpper().Equals(uuid2.ToUpper());
    }

    private void SendByte(byte value)
    {
        // Writes a one-byte payload to LedUUID under ServiceUUID on _deviceAddress; the callback
        // only logs that the write succeeded.
        byte[] data = new byte[] { value };
        BluetoothLEHardwareInterface.WriteCharacteristic(_deviceAddress, ServiceUUID, LedUUID, data, data.Length, true, (characteristicUUID) =>
        {
            BluetoothLEHardwareInterface.Log("Write Succeeded");
        });
    }
}
