/*
 * Static tables keyed by scene name: level descriptions in English and Czech, plus medal time
 * thresholds.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Strings
{
    public static Dictionary<string, string> levelInfoListEN = new Dictionary<string, string>()
    {
        {"Tutorial", "A basic tutorial where you will be shown basic movements such as moving and jumping"},
        {"1","This level is just tutorial, but this time it's actually timed"},
        {"2","Slightly harder level that appears as you move on"},
        {"3","A level set in space, that means lower gravity..."},
        {"Playground","A place to try out every move without a timer"}
    };

    /// <summary>
    /// Uses the same keys as levelInfoListEN, so one scene name works for both languages.
    /// </summary>
    public static Dictionary<string, string> levelInfoListCZ = new Dictionary<string, string>()
    {
        {"Tutorial", "Základní tutoriál, kde se naučíte základní pohyb jako například pohyb a skákání"},
        {"1","Tutoriál, jenomže tentokrát je na čas"},
        {"2","Poněkud složitější úroveň, která se objevuje s postupem"},
        {"3","Úroveň, která se odehrává ve vesmíru, to znamená slabší gravitace..."},
        {"Playground","Místo, kde si vyzkoušíte každý pohyb bez časomíry"}
    };

    /// <summary>
    /// Each list gives three thresholds in seconds, slowest first; RespawnScript uses index i for
    /// medalsText[i] and medalSprites[i]. Only levels "1", "2" and "3" have entries, and the int
    /// values for "3" convert implicitly to decimal.
    /// </summary>
    public static Dictionary<string, List<decimal>> medalTimesList = new Dictionary<string, List<decimal>>()
    {
        {"1",new List<decimal>(){40.5m,25.5m,16.5m } },
        {"2",new List<decimal>(){40m,25.20m,17.5m } },
        {"3",new List<decimal>(){85,60,50} }
    };
}
