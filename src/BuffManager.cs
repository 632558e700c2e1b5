/*
 * Keeps timed gameplay modifiers grouped by type, persists them as JSON in PlayerPrefs under
 * "current_buffs", and answers how strong each type currently is. BuffItem times itself from its
 * start time, so expiry needs only the current clock and no counter. The manager restores saved
 * buffs on creation, prunes expired ones from a 1 s timer, and merges new activations into
 * existing buffs according to their addable flags. Buffs that PrizeManager marks as the
 * double-gold video prize are kept apart when merging and in several queries. Notifications
 * announce changes, and ActivateBuffById is the entry that saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using Debug = Scripts.Utils.Debug;

public class BuffItem
{
    public int buffId;
    public BuffType buffType;
    public float modulus;
    public int durationTime;
    public bool isModulusAddable;
    public bool isDurationAddable;
    public DateTime startTime;

    /// <summary>
    /// A buff is live while less time than durationTime seconds has passed since startTime; with
    /// durationTime 60 it is live at 59.9 s and expired at 60 s.
    /// </summary>
    public bool IsValid()
    {
        return (DateTime.Now - startTime).TotalSeconds < durationTime;
    }

    /// <summary>
    /// Elapsed time is truncated before subtracting, so at 59.5 s of 60 this returns 1, and after
    /// expiry it turns negative.
    /// </summary>
    public int remainDuration()
    {
        return durationTime - (int) (DateTime.Now - startTime).TotalSeconds;
    }
}

/// <summary>
/// Buff管理
/// </summary>
public class BuffManager
{
    /// <summary>
    /// Created lazily on first access, which is when saved buffs are restored and observers
    /// registered.
    /// </summary>
    private static BuffManager _instance;

    public static BuffManager Instance => _instance ?? (_instance = new BuffManager());

    /// <summary>
    /// Buckets keyed by buff type; pruning can leave a bucket present but empty, and the key checks
    /// below still treat it as existing.
    /// </summary>
    private Dictionary<BuffType, List<BuffItem>> _currentBuffs = new Dictionary<BuffType, List<BuffItem>>();

    public BuffManager()
    {
        string localData = PlayerPrefs.GetString("current_buffs");
        if (!string.IsNullOrEmpty(localData))
        {
            // Saved buffs keep their original startTime, so time passed while the game was closed
            // still counts toward expiry and the prune right after drops them.
            _currentBuffs = JsonConvert.DeserializeObject<Dictionary<BuffType, List<BuffItem>>>(localData);
            removeExpiredBuff();
        }

        startTimer();

        // RESTART_TIMER makes startTimer run again, registering another pair of timers.
        NotificationManager.Instance.AddObserver((p) => { startTimer(); }, Notification.RESTART_TIMER);
        NotificationManager.Instance.AddObserver((p) =>
        {
            // Chapter destruction drops the whole SuperDisaster bucket and saves at once; the
            // refresh notifications go out only if that bucket held at least one buff, even one
            // that had already expired.
            if (_currentBuffs.ContainsKey(BuffType.SuperDisaster))
            {
                var refresh = _currentBuffs[BuffType.SuperDisaster].Count > 0;
                _currentBuffs.Remove(BuffType.SuperDisaster);
                PlayerPrefs.SetString("current_buffs", JsonConvert.SerializeObject(_currentBuffs));
                if (refresh)
                {
                    NotificationManager.Instance.PostNotification(Notification.REFRESH_BUFF);
                    NotificationManager.Instance.PostNotification(Notification.REMOVE_SUPER_DISASTER);
                }
            }
        }, Notification.CHAPTER_DESTROYED);
    }

    private void startTimer()
    {
        // The 1 s callback prunes and saves expired buffs; the 10 s callback only builds and logs
        // the valid list.
        Timer.Register(1, () => { removeExpiredBuff(); }, null, true);
        Timer.Register(10, () => { currentAllValidBuffList(); }, null, true);
    }

    public bool CanActivateBuff(int buffId)
    {
        // The double-gold prize buff may always be activated again; ActivateBuff extends or adds
        // it in its own branch.
        if (PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buffId))
        {
            return true;
        }
        
        var buffConfigItem = loadConfig.GetInstance().GetBuffConfigItem(buffId);
        // Buckets are checked one at a time and the first bucket that decides returns: the same id
        // allows, a non-prize buff of the same type with equal modulus allows, and a non-prize
        // buff of the same type with another modulus blocks. With an Output buff of modulus 2
        // stored, an Output config of modulus 2 returns true and one of modulus 3 returns false.
        // Stored buffs count whether or not they have expired yet.
        foreach (var item in _currentBuffs)
        {
            foreach (var buffItem in item.Value)
            {
                if (buffItem.buffId == buffId)
                {
                    return true;
                }
            }

            foreach (var buffItem in item.Value)
            {
                if ((int)buffItem.buffType == buffConfigItem.Type && buffItem.modulus == buffConfigItem.Modulus && !PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buffItem.buffId))
                {
                    return true;
                }
            }

            foreach (var buffItem in item.Value)
            {
                if ((int)buffItem.buffType == buffConfigItem.Type && !PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buffItem.buffId))
                {
                    return false;
                }
            }
        }

        // With no stored buff of that type, the activation is allowed.
        return true;
    }

    public void ActivateBuff(int buffId, BuffType buffType, float modulus = 0, int duration = 60, bool isModulusAddable = false, bool isDurationAddabe = false)
    {
        UnityEngine.Debug.LogFormat("ActivateBuff => id:{0} type:{1} modulus:{2} duration:{3}", buffId, buffType, modulus, duration);

        // SuperDisaster side effects fire on every activation, before the merge below and whether
        // the buff is added or extended.
        if (buffType == BuffType.SuperDisaster)
        {
			NotificationManager.Instance.PostNotification(Notification.ACTIVIATE_SUPER_DISASTER);
			Player.GetInstance().Achievement.Validate(AchievementCondition.SuperDisaster);
            //震动
            PlatformManager.Instance.Verbrate(true);
        }

        var buff = createBuff(buffId, buffType, modulus, duration, isModulusAddable, isDurationAddabe);
        // A type seen for the first time starts its bucket with the new buff; an existing empty
        // bucket goes through the branches below and gets the buff appended.
        if (!_currentBuffs.ContainsKey(buffType))
        {
            _currentBuffs[buffType] = new List<BuffItem> {buff};
            NotificationManager.Instance.PostNotification(Notification.REFRESH_BUFF,
                Notification.Create(buff));
        }
        else if (PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buffId))
        {
            var list = _currentBuffs[buffType];
            bool has = false;
            
            // Every valid prize buff in the bucket counts as present; its duration grows only if
            // it was stored as duration-addable, and the incoming modulus is never added.
            foreach (var b in list)
            {
                if (b.IsValid() && PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(b.buffId))
                {
                    has = true;
                    if (b.isDurationAddable)
                    {
                        b.durationTime += duration;
                        NotificationManager.Instance.PostNotification(Notification.REFRESH_BUFF, Notification.Create(b));
                    }
                }
            }

            if (!has)
            {
                list.Add(buff);
                NotificationManager.Instance.PostNotification(Notification.REFRESH_BUFF,
                    Notification.Create(buff));
            }
            
            UnityEngine.Debug.Log("process double gold buff complete");
        }
        else
        {
            var list = _currentBuffs[buffType];
            bool update = false;
            
            // Merging stops at the first valid non-prize buff that takes the new values. A buff
            // with the same id takes added modulus and/or duration according to the caller's
            // flags; failing that, a buff whose own flag and the caller's flag are both set takes
            // them. Stored id 5 Output with modulus 1, activated again as id 5 with modulus 1 and
            // modulus-addable, ends with modulus 2 and no new entry.
            foreach (var b in list)
            {
                if (b.IsValid() && !PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(b.buffId))
                {
                    if (isModulusAddable && b.buffId == buffId)
                    {
                        b.modulus += modulus;
                        update = true;
                    }
                    if (isDurationAddabe && b.buffId == buffId)
                    {
                        b.durationTime += duration;
                        update = true;
                    }

                    if (update)
                    {
                        break;
                    }

                    if (b.isModulusAddable & isModulusAddable)
                    {
                        b.modulus += modulus;
                        update = true;
                        UnityEngine.Debug.LogFormat("update buff modulus => id:{0} modulus:{1}", b.buffId, b.modulus);
                    }
                    if (b.isDurationAddable & isDurationAddabe)
                    {
                        b.durationTime += duration;
                        update = true;
                        UnityEngine.Debug.LogFormat("update buff duration => id:{0} duration:{1}", b.buffId, b.durationTime);
                    }
                    
                    if (update)
                    {
                        buff = b;
                        break;
                    }
                }
            }

            // With nothing merged the new buff is appended and sent with the notification; after a
            // merge, REFRESH_BUFF is posted without a payload.
            if (!update)
            {
                list.Add(buff);
                NotificationManager.Instance.PostNotification(Notification.REFRESH_BUFF,
                    Notification.Create(buff));
            }
            else
            {
                NotificationManager.Instance.PostNotification(Notification.REFRESH_BUFF);
            }
        }
    }
    
    public void ActivateBuffById(int buffId)
    {
        var config = loadConfig.GetInstance().GetBuffConfigItem(buffId);
        ActivateBuff(buffId, (BuffType)config.Type, config.Modulus, config.Duration, config.IsModulusAddable, config.IsDurationAddable);
        // This entry saves right after activating; direct ActivateBuff calls reach PlayerPrefs
        // only at a later save such as pruning.
        PlayerPrefs.SetString("current_buffs", JsonConvert.SerializeObject(_currentBuffs));
    }

    public float CurrentAccelerateModulus()
    {
        return GetBuffModulusByType(BuffType.Accelerate);
    }

    public float CurrentExpModulus()
    {
        return GetBuffModulusByType(BuffType.Exp);
    }

    public float CurrentOutputModulus()
    {
        return GetBuffModulusByType(BuffType.Output);
    }

    public float CurrentWatchDoubleGoldVideoAdModulus()
    {
        // Looks only in the Output bucket and returns the modulus of the first valid prize buff,
        // or 0 when there is none.
        var list = getValidBuffList(BuffType.Output);
        foreach (var buff in list)
        {
            if (PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buff.buffId))
            {
                return buff.modulus;
            }
        }

        return 0;
    }
    
    public BuffItem GetWatchDoubleGoldVideoAdBuff()
    {
        var list = getValidBuffList(BuffType.Output);
        foreach (var buff in list)
        {
            if (PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buff.buffId))
            {
                return buff;
            }
        }

        return null;
    }

    public BuffItem GetBuffById(int buffId)
    {
        // Searches all buckets, expired buffs included, and returns the first match or null.
        foreach (var item in _currentBuffs)
        {
            foreach (var buffItem in item.Value)
            {
                if (buffItem.buffId == buffId)
                {
                    return buffItem;
                }
            }
        }

        return null;
    }

    public float GetBuffModulusByType(BuffType buffType)
    {
        // Sums every valid buff of the type, prize buffs included, so valid Output buffs of 1.0
        // and 0.5 give 1.5.
        float modulus = 0;
        var list = getValidBuffList(buffType);
        foreach (var buff in list)
        {
            modulus += buff.modulus;
        }

        return modulus;
    }

    public int GetDurationAddbleBuffRemainTimeByType(BuffType buffType)
    {
        int dur = 0;
        var list = getValidBuffList(buffType);
        // Adds the remaining seconds of valid non-prize buffs, so 30 s and 45 s left give 75.
        foreach (var buff in list)
        {
            if (!PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buff.buffId))
            {
                dur += buff.remainDuration();
            }
        }

        return dur;
    }
    
    public int GetDurationAddbleBuffIdByType(BuffType buffType, float modulus = 0)
    {
        int buffId = 0;
        var list = getValidBuffList(buffType);
        // The result is the id of the first valid non-prize buff in bucket order, or 0 when there
        // is none.
        foreach (var buff in list)
        {
            if (!PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buff.buffId))
            {
                if (modulus > 0)
                {
                    buffId = buff.buffId;
                    break;
                }
                else
                {
                    buffId = buff.buffId;
                    break;
                }
            }
        }

        return buffId;
    }

    private List<BuffItem> getValidBuffList(BuffType buffType)
    {
        List<BuffItem> list = new List<BuffItem>();
        if (!_currentBuffs.ContainsKey(buffType))
        {
            return list;
        }

        // FindAll returns a new list, but its items are the stored BuffItem objects themselves.
        list = _currentBuffs[buffType].FindAll(buff => buff.IsValid());
            
        return list;
    }

    private List<BuffItem> currentAllValidBuffList()
    {
        var result = new List<BuffItem>();

        foreach (var item in _currentBuffs)
        {
            // Valid buffs of all types are gathered into one list for the log line.
            result = result.Concat(item.Value.FindAll(buff => buff.IsValid())).ToList();
        }

        UnityEngine.Debug.Log("currentAllValidBuffList => list:" + Debug.ParseJson(result));
        return result;
    }

    // 创建对象
    private BuffItem createBuff(int buffId, BuffType buffType, float modulus, int duration, bool isModulusAddable, bool isDurationAddable)
    {
        // startTime is taken as now, so the duration counts from the moment of activation.
        return new BuffItem
        {
            buffId = buffId,
            buffType = buffType,
            modulus = modulus,
            durationTime = duration,
            isModulusAddable = isModulusAddable,
            isDurationAddable = isDurationAddable,
            startTime = DateTime.Now
        };
    }

    //移除过期Buff
    private void removeExpiredBuff()
    {
        // changed only decides whether to log and save; RemoveAll runs on every bucket regardless,
        // and emptied buckets keep their keys.
        bool changed = false;
        foreach (var item in _currentBuffs)
        {
            foreach (var buff in item.Value)
            {
                if (!buff.IsValid())
                {
                    changed = true;
                    break;
                }
            }

            // Editing each list inside the loop is allowed because only the dictionary is being
            // enumerated, and it is not changed.
            item.Value.RemoveAll(buff => !buff.IsValid());
        }

        if (changed)
        {
            UnityEngine.Debug.Log("removeExpiredBuff => currentBuffs:" + Debug.ParseJson(_currentBuffs));
            PlayerPrefs.SetString("current_buffs", JsonConvert.SerializeObject(_currentBuffs));
        }
    }
}
