/*
 * Animates a UILabel's integer toward ResultValue. Every TickTime seconds mValue moves a
 * JumpyFactor share of the remaining gap, at least 1, and the label shows PrefixStr, the value and
 * SuffixStr. SetCurValue jumps instantly, and changing ResultValue starts the count.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class JumpyNumber : MonoBehaviour
{
    protected int mValue;
    protected float mTickDelta;
    protected UILabel mValueLab;
    public int ResultValue;
    public float TickTime = 0.1f;
    public float JumpyFactor = 0.2f;
    public string PrefixStr = string.Empty;
    public string SuffixStr = string.Empty;

    private void Start()
    {
        mValueLab = GetComponent<UILabel>();
        // When ResultValue already equals mValue no tick will write the label, so it is written
        // once here.
        if (ResultValue == mValue)
            mValueLab.text = PrefixStr + mValue.ToString() + SuffixStr;
    }

    private void Update()
    {
        mTickDelta += Time.deltaTime;
        if (mTickDelta > TickTime)
        {
            // Resetting to 0 rather than subtracting TickTime drops any excess time, so at most
            // one step happens per frame.
            mTickDelta = 0;
            if (ResultValue != mValue)
            {
                int diff = ResultValue - mValue;
                // The step is at least 1, so the value always reaches the target: going from 0 to
                // 100 with factor 0.2 shows 20, 36, 48 and so on, ending with steps of 1. diff /
                // |diff| is +1 or -1 in integer division, which sets the direction.
                int plus = Mathf.Max(1, (int)(Mathf.Abs(diff) * JumpyFactor));
                plus *= (diff / Mathf.Abs(diff));
                mValue += plus;
                mValueLab.text = PrefixStr + mValue.ToString() + SuffixStr;
                if (Common.IsPlaySoundEffect("Common:clock"))
                {
                    Common.PlaySoundEffect("Common:clock");
                }
            }
        }
    }

    /// <summary>
    /// 设置当前值，无跳动动画
    /// </summary>
    public void SetCurValue(int v)
    {
        mValue = v;
        if (mValueLab == null)
            mValueLab = GetComponent<UILabel>();
        mValueLab.text = PrefixStr + mValue.ToString() + SuffixStr;
    }
}
