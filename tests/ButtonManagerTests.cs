/*
 * Drives ButtonManager through a fresh Scene, using the same commands as the console example and
 * reading back input-field text, Text labels, active flags, image colour and sprite, sound and the
 * Quit flag. xUnit makes a new class instance, and so a new Scene, for each test, but the static
 * state stays shared.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts keep their state in statics (instance, the device), so one test runs at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ButtonManagerTests
{
    private Scene scene = new Scene();

    /// <summary>
    /// The current text of the named element's InputField.
    /// </summary>
    private string Field(string name)
    {
        return scene.Element(name).GetComponent<InputField>().text;
    }

    /// <summary>
    /// The names from this fixed list whose elements are active, in list order and joined by
    /// spaces.
    /// </summary>
    private string Shown()
    {
        string[] names = { "GroupDevice", "GroupHistory", "Text_Device", "Text_Device_inactive", "Text_History", "Text_History_inactive" };
        return string.Join(" ", names.Where(name => scene.Element(name).activeSelf));
    }

    [Fact]
    public void PatientIdIsTypedAndSteppedDownToOne()
    {
        scene.Run("set GO_PatientID 7");
        scene.Run("OnChanged_PatientID");
        Assert.Equal("007", scene.Element("Text_PatientID").GetComponent<Text>().text);
        scene.Run("set GO_PatientID 0");
        scene.Run("OnChanged_PatientID");
        Assert.Equal("007", scene.Element("Text_PatientID").GetComponent<Text>().text);

        scene.Run("set GO_PatientID 7");
        scene.Run("Button_PatientID_Down");
        Assert.Equal("6", Field("GO_PatientID"));
        scene.Run("set GO_PatientID 1");
        scene.Run("Button_PatientID_Down");
        Assert.Equal("1", Field("GO_PatientID"));
        scene.Run("set GO_PatientID");
        scene.Run("Button_PatientID_Up");
        Assert.Equal("1", Field("GO_PatientID"));
    }

    [Theory]
    [InlineData("GO_Voltage", "Button_CurrentUp", "Button_CurrentDown", "3.1", "2.9", ".1")]
    [InlineData("GO_Frequency", "Button_FrequencyUp", "Button_FrequencyDown", "131", "129", "1")]
    [InlineData("GO_PulseWidth", "Button_PulseWidthUp", "Button_PulseWidthDown", "101", "99", "1")]
    [InlineData("GO_Duration", "Button_DurationUp", "Button_DurationDown", "21", "19", "1")]
    public void SteppersStartFromTheirDefaultAndStopAtTheirFloor(string field, string up, string down, string upFromEmpty, string downFromEmpty, string floor)
    {
        scene.Run("set " + field);
        scene.Run(up);
        Assert.Equal(upFromEmpty, Field(field));
        scene.Run("set " + field);
        scene.Run(down);
        Assert.Equal(downFromEmpty, Field(field));
        scene.Run("set " + field + " 0.1");
        scene.Run(down);
        Assert.Equal(floor, Field(field));
    }

    [Fact]
    public void ClickedUpAndDownStepTheNamedFieldByATenthDownToZero()
    {
        // The field's name is passed as the third word. Voltage 3.0 becomes 3.1, Frequency 130
        // becomes 129.9, and Duration 0.05 stops at 0 instead of going negative.
        scene.Run("Button_Clicked_Up GO_Voltage");
        scene.Run("Button_Clicked_Down GO_Frequency");
        scene.Run("set GO_Duration 0.05");
        scene.Run("Button_Clicked_Down GO_Duration");
        Assert.Equal(new[] { "3.1", "129.9", "0" }, new[] { Field("GO_Voltage"), Field("GO_Frequency"), Field("GO_Duration") });

        // A missing element and an element without an InputField must neither throw nor change any
        // field.
        scene.Run("Button_Clicked_Up Nothing");
        scene.Run("Button_Clicked_Down Text_PatientID");
        Assert.Equal(new[] { "3.1", "129.9", "0" }, new[] { Field("GO_Voltage"), Field("GO_Frequency"), Field("GO_Duration") });
    }

    [Fact]
    public void TabsShowTheirGroupColourAndSprite()
    {
        // Before any click, neither group is shown and all four tab labels are active.
        Assert.Equal("Text_Device Text_Device_inactive Text_History Text_History_inactive", Shown());

        scene.Run("Button_DeviceClicked");
        Assert.Equal("GroupDevice Text_Device Text_History_inactive", Shown());
        // The expected Color32 goes through the stub's implicit conversion, so each channel must
        // equal, for example, 145/255f exactly.
        Assert.Equal(new Color32(145, 203, 159, 255), scene.Element("BackgroundColor").GetComponent<Image>().color);
        Assert.Equal("Tabs_GreenFront", scene.Element("TabImage").GetComponent<Image>().sprite.name);

        scene.Run("Button_HistoryClicked");
        Assert.Equal("GroupHistory Text_Device_inactive Text_History", Shown());
        Assert.Equal(new Color32(119, 205, 203, 255), scene.Element("BackgroundColor").GetComponent<Image>().color);
        Assert.Equal("Tabs_BlueFront", scene.Element("TabImage").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ClickSoundPlays()
    {
        scene.Run("PlayClickSound");
        Assert.True(scene.Element("Sound_Click").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void CloseQuitsTheApp()
    {
        scene.Run("Button_CloseClicked");
        // Set through the Application.quitting handler that Scene registers.
        Assert.True(scene.Quit);
    }
}
