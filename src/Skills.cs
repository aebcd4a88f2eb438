using UnityEngine;

/// <summary>
/// Bought skills are saved in PlayerPrefs as 1 under the skill's key.
/// </summary>
public static class Skills
{
    public static void BoughtHellishWings()
    {
        Bought("HELLISH_WINGS");
    }

    public static void BoughtMagnet()
    {
        Bought("MAGNET");
    }

    public static void BoughtFastShoot()
    {
        Bought("FAST_SHOOT");
    }

    public static void BoughtKeenEye()
    {
        Bought("KEEN_EYE");
    }

    public static void BoughtSkeletonSoul()
    {
        Bought("SKELETON_SOUL");
    }

    public static void BoughtLordOfSkulls()
    {
        Bought("LORD_OF_SKULLS");
    }

    static void Bought(string key)
    {
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
