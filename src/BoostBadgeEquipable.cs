/*
 * Tracks one equipped boost badge that charges for fifteen minutes from a stored UTC timestamp and
 * then allows three uses before it must charge again. The constructor calls ForceReady, which sets
 * the timestamp to DateTime.MinValue so a new badge starts fully charged. DecrementUses counts a
 * use only while the badge is charged, and calls Reset on the last use to restart charging from
 * now. ForceReady and DecrementUses both persist through SaveLoadManager.Save.
 */
using System;
using UnityEngine;

[Serializable]
public class BoostBadgeEquipable
{
    [NonSerialized]
    const int chargeHours   = 0;
    const int chargeMinutes   = 15;
    const int usesTillExpired = 3;

    public BoostBadge Type;
    private DateTime timeStamp;
    private int remainingUsesTillExpired;

    public BoostBadgeEquipable(BoostBadge _type)
    {
        Type = _type;

        ForceReady();
    }

    public void DecrementUses()
    {
        if (IsFullyCharged)
        {
            remainingUsesTillExpired--;

            if (remainingUsesTillExpired == 0)
                Reset();
        }
        
        SaveLoadManager.Save();
    }

    public void Reset()
    {
        timeStamp = System.DateTime.UtcNow;
        remainingUsesTillExpired = usesTillExpired;
    }

    public void ForceReady()
    {
        timeStamp = System.DateTime.MinValue;
        remainingUsesTillExpired = usesTillExpired;
        SaveLoadManager.Save();
    }

    public TimeSpan TimeLeftTilCharged
    {
        get { return timeStamp.Add(new TimeSpan(chargeHours, chargeMinutes, 0)) - System.DateTime.UtcNow; }
    }

    public double PercentCharged
    {
        get
        {
            var now        = System.DateTime.UtcNow;
            var ts         = now - timeStamp;
            // 0.25 hours is the fifteen-minute charge, so 30 minutes elapsed gives 2.0. The result
            // is never clamped, and a MinValue timestamp gives a very large value.
            var percent    = ts.TotalHours / .25;
            return percent;
        }
    }

    public bool IsFullyCharged
    {
        get { return PercentCharged >= 1.0; }
    }

    public int RemainingUses
    {
        get { return remainingUsesTillExpired; }
    }
}
