/*
 * Builds the triggers that change unit health, melee or ranged DPS and resources. Each helper
 * creates its trigger with a prefix plus the shared counter m_CurrentCTTriggerIndex, so names stay
 * distinct across calls. The calls that follow add conditions and effects to that trigger, so
 * CreateTrigger must come first. Helpers return the trigger ID so callers such as the market
 * manager can switch back to it and add more.
 */
using System.Collections.Generic;

public partial class RMScript
{
	// ***********************************************************************
	// Unit and resource triggers (UtilsCT)
	// ***********************************************************************
	private int UtilsCT_ModifyUnitHealth(int playerID, string strUnit, float nHitpoints, float nDelay)
	{
		// There is no active flag, so the trigger uses CreateTrigger's default; the timer delays
		// the hit-point change by nDelay seconds.
		int triggerID = CreateTrigger("UtilsCT_HEALTH_" + this.m_CurrentCTTriggerIndex++);
		TriggerCondition_Timer(nDelay);
		TriggerEffect_SetProtounitHitpoints(playerID, strUnit, nHitpoints);
		return triggerID;
	}

	private int UtilsCT_ModifyUnitMeleeDPS(int playerID, string strUnit, float nDPS0, float nDPS1, float nDPS2, float nDPS3)
	{
		// Wraps the one unit in a list so the melee and ranged wrappers share one routine that
		// also serves many units.
		return UtilsCT_ModifyUnitDPS(playerID, new List<string> { strUnit }, nDPS0, nDPS1, nDPS2, nDPS3, true);
	}

	private int UtilsCT_ModifyUnitRangedDPS(int playerID, string strUnit, float nDPS0, float nDPS1, float nDPS2, float nDPS3)
	{
		return UtilsCT_ModifyUnitDPS(playerID, new List<string> { strUnit }, nDPS0, nDPS1, nDPS2, nDPS3, false);
	}

	// adds the four values to modifiers 0..3 of each unit's melee (or ranged) DPS, at start
	private int UtilsCT_ModifyUnitDPS(int playerID, List<string> units, float nDPS0, float nDPS1, float nDPS2, float nDPS3, bool bMelee)
	{
		float[] modifiers = { nDPS0, nDPS1, nDPS2, nDPS3 };
		// No condition is added, so these effects are not gated by a timer, unlike the health and
		// resource triggers.
		int triggerID = CreateTrigger("UtilsCT_DPS_" + this.m_CurrentCTTriggerIndex++);
		foreach (string unit in units)
		{
			for (int index = 0; index < modifiers.Length; index++)
			{
				TriggerEffect_ModifyProtounitDPS(playerID, unit, bMelee, index, modifiers[index]);
			}
		}
		return triggerID;
	}

	// "on" adds nAmount to modifier nIndex once the player's population reaches nPop, then arms
	// "off", which takes it back when the population drops below nPop and arms "on" again
	private void UtilsCT_SetDPSPopCheckToggle(float nAmount, List<string> units, int playerID, int nIndex, int nPop, bool bMelee)
	{
		int nTriggerIndex = this.m_CurrentCTTriggerIndex++;
		int triggerOnID = CreateTrigger("UtilsCT_POP_ON_" + nTriggerIndex);
		// Created inactive and after "on", so it is now the current trigger: the condition and
		// effects below belong to "off" until the switch back.
		int triggerOffID = CreateTrigger("UtilsCT_POP_OFF_" + nTriggerIndex, false);
		TriggerCondition_PlayerPopulation(playerID, "<", nPop);
		foreach (string unit in units)
		{
			TriggerEffect_ModifyProtounitDPS(playerID, unit, bMelee, nIndex, -nAmount);
		}
		// Firing "on" re-arms it, so the pair keeps alternating for the whole game.
		TriggerEffect_FireEvent(triggerOnID);

		SwitchToTrigger(triggerOnID);
		TriggerCondition_PlayerPopulation(playerID, ">=", nPop);
		foreach (string unit in units)
		{
			TriggerEffect_ModifyProtounitDPS(playerID, unit, bMelee, nIndex, nAmount);
		}
		// With nAmount 0.1 and nPop 40, "on" adds 0.1 once the population reaches 40. "Off" then
		// removes 0.1 below 40, so the net change is zero.
		TriggerEffect_FireEvent(triggerOffID);
	}

	// grants the four amounts (negative takes) after nDelay seconds
	private int UtilsCT_GrantResources(int playerID, float nFood, float nWood, float nGold, float nStone, float nDelay)
	{
		string[] resources = { "Food", "Wood", "Gold", "Stone" };
		float[] amounts = { nFood, nWood, nGold, nStone };
		int triggerID = CreateTrigger("UtilsCT_RESOURCES_" + this.m_CurrentCTTriggerIndex++);
		TriggerCondition_Timer(nDelay);
		for (int i = 0; i < resources.Length; i++)
		{
			// Zero amounts add no effect, so a market trade records only its gold and its one sold
			// resource.
			if (amounts[i] != 0.0f)
			{
				TriggerEffect_GrantResource(playerID, resources[i], amounts[i]);
			}
		}
		return triggerID;
	}
}
