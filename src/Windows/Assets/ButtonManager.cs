/*
 * Handles the main screen's buttons: switching between the device and history tabs, stepping the
 * stimulation parameters and patient ID held in InputFields, playing the click sound, and
 * quitting. Awake publishes the component through the static instance. Each step method reads its
 * field's text, substitutes a default when the text is empty, parses it, adds or subtracts a fixed
 * step with only a lower bound, and writes the result back, keeping the parsed value in the
 * matching private field. Switching chart mode or opening the history tab asks
 * ChartManager.instance to rebuild the bar chart, so ChartManager must have run Awake first.
 */
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;




public class ButtonManager : MonoBehaviour
{
    // 2022-08-08  -----------------------

    public Text Text_PatientID;
    /// <summary>
    /// Last parsed patient ID. The handlers always re-read the input field text rather than
    /// trusting this value.
    /// </summary>
    private int iPatientID;
    /// <summary>
    /// Starting values of the parameter fields; each handler overwrites them from the field text.
    /// The empty-field defaults inside the handlers are separate literals, so Duration falls back
    /// to 20, not 40.
    /// </summary>
    private float fVoltage = 3.0f;
    private float fFrequency = 130.0f;
    private float fPulseWidth = 100.0f;
    private float fDuration = 40.0f;
    public GameObject GO_PatientID;
    public GameObject GO_Voltage;
    public GameObject GO_Frequency;
    public GameObject GO_PulseWidth;
    public GameObject GO_Duration;


    public GameObject GroupDevice = null;
    public GameObject GroupHistory = null;
    public GameObject Text_Device = null;
    public GameObject Text_Device_inactive = null;
    public GameObject Text_History = null;
    public GameObject Text_History_inactive = null;
    public GameObject TabImage = null;
    public GameObject BackgroundColor = null;
    private Sprite GreenInFront;
    private Sprite BlueInFront;

    // Graph -------------------------

    public  GameObject ButtonDurationOn = null;
    public GameObject ButtonCurrentOn = null;
    public CanvasBarChart canvasBarChart;
    public ChartDynamicMaterial chartDynamicMaterial;
    /// <summary>
    /// Assigned in Awake; if several instances exist, the last to wake is the one stored.
    /// </summary>
    public static ButtonManager instance;

    // PHOTO STUFF
    public GameObject Button_SwitchCamera = null;
    public GameObject PhotoOfPatient;   // Pic of Patient
    public Shader PhotoShader;      // Shader for pic of Patient

    public GameObject ImageOfPatient1920x1080 = null;
    public GameObject ImageOfPatient1920x1080b = null;
    public GameObject ImageOfPatient640x480 = null;
    public GameObject ImageOfPatient640x480b = null;

    public UnityEngine.UI.Image drawImage1920x1080;
    public UnityEngine.UI.Image drawImage640x480;
    public UnityEngine.UI.Image drawImage1920x1080b;
    public UnityEngine.UI.Image drawImage640x480b;


    #region UnityMethods

    public AudioSource Sound_Click;            // Click sound

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Sprites are loaded by name from a Resources folder. Resources.Load returns null when the
        // name is not found.
        GreenInFront = Resources.Load<Sprite>("Tabs_GreenFront");
        BlueInFront = Resources.Load<Sprite>("Tabs_BlueFront");

    
  
