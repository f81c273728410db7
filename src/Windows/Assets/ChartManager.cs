/*
 * Builds the history bar chart from TreatmentsManager.instance. It creates one group per recorded
 * treatment and a bar valued by duration or by current, depending on which of ButtonDurationOn and
 * ButtonCurrentOn is active. Awake publishes the component through the static instance, so
 * ButtonManager can call InitChartData after a mode switch or when the history tab opens. The axis
 * chart's maximum follows the largest plotted value.
 */
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;

public class ChartManager : MonoBehaviour
{
    #region UnityMethods
    public static ChartManager instance;
    public CanvasBarChart canvasBarChart;
    public CanvasBarChart barAxis;
    public Toggle Toggle_DateDuration;
    public Toggle Toggle_Current;
    public Toggle Toggle_Frequency;
    public Toggle Toggle_PulseWidth;

    public GameObject ButtonDurationOn = null;
    public GameObject ButtonCurrentOn = null;

    public ChartDynamicMaterial chartDynamicMaterial1;
    public ChartDynamicMaterial chartDynamicMaterial2;
    public ChartDynamicMaterial chartDynamicMaterial3;
    public ChartDynamicMaterial chartDynamicMaterial4;

    private void Awake()
    {
        instance = this;
    }








    public void InitChartData()
    {

        // Largest plotted value, truncated to int, so 12.7 becomes 12. With no treatments it stays
        // 0, and so does the axis maximum.
        int iMaxValue = 0;

        canvasBarChart.DataSource.ClearCategories();

        // Four categories are registered, but only Treatment1 (duration) and Treatment2 (current)
        // receive values below.
        canvasBarChart.DataSource.AddCategory("Treatment1", this.chartDynamicMaterial1, 0);
        canvasBarChart.DataSource.AddCategory("Treatment2", this.chartDynamicMaterial2, 1);
        canvasBarChart.DataSource.AddCategory("Treatment3", this.chartDynamicMaterial3, 2);
        canvasBarChart.DataSource.AddCategory("Treatment4", this.chartDynamicMaterial4, 3);


        canvasBarChart.DataSource.ClearGroups();
        // First pass: creates the groups. A group's name is its label, so the second pass rebuilds
        // the same text for SetValue to find it; index 0 with duration 30 gives "1: <date> <time>,
        // 30mins". If both mode buttons were active, each treatment would get two groups.
        for (int id = 0; id < TreatmentsManager.instance.NumTreatmentsInHistory; id++)
        {


            string sDate = TreatmentsManager.instance.TreatmentDateList[id];
            string sTime = TreatmentsManager.instance.TreatmentTimeList[id];

            int ID = id + 1;       // ID goes from 1 to N;

            string sText;

            if (ButtonDurationOn.gameObject.activeSelf)
            {
                sText = ID.ToString() + ": " + sDate + " " + sTime + ", " + TreatmentsManager.instance.DurationList[id].ToString() + "mins";
                canvasBarChart.DataSource.AddGroup(sText);
            }

            if (ButtonCurrentOn.gameObject.activeSelf)
            {
                 sText = ID.ToString() + ": " + sDate + " " + sTime + ", " + TreatmentsManager.instance.CurrentList[id].ToString() + " ma";
                canvasBarChart.DataSource.AddGroup(sText);
            }
        }


        // Second pass: sets each bar's value on the group built above. Both passes index the date,
        // time, duration and current lists up to NumTreatmentsInHistory, so each of those lists
        // must be at least that long.
        for (int id = 0; id < TreatmentsManager.instance.NumTreatmentsInHistory; id++)
        {

            double dValue = 0;

            string sDate = TreatmentsManager.instance.TreatmentDateList[id];
            string sTime = TreatmentsManager.instance.TreatmentTimeList[id];

            int ID = id + 1;       // ID goes from 1 to N;

            string sText;

            if (ButtonDurationOn.gameObject.activeSelf)
            {
                dValue = TreatmentsManager.instance.DurationList[id];
                if (dValue > iMaxValue)
                {
                    iMaxValue = (int)dValue;
                }
                sText = ID.ToString() + ": " + sDate + " " + sTime + ", " + TreatmentsManager.instance.DurationList[id].ToString() + "mins";
                canvasBarChart.DataSource.SetValue("Treatment1", sText, dValue);
            }

            if (ButtonCurrentOn.gameObject.activeSelf)
            {
                dValue = TreatmentsManager.instance.CurrentList[id];
                if (dValue > iMaxValue)
                {
                    iMaxValue = (int)dValue;
                }
                sText = ID.ToString() + ": " + sDate + " " + sTime + ", " + TreatmentsManager.instance.CurrentList[id].ToString() + " ma";
                canvasBarChart.DataSource.SetValue("Treatment2", sText, dValue);
            }

        }       // next ID (2023-06-16)

        // Applied to barAxis, a separate chart from canvasBarChart.
        barAxis.DataSource.MaxValue = iMaxValue;

        ItemLabels Labels = canvasBarChart.GetComponent<ItemLabels>();
        GroupLabels LabelsGroup = canvasBarChart.GetComponent<GroupLabels>();
        CategoryLabels LabelsCategory = canvasBarChart.GetComponent<CategoryLabels>();
        if (Labels != null)
        {
        }

        #endregion
    }
}
