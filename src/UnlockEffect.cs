/*
 * Relays two events to the UnlockAction and NextAction callbacks set by the owner, doing nothing
 * when the matching callback is unset.
 */
using UnityEngine;
using System;

public class UnlockEffect : MonoBehaviour
{
	public Action UnlockAction;
	public Action NextAction;

	public UnlockEffect()
	{
	}

	//開放アニメーション中に呼ばれる
	public void UnlockEvent()
	{
		if( UnlockAction != null )
		{
			UnlockAction();
		}
	}

	//進化アニメーション中に呼ばれる
	public void NextEvent()
	{
		if( NextAction != null )
		{
			NextAction();
		}
	}
}
