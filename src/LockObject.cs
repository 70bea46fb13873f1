/*
 * Decides and shows the lock overlay on an item: a level lock, an IAP lock, a video "get free"
 * offer or none. The state comes from GetLockState() querying purchase and video status directly,
 * or, when isControlByManager is set, from LockObjectManager pushing cached flags into
 * SetState(bool, bool) every frame. OnEnable, OnDisable and OnDestroy register and unregister the
 * object with the manager. A state change only marks the object dirty, and the child objects are
 * switched in OnDoRefresh. Setting GetFreeKey or IapKey reloads the lock data and resets the state
 * without the unlock effect.
 */
using UnityEngine;

/*
 * 上锁规则文档
 * 
 * “通常情况下：GameLockObject是负责开启IAP，GetFreeObject是负责开启VIDEO。
 * 两者只会唯一开启一种，所以isIapUnlock和isVideoReady用同一个字段mCurState来判断。但并不冲突，因为物件的解锁是依靠视频或IAP达成其中一个唯一条件。
 * 
 * 用法：
 * 1 卖品（Deco）- 通过类本身的方法一个个判断，以避免切场景出现错误情况。
 * 2 道具（Item）- 通过LockObjectManager总管理器来管理解锁情况，一切都用true和false来判断。道具是没有商品被解锁的，只通过对视频和解锁全道具IAP情况来改变自身状态。
 * 
 * 如果具体商品切场景会变化mIapKey的话，那像2一样通过LockObjectManager总管理器来管理解锁情况。”
 */
public class LockObject : DirtyObject
{
    /// <summary>
    /// Taken from GetFreeTemplate; 0 sets no level requirement, because GetLockState compares it
    /// against the house level.
    /// </summary>
    [HideInInspector]
    public int mUnlockLevel;
    public bool isControlByManager = false;
    public enum State { Unlock, GetFree, IapLock, LevelLock }

    /// <summary>
    /// The state before the most recent change, compared in OnDoRefresh to detect a real unlock.
    /// </summary>
    private State mPreState;
    public State mCurState;

    private GameObject GameLockObject;
    private GameObject GetFreeObject;
    private string mGetFreeKey = string.Empty;
    public string GetFreeKey
    {
        get { return mGetFreeKey; }
        set
        {
            // Only a changed key reloads data, so assigning the same key again keeps the current
            // state. The key sets both the lock type and the unlock level.
            if (mGetFreeKey != value)
            {
                mGetFreeKey = value;
                mLockType = CandyUtils.GetLockType(GetFreeKey);
                mUnlockLevel = GetFreeTemplate.Tem(GetFreeKey).unlockLevel; // 新加了等级锁
                ResetState();
            }
        }
    }

    private string mIapKey = "Deco";
    /// <summary>
    /// These initializers resolve the Deco and GetAll ids when the object is constructed; Awake
    /// resolves them again from mIapKey.
    /// </summary>
    private string mPropsKeyStr = StoreTemplate.Tem("Deco").IapId;
    private string mUnlockAllKeyStr = StoreTemplate.Tem("GetAll").IapId;
    private CandyUtils.LockType mLockType;
    public string IapKey
    {
        get { return mIapKey; }
        set
        {
            if (mIapKey != value)
            {
                // The IAP key chooses which product id counts as bought for IAP and GETFREE locks.
                mIapKey = value;
                mPropsKeyStr = StoreTemplate.Tem(mIapKey).IapId;
                ResetState();
            }
        }
    }

    private GameObject mLevelGo;
    private UILabel mLevelNumLbl;
    private GameObject mNewGo;

    void Awake()
    {
        // The Lock and GetFree children must exist. The level child is optional; when present, its
        // num label and a new child are expected too.
        GameLockObject = WJUtils.FindGameObjectByName(this.gameObject, "Lock");
        GameLockObject.SetActive(false);

        GetFreeObject = WJUtils.FindGameObjectByName(this.gameObject, "GetFree");
        GetFreeObject.SetActive(false);

        mLevelGo = WJUtils.FindGameObjectByName(this.gameObject, "level");
        if (mLevelGo != null)
        {
            mLevelNumLbl = WJUtils.FindGameObjectByName(mLevelGo, "num").GetComponent<UILabel>();
            mNewGo = WJUtils.FindGameObjectByName(this.gameObject, "new");
            CandyUtils.SetSpriteNameByLang(mNewGo);
            mNewGo.SetActive(false);
        }

        CandyUtils.SetSpriteNameByLang(GetFreeObject);

        mPropsKeyStr = StoreTemplate.Tem(mIapKey).IapId;
        mUnlockAllKeyStr = StoreTemplate.Tem("GetAll").IapId;
    }

    void OnDestroy()
    {
        if (isControlByManager)
        {
            LockObjectManager lockObjectManager = Singleton<LockObjectManager>.Instance;
            if (lockObjectManager)
            {
                lockObjectManager.RemoveLockObject(this);
            }
        }
    }

    void OnEnable()
    {
        if (isControlByManager)
        {
            LockObjectManager lockObjectManager = Singleton<LockObjectManager>.Instance;
            if (lockObjectManager)
            {
                lockObjectManager.AddLockObject(this);
            }
        }
    }

    void OnDisable()
    {
        if (isControlByManager)
        {
            LockObjectManager lockObjectManager = Singleton<LockObjectManager>.Instance;
            if (lockObjectManager)
            {
                lockObjectManager.RemoveLockObject(this);
            }
        }
    }

