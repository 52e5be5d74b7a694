/*
 * A serializable achievement record holding string id, text and icon fields plus integer type,
 * state and step-progress counts.
 */
using System;

[Serializable]
public class TaltetixAchievement
{
    public string id {set;get;}
    public string desc{set;get;}
    public string name{set;get;}
    public int type{set;get;}
    public int state{set;get;}
    public int curSteps{set;get;}
    public int totalSteps{set;get;}
    public string revealedIcon{set;get;}
    public string unlockIcon{ set;get;}
}
