/*
 * Maps each ColorNames value to a fixed Color32 through a static Hashtable lookup.
 */
using System.Collections;
using UnityEngine;

public static class ColorKeys
{
    public enum ColorNames
    {
        Bronze,
        Silver,
        Gold,
        Platinum,
        CommonText,
        RareText,
        EpicText,
        OpaquePortrait,
        TransparentPortrait
    }

    /// <summary>
    /// Keys and values are boxed. Every enum member has an entry; a new member without one would
    /// make GetColourValue unbox null and throw.
    /// </summary>
    static readonly Hashtable RarityColorValues = new Hashtable()
    {
        { ColorNames.Bronze,        new Color32(216, 214, 136, 255)},  
        { ColorNames.Silver,        new Color32(166, 198, 221, 255)},  
        { ColorNames.Gold,          new Color32(254, 217, 74, 255)},   
        { ColorNames.Platinum,      new Color32(237, 171, 233, 255)},  
        { ColorNames.CommonText,    new Color32(70, 64, 62, 255)},  
        { ColorNames.RareText,      new Color32(31, 71, 111, 255)},  
        { ColorNames.EpicText,      new Color32(138, 91, 0, 255)},  
        { ColorNames.OpaquePortrait,  new Color32(255, 255, 255, 255)},  
        { ColorNames.TransparentPortrait,  new Color32(0, 0, 0, 150)},  
    };

    public static Color32 GetColourValue(ColorNames colorName)
    {
        return (Color32)RarityColorValues[colorName];
    }
}
