namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Suit sensor addresses by body place: branch * 32 + slot (see Smartsuit.boneIndexforAddr).
    /// </summary>
    public enum SensorIdentifier : byte
    {
        ThighLeft = 1, ShinLeft = 2, FootLeft = 3, ToesLeft = 4,
        ClavicleLeft = 33, UpperArmLeft = 34, ForeArmLeft = 35, HandLeft = 36,
        HeadC1 = 64,
        ClavicleRight = 97, UpperArmRight = 98, ForeArmRight = 99, HandRight = 100,
        ThighRight = 129, ShinRight = 130, FootRight = 131, ToesRight = 132,
        HipsPelvisC = 160, LowerBackL5 = 161, SpineT8 = 162, NeckLowerC7 = 163
    }
}
