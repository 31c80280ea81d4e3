/*
 * Collects every visual descendant of a given type from a WPF element's visual tree by recursive
 * search.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ValdeLia.Helper
{
    public static class WpfUiHelper
    {
        /// <summary>
        /// 递归遍历可视化树找出指定类型对象
        /// </summary>
        public static List<T> FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            try
            {
                List<T> results = new List<T>();
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                    // A match is added before its own subtree is searched, so results come in
                    // depth-first order and matches nested inside matches are included.
                    if (child != null && child is T)
                    {
                        results.Add((T)child);
                        List<T> temp = FindVisualChild<T>(child);
                        if (temp != null) results.AddRange(temp);
                    }
                    else
                    {
                        List<T> tempResult = FindVisualChild<T>(child);
                        if (tempResult != null) results.AddRange(tempResult);
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                // Any exception during the walk makes that call return null, which recursive
                // callers skip when merging results.
                return null;
            }
        }
    }
}