    private State GetLockState()
    {
        // Priority order: the level lock beats everything, then an empty GetFreeKey means no lock,
        // then the lock type decides. For GETFREE, bought or already earned for free gives Unlock,
        // a ready video gives GetFree, and anything else gives IapLock; e.g. not bought, not
        // earned and no video gives IapLock.
        if (mUnlockLevel > GameManager.Instance.GetHouseLevel()) return State.LevelLock; // 等级锁需要放在最上，等级锁最优先

        if (GetFreeKey == string.Empty) return State.Unlock;

        switch (mLockType)
        {
            case CandyUtils.LockType.NONE: return State.Unlock;
            case CandyUtils.LockType.IAP:
                {
                    if (WJUtils.IsInAppPurchased(mPropsKeyStr, mUnlockAllKeyStr))
                        return State.Unlock;

                    return State.IapLock;
                }
            case CandyUtils.LockType.GETFREE:
                {
                    if (WJUtils.IsInAppPurchased(mPropsKeyStr, mUnlockAllKeyStr))
                        return State.Unlock;

                    if (WJUtils.IsGetFreeUnlocked(GetFreeKey))
                        return State.Unlock;

                    if (WJUtils.IsGetFreeRewardVideoReady(true))
                        return State.GetFree;

                    return State.IapLock;
                }
        }

        return State.Unlock;
    }

    /// <summary>
    /// Same rules as the overload above, but IAP and video status come from the caller, while the
    /// earned-for-free check still asks WJUtils per key.
    /// </summary>
    private State GetLockState(bool isIapUnlock, bool isVideoReady)
    {
        if (mUnlockLevel > GameManager.Instance.GetHouseLevel()) return State.LevelLock; // 等级锁需要放在最上，等级锁最优先

        if (GetFreeKey == string.Empty) return State.Unlock;

        switch (mLockType)
        {
            case CandyUtils.LockType.NONE: return State.Unlock;
            case CandyUtils.LockType.IAP:
                {
                    if (isIapUnlock) return State.Unlock;
                    return State.IapLock;
                }
            case CandyUtils.LockType.GETFREE:
                {
                    if (isIapUnlock) return State.Unlock;
                    if (WJUtils.IsGetFreeUnlocked(GetFreeKey))
                        return State.Unlock;

                    if (isVideoReady) return State.GetFree;

                    return State.IapLock;
                }
        }

        return State.Unlock;
    }

    public void SetState()
    {
        SetState(GetLockState());
    }

    public void SetState(bool isIapUnlock, bool isVideoReady)
    {
        SetState(GetLockState(isIapUnlock, isVideoReady));
    }

    public void SetState(State state)
    {
        // Ignored while the object is inactive in the hierarchy or when the state is unchanged, so
        // the manager's per-frame calls don't re-mark it dirty.
        if (this.gameObject.activeInHierarchy && mCurState != state)
        {
            mPreState = mCurState;
            mCurState = state;
            Dirty();
        }
    }

    /// <summary>
    /// Sets both fields to the same value so OnDoRefresh sees no transition; a key change that
    /// lands on Unlock shows no particles. Unlike SetState, this applies even while the object is
    /// inactive.
    /// </summary>
    public void ResetState()
    {
        State state = GetLockState();
        mPreState = state;
        mCurState = state;
        Dirty();
    }

    protected override void OnDoRefresh()
    {
        base.OnDoRefresh();
        switch (mCurState)
        {
            case State.LevelLock:
                GameLockObject.SetActive(false);
                GetFreeObject.SetActive(false);
                if (mLevelGo) // 安全起见，有空物件等级为0
                {
                    mLevelGo.SetActive(true);
                    mLevelNumLbl.text = mUnlockLevel.ToString();
                }
                break;
            case State.Unlock:
                GameLockObject.SetActive(false);
                GetFreeObject.SetActive(false);
                // Particles play only for a real transition into Unlock, e.g. IapLock to Unlock
                // after a purchase.
                if (mPreState != mCurState)
                {
                    CandyUtils.ShowParticles("Particles/UnlockParticle", this.gameObject, 0.1f, true);
                }
                break;
            case State.GetFree:
                GameLockObject.SetActive(false);
                GetFreeObject.SetActive(true);
                break;
            case State.IapLock:
                GameLockObject.SetActive(true);
                GetFreeObject.SetActive(false);
                break;
        }
        // new标签
        if (mUnlockLevel > 0 && mCurState != State.LevelLock)
        {
            // Unlock level 1 never shows the new tag. Higher levels show it until the PlayerPrefs
            // key "is" + GetFreeKey + "New" is 0, which SetItemOld writes, and the key defaults to
            // 1 when it has never been set. Once the level is reached the level badge hides. This
            // block uses mNewGo and mLevelGo, so items with an unlock level above 0 need the level
            // child.
            if (mUnlockLevel == 1)
            {
                mNewGo.SetActive(false);
            }
            else
            {
                if (PlayerPrefs.GetInt("is" + mGetFreeKey + "New", 1) == 1)
                {
                    mNewGo.SetActive(true);
                }
            }
            mLevelGo.SetActive(false);
        }
    }

    public void SetItemOld()
    {
        // Marks the item as seen only when the tag could be showing: level above 1, not
        // level-locked and the tag active. A key of "Sofa" writes isSofaNew = 0.
        if (mUnlockLevel > 1 && mCurState != State.LevelLock && mNewGo.activeSelf)
        {
            PlayerPrefs.SetInt("is" + mGetFreeKey + "New", 0);
            mNewGo.SetActive(false);
        }
    }
}
