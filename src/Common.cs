using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The game's shared calls: sound by SoundTemplate key, prefab loading, the purchase checks by
/// StoreTemplate key, and the ads, rating and get-free switches.
/// </summary>
public static class Common
{
    #region Sound

    private class PlayingSound
    {
        public string clip;
        public float startTime;
        public float duration;
        public float end;
    }

    private static readonly Dictionary<string, PlayingSound> sPlaying = new Dictionary<string, PlayingSound>();
    private static readonly Dictionary<string, string> sLastClip = new Dictionary<string, string>();

    /// <summary>
    /// Plays the row of key after its Delay plus delay. A row is skipped while a key of its
    /// MutexSoundID plays (a row with a Duration counts as playing for that long), and it first
    /// stops the keys of its MutexAndStopSoundID. isLoop adds to the row's IsLoop and volume scales
    /// its Volume.
    /// </summary>
    public static void PlaySoundEffect(string key, float delay = 0f, bool isLoop = false, float volume = 1f, bool isOneShot = false, System.Action onComplete = null)
    {
        SoundTemplate row = GetSoundRow(key);
        if (row == null)
        {
            return;
        }
        float wait = row.Delay + delay;
        if (wait > 0f)
        {
            DOTween.Sequence().AppendInterval(wait).AppendCallback(() => Play(row, isLoop, volume, isOneShot, onComplete));
        }
        else
        {
            Play(row, isLoop, volume, isOneShot, onComplete);
        }
    }

    public static void PlaySoundEffectOneShot(string key)
    {
        PlaySoundEffect(key, 0f, false, 1f, true);
    }

    public static void StopSoundEffect(string key)
    {
        PlayingSound sound;
        if (key != null && sPlaying.TryGetValue(key, out sound))
        {
            sPlaying.Remove(key);
            WJSound2D.StopEffect(sound.clip);
        }
    }

    public static bool IsPlaySoundEffect(string key)
    {
        PlayingSound sound;
        if (key == null || !sPlaying.TryGetValue(key, out sound))
        {
            return false;
        }
        // By key, not by clip: another key's play of the same clip does not make this key playing.
        if (Time.time < sound.startTime || Time.time >= sound.end)
        {
            return false;
        }
        return sound.duration > 0f || WJSound2D.IsEffectPlaying(sound.clip);
    }

    /// <summary>
    /// Background music by key; a track of the row that already plays goes on uninterrupted.
    /// </summary>
    public static void PlayBackground(string key)
    {
        SoundTemplate row = GetSoundRow(key);
        if (row == null)
        {
            return;
        }
        if (System.Array.IndexOf(row.Name.Split(':'), WJSound2D.CurrentBackground) >= 0)
        {
            return;
        }
        WJSound2D.PlayBackground(PickClip(row), row.IsLoop, row.Volume);
    }

    private static SoundTemplate GetSoundRow(string key)
    {
        SoundTemplate row = SoundTemplate.Tem(key);
        if (row == null)
        {
            Debug.LogWarning("Common: no sound row " + key);
        }
        return row;
    }

    private static void Play(SoundTemplate row, bool isLoop, float volume, bool isOneShot, System.Action onComplete)
    {
        foreach (string other in SplitKeys(row.MutexSoundID))
        {
            if (IsPlaySoundEffect(other))
            {
                return;
            }
        }
        foreach (string other in SplitKeys(row.MutexAndStopSoundID))
        {
            StopSoundEffect(other);
        }

        string clip = PickClip(row);
        bool loop = (row.IsLoop || isLoop) && !isOneShot;
        if (isOneShot)
        {
            WJSound2D.PlayEffectOneShot(clip, row.Volume * volume);
        }
        else
        {
            WJSound2D.PlayEffect(clip, loop, row.Volume * volume);
        }
        float length = row.Duration > 0f ? row.Duration : loop ? float.PositiveInfinity : WJSound2D.OneShotSeconds;
        sPlaying[row.key] = new PlayingSound() { clip = clip, startTime = Time.time, duration = row.Duration, end = Time.time + length };

        if (onComplete != null && !loop)
        {
            DOTween.Sequence().AppendInterval(row.Duration > 0f ? row.Duration : WJSound2D.OneShotSeconds).AppendCallback(() => onComplete());
        }
    }

    private static string[] SplitKeys(string keys)
    {
        return string.IsNullOrEmpty(keys) ? new string[0] : keys.Split(',');
    }

    /// <summary>
    /// One of the row's ':'-joined clips at random, not the one it played last time.
    /// </summary>
    private static string PickClip(SoundTemplate row)
    {
        List<string> clips = new List<string>(row.Name.Split(':'));
        string last;
        if (clips.Count > 1 && sLastClip.TryGetValue(row.key, out last))
        {
            clips.Remove(last);
        }
        string clip = clips[Random.Range(0, clips.Count)];
        sLastClip[row.key] = clip;
        return clip;
    }

    #endregion

    #region Prefab

