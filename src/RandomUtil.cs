using UnityEngine;

public static class RandomUtil
{
    /// <summary>
    /// 以概率 p（0~1）返回 true
    /// </summary>
    public static bool Probability(float p)
    {
        return Random.Range(0f, 1f) < p;
    }
}
