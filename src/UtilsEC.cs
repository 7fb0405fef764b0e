public partial class RMScript
{
	// ***********************************************************************
	// Economy (UtilsEC)
	// ***********************************************************************

	// Every nInterval seconds, each player on nTEAM with nSellAbove or more of food, wood or stone
	// and less than nGoldBelow gold trades nSellAmount of that resource for nGoldBonus gold.
	private void UtilsEC_AddMarketManager(int nTEAM, int nSellAbove, int nGoldBelow, int nSellAmount, int nGoldBonus, float nInterval)
	{
		for (int i = 1; i < cNumberPlayers; i++)
		{
			if (GetPlayerTeam(i) == nTEAM)
			{
				foreach (string resource in new[] { "Food", "Wood", "Stone" })
				{
					float food = (resource == "Food") ? nSellAmount : 0.0f;
					float wood = (resource == "Wood") ? nSellAmount : 0.0f;
					float stone = (resource == "Stone") ? nSellAmount : 0.0f;
					SwitchToTrigger(UtilsCT_GrantResources(i, food, wood, nGoldBonus, stone, nInterval));
					SetTriggerLoop(true);
					TriggerCondition_PlayerResource(i, resource, ">=", nSellAbove);
					TriggerCondition_PlayerResource(i, "Gold", "<", nGoldBelow);
				}
			}
		}
	}
}
