using UnityEngine;

/// <summary>
/// Small random helpers.
/// </summary>
public static class MathLib
{
    /// <summary>
    /// Picks an index with a chance proportional to its weight: {1, 3} gives 1 three times out of
    /// four. Negative weights count as 0; when every weight is 0 any index is equally likely.
    /// </summary>
    public static int Choose(int[] _weights)
    {
        int total = 0;
        for (int i = 0; i < _weights.Length; i++)
        {
            total += Mathf.Max(0, _weights[i]);
        }

        if (total <= 0)
        {
            return Random.Range(0, _weights.Length);
        }

        int roll = Random.Range(0, total);
        for (int i = 0; i < _weights.Length; i++)
        {
            roll -= Mathf.Max(0, _weights[i]);
            if (roll < 0)
            {
                return i;
            }
        }
        return _weights.Length - 1;
    }
}
