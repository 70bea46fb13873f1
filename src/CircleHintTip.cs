/*
 * Spins the hint sprite one full turn over the base class's duration, fading it in 0.15 s after
 * the start and out over the last 0.15 s. When the spin ends, repeatForver decides the next step:
 * either wait restartDelay and rebuild the sequence, or kill it and deactivate the object.
 */
using UnityEngine;
using DG.Tweening;

public class CircleHintTip : TipActionBase
{

	private UISprite sp;

	private void Awake()
	{
		this.sp = gameObject.GetComponent<UISprite>();
		// Starting hidden lets the delayed fade-in be the first thing shown.
		this.sp.alpha = 0f;
	}

	protected override void MainAction()
	{
		s2 = DOTween.Sequence();

		s2.AppendCallback
		(
			()=>
			{
				//do nothing
			}
		);

		s2.Append(transform.DORotate(new Vector3(0f, 0f, -360f), duration, RotateMode.FastBeyond360).SetEase(Ease.Linear));

		s2.Insert(0.15f, DOTween.ToAlpha(()=> sp.color, x=> sp.color = x, 1f, 0.15f));
		s2.Insert(duration - 0.15f, DOTween.ToAlpha(()=> sp.color, x=> sp.color = x, 0f, 0.15f));//延迟显示及消失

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

	public override	void	StopTip()
	{
		base.StopTip();

		this.sp.alpha = 0f;
		// Resetting alpha and angle means the next play starts hidden and unrotated.
		this.transform.eulerAngles = Vector3.zero;
	}

}
