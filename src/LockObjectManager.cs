/*
 * Singleton that updates every registered manager-controlled LockObject each frame. It caches
 * whether the Deco and the Tools IAPs are bought and refreshes both on any store purchase. Each
 * frame it reads video readiness once and passes the matching pair to each object's SetState.
 */
using UnityEngine;
using System.Collections.Generic;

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
public class LockObjectManager : Singleton<LockObjectManager>
{
    private List<LockObject> mAllLockObjectList;
    private string mPropsKeyStr;
    private string mUnlockAllKeyStr;
    private bool mIsDecoUnlock;
    private bool mIsToolUnlock;

    /// <summary>
    /// Protected, so other code can't create instances with new.
    /// </summary>
    protected LockObjectManager()
    {

    }

    private void Awake()
    {
        mAllLockObjectList = new List<LockObject>();

        mPropsKeyStr = StoreTemplate.Tem("Deco").IapId;
        mUnlockAllKeyStr = StoreTemplate.Tem("GetAll").IapId;

        // 解锁全部拆开
        mIsDecoUnlock = Common.IsDecoPurchased();
        mIsToolUnlock = Common.IsToolsPurchased();

        Store.OnStorePurchasedCallback += Store_OnStorePurchasedCallback;
    }

    private void Store_OnStorePurchasedCallback()
    {
        mIsDecoUnlock = Common.IsDecoPurchased();
        mIsToolUnlock = Common.IsToolsPurchased();
    }

    public void AddLockObject(LockObject lockObj)
    {
        // There is no duplicate check; each object adds itself on enable and removes itself on
        // disable or destroy.
        mAllLockObjectList.Add(lockObj);
    }

    public void RemoveLockObject(LockObject lockObj)
    {
        mAllLockObjectList.Remove(lockObj);
    }

    private void Update()
    {
        // With nothing registered, the frame skips the video query.
        if (mAllLockObjectList.Count == 0)
            return;

        // 从GM里 获得视频广告的状态 (状态为true会打开所有的getFree锁)
        bool isVideoReady = WJUtils.IsGetFreeRewardVideoReady(true);

        foreach (LockObject lockObj in mAllLockObjectList)
        {
            // Objects keyed "Deco" follow the decoration purchase, all others the tools purchase.
            // SetState ignores unchanged states, so calling it every frame only dirties objects
            // whose state actually changes.
            if (lockObj.IapKey == "Deco")
            {
                // IAP购买状态也从GM里获得判断 (但分开装饰和道具判断，不是判断一个内购，而是判断全道具&Deco两个内购)
                lockObj.SetState(mIsDecoUnlock, isVideoReady);
            }
            else
            {
                lockObj.SetState(mIsToolUnlock, isVideoReady);
            }
            
        }
    }
}
