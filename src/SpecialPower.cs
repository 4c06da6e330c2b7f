/*
 * Base for powers that react to a boss: Awake subscribes to boss arrival and departure, which set
 * bossPresent before calling the subclass hook.
 */
using UnityEngine;
using System;

public abstract class SpecialPower : MonoBehaviour
{
	protected bool bossPresent { get; private set; }

	abstract protected void OnBossArrived();
	abstract protected void OnBossLeft();
	
	/// <summary>
	/// A subclass that overrides Awake must call base.Awake, or it never receives boss events.
	/// </summary>
	virtual protected void Awake()
	{
		GameEvents.instance.bossArrived.Subscribe(BossArrived);
		GameEvents.instance.bossLeft.Subscribe(BossLeft);
	}
	
	void BossArrived()
	{
		bossPresent = true;
		OnBossArrived();
	}
	
	void BossLeft()
	{
		bossPresent = false;
		OnBossLeft();
	}
}
