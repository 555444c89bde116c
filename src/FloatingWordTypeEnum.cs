/// <summary>
/// 飘字类型
/// </summary>
public enum FloatingWordTypeEnum
{
    /// <summary>
    /// Values run from 0 to 6 in declared order, so reordering members changes any stored integer.
    /// </summary>
    PrimaryDamage=0,
    WaterDamage,
    FireDamage,
    AirDamage,
    ThunderDamage,
    Heal,
    Sheild,
}
