/*
 * Picks n distinct random indexes below arrayLength by redrawing duplicates, so the loop only ends
 * when n ≤ arrayLength.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonUtils : MonoBehaviour
{
    public static int[] GetRandomDistinctIndexes(int arrayLength, int n)
    {
        var list = new List<int>();
        while (list.Count < n)
        {
            int idx = Random.Range(0, arrayLength);
            if (!list.Contains(idx))
            {
                list.Add(idx);
            }
        }
        return list.ToArray();
    }
}
