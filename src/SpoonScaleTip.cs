/*
 * Pulses the spoon's scale six times between its Awake-time scale and scaleRatio times it, with
 * each half taking duration. When the pulses end, the tip either waits restartDelay and runs again
 * or kills the sequence and deactivates the object.
 */
using UnityEngine;
using DG.Tweening;

public class SpoonScaleTip : TipActionBase
{
	/// <summary>
	/// The rest scale is captured in Awake; StopTip restores it so stopping mid-pulse does not
	/// leave the spoon enlarged.
	/// </summary>
	private Vector3 savedScale;
	
	/// <summary>
	/// With the default 1.05, each pulse peak is 5% larger than the rest scale.
	/// </summary>
	public float scaleRatio = 1.05f;

	private void Awake()
	{
		this.savedScale = gameObject.transform.localScale;
	}

	protected override void MainAction()
	{
		s2 = DOTween.Sequence();

		s2.Append(transform.DOScale(savedScale * scaleRatio, duration));
		s2.Append(transform.DOScale(savedScale * 1f, duration));

		s2.Append(transform.DOScale(savedScale * scaleRatio, duration));
		s2.Append(transform.DOScale(savedScale * 1f, duration));

		s2.Append(transform.DOScale(savedScale * scaleRatio, duration));
		s2.Append(transform.DOScale(savedScale * 1f, duration));

		s2.Append(transform.DOScale(savedScale * scaleRatio, duration));
		s2.Append(transform.DOScale(savedScale * 1f, duration));
		
		s2.Append(transform.DOScale(savedScale * scaleRatio, duration));
		s2.Append(transform.DOScale(savedScale * 1f, duration));
		
		s2.Append(transform.DOScale(savedScale * scaleRatio, duration));
		s2.Append(transform.DOScale(savedScale * 1f, duration));

		// With repeatForver, the wait runs in s3, and MainAction then builds a fresh s2.
		s2.OnComplete(
			()=>
			{
				if(repeatForver)
				{
					s3 = DOTween.Sequence();
					s3.AppendInterval(restartDelay);
					s3.OnComplete
						(
							()=>
							{
								MainAction();
								s3 = null;
							}
						);
				}
				else
				{					
					s2.Kill(false);
					s2 = null;
					gameObject.SetActive(false);
				}
			}
		);
	}

	public override	void	PlayTip()
	{
		base.PlayTip();
	}

	public override	void	StopTip()
	{
		base.StopTip();
		gameObject.transform.localScale = savedScale;
	}

}
