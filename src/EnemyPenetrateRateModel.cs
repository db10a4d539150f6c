using UnityEngine;

/// <summary>
/// How much of an attack from a given job type penetrates.
/// </summary>
public class EnemyPenetrateRateModel : ScriptableObject
{
    /// <summary>
    /// type by job type.
    /// </summary>
    public int jobType;

    /// <summary>
    /// pneetrate rate(attack)
    /// </summary>
    public double penetrateRate;
}
