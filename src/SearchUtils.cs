using System.Collections.Generic;

/// <summary>
/// A sample that can be found by its value, e.g. its timestamp.
/// </summary>
public interface IFloatSearchable
{
    float GetValue();
}

/// <summary>
/// Binary search in lists sorted by ascending value.
/// </summary>
public static class SearchUtils
{
    /// <summary>
    /// The index of the last element not above value, so value lies between it and the next one.
    /// A value before the first element gives 0, one after the last gives the last index; an empty
    /// list gives 0.
    /// </summary>
    public static int FindIndexApproximateBinarySearch(List<float> list, float value)
    {
        return FindIndex(list.Count, i => list[i], value);
    }

    public static int FindIndexApproximateBinarySearch<T>(List<T> list, float value) where T : IFloatSearchable
    {
        return FindIndex(list.Count, i => list[i].GetValue(), value);
    }

    private static int FindIndex(int count, System.Func<int, float> valueAt, float value)
    {
        int low = 0;
        int high = count - 1;
        while (low < high)
        {
            int mid = (low + high + 1) / 2;
            if (valueAt(mid) <= value)
                low = mid;
            else
                high = mid - 1;
        }
        return low;
    }
}
