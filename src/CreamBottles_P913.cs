/*
 * Runs a slide-in panel of eight cream bottle icons that the player uses to trace dot-to-dot
 * graphs: dragging a bottle out to the left, or clicking it, puts a rotated clone on a high-depth
 * panel, and moving the clone's "drawPos" child over the numbered dots of the matching "draw"
 * graph joins them in order. Awake finds the bottles and scroll view, and Start then wires the
 * listeners, builds the yellow guide lines and slides the panel in. ShowGraph and ResetGraph fill
 * m_CurrentGraph, m_CurrentEndPointList and m_FinishedEndPointNumList, and the move handlers read
 * them. The "CanTouch" flag on the scroll view acts as a gate shared by every handler, and
 * user-data keys on bottles and clones link each clone to its source. Joining the last dot
 * enlarges and fades the graph and raises onDrawFinish with the bottle's number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 拖膏
/// </summary>
public class CreamBottles_P913 : MonoBehaviour
{
	// 連連看的每段終點牆上的標記prefab(不是很好)
	public GameObject m_LineOriginal;
	// 所有的連連看物件的所有parent
	public GameObject m_GraphsParent;
	// mask (light效果UI的下一層的不可觸發的黑mask)
	public GameObject m_Mask;
	
	// 各個膏瓶
	GameObject[] m_Bottles;
	// 整個ScrollView，EventListner_NGUI需要
	UIScrollView m_ScrollView;
	// 目前可以拖的屬瓶Prefab
	GameObject m_OutBottle;
	// 目前要畫的連連看
	GameObject m_CurrentGraph;
	// 目前要畫的連連看的終點牆面
	List<GameObject> m_CurrentEndPointList;
	// 已經連到的地方
	List<int> m_FinishedEndPointNumList;
	
	/// <summary>
	/// 連連看的畫線時，使目前連結點以下的顯示正常(不是mask)的ClonePanel的depth
	/// </summary>
	public int m_ClonePanleDepth = 2000;

	// 畫完的時候class style (callback無法在外面設成fade out)
	public delegate void DrawFinishDelegate(int type);
	// 畫完的時候的function
	public event DrawFinishDelegate onDrawFinish;
	
	/// <summary>
	/// Awake runs before Start, so m_Bottles and m_ScrollView are filled before InitGameObjects and
	/// AnimationIn use them.
	/// </summary>
	void Awake()
	{
		InitSceneData();
	}
	
	void Start()
	{
		// InitGameObjects already ends with AnimationIn; the DOKill at the start of AnimationIn
		// cancels that first move, so the move and callback started by the next line are the ones
		// that finish.
		InitGameObjects();
		AnimationIn();
	}
	
	/// <summary>
	/// 初始化各物和往中間走出的位置
	/// </summary>
	void InitSceneData()
	{
		// The array has fixed length eight, and each slot must find its child: icon_cream{i} goes
		// into slot i-1, so "icon_cream3" lands in m_Bottles[2].
		m_Bottles = new GameObject[8];
		
		// 抓到GameObject
		for (int i=1; i<=8; ++i)
		{
			m_Bottles[i-1] = HfUtils.GetChildByNameRecursion(transform, string.Format("icon_cream{0}", i)).gameObject;
		}
		
		// Every touch handler reads and writes the "CanTouch" user data on this scroll view's
		// GameObject and toggles its enabled state.
		m_ScrollView = HfUtils.GetChildByNameRecursion(transform, "Scroll View").GetComponent<UIScrollView>();
	}
	
	/// <summary>
	/// 初始化ICON往中間走出的位置和畫出連連看的牆面
	/// </summary>
	void InitGameObjects()
	{
		InitCreamBottlesListener();
		
		// "CanTouch" is the shared gate that OnBottleTouchBegan and OnBottleClick check; it must
		// be saved before any touch, because they cast it straight to bool.
		m_ScrollView.gameObject.SaveUserData("CanTouch", true);
		m_ScrollView.enabled = true;
		
		// InPosition is the editor-placed position. The panel is then pushed 371 units right and
		// that spot is saved as OutPosition, so a local position of (0,0,0) gives In (0,0,0) and
		// Out (371,0,0). Running this method a second time would save the shifted spot as
		// InPosition.
		gameObject.SaveUserData("InPosition", gameObject.transform.localPosition);
		gameObject.transform.localPosition += new Vector3(371, 0, 0);
		gameObject.SaveUserData("OutPosition", gameObject.transform.localPosition);
		
		// 連連看(牆)
		if (m_GraphsParent)
		{
			// For each "draw" graph, consecutive dots are joined by permanent yellow guide lines.
			// With four dots the loop runs i=1..3 and draws dot1-dot2, dot2-dot3 and dot3-dot4.
			// The dots must be numbered from 1 without gaps, or GetChildByName misses one.
			List<Transform> allGraphTransforms = m_GraphsParent.transform.GetChildrenByNameStartsWith("draw");
			foreach(Transform graphTransform in allGraphTransforms)
			{
				List<Transform> dotTrans = graphTransform.GetChildrenByNameStartsWith("dot");
				for (int i=1; i<dotTrans.Count; ++i)
				{
					Transform dot1 = graphTransform.GetChildByName(string.Format("dot{0}", i));
					Transform dot2 = graphTransform.GetChildByName(string.Format("dot{0}", i+1));
					// Depth two below the dot keeps the yellow guide under the green lines, which
					// use depth minus one. The name "yellowLine" is what ResetGraph keeps when it
					// clears a graph.
					AddLine(graphTransform.gameObject,
					        dot1.position,
					        dot2.position,
					        dot1.GetComponent<UISprite>().depth - 2,
					        new Color(1, 1, 0, 1),
					        "yellowLine");
				}
			}
		}
		AnimationIn();
	}
	
	/// <summary>
	/// 使膏瓶的Prefab可以被拖動
	/// </summary>
	void InitCreamBottlesListener()
	{
		// EventListener_NGUI is optional on a bottle, but LockObject is used without a check, so
		// each bottle must carry one.
		foreach(GameObject bottle in m_Bottles)
		{
			EventListener_NGUI eventListener = bottle.GetComponent<EventListener_NGUI>();
			if (eventListener)
			{
				eventListener.onTouchBegan += OnBottleTouchBegan;
				eventListener.onTouchMoved += OnBottleTouchMoved;
				eventListener.onTouchEnded += OnBottleTouchEnded;
				eventListener.onClick += OnBottleClick;
			}
			// 多上鎖
			LockObject lockObject = bottle.GetComponent<LockObject>();
			// The lock key is built from the number GetNumberIntFromString takes out of the
			// bottle's name, the same extraction the handlers use to pick the "draw" graph.
			lockObject.GetFreeKey = "913:cream:" + bottle.name.GetNumberIntFromString();
		}
		
		// 使用clone的Panel使框框在要畫遊戲上面
		GameObject bgPanel = GameObject.Find("bgPanel");
		Transform nowPanelTrans = bgPanel.transform.GetChildByName(string.Format("(depth_{0})", m_ClonePanleDepth));
		if (nowPanelTrans == null)
		{
			GameObject newPanel = new GameObject(string.Format("(depth_{0})", m_ClonePanleDepth));
			newPanel.transform.parent = bgPanel.transform;
			newPanel.transform.localScale = Vector3.one;
			UIPanel panel = newPanel.AddComponent<UIPanel>();
			panel.depth = m_ClonePanleDepth;
			// Layer 5 is Unity's built-in UI layer.
			panel.gameObject.layer = 5;
		}
	}
	
	/// <summary>
	/// 禁止scrollView滑動(固定是goScrollViewNGUI，故理直接抓成員指標使用)
	/// </summary>
	/// <returns><c>true</c>, if began was touch mored, <c>false</c> otherwise.</returns>
	/// <param name="go">Go.</param>
	/// <param name="data">Data.</param>
	bool OnBottleTouchBegan(GameObject go, EventData_NGUI data)
	{
		// Returning false refuses the touch while the gate is closed. Otherwise the gate is closed
		// here, so no second bottle can start while this touch lasts.
		if (!(bool)(m_ScrollView.gameObject.GetUserData("CanTouch")))
		{
			return false;
		}
		m_ScrollView.gameObject.SaveUserData("CanTouch", false);
		return true;
	}
	
	/// <summary>
	/// 底下有筆剎碰到牆就會停掉
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="data">Data.</param>
	void OnBottleTouchMoved(GameObject go, EventData_NGUI data)
	{
		// The first branch runs until the drag counts as leaving to the left. "DragOutLeft" then
		// marks the bottle as having spawned a clone, and later moves take the else branch and
		// only steer that clone.
		if (!go.ContainsUserData("DragOutLeft"))
		{
			// The three fixed thresholds are passed through unchanged to IsDragOutLeft, which
			// makes the decision.
			if (data.IsDragOutLeft(0.052083336f, 0.13020834f, 0.026041668f))
			{
				// The list stops scrolling once the drag turns into a draw gesture.
				m_ScrollView.enabled = false;
				
				// 被上鎖
				if (CandyUtils.CheckItemLock(go))
				{
					go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
					m_ScrollView.gameObject.SaveUserData("CanTouch", true);
					m_ScrollView.enabled = true;
					return;
				}
				
				go.SaveUserData("DragOutLeft", true);
				
				// The clone is made with worldPositionStays true, so it keeps its on-screen spot
				// while moving into the top panel. It is stored on the bottle as "OutSprite", and
				// later moves and the end handler find it there.
				GameObject outSprite = Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanleDepth)).transform, true) as GameObject;
				go.SaveUserData("OutSprite", outSprite);
				
				// The original is hidden, and the clone's collider is turned off. The drag keeps
				// arriving on the original's listener, which moves the clone in the else branch.
				go.GetComponent<UISprite>().enabled = false;
				outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
				// Over 0.2 s the clone turns to 90°, grows by 1.1 and slides under the finger. The
				// move is blendable, so the per-frame deltas added later combine with it.
				outSprite.transform.DORotate(new Vector3(0, 0, 90), 0.2f, RotateMode.Fast);
				outSprite.transform.DOScale(outSprite.transform.localScale * 1.1f, 0.2f);
				outSprite.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position, 0.2f);
				
				// Only one clone may be out at a time. An earlier clicked clone is locked, and its
				// end handler is forced, which sends it home, starts HideGraph and HideMask, and
				// clears m_OutBottle. ShowGraph and ShowMask must run after this, because they
				// kill those hide tweens before the tweens can deactivate the graph or mask and
				// null the new lists.
				if (m_OutBottle)
				{
					m_OutBottle.SaveUserData("OutCanTouch", false);
					m_OutBottle.GetComponent<EventListener_NGUI>().ExecuteEnded();
				}
				m_OutBottle = outSprite;
				
				if (m_GraphsParent)
				{
					int graphIndex = go.name.GetNumberIntFromString();
					ShowGraph(graphIndex);
					
					ShowEndPointTips();
				}
				if (m_Mask)
				{
					ShowMask();
				}
				// The voice hint plays once per panel instance, since "DrawHintVo" is never
				// removed.
				if (!gameObject.ContainsUserData("DrawHintVo"))
				{
					gameObject.SaveUserData("DrawHintVo", true);
					Common.PlaySoundEffect("Candy:p005_vo09");
				}
				Common.PlaySoundEffect("Common:01");
				
				outSprite.GetComponent<UIButtonScale>().enabled = false;
			}
		}
		else
		{
			// The clone is looked up again on every move; "OutSprite" and "DragOutLeft" are
			// cleared together only when a return tween completes.
			if (!go.ContainsUserData("OutSprite"))
				return;
			
			GameObject outSprite = go.GetUserData("OutSprite") as GameObject;
			outSprite.transform.position += data.deltaInWorld;
			
			if (m_GraphsParent && m_CurrentGraph)
			{
				// Hit tests use the clone's "drawPos" child as the pen tip, not the finger
				// position.
				Transform drawPos = outSprite.transform.GetChildByName("drawPos");
				foreach(GameObject dot in m_CurrentEndPointList)
				{
					// The dot number is the text after "dot", so "dot12" gives 12. int.Parse
					// throws if a child named with "dot" lacks a numeric suffix.
					int pointNum = int.Parse(dot.name.Substring(3, dot.name.Length - 3));
					if (dot.IsPointInUIWidght(drawPos.position))
					{
						// The first dot joined must be an end of the path. With five dots only
						// dot1 or dot5 can start it, and the start sets the direction for the
						// rest.
						if (m_FinishedEndPointNumList.Count == 0)
						{
							if (pointNum == 1 || pointNum == m_CurrentEndPointList.Count)
							{
								Debug.Log("Point" + pointNum);
								GameObject newTouchObject = Resources.Load<GameObject>("Particles/p005touch") as GameObject;
								GameObject newObj = Instantiate(newTouchObject, dot.transform, false) as GameObject;
								newObj.transform.position = dot.transform.position;
								newObj.GetComponent<ParticleSystem>().Play();
								Common.PlaySoundEffect(string.Format("P002:sfx_04_{0}", 1));
								
								dot.GetComponent<UISprite>().spriteName = "dotB";
								m_FinishedEndPointNumList.Add(pointNum);
								HideEndPointTips();
								break;
							}
						}
						else if ( (m_FinishedEndPointNumList[0] == 1 && pointNum == (m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] + 1)) ||
						         (m_FinishedEndPointNumList[0] != 1 && pointNum == (m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] - 1)) )
						{
							Debug.Log("Point" + pointNum);
							GameObject newTouchObject = Resources.Load<GameObject>("Particles/p005touch") as GameObject;
							GameObject newObj = Instantiate(newTouchObject, dot.transform, false) as GameObject;
							newObj.transform.position = dot.transform.position;
							newObj.GetComponent<ParticleSystem>().Play();
							// Before the add, Count is the number already joined, so the nth dot
							// joined plays sound n; the second dot plays "_2".
							Common.PlaySoundEffect(string.Format("P002:sfx_04_{0}", m_FinishedEndPointNumList.Count + 1));
							
							dot.GetComponent<UISprite>().spriteName = "dotB";
							
							Transform preDotTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
							// A fixed green segment runs from the last joined dot to this one, one
							// depth below the dot. It is named "addLine", so the next ResetGraph
							// destroys it.
							AddLine(m_CurrentGraph,
							        preDotTrans.position,
							        dot.transform.position,
							        dot.GetComponent<UISprite>().depth-1,
							        new Color(0, 1, 0, 1),
							        "addLine");
							
							m_FinishedEndPointNumList.Add(pointNum);
							
							// Finishing removes the rubber-band line and breaks the gesture, so
							// OnBottleTouchEnded will not also send the clone back and hide the
							// graph. The clone is then returned by tween, the graph grows and
							// fades, and onDrawFinish gets the bottle's number after the fade.
							if (m_FinishedEndPointNumList.Count == m_CurrentEndPointList.Count)
							{
								Debug.Log("DrawFinish");
								DestroyDisplayLine(outSprite.transform.parent.gameObject);
								// 停止拉不必要的Ended動作
								go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
								// 結束畫
								outSprite.transform.DORotateQuaternion(go.transform.rotation, 0.2f);
								outSprite.transform.DOScale(go.transform.localScale, 0.2f);
								outSprite.transform.DOMove(go.transform.position, 0.2f).OnComplete( ()=> {
									GameObject.Destroy(outSprite);
									go.GetComponent<UISprite>().enabled = true;
									go.RemoveUserData("OutSprite");
									go.RemoveUserData("DragOutLeft");
								});
								GraphLargenFade( ()=> {
									int graphIndex = go.name.GetNumberIntFromString();
									if (onDrawFinish != null)
									{
										onDrawFinish(graphIndex);
									}
								});
								
								
								HideMask();
							}
							// The break limits each move event to joining at most one dot.
							break;
						}
					}
				}
				// While some but not all dots are joined, a half-transparent preview line runs
				// from the last joined dot to the pen tip. It lives on the clone's parent panel
				// and is reused through its "displayLine" name.
				if (m_FinishedEndPointNumList != null && m_FinishedEndPointNumList.Count > 0 && m_FinishedEndPointNumList.Count < m_CurrentEndPointList.Count)
				{
					Transform preDotTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
					DisplayLine(outSprite.transform.parent.gameObject,
					            preDotTrans.position,
					            drawPos.position,
					            outSprite.GetComponent<UISprite>().depth - 1,
					            new Color(0, 1, 0, 0.5f));
				}
			}
		}
	}
	
	/// <summary>
	/// When the drag never left the list there is no clone, so only the gate is reopened. Otherwise
	/// the clone tweens back to the bottle's pose over 0.2 s, and the flags and scroll view are
	/// restored only once it arrives.
	/// </summary>
	void OnBottleTouchEnded(GameObject go, EventData_NGUI data)
	{
		if (!go.ContainsUserData("OutSprite"))
		{
			m_ScrollView.gameObject.SaveUserData("CanTouch", true);
			return;
		}
		
		GameObject outSprite = go.GetUserData("OutSprite") as GameObject;
		outSprite.transform.DORotateQuaternion(go.transform.rotation, 0.2f);
		outSprite.transform.DOScale(go.transform.localScale, 0.2f);
		outSprite.transform.DOMove(go.transform.position, 0.2f).OnComplete( ()=> {
			GameObject.Destroy(outSprite);
			go.GetComponent<UISprite>().enabled = true;
			m_ScrollView.enabled = true;
			go.RemoveUserData("OutSprite");
			go.RemoveUserData("DragOutLeft");
			m_ScrollView.gameObject.SaveUserData("CanTouch", true);
		});
		
		if (m_GraphsParent)
		{
			HideGraph();
		}
		if (m_Mask)
		{
			HideMask();
		}
		// The preview line sits on the clone's parent, the same object DisplayLine was given.
		DestroyDisplayLine(outSprite.transform.parent.gameObject);
	}
	
	/// <summary>
	/// 在中間出現可多畫線的粉色瓶子
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="data">Data.</param>
	void OnBottleClick(GameObject go, EventData_NGUI data)
	{
		// A click needs the gate open, but unlike a drag it does not close it.
		if (!(bool)(m_ScrollView.gameObject.GetUserData("CanTouch")))
		{
			return;
		}
		
		if (CandyUtils.CheckItemLock(go))
		{
			return;
		}
		// The clone is made before the old one is ended, and m_OutBottle is replaced only after
		// ExecuteEnded, because that handler sets m_OutBottle to null.
		GameObject newOutSprite = Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanleDepth)).transform, true) as GameObject;
		if (m_OutBottle)
		{
			m_OutBottle.SaveUserData("OutCanTouch", false);
			m_OutBottle.GetComponent<EventListener_NGUI>().ExecuteEnded();
		}
		m_OutBottle = newOutSprite;
		
		// The graph must be shown before the tween math below, because the target spot is the
		// current graph's dot1.
		if (m_GraphsParent)
		{
			int graphIndex = go.name.GetNumberIntFromString();
			ShowGraph(graphIndex);
			
			ShowEndPointTips();
		}
		if (m_Mask)
		{
			ShowMask();
		}
		
		go.GetComponent<UISprite>().enabled = false;
		
		UISprite newUISprite = newOutSprite.GetComponent<UISprite>();
		float degree = 90;
		float newScale = 1.1f;
		
		newOutSprite.transform.DORotate(new Vector3(0, 0, degree), 0.2f, RotateMode.Fast);
		newOutSprite.transform.DOScale(newOutSprite.transform.localScale * newScale, 0.2f);
		// Without a graph the target equals the current tip, so only the rotation and scale
		// corrections apply and the tip stays where it is.
		Vector3 endPoint = m_CurrentGraph ? m_CurrentGraph.transform.GetChildByName("dot1").position : newOutSprite.transform.GetChildByName("drawPos").transform.position;
		Vector3 drawPointPosition = newOutSprite.transform.GetChildByName("drawPos").transform.position;
		// The move places the tip exactly on dot1 after the clone turns to 90° and scales by s
		// about its pivot. The sum is (dot1 - tip) + (f - Rf) + (Rf - sRf), where f is the
		// pivot-to-tip offset, so the final tip is pivot + move + sRf = dot1. For example, with z
		// = 0, f = (0,-10) and s = 1.1, the rotated and scaled offset is (11,0), which the move
		// subtracts.
		Vector3 mvFromDrawPosToCenter = endPoint - drawPointPosition;
		Vector3 fromOriToDrawPos = drawPointPosition - newOutSprite.transform.position;
		Quaternion drawRotate = Quaternion.AngleAxis(degree - newOutSprite.transform.eulerAngles.z, new Vector3(0, 0, 1));
		Vector3 resultFromOriToDrawPos = drawRotate * fromOriToDrawPos;
		Vector3 offsetPos = fromOriToDrawPos - resultFromOriToDrawPos;
		
		Vector3 newFromOriToDrawPos = fromOriToDrawPos * newScale;
		Quaternion newDrawRotate = Quaternion.AngleAxis(degree - newOutSprite.transform.eulerAngles.z, new Vector3(0, 0, 1));
		Vector3 newResultFromOriToDrawPos = drawRotate * newFromOriToDrawPos;
		Vector3 newOffsetPos = resultFromOriToDrawPos - newResultFromOriToDrawPos;
		
		newOutSprite.transform.DOBlendableMoveBy(mvFromDrawPosToCenter+offsetPos+newOffsetPos, 0.2f);
		
		// UIDragScrollView is turned off so the clone's drag does not scroll the list. The clone
		// then gets its own handlers and stays linked to its source bottle through "Original".
		newOutSprite.GetComponent<UIDragScrollView>().enabled = false;
		EventListener_NGUI newEventListener = newOutSprite.GetComponent<EventListener_NGUI>();
		newEventListener.onTouchBegan += OnOutBottleTouchBegan;
		newEventListener.onTouchMoved += OnOutBottleTouchMoved;
		newEventListener.onTouchEnded += OnOutBottleTouchEnded;
		
		// "OutCanTouch" lets the clone accept a single drag. It is also cleared when a newer clone
		// replaces this one.
		newOutSprite.SaveUserData("OutCanTouch", true);
		newOutSprite.SaveUserData("Original", go);

		if (!gameObject.ContainsUserData("DrawHintVo"))
		{
			gameObject.SaveUserData("DrawHintVo", true);
			Common.PlaySoundEffect("Candy:p005_vo09");
		}
		Common.PlaySoundEffect("Common:01");
		
		newOutSprite.GetComponent<UIButtonScale>().enabled = false;
	}
	
	/// <summary>
	/// 使可多畫的粉色瓶子可以拖動
	/// </summary>
	/// <returns><c>true</c>, if sprite touch began was outed, <c>false</c> otherwise.</returns>
	/// <param name="go">Go.</param>
	/// <param name="data">Data.</param>
	bool OnOutBottleTouchBegan(GameObject go, EventData_NGUI data)
	{
		// The first touch on a clicked clone closes "OutCanTouch", so only one drag is accepted.
		// Its end handler then sends the clone home for good.
		if (!(bool)(go.GetUserData("OutCanTouch")))
		{
			return false;
		}
		
		go.SaveUserData("OutCanTouch", false);
		
		// The clone slides to the finger over 0.1 s under an id, so OnOutBottleTouchEnded can kill
		// this tween before starting the return.
		Tweener beganMove = go.transform.DOBlendableMoveBy(
			data.touchWorldPosition - go.transform.position,
			0.1f);
		beganMove.SetId("OutSpriteBeganMove");
		if (m_GraphsParent && m_CurrentGraph)
		{
			// While the slide runs, onUpdate redraws the preview line, since no move events arrive
			// to do it. The check is repeated inside because a hide tween can null the graph
			// fields before the slide ends.
			beganMove.onUpdate = ()=>{
				if (m_GraphsParent && m_CurrentGraph)
				{
					Transform drawPos = go.transform.GetChildByName("drawPos");
					if (m_FinishedEndPointNumList != null && m_FinishedEndPointNumList.Count > 0 && m_FinishedEndPointNumList.Count < m_CurrentEndPointList.Count)
					{
						Transform preDotTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
						DisplayLine(go.transform.parent.gameObject,
						            preDotTrans.position,
						            drawPos.position,
						            go.GetComponent<UISprite>().depth - 1,
						            new Color(0, 1, 0, 0.5f));
					}
				}
			};
			
			// The click already placed the tip on dot1, so dot1 is counted as joined here. That
			// fixes the rising direction for OnOutBottleTouchMoved.
			Transform dotTrans = m_CurrentGraph.transform.GetChildByName("dot1");
			int pointNum = int.Parse(dotTrans.name.Substring(3, dotTrans.name.Length - 3));
			dotTrans.GetComponent<UISprite>().spriteName = "dotB";
			m_FinishedEndPointNumList.Add(pointNum);
			HideEndPointTips();
			
			GameObject newTouchObject = Resources.Load<GameObject>("Particles/p005touch") as GameObject;
			GameObject newObj = Instantiate(newTouchObject, dotTrans.transform, false) as GameObject;
			newObj.transform.position = dotTrans.transform.position;
			newObj.GetComponent<ParticleSystem>().Play();
			Common.PlaySoundEffect(string.Format("P002:sfx_04_{0}", 1));
		}

		return true;
	}
	
	/// <summary>
	/// 單純移動，中間有碰到冀冒就停掉
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="data">Data.</param>
	void OnOutBottleTouchMoved(GameObject outSprite, EventData_NGUI data)
	{
		// This follows the same dot rules as the else branch of OnBottleTouchMoved, but it moves
		// the clone directly and reaches the source bottle through "Original".
		outSprite.transform.position += data.deltaInWorld;
		
		if (m_GraphsParent && m_CurrentGraph)
		{
			Transform drawPos = outSprite.transform.GetChildByName("drawPos");
		    foreach(GameObject dot in m_CurrentEndPointList)
		    {
		        int pointNum = int.Parse(dot.name.Substring(3, dot.name.Length - 3));
		        if (dot.IsPointInUIWidght(drawPos.position))
		        {
		            if (m_FinishedEndPointNumList.Count == 0)
		            {
		                if (pointNum == 1 || pointNum == m_CurrentEndPointList.Count)
		                {
		                    Debug.Log("Point" + pointNum);
		                    GameObject newTouchObject = Resources.Load<GameObject>("Particles/p005touch") as GameObject;
		                    GameObject newObj = Instantiate(newTouchObject, dot.transform, false) as GameObject;
		                    newObj.transform.position = dot.transform.position;
		                    newObj.GetComponent<ParticleSystem>().Play();
		                    Common.PlaySoundEffect(string.Format("P002:sfx_04_{0}", 1));
		                    
		                    dot.GetComponent<UISprite>().spriteName = "dotB";
		                    m_FinishedEndPointNumList.Add(pointNum);
		                    HideEndPointTips();
		                    break;
		                }
		            }
		            else if ( (m_FinishedEndPointNumList[0] == 1 && pointNum == (m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] + 1)) ||
		                     (m_FinishedEndPointNumList[0] != 1 && pointNum == (m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] - 1)) )
		            {
		                Debug.Log("Point" + pointNum);
		                GameObject newTouchObject = Resources.Load<GameObject>("Particles/p005touch") as GameObject;
		                GameObject newObj = Instantiate(newTouchObject, dot.transform, false) as GameObject;
		                newObj.transform.position = dot.transform.position;
		                newObj.GetComponent<ParticleSystem>().Play();
		                Common.PlaySoundEffect(string.Format("P002:sfx_04_{0}", m_FinishedEndPointNumList.Count + 1));
		                
		                dot.GetComponent<UISprite>().spriteName = "dotB";
		                
		                Transform preDotTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
		                AddLine(m_CurrentGraph,
		                        preDotTrans.position,
		                        dot.transform.position,
		                        dot.GetComponent<UISprite>().depth - 1,
		                        new Color(0, 1, 0, 1),
		                        "addLine");
		                
		                m_FinishedEndPointNumList.Add(pointNum);
		                
		                if (m_FinishedEndPointNumList.Count == m_CurrentEndPointList.Count)
		                {
		                    Debug.Log("DrawFinish");
							GameObject original = outSprite.GetUserData("Original") as GameObject;
							
		                    DestroyDisplayLine(outSprite.transform.parent.gameObject);
		                    outSprite.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
		                    // Finishing through a clicked clone disables the scroll view and
		                    // closes the gate through isTouchEnabled.
		                    isTouchEnabled = false;
		                    
		                    outSprite.transform.DORotateQuaternion(original.transform.rotation, 0.2f);
							outSprite.transform.DOScale(original.transform.localScale, 0.2f);
							// The tween returns the clone to its source bottle's pose; on arrival
							// the clone is destroyed and the source sprite is shown again.
							outSprite.transform.DOMove(original.transform.position, 0.2f).OnComplete( ()=> {
								GameObject.Destroy(outSprite);
								original.GetComponent<UISprite>().enabled = true;
								original.RemoveUserData("OutSprite");
								original.RemoveUserData("DragOutLeft");
							});
		                    GraphLargenFade( ()=> {
								int graphIndex = original.name.GetNumberIntFromString();
								if (onDrawFinish != null)
								{
									onDrawFinish(graphIndex);
								}
							});
							
							HideMask();
		                }
		                break;
		            }
		        }
		    }
		    if (m_FinishedEndPointNumList != null && m_FinishedEndPointNumList.Count > 0 && m_FinishedEndPointNumList.Count < m_CurrentEndPointList.Count)
		    {
		        Transform preDotTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
		        DisplayLine(outSprite.transform.parent.gameObject,
		                    preDotTrans.position,
		                    drawPos.position,
		                    outSprite.GetComponent<UISprite>().depth - 1,
		                    new Color(0, 1, 0, 0.5f));
		    }
		}
	}
	
	/// <summary>
	/// 移回原位
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="data">Data.</param>
	void OnOutBottleTouchEnded(GameObject go, EventData_NGUI data)
	{
		// "Original" is read and removed first, and the slide tween is killed so it cannot fight
		// the return tween.
		GameObject original = go.GetUserData("Original") as GameObject;
		go.RemoveUserData("Original");
		DOTween.Kill("OutSpriteBeganMove");

		go.transform.DORotateQuaternion(original.transform.rotation, 0.2f);
		go.transform.DOScale(original.transform.localScale, 0.2f);
		go.transform.DOMove(original.transform.position, 0.2f).OnComplete( ()=> {
			GameObject.Destroy(go);
			original.GetComponent<UISprite>().enabled = true;
			go.RemoveUserData("OutCanTouch");
			
			// The scroll view reopens only if no bottle still holds a drag-out clone in
			// "OutSprite"; otherwise that drag's own end handler reopens it.
			bool canEnableScrollView = true;
			foreach(GameObject bottle in m_Bottles)
			{
				if (bottle.ContainsUserData("OutSprite"))
				{
					canEnableScrollView = false;
					break;
				}
			}
			
			if (canEnableScrollView)
			{
				m_ScrollView.enabled = true;
				m_ScrollView.gameObject.SaveUserData("CanTouch", true);
			}
		});
		
		if (m_GraphsParent)
		{
			HideGraph();
		}
		if (m_Mask)
		{
			HideMask();
		}
		DestroyDisplayLine(go.transform.parent.gameObject);
		// Clearing m_OutBottle here is why the callers assign the new clone only after forcing
		// this handler.
		m_OutBottle = null;
	}
	
	/// <summary>
	/// 往中間動畫
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void AnimationIn ( TweenCallback callback = null )
	{
		// Killing the transform's tweens lets AnimationIn and AnimationOut interrupt each other.
		// InitGameObjects must have saved InPosition first, or the cast below fails.
		transform.DOKill();
		
		// The gate stays closed for the 0.5 s slide and reopens in the completion callback, before
		// the caller's callback runs.
		m_ScrollView.gameObject.SaveUserData("CanTouch", false);
		m_ScrollView.enabled = false;
		transform.DOLocalMove((Vector3)(gameObject.GetUserData("InPosition")), 0.5f).OnComplete( ()=> {
			m_ScrollView.gameObject.SaveUserData("CanTouch", true);
			m_ScrollView.enabled = true;
			if (callback != null)
				callback();
			
			// 拉回本來Scroll的位置
			SpringPanel sp = m_ScrollView.transform.GetComponent<SpringPanel>();
			if (sp == null)
			{
				sp = m_ScrollView.gameObject.AddComponent<SpringPanel>();
			}
			// A SpringPanel pulls the scroll view's local y to 517 with strength 3, keeping x and
			// z, and is added only if missing.
			sp.target = new Vector3(m_ScrollView.transform.localPosition.x, 517, m_ScrollView.transform.localPosition.z);
			sp.strength = 3;
		});

		Common.PlaySoundEffect("Common:menuin_02");
	}
	
	/// <summary>
	/// 往外部動畫
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void AnimationOut (TweenCallback callback = null)
	{
		transform.DOKill();
		
		// The gate stays closed after sliding out; only AnimationIn or isTouchEnabled opens it
		// again.
		m_ScrollView.gameObject.SaveUserData("CanTouch", false);
		m_ScrollView.enabled = false;
		transform.DOLocalMove((Vector3)(gameObject.GetUserData("OutPosition")), 0.5f).OnComplete( ()=> {
			if (callback != null)
				callback();
		});
	}
	
	/// <summary>
	/// 顯示連連看
	/// </summary>
	/// <param name="type">Type.</param>
	void ShowGraph(int type)
	{
		Debug.Log("Graph" + type);
		m_GraphsParent.SetActive(true);
		// The type picks the child "draw{type}"; any other graph still showing is deactivated, and
		// ResetGraph clears the chosen one.
		Transform graphTrans = m_GraphsParent.transform.GetChildByName(string.Format("draw{0}", type));
		graphTrans.gameObject.SetActive(true);
		if (m_CurrentGraph && m_CurrentGraph != graphTrans.gameObject)
		{
			m_CurrentGraph.SetActive(false);
		}
		m_CurrentGraph = graphTrans.gameObject;
		ResetGraph(m_CurrentGraph);
		
		#region smooth fade
		{
			float duration = 0.5f;
			UIWidget graphsWidget = m_GraphsParent.GetComponent<UIWidget>();
			graphsWidget.alpha = 0;
			// Killing "HideGraph" keeps an unfinished hide from later deactivating this graph and
			// nulling the lists that ResetGraph just built.
			DOTween.Kill("ShowGraph");
			DOTween.Kill("HideGraph");
			DOTween.To(()=> graphsWidget.alpha, x=> graphsWidget.alpha = x, 1.0f, duration).SetId("ShowGraph");
		}
		#endregion
	}
	
	/// <summary>
	/// 隱藏連連看
	/// </summary>
	void HideGraph()
	{
		float duration = 0.5f;
		UIWidget graphsWidget = m_GraphsParent.GetComponent<UIWidget>();
		graphsWidget.alpha = 1;
		
		// After the 0.5 s fade the three graph fields go null, and from then on the move handlers
		// skip all dot logic. The id lets ShowGraph cancel this tween.
		DOTween.To(()=> graphsWidget.alpha, x=> graphsWidget.alpha = x, 0, duration).OnComplete( ()=> {
			m_GraphsParent.SetActive(false);
			if (m_CurrentGraph)
			{
				m_CurrentGraph.SetActive(false);
			}
			m_CurrentGraph = null;
			m_CurrentEndPointList = null;
			m_FinishedEndPointNumList = null;
		}).SetId("HideGraph");
	}
	
	/// <summary>
	/// 連連看完成的漸大漸消失
	/// </summary>
	/// <param name="callback">Callback.</param>
	void GraphLargenFade(TweenCallback callback = null)
	{
		float duration = 0.5f;
		UIWidget graphsWidget = m_GraphsParent.GetComponent<UIWidget>();
		graphsWidget.alpha = 1;
		// The graph fades out over the same 0.5 s it takes to grow to three times its scale. The
		// fields are cleared only on completion, so m_CurrentGraph is still valid below.
		DOTween.To(()=> graphsWidget.alpha, x=> graphsWidget.alpha = x, 0, duration).OnComplete( ()=> {
			m_GraphsParent.SetActive(false);
			if (m_CurrentGraph)
			{
				m_CurrentGraph.SetActive(false);
			}
			m_CurrentGraph = null;
			m_CurrentEndPointList = null;
			m_FinishedEndPointNumList = null;
			if (callback != null)
				callback();
		});
		// The scale is saved only the first time, so repeated finishes still grow from the base
		// scale: 1 goes to 3, never 3 to 9. ResetGraph restores it on the next show.
		if (!m_CurrentGraph.ContainsSavedLocalScale())
		{
			m_CurrentGraph.SaveCurrentLocalScale();
		}
		Vector3 preScale = m_CurrentGraph.GetSavedLocalScale();
		m_CurrentGraph.transform.DOScale(preScale * 3, duration);
	}
	
	/// <summary>
	/// 螢幕中出現黑色的Mask
	/// </summary>
	void ShowMask()
	{
		if (m_Mask)
		{
			m_Mask.SetActive(true);
			{
				float duration = 0.5f;
				UIWidget maskWidget = m_Mask.GetComponent<UIWidget>();
				maskWidget.alpha = 0;
				// The kills keep an earlier fade from hiding the mask again after it is shown.
				DOTween.Kill("ShowMask");
				DOTween.Kill("HideMask");
				DOTween.To(()=> maskWidget.alpha, x=> maskWidget.alpha = x, 1.0f, duration).SetId("ShowMask");
			}
		}
	}
	
	/// <summary>
	/// 螢幕中消失黑色的Mask
	/// </summary>
	void HideMask()
	{
		if (m_Mask)
		{
			float duration = 0.5f;
			UIWidget maskWidget = m_Mask.GetComponent<UIWidget>();
			maskWidget.alpha = 1;
			// The mask is deactivated only when the fade ends, so it keeps blocking touches while
			// it fades.
			DOTween.To(()=> maskWidget.alpha, x=> maskWidget.alpha = x, 0, duration).OnComplete( ()=> {
				m_Mask.SetActive(false);
			}).SetId("HideMask");
		}
	}
	
	/// <summary>
	/// 跟著移動的線
	/// </summary>
	/// <param name="targetParent">Target parent.</param>
	/// <param name="worldPosition1">World position1.</param>
	/// <param name="worldPosition2">World position2.</param>
	/// <param name="depth">Depth.</param>
	/// <param name="color">Color.</param>
	void DisplayLine(GameObject targetParent, Vector3 worldPosition1, Vector3 worldPosition2, int depth, Color color)
	{
		// Each parent holds at most one preview line, found or made under the name "displayLine";
		// the template may be inactive, since the copy is activated.
		Transform lineTrans = targetParent.transform.GetChildByName("displayLine");
		
		if (!lineTrans)
		{
			GameObject newLine = Instantiate(m_LineOriginal, targetParent.transform, true) as GameObject;
			newLine.SetActive(true);
			newLine.name = "displayLine";
			lineTrans = newLine.transform;
		}
		
		UISprite uiSprite = lineTrans.GetComponent<UISprite>();
		uiSprite.depth = depth;
		uiSprite.color = color;
		
		// x scale is length / width, so a sprite of width w spans the full length, and y scale
		// works out to 1. With width 10 and local ends (0,0) and (30,40), the line sits at (15,20)
		// with x scale 5.
		Vector3 perLengthScale = new Vector3(1.0f / uiSprite.width, 1.0f / uiSprite.height, 1.0f);
		
		Vector3 localPosition1 = targetParent.transform.InverseTransformPoint(worldPosition1);
		Vector3 localPosition2 = targetParent.transform.InverseTransformPoint(worldPosition2);
		lineTrans.localPosition = (localPosition1 + localPosition2) / 2.0f;
		
		Vector3 distance = localPosition2 - localPosition1;
		float length = distance.magnitude;
		lineTrans.localScale = new Vector3(perLengthScale.x * length, perLengthScale.y * uiSprite.height, 1.0f);
		
		// Vector3.Angle is unsigned, so the sign of y picks the turn: (30,40) gives about 53.13°
		// and (30,-40) about -53.13°. Mathf.Sign(0) is 1, so (-30,0) gives 180°.
		float degree = Vector3.Angle(Vector3.right, distance) * Mathf.Sign(distance.y);
		lineTrans.eulerAngles = new Vector3(0, 0, degree);
	}
	
	/// <summary>
	/// 刪除會移動的線
	/// </summary>
	/// <param name="targetParent">Target parent.</param>
	void DestroyDisplayLine(GameObject targetParent)
	{
		// Only the one "displayLine" child is removed; fixed lines use other names.
		Transform lineTrans = targetParent.transform.GetChildByName("displayLine");
		if (lineTrans)
		{
			GameObject.Destroy(lineTrans.gameObject);
		}
	}
	
	/// <summary>
	/// 建立不會移動的線
	/// </summary>
	/// <param name="targetParent">Target parent.</param>
	/// <param name="worldPosition1">World position1.</param>
	/// <param name="worldPosition2">World position2.</param>
	/// <param name="depth">Depth.</param>
	/// <param name="color">Color.</param>
	/// <param name="lineName">Line name.</param>
	void AddLine(GameObject targetParent, Vector3 worldPosition1, Vector3 worldPosition2, int depth, Color color, string lineName)
	{
		// The geometry matches DisplayLine, but a new named child is made on every call. The name
		// decides whether ResetGraph keeps it: "yellowLine" stays, and "addLine" is destroyed.
		GameObject newLine = Instantiate(m_LineOriginal, targetParent.transform, true) as GameObject;
		newLine.SetActive(true);
		newLine.name = lineName;
		
		Transform lineTrans = newLine.transform;
		
		UISprite uiSprite = lineTrans.GetComponent<UISprite>();
		uiSprite.depth = depth;
		uiSprite.color = color;
		
		Vector3 perLengthScale = new Vector3(1.0f / uiSprite.width, 1.0f / uiSprite.height, 1.0f);
		
		Vector3 localPosition1 = targetParent.transform.InverseTransformPoint(worldPosition1);
		Vector3 localPosition2 = targetParent.transform.InverseTransformPoint(worldPosition2);
		lineTrans.localPosition = (localPosition1 + localPosition2) / 2.0f;
		
		Vector3 distance = localPosition2 - localPosition1;
		float length = distance.magnitude;
		lineTrans.localScale = new Vector3(perLengthScale.x * length, perLengthScale.y * uiSprite.height, 1.0f);
		
		float degree = Vector3.Angle(Vector3.right, distance) * Mathf.Sign(distance.y);
		lineTrans.eulerAngles = new Vector3(0, 0, degree);
	}
	
	/// <summary>
	/// 消除舊連連看的不固定線已經連結的黑點，
	/// </summary>
	/// <param name="targetGraph">Target graph.</param>
	void ResetGraph(GameObject targetGraph)
	{
		List<GameObject> endPointList = new List<GameObject>();
		// The loop walks m_CurrentGraph, which ShowGraph has just set to the same graph.
		// Object.Destroy is deferred to the end of the frame, so childCount and the indices stay
		// steady while children are removed.
		for (int i=0; i<m_CurrentGraph.transform.childCount; ++i)
		{
			Transform childTrans = m_CurrentGraph.transform.GetChild(i);
			if (childTrans.name.StartsWith("dot"))
			{
				// Dots are listed in hierarchy order, but the handlers use only the number parsed
				// from each name, so order does not matter. Every dot gets the plain sprite back.
				endPointList.Add(childTrans.gameObject);
				childTrans.GetComponent<UISprite>().spriteName = "dot";
			}
			else if (!childTrans.name.StartsWith("yellowLine"))
			{
				GameObject.Destroy(childTrans.gameObject);
			}
		}
		m_CurrentEndPointList = endPointList;
		// A fresh empty list means the next joined dot must be an end of the path again.
		m_FinishedEndPointNumList = new List<int>();
		
		if (m_CurrentGraph.ContainsSavedLocalScale())
		{
			m_CurrentGraph.transform.localScale = m_CurrentGraph.GetSavedLocalScale();
		}
	}
	
	/// <summary>
	/// 際最外面的ScrollView要不要動
	/// </summary>
	/// <value><c>true</c> if is touch enabled; otherwise, <c>false</c>.</value>
	public bool isTouchEnabled
	{
		// The setter keeps the gate flag and the scroll view's enabled state in step, with no
		// getter.
		set {
			m_ScrollView.gameObject.SaveUserData("CanTouch", value);
			m_ScrollView.enabled = value;
		}
	}
	
	/// <summary>
	/// 讓起點和終點顯示縮放提示
	/// </summary>
	void ShowEndPointTips()
	{
		// The last dot is "dot{N}", where N counts the children named with "dot", so the numbers
		// must run 1..N for both ends to be found.
		List<Transform> allDotTransList = m_CurrentGraph.transform.GetChildrenByNameStartsWith("dot");
		
		Transform firstTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", 1));
		Transform lastTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", allDotTransList.Count));
		
		HfAnimationUtils.ShowScaleHint(firstTrans.gameObject, 0.2f, 0, true, 5);
		HfAnimationUtils.ShowScaleHint(lastTrans.gameObject, 0.2f, 0, true, 5);
	}
	
	/// <summary>
	/// 停止起點和終點的縮放提示
	/// </summary>
	void HideEndPointTips()
	{
		// The ends are looked up the same way as in ShowEndPointTips. This runs when the first dot
		// is joined, so the pulsing stops once drawing starts.
		List<Transform> allDotTransList = m_CurrentGraph.transform.GetChildrenByNameStartsWith("dot");
		
		Transform firstTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", 1));
		Transform lastTrans = m_CurrentGraph.transform.GetChildByName(string.Format("dot{0}", allDotTransList.Count));
		
		HfAnimationUtils.StopScaleHint(firstTrans.gameObject);
		HfAnimationUtils.StopScaleHint(lastTrans.gameObject);
	}
}
