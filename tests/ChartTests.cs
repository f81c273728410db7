/*
 * Checks TreatmentsManager's loading of the history resource and ChartManager's bar chart, reading
 * the chart's groups, values and axis MaxValue. The expected numbers rest on the three-line
 * TreatmentHistory file next to the tests.
 */
using ChartAndGraph;
using Xunit;

public class ChartTests
{
    private Scene scene = new Scene();

    [Fact]
    public void HistoryIsLoadedOneTreatmentALine()
    {
        TreatmentsManager history = scene.Managers.GetComponent<TreatmentsManager>();
        Assert.Equal(3, history.NumTreatmentsInHistory);
        Assert.Equal(new[] { "2023-09-18", "2023-09-20", "2023-09-22" }, history.TreatmentDateList);
        Assert.Equal(new[] { "08:30", "09:15", "18:05" }, history.TreatmentTimeList);
        Assert.Equal(new double[] { 40, 30, 45 }, history.DurationList);
        Assert.Equal(new double[] { 3.0, 3.5, 2.8 }, history.CurrentList);
    }

    [Fact]
    public void HistoryTabFillsTheChartWithTheDurations()
    {
        scene.Run("Button_HistoryClicked");
        BarDataSource data = scene.Chart("canvasBarChart").DataSource;
        // Group labels read "index: date time, duration mins", one group per treatment.
        Assert.Equal(new[] { "1: 2023-09-18 08:30, 40mins", "2: 2023-09-20 09:15, 30mins", "3: 2023-09-22 18:05, 45mins" }, data.Groups);
        Assert.Equal(30, data.GetValue("Treatment1", "2: 2023-09-20 09:15, 30mins"));
        // 45 is the longest of the durations 40, 30 and 45.
        Assert.Equal(45, scene.Chart("barAxis").DataSource.MaxValue);
    }

    [Fact]
    public void ToggleSwitchesTheChartToTheCurrentsAndBack()
    {
        scene.Run("Clicked_Toggle_Duration_Current");
        BarDataSource data = scene.Chart("canvasBarChart").DataSource;
        // 3.0 in the file parses to 3 and prints as "3 ma".
        Assert.Equal(new[] { "1: 2023-09-18 08:30, 3 ma", "2: 2023-09-20 09:15, 3.5 ma", "3: 2023-09-22 18:05, 2.8 ma" }, data.Groups);
        Assert.Equal(3.5, data.GetValue("Treatment2", "2: 2023-09-20 09:15, 3.5 ma"));
        // Each treatment's value sits only under its own category; the other categories read 0.
        Assert.Equal(0, data.GetValue("Treatment1", "2: 2023-09-20 09:15, 3.5 ma"));
        Assert.Equal(3, scene.Chart("barAxis").DataSource.MaxValue);

        scene.Run("Clicked_Toggle_Duration_Current");
        // The same DataSource object is refilled in place, so the earlier reference sees the
        // durations again.
        Assert.Equal("1: 2023-09-18 08:30, 40mins", data.Groups[0]);
        Assert.Equal(40, data.GetValue("Treatment1", "1: 2023-09-18 08:30, 40mins"));
    }
}
