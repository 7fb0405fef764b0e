public class TechLevelSet
{
	public int mLevel;

	public TechLevelSet(int level)
	{
		mLevel = level;
	}
}

public partial class RMScript
{
	// ***********************************************************************
	// Tech upgrades (UtilsCH)
	// ***********************************************************************

	// After nDelay seconds sets the status of the player's civ's techs for the level: its start
	// tech for level 1, its age tech and the age's dummy tech (where there is one) for levels 2-4.
	private int UtilsCH_UpgradeTech(int playerID, TechLevelSet techLevelSet, float nDelay, bool bActive)
	{
		int civ = GetPlayerCiv(playerID);
		int status = bActive ? m_TechStatusActive : m_TechStatusObtainable;

		int triggerID = CreateTrigger("UtilsCH_UPGRADE_" + this.m_CurrentCHTriggerIndex++);
		TriggerCondition_Timer(nDelay);
		if (techLevelSet.mLevel == 1)
		{
			TriggerEffect_SetTechStatus(playerID, m_TechData_Start[civ], status);
		}
		else
		{
			int age = techLevelSet.mLevel - 2;
			TriggerEffect_SetTechStatus(playerID, m_TechData_Age[civ, age], status);
			if (m_TechData_DummyAge[civ, age] != -1)
			{
				TriggerEffect_SetTechStatus(playerID, m_TechData_DummyAge[civ, age], status);
			}
		}
		return triggerID;
	}
}
