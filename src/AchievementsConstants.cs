/*
 * Holds the achievement identifiers as two-digit strings from "01" to "35", then integer
 * thresholds grouped by achievement family. Within a family each tier's threshold is larger than
 * the one before, except the two quick tiers, where the harder-sounding one is smaller. All values
 * are plain public static fields with no logic attached.
 */
using UnityEngine;

public static class AchievementsConstants
{
    /// <summary>
    /// Every identifier has exactly two digits, so ordinal string order of these ids matches their
    /// numeric order, and the 35 values run from 01 to 35 with no gaps or repeats.
    /// </summary>
    public static string NOT_AGAIN = "01";
    public static string THE_BEGINNING = "02";
    public static string DISCO = "03";
    public static string DUCKWASH = "04";
    public static string BLUE_DUCKLINGS = "05";
    public static string PINK_DUCKLINGS = "06";
    public static string YELLOW_DUCKLINGS = "07";
    public static string MOMMY_DUCK = "08";
    public static string RIFT_SLASHER = "09";
    public static string MINI_DISCOBALL = "10";
    public static string POCKET_DUCKINATOR = "11";
    public static string EL_ALICANTERONTE = "12";
    public static string EL_REY_PATOTECA = "13";
    public static string EL_PATO_PARADOJA = "14";
    public static string QUACK_SLAYER = "15";
    public static string QUACK_DESTROYER = "16";
    public static string QUACK_ANNIHILATION = "17";
    public static string BTW_YOUR_BULLETS_KILL_YOU_TOO = "18";
    public static string WATCH_THE_BULLET = "19";
    public static string BULLET_QUACKER = "20";
    public static string BULLET_QUACKSTORM = "21";
    public static string BULLET_QUACKTORY = "22";
    public static string TARGET_QUACKTITIONER = "23";
    public static string SURVIVE_THE_QUACK = "24";
    public static string SURVIVAL_QUACKSPERT = "25";
    public static string QUACK_SQUAD = "26";
    public static string QUACKSMASHER = "27";
    public static string DUCKSTRUCTION = "28";
    public static string QUACKTASTROPHE = "29";
    public static string DUCK_DYNASTY = "30";
    public static string IN_DUCK_STRUCTIBLE = "31";
    public static string QUICK_QUACK = "32";
    public static string QUICKEST_QUACK = "33";
    public static string QUACKPOCALYPSE = "34";
    /// <summary>
    /// MOVING_ON takes "35", the highest identifier in the list.
    /// </summary>
    public static string MOVING_ON = "35";

    // Quack conditions
    public static int CONDITION_QUACK_SLAYER = 100;
    /// <summary>
    /// Quack tiers grow tenfold per step: 100, then 1000, then 10000.
    /// </summary>
    public static int CONDITION_QUACK_DESTROYER = 1000;
    public static int CONDITION_QUACK_ANNIHILATION = 10000;

    // Death conditions
    public static int CONDITION_DIE_BTW = 10;
    /// <summary>
    /// The two death tiers are 10 and 100.
    /// </summary>
    public static int CONDITION_DIE_WATCH = 100;

    // Bullet conditions
    public static int CONDITION_BULLET_QUACKER = 1000;
    /// <summary>
    /// Bullet tiers grow tenfold and then fivefold: 1000, 10000, 50000.
    /// </summary>
    public static int CONDITION_BULLET_QUACKSTORM = 10000;
    public static int CONDITION_BULLET_QUACKTORY = 50000;

    // Others conditions
    public static int CONDITION_TARGET_QUACKTITIONER = 100;
    public static int CONDITION_SURVIVE_QUACK = 20;
    /// <summary>
    /// The survive pair doubles from 20 to 40.
    /// </summary>
    public static int CONDITION_SURVIVE_QUACKSPERT = 40;
    public static int CONDITION_QUACKSMASHER = 200;
    public static int CONDITION_DUCKSTRUCTION = 500;
    /// <summary>
    /// Smasher family steps 200, 500, 1000.
    /// </summary>
    public static int CONDITION_QUACKTASTROPHE = 1000;
    public static int CONDITION_DUCK_DYNASTY = 20;
    /// <summary>
    /// DUCK_DYNASTY and IN_DUCK_STRUCTIBLE share the same threshold of 20.
    /// </summary>
    public static int CONDITION_IN_DUCK_STRUCTIBLE = 20;
    public static int CONDITION_QUICK_QUACK = 10;
    /// <summary>
    /// QUICKEST_QUACK uses 5, below QUICK_QUACK's 10.
    /// </summary>
    public static int CONDITION_QUICKEST_QUACK = 5;
    public static int CONDITION_QUACKPOCALYPSE = 10;
}