    /// <summary>
    /// A copy of the prefab at the Resources path under parent. With no such prefab (none ship
    /// here) an empty object of that name stands in, with a ParticleSystem and its Renderer for a
    /// "Particles/" path.
    /// resetTransform puts the copy at local zero with scale one.
    /// </summary>
    public static GameObject InstantiateDump(string path, GameObject parent = null, bool resetTransform = false)
    {
        Transform parentTrans = parent != null ? parent.transform : null;
        GameObject prefab = Resources.Load(path) as GameObject;
        GameObject go;
        if (prefab != null)
        {
            go = Object.Instantiate(prefab, parentTrans, false);
        }
        else
        {
            go = new GameObject(path.Substring(path.LastIndexOf('/') + 1) + "(Clone)");
            go.transform.SetParent(parentTrans, false);
            if (path.StartsWith("Particles/"))
            {
                go.AddComponent<ParticleSystem>();
                go.AddComponent<Renderer>();
            }
        }
        if (parent != null)
        {
            go.layer = parent.layer;
        }
        if (resetTransform)
        {
            go.ResetTransform();
        }
        return go;
    }

    #endregion

    #region Purchase

    private static bool IsPurchased(string storeKey)
    {
        return WJUtils.IsInAppPurchased(StoreTemplate.Tem(storeKey).IapId, StoreTemplate.Tem("GetAll").IapId);
    }

    /// <summary>
    /// Everything is owned: the all-in-one product, or every pack on its own.
    /// </summary>
    public static bool IsInAppPurchased()
    {
        return IsPurchased("GetAll") || (IsCupCakePurchased() && IsDollCakePurchased() && IsTartPurchased() && IsDecoPurchased() && IsToolsPurchased());
    }

    public static bool IsCupCakePurchased() { return IsPurchased("CupCake"); }
    public static bool IsDollCakePurchased() { return IsPurchased("DollCake"); }
    public static bool IsTartPurchased() { return IsPurchased("Tart"); }
    public static bool IsDecoPurchased() { return IsPurchased("Deco"); }
    public static bool IsToolsPurchased() { return IsPurchased("Tools"); }
    public static bool IsAdsRemoved() { return IsPurchased("NoAds"); }

    /// <summary>
    /// No store to ask here, so no price is known.
    /// </summary>
    public static string GetProductPriceByIapId(string iapId)
    {
        return string.Empty;
    }

    #endregion

    #region Ads, rating, get free

    public enum AdsPosition { AdsBottom, AdsTop }

    private static AdsPosition sLastAdsPos = AdsPosition.AdsBottom;
    private static int sGetFreeType;

    public static void ShowAds(AdsPosition pos)
    {
        sLastAdsPos = pos;
        if (IsAdsRemoved())
        {
            WJUtils.HideAds();
            return;
        }
        Debug.Log("Common.ShowAds " + pos + " (no ad shown)");
    }

    public static void ShowAdsLastPos()
    {
        ShowAds(sLastAdsPos);
    }

    public static bool IsAdsReallyVisible()
    {
        return WJUtils.IsAdsVisible();
    }

    /// <summary>
    /// The banner's size in UI pixels; nothing is shown here, so it takes no room.
    /// </summary>
    public static Vector2 GetAdsRealSize()
    {
        return Vector2.zero;
    }

    /// <summary>
    /// Moves the named anchors under "UI Root" half way to the banner's edge (below a top banner,
    /// above a bottom one, back to 0 without one); called again until they are there.
    /// </summary>
    public static void SetUIAnchorOffsetByAds(string[] anchorNames)
    {
        GameObject root = GameObject.Find("UI Root");
        float height = IsAdsReallyVisible() ? GetAdsRealSize().y : 0f;
        foreach (string name in anchorNames)
        {
            GameObject go = WJUtils.FindGameObjectByNameInAllChildren(root, name);
            UIAnchor anchor = go != null ? go.GetComponent<UIAnchor>() : null;
            if (anchor == null)
            {
                continue;
            }
            float target = name.Contains("Bottom") ? height : -height;
            Vector2 offset = anchor.pixelOffset;
            offset.y = Mathf.Abs(target - offset.y) <= 1f ? target : Mathf.Lerp(offset.y, target, 0.5f);
            anchor.pixelOffset = offset;
        }
    }

    /// <summary>
    /// An interstitial at location, or the play-button one; none once ads are removed.
    /// </summary>
    public static void ShowChartBoost(bool show = true, bool onPlayButton = false, WJUtils.ChartboostLocation location = WJUtils.ChartboostLocation.Default)
    {
        if (!show || IsAdsRemoved())
        {
            return;
        }
        if (onPlayButton)
        {
            WJUtils.ShowChartboostOnPlayButton();
        }
        else
        {
            WJUtils.ShowChartboost(location);
        }
    }

    /// <summary>
    /// Asks for a rating once.
    /// </summary>
    public static void ShowFirstTimeRate()
    {
        if (PlayerPrefs.GetInt("FirstTimeRate", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstTimeRate", 1);
            WJUtils.PromptForRating("", "If you like this game please rate it to keep free updates coming. Thanks!", "https://play.google.com/store/apps/details?id=com.example.app", true);
        }
    }

    /// <summary>
    /// Get-free type 1 unlocks items by watching reward videos.
    /// </summary>
    public static void SetGetFreeType1()
    {
        sGetFreeType = 1;
    }

    public static bool IsEnableVideoGetFree()
    {
        return sGetFreeType == 1;
    }

    #endregion
}
