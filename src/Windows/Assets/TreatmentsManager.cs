/*
 * Loads the treatment history from the TreatmentHistory resource during Awake into four parallel
 * lists, one entry per line, and publishes itself in the static instance so other scripts can
 * reach the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreatmentsManager : MonoBehaviour
{
    public static TreatmentsManager instance;
    public int NumTreatmentsInHistory = 0;
    public List<string> TreatmentDateList = new List<string>();
    public List<string> TreatmentTimeList = new List<string>();
    public List<double> DurationList = new List<double>();
    public List<double> CurrentList = new List<double>();

    private void Awake()
    {
        instance = this;

        // One treatment a line: date,time,duration in minutes,current in mA
        TextAsset History = Resources.Load<TextAsset>("TreatmentHistory");
        foreach (string sLine in History.text.Split('\n'))
        {
            string[] sItems = sLine.Trim().Split(',');
            // Lines with fewer than four comma-separated items, such as a trailing blank line, are
            // skipped; extra items are ignored.
            if (sItems.Length < 4)
            {
                continue;
            }
            TreatmentDateList.Add(sItems[0]);
            TreatmentTimeList.Add(sItems[1]);
            // double.Parse follows the current culture and throws FormatException on a bad number;
            // "40" becomes 40.
            DurationList.Add(double.Parse(sItems[2]));
            CurrentList.Add(double.Parse(sItems[3]));
            NumTreatmentsInHistory++;
        }
    }
}