        // Neither tab's content shows until the device or history tab is clicked.
        GroupDevice.gameObject.SetActive(false);
        GroupHistory.gameObject.SetActive(false);
    }



    public void PlayClickSound()
    {
        Sound_Click.Play();
    }

    /// <summary>
    /// Leaves exactly one of the two mode buttons active, then rebuilds the chart. InitChartData
    /// reads which mode button is active to choose what to plot.
    /// </summary>
    public void Clicked_Toggle_Duration_Current()
    {
        if (ButtonDurationOn.gameObject.activeSelf)
        {
            ButtonDurationOn.gameObject.SetActive(false);
            ButtonCurrentOn.gameObject.SetActive(true);
        }
        else
        {
            ButtonDurationOn.gameObject.SetActive(true);
            ButtonCurrentOn.gameObject.SetActive(false);
        }

        ChartManager.instance.InitChartData();
    }

    /// <summary>
    /// Only the last SetActive on each object counts, so this ends with Text_Device and
    /// Text_History_inactive active and their counterparts hidden. The green tint and sprite put
    /// the device tab in front.
    /// </summary>
    public void Button_DeviceClicked()
    {
        GroupDevice.gameObject.SetActive(true);
        GroupHistory.gameObject.SetActive(false);

        Text_Device.gameObject.SetActive(false);
        Text_Device_inactive.gameObject.SetActive(false);
        Text_Device.gameObject.SetActive(true);

        Text_History_inactive.gameObject.SetActive(true);
        Text_History.gameObject.SetActive(false);
        Text_History_inactive.gameObject.SetActive(false);

        BackgroundColor.gameObject.GetComponent<Image>().color = new Color32(145, 203, 159, 255);    // 2023-07-16

        TabImage.gameObject.GetComponent<Image>().sprite = GreenInFront;
        Text_History_inactive.gameObject.SetActive(true);

    }


    // -----------------------------------------------------------


    public void Button_HistoryClicked()
    {
        // Mirror of Button_DeviceClicked: it ends with Text_Device_inactive and Text_History
        // active and the blue sprite in front. The chart is rebuilt on entry so it reflects the
        // current treatment history.
        GroupDevice.gameObject.SetActive(false);
        GroupHistory.gameObject.SetActive(true);

        Text_Device.gameObject.SetActive(false);
        Text_Device_inactive.gameObject.SetActive(true);
        Text_History.gameObject.SetActive(true);

        Text_History.gameObject.SetActive(false);
        Text_History_inactive.gameObject.SetActive(false);


        BackgroundColor.gameObject.GetComponent<Image>().color = new Color32(119, 205, 203, 255);

        TabImage.gameObject.GetComponent<Image>().sprite = BlueInFront;
        Text_History.gameObject.SetActive(true);


        ChartManager.instance.InitChartData();      // 2023-09-23

    }





    // -----------------------------------------------------------


    public void Button_CloseClicked()
    {
        // Application.Quit has no effect in the editor; in a built player it ends the application.
        UnityEngine.Application.Quit();
    }


    // 2022-08-08

    public void OnChanged_PatientID()
    {
        // Empty text counts as 0, and text that is not an integer makes int.Parse throw. Only
        // positive IDs update the label, padded to three digits: 7 shows as 007, while 1234 stays
        // 1234. Zero or a negative value leaves the previous label.
        string sData = GO_PatientID.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "0";
        }
        iPatientID = int.Parse(sData);

        if (iPatientID > 0)
        {
            Text_PatientID.text = iPatientID.ToString("000");
        }
    }

    /// <summary>
    /// Looks up the InputField by GameObject name when called, so item must match a name in the
    /// scene; if the object or component is missing, the click does nothing. Adds 0.1 with no upper
    /// limit, and the text must parse as a float.
    /// </summary>
    public void Button_Clicked_Up(string item)
    {
        GameObject go_item = GameObject.Find(item);
        if (go_item != null)
        {
            InputField InputField_Item = go_item.GetComponent<InputField>();
            if (InputField_Item != null)
            {
                float fItemValue = float.Parse(InputField_Item.text);
                fItemValue += 0.1f;
                InputField_Item.text = fItemValue.ToString();
            }
        }
    }

    /// <summary>
    /// Same lookup as Button_Clicked_Up. Subtracts 0.1 and clamps at 0, so 0.05 becomes 0.
    /// </summary>
    public void Button_Clicked_Down(string item)
    {
        GameObject go_item = GameObject.Find(item);
        if (go_item != null)
        {
            InputField InputField_Item = go_item.GetComponent<InputField>();
            if (InputField_Item != null)
            {
                float fItemValue = float.Parse(InputField_Item.text);
                fItemValue -= 0.1f;
                if (fItemValue < 0.0f)
                {
                    fItemValue = 0.0f;
                }
                InputField_Item.text = fItemValue.ToString();
            }
        }
    }





    public void Button_PatientID_Up()
    {
        string sData = GO_PatientID.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "0";
        }
        iPatientID = int.Parse(sData);

        // The ID has no upper limit.
        iPatientID++;
        sData = iPatientID.ToString();

        GO_PatientID.gameObject.GetComponent<InputField>().text = sData;
    }

    public void Button_PatientID_Down()
    {
        string sData = GO_PatientID.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "0";
        }
        iPatientID = int.Parse(sData);

        iPatientID--;
        // Clamps at 1: both a field reading 1 and an empty field (read as 0) give 1.
        if (iPatientID <= 1)
        {
            iPatientID = 1;
        }

        sData = iPatientID.ToString();
        GO_PatientID.gameObject.GetComponent<InputField>().text = sData;
    }




    public void Button_CurrentUp()
    {
        string sData = GO_Voltage.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            // An empty field counts as 3.0.
            sData = "3.0";
        }
        fVoltage = float.Parse(sData);

        fVoltage += 0.1f;
        // The "#.0" format keeps one decimal and drops a leading zero, so 3.0 + 0.1 shows 3.1 and
        // 0.5 shows .5.
        sData = fVoltage.ToString("#.0");
        GO_Voltage.gameObject.GetComponent<InputField>().text = sData;
    }

    public void Button_CurrentDown()
    {
        string sData = GO_Voltage.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "3.0";
        }
        fVoltage = float.Parse(sData);

        fVoltage -= 0.1f;
        // Lower bound 0.1: stepping down from 0.1 gives 0.0, which is clamped back and shown as
        // .1.
        if (fVoltage < 0.1f)
        {
            fVoltage = 0.1f;
        }
        sData = fVoltage.ToString("#.0");
        GO_Voltage.gameObject.GetComponent<InputField>().text = sData;
    }




    public void Button_FrequencyUp()
    {
        string sData = GO_Frequency.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "130";
        }
        fFrequency = float.Parse(sData);

        // Steps by whole units with no upper limit; an empty field means 130.
        fFrequency++;
        sData = fFrequency.ToString();

        GO_Frequency.gameObject.GetComponent<InputField>().text = sData;
    }

    public void Button_FrequencyDown()
    {
        string sData = GO_Frequency.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "130";
        }
        fFrequency = float.Parse(sData);

        fFrequency--;
        // Frequency never drops below 1.
        if (fFrequency < 1.0f)
        {
            fFrequency = 1.0f;
        }

        sData = fFrequency.ToString();

        GO_Frequency.gameObject.GetComponent<InputField>().text = sData;
    }




    public void Button_PulseWidthUp()
    {
        string sData = GO_PulseWidth.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "100";
        }
        fPulseWidth = float.Parse(sData);

        // An empty field means 100; the value steps by 1 with no upper limit.
        fPulseWidth++;
        sData = fPulseWidth.ToString();

        GO_PulseWidth.gameObject.GetComponent<InputField>().text = sData;
    }

    public void Button_PulseWidthDown()
    {
        string sData = GO_PulseWidth.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "100";
        }
        fPulseWidth = float.Parse(sData);

        fPulseWidth--;
        // Same floor of 1 as frequency.
        if (fPulseWidth < 1.0f)
        {
            fPulseWidth = 1.0f;
        }

        sData = fPulseWidth.ToString();

        GO_PulseWidth.gameObject.GetComponent<InputField>().text = sData;
    }



    public void Button_DurationUp()
    {
        string sData = GO_Duration.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            // An empty field falls back to 20, below the 40 that fDuration starts at.
            sData = "20";
        }
        fDuration = float.Parse(sData);

        fDuration++;
        sData = fDuration.ToString();

        GO_Duration.gameObject.GetComponent<InputField>().text = sData;
    }

    public void Button_DurationDown()
    {
        string sData = GO_Duration.gameObject.GetComponent<InputField>().text;
        if (sData == null || sData == "")
        {
            sData = "20";
        }
        fDuration = float.Parse(sData);

        fDuration--;
        // Duration never drops below 1.
        if (fDuration < 1.0f)
        {
            fDuration = 1.0f;
        }

        sData = fDuration.ToString();

        GO_Duration.gameObject.GetComponent<InputField>().text = sData;
    }






    #endregion


}
