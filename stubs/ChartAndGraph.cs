// Replacement for the data side of the "Graph and Chart" plug-in (namespace ChartAndGraph), which can't
// be had here: a bar chart's DataSource is a table of categories by groups, with nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    public class ChartDynamicMaterial
    {
    }

    public class ItemLabels
    {
    }

    public class GroupLabels
    {
    }

    public class CategoryLabels
    {
    }

    public class CanvasBarChart : MonoBehaviour
    {
        public BarDataSource DataSource = new BarDataSource();
    }

    public class BarDataSource
    {
        private List<string> categories = new List<string>();
        private Dictionary<(string, string), double> values = new Dictionary<(string, string), double>();
        public List<string> Groups = new List<string>();
        public double MaxValue = 0;

        public void ClearCategories()
        {
            categories.Clear();
            values.Clear();
        }

        /// <summary>
        /// The material and position are ignored and categories keep the order they were added in,
        /// whereas the plug-in uses both to draw and place the bars.
        /// </summary>
        public void AddCategory(string name, ChartDynamicMaterial material, int position)
        {
            Add(categories, name);
        }

        public void ClearGroups()
        {
            Groups.Clear();
            values.Clear();
        }

        public void AddGroup(string name)
        {
            Add(Groups, name);
        }

        public void SetValue(string category, string group, double value)
        {
            values[Key(category, group)] = value;
        }

        public double GetValue(string category, string group)
        {
            double value;
            return values.TryGetValue(Key(category, group), out value) ? value : 0;
        }

        private static void Add(List<string> names, string name)
        {
            if (names.Contains(name))
            {
                throw new ArgumentException("already in the chart: " + name);
            }
            names.Add(name);
        }

        private (string, string) Key(string category, string group)
        {
            if (!categories.Contains(category) || !Groups.Contains(group))
            {
                throw new ArgumentException("not in the chart: " + category + " / " + group);
            }
            return (category, group);
        }
    }
}
