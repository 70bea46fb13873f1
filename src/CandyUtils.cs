using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DG.Tweening;
using TORVILOR;

/// <summary>
/// Helpers of the cake games: item locks, language sprites and labels, particles, the camera's
/// letterbox, pictures kept in persistentDataPath ("name.png") and random picks from lists.
/// </summary>
public static class CandyUtils
{
    #region Lock

    public enum LockType { NONE, GETFREE, IAP }

    /// <summary>
    /// From the GetFreeTemplate row: lockType 0 (or no row) is no lock, else lockType2 1 is a
    /// get-free lock (reward video) and 2 an in-app purchase lock.
    /// </summary>
    public static LockType GetLockType(string getFreeKey)
    {
        GetFreeTemplate tem = GetFreeTemplate.Tem(getFreeKey);
        if (tem == null || tem.lockType == 0)
        {
            return LockType.NONE;
        }
        return tem.lockType2 == 2 ? LockType.IAP : LockType.GETFREE;
    }

    /// <summary>
    /// True while the item's LockObject keeps it locked; then it offers the way to unlock it: the
    /// level board, the reward video or the store of its product. An unlocked item loses its "new"
    /// tag.
    /// </summary>
    public static bool CheckItemLock(GameObject go)
    {
        LockObject lockObj = go.GetComponent<LockObject>();
        if (lockObj == null)
        {
            return false;
        }
        switch (lockObj.mCurState)
        {
            case LockObject.State.Unlock:
                lockObj.SetItemOld();
                return false;
            case LockObject.State.LevelLock:
                NeedLevelBoard.ShowNextLevelLayer(lockObj.mUnlockLevel);
                return true;
            case LockObject.State.GetFree:
                WJUtils.PlayGetFreeRewardVideo(lockObj.GetFreeKey, true);
                return true;
            default:
                Store.ShowMiniStore(lockObj.IapKey);
                return true;
        }
    }

    #endregion

    #region Language

    public static bool IsChinese()
    {
        return SettingReader.ScriptableObject.Language == SettingAsset.LanguageType.Chinese;
    }

    /// <summary>
    /// The Chinese sprites carry the suffix "_cn".
    /// </summary>
    public static string GetSpriteNameByLang(string spriteName)
    {
        if (IsChinese() && !spriteName.EndsWith("_cn"))
        {
            return spriteName + "_cn";
        }
        return spriteName;
    }

    public static void SetSpriteNameByLang(GameObject go)
    {
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = GetSpriteNameByLang(sprite.spriteName);
        }
    }

    /// <summary>
    /// Every label below go named after a StringsTemplate key ("@...") shows that text.
    /// </summary>
    public static void AutoSetLabel(GameObject go)
    {
        foreach (UILabel label in go.GetComponentsInChildren<UILabel>(true))
        {
            StringsTemplate tem = label.name.StartsWith("@") ? StringsTemplate.Tem(label.name) : null;
            if (tem != null)
            {
                label.text = tem.text;
            }
        }
    }

    #endregion

    #region Scene

    /// <summary>
    /// Screens wider than 16:9 are letterboxed: the cameras keep a centred 16:9 rect.
    /// </summary>
    public static void SetCameraRect()
    {
        const float maxAspect = 16f / 9f;
        float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : maxAspect;
        Rect rect = new Rect(0f, 0f, 1f, 1f);
        if (aspect > maxAspect)
        {
            float w = maxAspect / aspect;
            rect = new Rect((1f - w) / 2f, 0f, w, 1f);
        }
        foreach (Camera cam in new Camera[] { Camera.main, UICamera.mainCamera })
        {
            if (cam != null)
            {
                cam.rect = rect;
            }
        }
    }

    /// <summary>
    /// Cuts a full-screen capture down to the main camera's rect.
    /// </summary>
    public static void ClipCaptureTexture(ref Texture2D texture)
    {
        Rect r = Camera.main != null ? Camera.main.rect : new Rect(0f, 0f, 1f, 1f);
        if (texture == null || (r.width >= 1f && r.height >= 1f))
        {
            return;
        }
        int x = (int)(r.x * texture.width), y = (int)(r.y * texture.height);
        int w = (int)(r.width * texture.width), h = (int)(r.height * texture.height);
        Texture2D clipped = new Texture2D(w, h);
        clipped.SetPixels(texture.GetPixels(x, y, w, h));
        clipped.Apply();
        texture = clipped;
    }

    public static void ResetTransform(GameObject go)
    {
        go.ResetTransform();
    }

    /// <summary>
    /// Ends the NGUI touch in progress: its pressed object is released and nothing stays dragged.
    /// </summary>
    public static void EndCurrentTouch()
    {
        UICamera.Touch touch = UICamera.currentTouch;
        if (touch == null)
        {
            return;
        }
        GameObject pressed = touch.pressed, dragged = touch.dragged;
        touch.pressed = null;
        touch.dragged = null;
        touch.dragStarted = false;
        if (dragged != null)
        {
            UICamera.Notify(dragged, "OnDragEnd", null);
        }
        if (pressed != null)
        {
            UICamera.Notify(pressed, "OnPress", false);
        }
    }

    /// <summary>
    /// The particle prefab at path under parent, played (after delay when above 0); autoDestroy
    /// removes it once its particles are gone.
    /// </summary>
    public static ParticleSystem ShowParticles(string path, GameObject parent, float delay = -1f, bool autoDestroy = true)
    {
        GameObject go = Common.InstantiateDump(path, parent, true);
        ParticleSystem ps = go.GetComponentInChildren<ParticleSystem>();
        if (delay > 0f)
        {
            ps.Stop();
            DOTween.Sequence().AppendInterval(delay).AppendCallback(() => { if (ps) ps.Play(); });
        }
        else
        {
            ps.Play();
        }
        if (autoDestroy)
        {
            Object.Destroy(go, Mathf.Max(delay, 0f) + ps.main.duration + ps.main.startLifetime.constant);
        }
        return ps;
    }

    #endregion

    #region Pictures in persistentDataPath

    private static string PicturePath(string name)
    {
        return Application.persistentDataPath + "/" + name + ".png";
    }

    public static Texture2D GetTextureFrom(string name)
    {
        string path = PicturePath(name);
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        texture.name = name;
        return texture;
    }

    public static Sprite GetSprite(string name)
    {
        Texture2D texture = GetTextureFrom(name);
        if (texture == null)
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static void SaveTextureToPersistent(ref Texture2D texture, string name)
    {
        File.WriteAllBytes(PicturePath(name), texture.EncodeToPNG());
    }

    public static void RenameTexturePersistent(string name, string newName)
    {
        if (File.Exists(PicturePath(name)))
        {
            File.Move(PicturePath(name), PicturePath(newName), true);
        }
    }

    public static void RemoveTextureToPersistent(string name)
    {
        File.Delete(PicturePath(name));
    }

    #endregion

    #region Lists

    public static void Reshuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// One element at random; default(T) from an empty list.
    /// </summary>
    public static T RandomList<T>(this List<T> list)
    {
        return list.Count > 0 ? list[Random.Range(0, list.Count)] : default(T);
    }

    #endregion
}
