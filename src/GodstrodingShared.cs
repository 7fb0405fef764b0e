using System;

public partial class RMScript
{
	// ***********************************************************************
	// GodstrodingShared.cs: nugget tiers by player level
	// ***********************************************************************
	private int _gtCurrentTier = 0;

	// the player's level, kept within the starting and max levels, gives the tier (0..4)
	private void UtilsGT_PreInit()
	{
		int level = Math.Clamp(RandomMap.VariableGet("PlayerLevel", _gtStartingPlayerLevel), _gtStartingPlayerLevel, _gtMaxPlayerLevel);
		_gtCurrentTier = (level - _gtStartingPlayerLevel) / _gtLevelsPerTier;
	}

	// sets the tier as a quest var, and gives nature's nuggets the tier's health and DPS
	private void UtilsGT_Init()
	{
		CreateTrigger("UtilsGT_TRACKING_" + _gtCurrentTrackingIndex++);
		TriggerEffect_QuestVarSet(_gtPlayerTier, _gtCurrentTier);

		float meleeDps = _gtNuggetMeleeDps[_gtCurrentTier];
		float rangedDps = _gtNuggetRangedDps[_gtCurrentTier];
		UtilsCT_ModifyUnitHealth(0, "Nugget", _gtNuggetHp[_gtCurrentTier], 0.0f);
		UtilsCT_ModifyUnitMeleeDPS(0, "Nugget", meleeDps, meleeDps, meleeDps, meleeDps);
		UtilsCT_ModifyUnitRangedDPS(0, "Nugget", rangedDps, rangedDps, rangedDps, rangedDps);
	}
}
