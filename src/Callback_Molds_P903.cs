/*
 * Lets the player drag a row of mold targets sideways, fling it with inertia and click a mold to
 * send it flying into the current cake. Start wires the touch handlers and turns touching off with
 * a "CanTouch" user-data flag on the target parent, so nothing responds until that flag becomes
 * true. Drag positions are bounded by "RightPosition" and "LeftPosition" vectors kept as user
 * data. Tweens tagged "EdgeBack" (springing back inside the bounds) and "EndMove" (inertia) are
 * looked up by id to decide which motion may run.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Callback_Molds_P903 : MonoBehaviour
{
    public Transform m_ParentOfTargets;
    public Animator m_SceneAnimator;
    public P903 m_P903;

    // Use this for initialization
    void Start()
    {
        // GetComponentsInChildren without includeInactive returns the parent itself plus active
        // descendants only, so inactive molds get no handlers.
        Transform[] childs = m_ParentOfTargets.GetComponentsInChildren<Transform>();

        foreach (Transform child in childs)
        {
            EventListener_NGUI listener = child.GetComponent<EventListener_NGUI>();

            if (listener)
            {
                listener.onTouchBegan += OnBegan;
                listener.onTouchMoved += OnMoved;
                listener.onTouchEnded += OnEnded;
                listener.onClick += OnClick;
            }
        }

        DataManagerShortcuts.SaveUserData(m_ParentOfTargets.gameObject, "CanTouch", false);
    }

    public bool OnBegan(GameObject go, EventData_NGUI data)
    {
        // The cast assumes the flag was stored, which Start guarantees.
        bool result = (bool)DataManagerShortcuts.GetUserData(m_ParentOfTargets.gameObject, "CanTouch");

        if (!result)
        {
            return false;
        }

        // Killing any running inertia tween lets a new drag take over instead of fighting the old
        // fling.
        List<Tween> tweens = DOTween.TweensById("EndMove");

        if (tweens != null)
        {
            foreach (Tween tween in tweens)
            {
                tween.Kill();
            }
        }

        return true;
    }

    public void OnMoved(GameObject go, EventData_NGUI data)
    {
        go.transform.parent.position += new Vector3(data.deltaInWorld.x, 0, 0);
        // Right is the lower bound and Left the upper, each widened by 100 for rubber-band
        // overshoot; with Right.x = -300 and Left.x = 0 the row may be dragged between -400 and
        // 100.
        go.transform.parent.localPosition = new Vector3(
            Mathf.Clamp(go.transform.parent.localPosition.x,
                ((Vector3)DataManagerShortcuts.GetUserData(go.transform.parent.gameObject, "RightPosition")).x
                - 100,
                ((Vector3)DataManagerShortcuts.GetUserData(go.transform.parent.gameObject, "LeftPosition")).x
                + 100),
            go.transform.parent.localPosition.y,
            go.transform.parent.localPosition.z
        );
    }

    public void OnEnded(GameObject go, EventData_NGUI data)
    {
        // Speed is the last frame's world delta per second, capped at ±2. For example, 0.05 over
        // 0.02 s gives 2.5, clamped to 2.
        float xSpeed = Mathf.Clamp(data.deltaInWorld.x / Time.deltaTime, -2, 2);
        // numSpeed runs from 0 to 4, so the fling below moves at most 4 × 0.25 = 1 world unit over
        // one second.
        float numSpeed = Mathf.Abs(xSpeed / 0.5f);

        if (!DOTween.IsTweening("EdgeBack"))
        {
            Vector3 rightPos = (Vector3)DataManagerShortcuts.GetUserData(m_ParentOfTargets.gameObject, "RightPosition");
            Vector3 leftPos = (Vector3)DataManagerShortcuts.GetUserData(m_ParentOfTargets.gameObject, "LeftPosition");
            Tweener move = null;

            // A row past either bound springs back to it in 0.5 s, and tagging that tween
            // "EdgeBack" blocks the inertia step below.
            if (m_ParentOfTargets.localPosition.x < rightPos.x)
            {
                move = m_ParentOfTargets.DOLocalMove(rightPos, 0.5f).SetEase(Ease.OutCirc);
            }
            else if (m_ParentOfTargets.localPosition.x > leftPos.x)
            {
                move = m_ParentOfTargets.DOLocalMove(leftPos, 0.5f).SetEase(Ease.OutCirc);
            }

            if (move != null) {
                move.id = "EdgeBack";
            }
        }

        if (!DOTween.IsTweening("EdgeBack"))
        {
            Tweener endMove = go.transform.parent.DOBlendableMoveBy(new Vector3(Mathf.Sign(xSpeed) * numSpeed * 0.25f,
                0, 0), 1.0f).SetEase(Ease.OutCirc);
            // Each frame the inertia result is clamped to the exact bounds, with no 100 margin,
            // unless a spring-back has started meanwhile.
            endMove.OnUpdate(() =>
            {
                if (!DOTween.IsTweening("EdgeBack"))
                {
                    go.transform.parent.localPosition = new Vector3(
                        Mathf.Clamp(go.transform.parent.localPosition.x,
                            ((Vector3)DataManagerShortcuts.GetUserData(go.transform.parent.gameObject, "RightPosition")).x,
                            ((Vector3)DataManagerShortcuts.GetUserData(go.transform.parent.gameObject, "LeftPosition")).x),
                        go.transform.parent.localPosition.y,
                        go.transform.parent.localPosition.z
                    );
                }
            });
            endMove.id = "EndMove";
        }
    }

    public void OnClick(GameObject go, EventData_NGUI data)
    {
        if (!HfUtils.IsPointInUIWidghtRecursion(go, data.touchWorldPosition))
        {
            return;
        }

        // This flag is read from the clicked mold's parent, while Start and the finish branches
        // write it on m_ParentOfTargets.
        if (!(bool)DataManagerShortcuts.GetUserData(go.transform.parent.gameObject, "CanTouch"))
        {
            return;
        }

        if (m_P903.IsFinished())
        {
            return;
        }

        if (CandyUtils.CheckItemLock(go))
        {
            return;
        }

        Common.PlaySoundEffect("Common:01");

        P903.CurrentGameName current = (P903.CurrentGameName)DataManager.GetInstance().GetSceneData("CurrentGameName");

        // For these three cakes, once the mold has flown, the molds animate out, the sprite
        // advances to the dish cake's FinishedCount + 1 and they animate back in. If the game has
        // finished, touching is switched off and the finish callback runs instead.
        if (current == P903.CurrentGameName.CREAM_CAKE || current == P903.CurrentGameName.DOLL_CAKE
            || current == P903.CurrentGameName.TART)
        {
            TweenCallback callback = () =>
            {
                TweenCallback tempCallback = () =>
                {
                    GameObject dishCake = (GameObject)DataManagerShortcuts.GetUserData(m_P903, "DishCake");

                    m_P903.ChangeMoldsSprite((int)DataManagerShortcuts.GetUserData(dishCake, "FinishedCount") + 1);
                    m_P903.AnimationIn("Molds", null);
                };

                if (!m_P903.IsFinished())
                {
                    m_P903.AnimationOut("Molds", tempCallback);
                }
                else
                {
                    DataManagerShortcuts.SaveUserData(m_ParentOfTargets.gameObject, "CanTouch", false);
                    m_P903.FinishedCallback();
                }
            };

            m_P903.MoldFly(go, callback);
        }

        if (current == P903.CurrentGameName.CUP_CAKE)
        {
            TweenCallback callback = () =>
            {
                if (m_P903.IsFinished())
                {
                    DataManagerShortcuts.SaveUserData(m_ParentOfTargets.gameObject, "CanTouch", false);
                    m_P903.FinishedCallback();
                }
            };

            // Cup-cake molds are stacked. The "_3" child flies first if active, then "_2", then
            // the mold itself, and only the finish check follows.
            if (HfUtils.GetChildByName(go.transform, go.name + "_3").gameObject.activeSelf)
            {
                m_P903.MoldFly(HfUtils.GetChildByName(go.transform, go.name + "_3").gameObject,
                    callback);
            }
            else if (HfUtils.GetChildByName(go.transform, go.name + "_2").gameObject.activeSelf)
            {
                m_P903.MoldFly(HfUtils.GetChildByName(go.transform, go.name + "_2").gameObject,
                    callback);
            }
            else
            {
                m_P903.MoldFly(go, callback);
            }
        }
    }
}
