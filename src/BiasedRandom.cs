using System.Collections.Generic;

/// <summary>
/// Weighted random choice: each item's bias is its relative weight, so biases 5, 3 and 2 give the
/// items a 50%, 30% and 20% chance.
/// </summary>
public static class BiasedRandom
{
    public interface BiasedRandomItem
    {
        int GetBiasAmount();

        object GetObject();
    }

    /// <summary>
    /// Null and zero or negative weights never win; with no positive weight at all the result is
    /// null.
    /// </summary>
    public static T GetRandomBiased<T>(IList<T> items) where T : BiasedRandomItem
    {
        if (items == null)
        {
            return default(T);
        }

        int total = 0;
        foreach (T item in items)
        {
            if (item != null && item.GetBiasAmount() > 0)
            {
                total += item.GetBiasAmount();
            }
        }

        if (total <= 0)
        {
            return default(T);
        }

        int roll = UnityEngine.Random.Range(0, total);
        foreach (T item in items)
        {
            if (item != null && item.GetBiasAmount() > 0)
            {
                roll -= item.GetBiasAmount();
                if (roll < 0)
                {
                    return item;
                }
            }
        }
        return default(T);
    }
}
