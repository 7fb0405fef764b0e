/*
 * Builds a map from a scenario file and then adds encounter triggers and difficulty tuning on top
 * of it. Main reads the scenarioFile variable and stops with a status message if it is empty.
 * Otherwise it initializes the map from the scenario and places external objects in a quest-target
 * class. PostInitSetup then reads the REPEAT and LEGENDARY flags and passes them to lighting, DPS
 * debuffs, the market manager, enemy boosts, the generals attack and guardian stats. The two
 * Core_MakeCamp methods build a factory unit and a chain of triggers that deploy units on a timer;
 * they share m_CurrentCampIndex to keep trigger and army names unique. The trigger condition and
 * effect helpers take no trigger ID and apply to the trigger most recently created or switched to,
 * so each CreateTrigger must be followed directly by its own conditions and effects.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
	// ***********************************************************************
	// Map Config
	// ***********************************************************************
	
	//terrainPicker list
	public Dictionary<string, TerrainData> terrainList = new Dictionary<string, TerrainData>();
	public Dictionary<TerrainPickerRegionType, AnimalCollective> animalList = new Dictionary<TerrainPickerRegionType, AnimalCollective>();
	
	// ***********************************************************************
	// General Utils
	// ***********************************************************************
	private Class playerGroupingClass = new Class("player Grouping");
	private string m_PopupTextResourceBonus = "{61954}";

	private int m_CurrentCTTriggerIndex = 1001;
	private int m_CurrentCHTriggerIndex = 1001;

	private int m_TechStatusActive = 2;
	private int m_TechStatusObtainable = 1;

	private int[] m_TechData_Start = { 74, 113, 780, 833, 1916, 1420, 1576, 2364 };
	/// <summary>
	/// Each of the three age tables has eight rows of three entries, matching the eight entries of
	/// m_TechData_Start, so one row index addresses the same row in all four. In the dummy table,
	/// -1 marks a slot that holds no value.
	/// </summary>
	private int[,] m_TechData_Age = { { 0, 1, 2 }, { 110, 111, 112 }, { 773, 774, 775 }, { 830, 831, 832 }, { 1917, 1918, 1919 }, { 1483, 1418, 1419 }, { 1573, 1574, 1575 }, { 2365, 2366, 2367 } };
	private int[,] m_TechData_ChampionAge = { { 0, 1498, 1179 }, { 110, 111, 112 }, { 1777, 1499, 1181 }, { 1757, 1500, 1180 }, { 1917, 1992, 1993 }, { 1483, 1501, 1505 }, { 1744, 1646, 1648 }, { 2365, 2467, 2468 } };
	private int[,] m_TechData_DummyAge = {{-1, -1, -1}, {442, 443, 444}, {-1, -1, -1}, {-1, -1, -1}, {-1, -1, -1}, {1484, -1, -1}, {-1, -1, -1}, {-1, -1, -1}};

	// ***********************************************************************
	// GodstrodingShared.cs
	// ***********************************************************************
	private int _gtCurrentTrackingIndex = 1001;

	private readonly int _gtLevelsPerTier = 5;
	private readonly int _gtMaxPlayerLevel = 40;

	/// <summary>
	/// The three nugget arrays all hold five values, so a single index is in range for each of
	/// them; keep their lengths equal when adding entries.
	/// </summary>
	private readonly float[] _gtNuggetHp = new float[] { 150.0f, 180.0f, 225.0f, 450.0f, 700.0f };
	private readonly float[] _gtNuggetMeleeDps = new float[] { 0.18f, 0.18f, 0.27f, 0.55f, 0.7f };
	private readonly float[] _gtNuggetRangedDps = new float[] { 0.15f, 0.15f, 0.27f, 0.55f, 0.7f };
	private readonly string _gtPlayerTier = "GT_PlayerTier";
	private readonly int _gtStartingPlayerLevel = 20;


	// ***********************************************************************
	// Placement Utils
	// ***********************************************************************
	private int m_CurrentCampIndex = 1001;
	private int m_CurrentGroupIndex = 1001;
	private int m_CurrentForceCompleteIndex = 1;
	private int m_CurrentObjectIndex = 1;
	private int m_CurrentAreaIndex = 1;
	/// <summary>
	/// Both camp builders add this as a population cap on their spawn trigger, so a camp stops
	/// deploying while its owner has 180 or more population.
	/// </summary>
	private int m_MaxPopAllowed = 180;

	// ***********************************************************************
	// Encounters
	// ***********************************************************************
	private int Core_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, bool bForceArmy, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, int nPredefinedArmyID)
	{
		// Returns -1 before creating anything when there is no area or no factory unit, and the
		// camp index is not advanced. On success the result is the ID of the looping spawn
		// trigger.
		if (spawnArea == null || string.IsNullOrEmpty(strFactoryUnit))
		{
			return -1;
		}

		float unitLocX = 0.0f;
		float unitLocZ = 0.0f;
		// Every name is this prefix plus the camp index plus a suffix, e.g. index 1001 gives
		// "UtilsCA_CAMPA_1001_FACTORY" and "UtilsCA_CAMPA_1001_ARMY_SPAWN".
		string CampName = "UtilsCA_CAMPA_";
		// Passed as a string to the deploy effect, so deploys skip the engine's population check
		// and rely on the PlayerPopulation condition below.
		string bypassPopCheck = "true";

		string warriorLocStr = null;

		// temp members for calling functions that don't create triggers
		int attackMoveTriggerID = -1;
		int attackMoveLoopTriggerID = -1;
		int triggerID_SpawnController = -1;

		// spawning warriors should use the army ID if an override army ID is given, use it
		int actualSpawnedWarriorArmyID = nPredefinedArmyID;
		// -1 is the sentinel for "no army given". Passing an existing army ID lets several camps
		// feed their warriors into one shared army.
		if (actualSpawnedWarriorArmyID == -1)
		{
			// if not, create new army
			actualSpawnedWarriorArmyID = CreateArmy(playerID, CampName + this.m_CurrentCampIndex + "_ARMY_DEPLOY");
		}

		// create, make constraint
		ObjectDef objFactory = new ObjectDef(CampName + this.m_CurrentCampIndex + "_FACTORY");
		objFactory.AddItem(strFactoryUnit, 1, 0.0f);
		objFactory.AddToClass(cSpawnerClass);

		// A distance of zero or less adds no edge constraint, so the factory may sit anywhere in
		// the area.
		if (nEdgeDist > 0.0f)
		{
			Constraint edgeConstraint = new EdgeDistanceConstraint(CampName + this.m_CurrentCampIndex + "_EDGE", spawnArea, nEdgeDist);
			objFactory.AddConstraint(edgeConstraint);
		}

		// Same rule for class spacing: it only applies when nClassDist is positive, and it keeps
		// factories in cSpawnerClass apart from each other.
		if (nClassDist > 0.0f)
		{
			Constraint classConstraint = new ClassDistanceConstraint(CampName + this.m_CurrentCampIndex + "_CLASS", cSpawnerClass, nClassDist);
			objFactory.AddConstraint(classConstraint);
		}

		objFactory.PlaceInArea(playerID, spawnArea, 1);

		// Reads back where the factory actually landed; warriors deploy at this point, not at the
		// area centre.
		GetUnitPosition(objFactory.GetUnitPlacedOfPlayer(playerID), out unitLocX, out unitLocZ);
		warriorLocStr = GetTriggerLocationString(unitLocX, unitLocZ);

		// create, add unit to army
		int actualFactoryArmyID = CreateArmy(playerID, CampName + this.m_CurrentCampIndex + "_ARMY_SPAWN");
		// The factory gets its own army, separate from the warrior army, so the spawn trigger can
		// test the factory's position on its own.
		AddUnitsToArmy(playerID, actualFactoryArmyID, objFactory.mID);

		// group
		if (!string.IsNullOrEmpty(strCampGrouping))
		{
			// The grouping is centred on the factory position shifted by the given offsets.
			UtilsAH_AddGrouping(playerID, strCampGrouping, unitLocX + offsetX, unitLocZ + offsetZ, CampName, this.m_CurrentCampIndex, bRotate);
		}

		// movement
		if (!string.IsNullOrEmpty(strTargetLoc))
		{
			if (bForceArmy)
			{
				// The loop is created inactive and only starts through the chained move below,
				// which re-issues the move every 19 seconds.
				attackMoveLoopTriggerID = CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_LOOP", false, false, true);
				TriggerCondition_Timer(19.0f);
				TriggerEffect_ArmyMove(playerID, actualSpawnedWarriorArmyID, strTargetLoc, "true");
			}

			// The move trigger is created inactive and only runs when the spawn trigger fires it
			// after each deploy. The loop trigger ID is chained as its follow-up, and it stays -1
			// when bForceArmy is false.
			attackMoveTriggerID = CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_MOVE", false, false);
			TriggerEffect_ArmyMove(playerID, actualSpawnedWarriorArmyID, strTargetLoc, "true", attackMoveLoopTriggerID);
		}

		// spawn
		triggerID_SpawnController = CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_SPAWN", true, false, true);
		TriggerCondition_Timer(nSpawnInterval);
		if (actualFactoryArmyID > -1)
		{
			// Deploys only happen while the factory army is within 10 of the point where the
			// factory was placed.
			TriggerCondition_ArmyDistanceToPoint(playerID, actualFactoryArmyID, warriorLocStr, "<", 10.0f);
		}
		if (MaintainCount > 0)
		{
			// A MaintainCount of 0 or less adds no unit cap, so spawning is then limited only by
			// population and quest vars.
			TriggerCondition_PlayerUnitCount(playerID, strDeployUnit, "<", MaintainCount);
		}
		if (!string.IsNullOrEmpty(strReqQuestVar))
		{
			// The camp runs only while this quest var is 0; setting it to any other value pauses
			// spawning.
			TriggerCondition_QuestVarCheck(strReqQuestVar, "==", 0);
		}
		// Natural spawns stop at m_MaxPopAllowed pop, and all camps stop once ATTACK_COMPLETE is
		// set. The deploy itself bypasses the pop check, so the cap is enforced only here.
		TriggerCondition_PlayerPopulation(playerID, "<", m_MaxPopAllowed);
		TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);
		// Each cycle deploys exactly one unit of strDeployUnit into the warrior army at the
		// factory position.
		TriggerEffect_ArmyDeploy(playerID, actualSpawnedWarriorArmyID, strDeployUnit, warriorLocStr, 1, bypassPopCheck);

		if (attackMoveTriggerID > -1)
		{
			// Firing the move after every deploy re-sends the whole army, so each new unit joins
			// the march toward strTargetLoc.
			TriggerEffect_FireEvent(attackMoveTriggerID);
		}

		// start
		if (nStartDelay > 0.0f)
		{
			// With a start delay, the spawn controller just built is switched off, and a one-shot
			// START trigger turns it on after nStartDelay seconds.
			SetTriggerActive(false);
			CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_START", true, false);
			TriggerCondition_Timer(nStartDelay);
			TriggerEffect_FireEvent(triggerID_SpawnController);
		}

		// The index advances only on success, after every name for this camp has been built.
		this.m_CurrentCampIndex++;

		return triggerID_SpawnController;
	}

	/// <summary>
	/// Point-based variant of Core_MakeCampInArea. It places the factory at a map location within a
	/// min/max distance and accepts extra constraints. It can also run with no factory at all,
	/// takes the force-move loop delay as a parameter, and raises the spawn trigger's priority for
	/// short intervals.
	/// </summary>
	private int Core_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, bool bForceArmy, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, List<Constraint> factoryConstraints, float minFactoryDistance, float maxFactoryDistance, float nLoopDelay, int nPredefinedArmyID)
	{
		float unitLocX = 0.0f;
		float unitLocZ = 0.0f;
		// This prefix differs from the area variant's. Both share m_CurrentCampIndex, so each
		// index is only ever used under one prefix.
		string CampName = "UtilsCA_CAMPL_";
		string bypassPopCheck = "true";

		string warriorLocStr = null;

		// temp members for calling functions that don't create triggers
		int attackMoveLoopTriggerID = -1;
		int attackMoveTriggerID = -1;
		int triggerID_SpawnController = -1;
		// This stays -1 when no factory is placed, which leaves out the factory distance condition
		// on the spawn trigger.
		int actualFactoryArmyID = -1;

		// warriors should use the army ID if an override army ID is given, use it
		int actualSpawnedWarriorArmyID = nPredefinedArmyID;
		if (actualSpawnedWarriorArmyID == -1)
		{
			// if not, create new army
			actualSpawnedWarriorArmyID = CreateArmy(playerID, CampName + this.m_CurrentCampIndex + "_ARMY_DEPLOY");
		}

		// don't require strFactoryUnit, for instance if you want a Titan summoned control point
		if (!string.IsNullOrEmpty(strFactoryUnit))
		{
			// create
			ObjectDef objFactory = new ObjectDef(CampName + this.m_CurrentCampIndex + "_FACTORY");
			objFactory.AddItem(strFactoryUnit, 1, 0.0f);
			// The factory is placed between minFactoryDistance and maxFactoryDistance from the
			// given location.
			objFactory.SetMinDistance(minFactoryDistance);
			objFactory.SetMaxDistance(maxFactoryDistance);
			objFactory.AddToClass(cSpawnerClass);

			// constraint our factory
			if (factoryConstraints != null)
			{
				// Caller constraints are added in list order; a null list adds none.
				foreach (Constraint factoryConstraint in factoryConstraints)
				{
					objFactory.AddConstraint(factoryConstraint);
				}
			}

			// Here locX and locZ are passed as map fractions; the else branch shows this by
			// converting the same values to meters.
			objFactory.PlaceAtLoc(playerID, locX, locZ, 1);

			GetUnitPosition(objFactory.GetUnitPlacedOfPlayer(playerID), out unitLocX, out unitLocZ);
			warriorLocStr = GetTriggerLocationString(unitLocX, unitLocZ);

			// create, add unit to army
			actualFactoryArmyID = CreateArmy(playerID, CampName + this.m_CurrentCampIndex + "_ARMY_SPAWN");
			AddUnitsToArmy(playerID, actualFactoryArmyID, objFactory.mID);
		}
		else
		{
			// create pretend placement, form locX and locZ so that the group placements work correctly
			unitLocX = XFractionToMeters(locX);
			unitLocZ = ZFractionToMeters(locZ);
			warriorLocStr = GetTriggerLocationString(unitLocX, unitLocZ);
		}

		// grouping
		if (!string.IsNullOrEmpty(strCampGrouping))
		{
			UtilsAH_AddGrouping(playerID, strCampGrouping, unitLocX + offsetX, unitLocZ + offsetZ, CampName, this.m_CurrentCampIndex, bRotate);
		}

		// movement
		if (!string.IsNullOrEmpty(strTargetLoc))
		{
			if (bForceArmy)
			{
				attackMoveLoopTriggerID = CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_LOOP", false, false, true);
				// Unlike the area variant's fixed 19 seconds, the re-issue period comes from
				// nLoopDelay.
				TriggerCondition_Timer(nLoopDelay);
				TriggerEffect_ArmyMove(playerID, actualSpawnedWarriorArmyID, strTargetLoc, "true");
			}

			attackMoveTriggerID = CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_MOVE", false, false);
			// attackMoveLoopTriggerID is passed as the follow-up event. It stays -1 when bForceArmy is
			// false, so then no loop trigger exists to chain into.
			TriggerEffect_ArmyMove(playerID, actualSpawnedWarriorArmyID, strTargetLoc, "true", attackMoveLoopTriggerID);
		}

		// spawn
		triggerID_SpawnController = CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_SPAWN", true, false, true);
		// Spawn intervals of 5 seconds or less, 5.0 included, get priority 4; longer ones keep the
		// default.
		if (nSpawnInterval <= 5.0f)
		{
			SetTriggerPriority(4);
		}
		TriggerCondition_Timer(nSpawnInterval);
		if (actualFactoryArmyID > -1)
		{
			TriggerCondition_ArmyDistanceToPoint(playerID, actualFactoryArmyID, warriorLocStr, "<", 10.0f);
		}
		if (MaintainCount > 0)
		{
			// This uses "<", so the camp stops at MaintainCount units, as Core_MakeCampInArea does.
			TriggerCondition_PlayerUnitCount(playerID, strDeployUnit, "<", MaintainCount);
		}
		if (!string.IsNullOrEmpty(strReqQuestVar))
		{
			TriggerCondition_QuestVarCheck(strReqQuestVar, "==", 0);
		}
		TriggerCondition_PlayerPopulation(playerID, "<", m_MaxPopAllowed);
		TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);
		TriggerEffect_ArmyDeploy(playerID, actualSpawnedWarriorArmyID, strDeployUnit, warriorLocStr, 1, bypassPopCheck);

		if (attackMoveTriggerID > -1)
		{
			TriggerEffect_FireEvent(attackMoveTriggerID);
		}

		// start
		if (nStartDelay > 0.0f)
		{
			SetTriggerActive(false);
			CreateTrigger(CampName + this.m_CurrentCampIndex + "_TRIGGER_START", true, false);
			TriggerCondition_Timer(nStartDelay);
			TriggerEffect_FireEvent(triggerID_SpawnController);
		}

		this.m_CurrentCampIndex++;

		return triggerID_SpawnController;
	}
	
	// ***********************************************************************
	// Core Logic
	// ***********************************************************************
	public override void Main()
	{
		// This pre-init step runs before anything else, even before the scenarioFile check.
		UtilsGT_PreInit();
		RandomMap.SetStatusText("", 0.01f);

		// A missing or empty scenarioFile ends generation here with a failure status, and no map
		// is initialized.
		string scen = RandomMap.VariableGet("scenarioFile", "");
		if (string.IsNullOrEmpty(scen))
		{
			RandomMap.SetStatusText("Failed to load. Invalid scenarioFile.", 1f);
			return;
		}

		PreInitSetup();

		// Terrain is requested before the scenario is loaded; skip-beautify is set once loading is
		// done.
		GetTerrain("Greek Coast");
		RandomMap.InitializeFromScenario(scen);
		RandomMap.SetSkipBeautify(true);

		// extrator object and their consraint. must be initialized as the first step, due to NID requirement in referencing objects in child scripts.
		Class questTargetClass = new Class("questTargets");
		new ClassDistanceConstraint("quest target constraint", questTargetClass, 30.0f);
		// The returned set is kept for PostInitSetup, where GeneralsAttack looks up the generals
		// by name in it.
		ExternalObjectSet externalObjSpawnedForUnitDelivery = PlaceExternalObjects(questTargetClass, 0.0f);

		// Runs after the external objects are placed and before the visual pass and post-init
		// triggers.
		UtilsGT_Init();
		
		FinishMapVisuals();
		
		PostInitSetup(questTargetClass, externalObjSpawnedForUnitDelivery);

		RandomMap.SetStatusText("Done.", 1.0f);
	}

	private void PreInitSetup()
	{
		// very first thing
	}

	private void FinishMapVisuals()
	{
		// last phase of map generation
	}

	private void PostInitSetup(Class cSpawnerClass, ExternalObjectSet objSet)
	{
		// Both flags default to false, so a scenario without them runs the base tuning. A
		// TamassosID of 0 skips the legendary objective triggers.
		bool bIsREPEAT = RandomMap.VariableGet("IsREPEAT", false);
		bool bIsLEGENDARY = RandomMap.VariableGet("IsLEGENDARY", false);
		int TamassosPlayerID = RandomMap.VariableGet("TamassosID", 0);

		// legendary encounter objectives
		if (TamassosPlayerID != 0) {
			// capture gold mine, after which ...
			CreateTrigger("QUEST_Gold_Mine_COMPLETE", true, false, false, 4, false, false);
			// Each objective completes once its quest var equals 1, and the two mines are tracked
			// independently.
			TriggerCondition_QuestVarCheck("BOOL_GOLDMINE_COMPLETE", "==", 1);
			TriggerEffect_QuestObjectiveComplete(TamassosPlayerID, "C12_CaptureGoldMine");

			// ... and stone mine gets captured, finish Raider Chief quest
			CreateTrigger("Quest_Stone_Mine_COMPLETE", true, false, false, 4, false, false);
			TriggerCondition_QuestVarCheck("BOOL_STONEMINE_COMPLETE", "==", 1);
			TriggerEffect_QuestObjectiveComplete(TamassosPlayerID, "C12_CaptureStoneMine");
		}

		// log
		string scen = RandomMap.VariableGet("scenarioFile", "");
		// Logs the scenario, both flags and the region so the chosen mode can be checked in the
		// log.
		RandomMap.Info("MAP DATA: scen:[" + scen + "], bIsREPEAT:[" + bIsREPEAT.ToString() + "], bIsLEGENDARY:[" + bIsLEGENDARY.ToString() + "], region:[" + region + "]");
		
		// Set custom lighting occurrences here:
		SetMapLighting(bIsREPEAT);

		// Apply DPS setting changes here:
		AddDPSHandlers(bIsREPEAT, bIsLEGENDARY, 1);
		AddMarketManager(bIsREPEAT, bIsLEGENDARY, 1);

		// Enemy boosts apply only in REPEAT games; a LEGENDARY game without REPEAT gets none, and
		// the legendary flag only speeds up the boost timers.
		if (bIsREPEAT)
		{
			AddSpecialEnemyBoosts(bIsLEGENDARY, 1);
		}
		if (bIsLEGENDARY)
		{
			// start generals attack for legendary scenario, if they still exist
			int generalsPlayerID = RandomMap.VariableGet("GeneralsPlayerID", 0);
			bool bEconNerf = RandomMap.VariableGet("bEconNerf", false);
			if (generalsPlayerID > 0)
			{
				// seconds, loaded as float
				float nDelay = RandomMap.VariableGet("GeneralsTime", 2100.0f);
				
				GeneralsAttack(objSet, nDelay, bEconNerf, generalsPlayerID, 1);
			}
		}
		else
		{
			// In non-legendary games this trigger sets CYPRUS_NUGGET_DEFENDERS to 1.
			CreateTrigger("CYPRUS_NUGGET_CHECKER", true, true, false, 4, false, false);
			TriggerEffect_QuestVarSet("CYPRUS_NUGGET_DEFENDERS", 1);
		}

		// adjust guardian health
		ModifyGuardians(bIsLEGENDARY);
	}

	/// <summary>
	/// Every change targets player 0. Legendary games change only the Raider Chief; other games
	/// change the other four guardian types with the same melee DPS arguments.
	/// </summary>
	private void ModifyGuardians(bool bIsLEGENDARY)
	{
		if (bIsLEGENDARY) {
			// Raider Chief 1200
			UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_RaiderChief", 1200f, 0f);
			UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_RaiderChief", 2f, 1f, 1f, 1f);
		} else {
			// Hippikon 2500
			UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_Hippikon", 2500f, 0f);
			UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_Hippikon", 2f, 2f, 2f, 1f);

			// Guard Wolf 800
			UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_GuardWolf", 800f, 0f);
			UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_GuardWolf", 2f, 2f, 2f, 1f);

			// Bandit Archer 800
			UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_BanditArcher", 800f, 0f);
			UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_BanditArcher", 2f, 2f, 2f, 1f);

			// Badari Slinger 800
			UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_BadariSlinger", 800f, 0f);
			UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_BadariSlinger", 2f, 2f, 2f, 1f);
		}
	}

	private void SetMapLighting(bool bIsREPEAT)
	{
		if (bIsREPEAT)
		{
			// The region match ignores case (third argument true), so any casing of "Minoan Crete"
			// selects the Minoan morning set.
			string morning = (String.Compare(region, "Minoan Crete", true) == 0) ? "MinoanMorning" : "Morning";
			string LightSet = "INVALID";

			// The switch covers the values 1 to 4; LightSet stays "INVALID" only if rand falls
			// outside that range.
			int rand = RandomMap.RandInt(1, 4);

			switch (rand)
			{
				case 1:
					LightSet = morning;
					break;
				case 2:
					LightSet = "Noon";
					break;
				case 3:
					LightSet = "Afternoon";
					break;
				case 4:
					LightSet = "Evening";
					break;
			}

			RandomMap.Info("SetMapLighting: Random: LightSet:[" + LightSet + "]");

			RandomMap.SetLightingSet(LightSet);
		}
		else
		{
			// Outside REPEAT the lighting comes from the "lighting" variable; if it is empty, the
			// lighting set is left unchanged.
			string LightSet = RandomMap.VariableGet("lighting", "");
			if (!string.IsNullOrEmpty(LightSet))
			{
				RandomMap.Info("SetMapLighting: NonRandom: LightSet:[" + LightSet + "]");
				RandomMap.SetLightingSet(LightSet);
			}
		}
	}

	/// <summary>
	/// Only the fifth argument varies: 800 for legendary, 500 for repeat, 350 otherwise. Legendary
	/// is checked first, so it wins when both flags are set.
	/// </summary>
	private void AddMarketManager(bool bIsREPEAT, bool bIsLEGENDARY, int nTEAM)
	{
		if (bIsLEGENDARY)
		{
			UtilsEC_AddMarketManager(nTEAM, 1500, 1000, -1000, 800, 20.0f);
		}
		else if (bIsREPEAT)
		{
			UtilsEC_AddMarketManager(nTEAM, 1500, 1000, -1000, 500, 20.0f);
		}
		else
		{
			UtilsEC_AddMarketManager(nTEAM, 1500, 1000, -1000, 350, 20.0f);
		}
	}
	
	private void AddDPSHandlers(bool bIsREPEAT, bool bIsLEGENDARY, int nTEAM)
	{
		// The last argument of each DPS call is true for this melee list and false for the ranged
		// list below, so keep units in the right list.
		List<string> meleeUnitList = new List<string>();
		meleeUnitList.Add("Gr_Inf_Spearman");
		meleeUnitList.Add("Gr_Inf_Hypaspist");
		meleeUnitList.Add("Gr_Inf_Hoplite");
		meleeUnitList.Add("Gr_Cav_Podromos");
		meleeUnitList.Add("Gr_Cav_Hippikon");

		List<string> rangedUnitList = new List<string>();
		rangedUnitList.Add("Gr_Cav_Sarissophoroi");
		rangedUnitList.Add("Gr_Arc_Toxotai");
		rangedUnitList.Add("Gr_Arc_Peltast");
		rangedUnitList.Add("Gr_Arc_Gastrophes");
		rangedUnitList.Add("Gr_Sie_Ballista");
		rangedUnitList.Add("Gr_Sie_Palintonon");

		// Player 0 is skipped because the loop starts at 1; only players on team nTEAM get the
		// debuffs.
		for (int i = 1; i < cNumberPlayers; i++)
		{
			if (GetPlayerTeam(i) == nTEAM)
			{
				RandomMap.Info("SetEnemyDPSHandlers: player:[" + i + "] team: [" + nTEAM + "]");

				if (bIsLEGENDARY)
				{
					// Legendary worked numbers: base -0.2, then toggles of 0.1 at pop 30, 40 and
					// 50, which add up to 0.3. The 0.2 toggles go up to pop 180, a step the repeat
					// branch leaves out.
					float baseDebuff = -0.2f;

					// base debuff anywhere to the -20% range
					UtilsCT_ModifyUnitDPS(i, meleeUnitList, baseDebuff, baseDebuff, baseDebuff, baseDebuff, true);
					UtilsCT_ModifyUnitDPS(i, rangedUnitList, baseDebuff, baseDebuff, baseDebuff, baseDebuff, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 30, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 40, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 50, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 30, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 40, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 50, false);

					// older ages increments but up to -40%
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 1, 80, true);
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 1, 120, true);
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 1, 160, true);
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 1, 180, true);

					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 3, 80, true);
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 3, 120, true);
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 3, 160, true);
					UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnitList, i, 3, 180, true);

					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 1, 80, false);
					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 1, 120, false);
					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 1, 160, false);
					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 1, 180, false);

					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 3, 80, false);
					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 3, 120, false);
					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 3, 160, false);
					UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnitList, i, 3, 180, false);
				}
				else if (bIsREPEAT)
				{
					float baseDebuff = -0.2f;
					
					// base debuff anywhere to the -20%/-50% range
					if (RandomMap.VariableGet("bIsELITE", false)) {
						baseDebuff = -0.5f;
					}
					UtilsCT_ModifyUnitDPS(i, meleeUnitList, baseDebuff, baseDebuff, baseDebuff, baseDebuff, true);
					UtilsCT_ModifyUnitDPS(i, rangedUnitList, baseDebuff, baseDebuff, baseDebuff, baseDebuff, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 30, true);
					UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnitList, i, 1, 40, true);
					UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnitList, i, 1, 50, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 30, false);
					UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnitList, i, 1, 40, false);
					UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnitList, i, 1, 50, false);
					
					// older ages increments but up to -35%
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 80, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 120, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 160, true);

					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 3, 80, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 3, 120, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 3, 160, true);

					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 80, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 120, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 160, false);

					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 3, 80, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 3, 120, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 3, 160, false);
				}
				else
				{
					// Base game: base -0.3, and the toggle amounts at pop 40, 50, 60 and 70 add up
					// to 0.1 + 0.05 + 0.05 + 0.1 = 0.3, the same size as the base debuff.
					float baseDebuff = -0.3f;
					
					// base debuff anywhere to the -30% range
					UtilsCT_ModifyUnitDPS(i, meleeUnitList, baseDebuff, baseDebuff, baseDebuff, baseDebuff, true);
					UtilsCT_ModifyUnitDPS(i, rangedUnitList, baseDebuff, baseDebuff, baseDebuff, baseDebuff, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 40, true);
					UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnitList, i, 1, 50, true);
					UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnitList, i, 1, 60, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnitList, i, 1, 70, true);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 40, false);
					UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnitList, i, 1, 50, false);
					UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnitList, i, 1, 60, false);
					UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnitList, i, 1, 70, false);
				}
			}
		}
	}

	// enemy adjustments for REPEAT
	private void AddSpecialEnemyBoosts(bool bIsLEGENDARY, int nTEAM)
	{
		// Applies to each player on team nTEAM from player 1 up. Every one gets the fortress
		// health, the general melee change and four timed tech upgrades.
		for (int i = 1; i < cNumberPlayers; i++)
		{
			if (GetPlayerTeam(i) == nTEAM)
			{
				// fortress, vanilla is 4450
				UtilsCT_ModifyUnitHealth(i, "Gr_Bldg_Fortress", 15000.0f, 0.0f);
				if (bIsLEGENDARY) {
					UtilsCT_ModifyUnitRangedDPS(i, "Gr_Bldg_Fortress", 0.0f, 0.5f, 0.5f, 0.5f);
				}

				// general melee
				UtilsCT_ModifyUnitMeleeDPS(i, "CyprusGeneral", 0.0f, 3.0f, 3.0f, 3.0f);

				// normal timer
				float timer1 = 8 * 60.0f;
				// Normal timers are 480, 900, 1200 and 1800 seconds; the legendary branch halves
				// each one to 240, 450, 600 and 900.
				float timer2 = 15 * 60.0f;
				float timer3 = 20 * 60.0f;
				float timer4 = 30 * 60.0f;

				// accelerated timer
				if (bIsLEGENDARY) {
					timer1 = 4 * 60.0f;
					timer2 = 7.5f * 60.0f;
					timer3 = 10 * 60.0f;
					timer4 = 15 * 60.0f;
				}

				// Tech levels 1 to 4 are scheduled in ascending order, each at its own timer.
				UtilsCH_UpgradeTech(i, new TechLevelSet(1), timer1, true);
				UtilsCH_UpgradeTech(i, new TechLevelSet(2), timer2, true);
				UtilsCH_UpgradeTech(i, new TechLevelSet(3), timer3, true);
				UtilsCH_UpgradeTech(i, new TechLevelSet(4), timer4, true);
			}
		}
	}

	/// <summary>
	/// Gathers the three named generals into one army and builds a move chain. MOVE01 sends them to
	/// Player1 and has MOVE02, which targets Player2, as its follow-up. A 73-second loop re-fires
	/// MOVE01, and a start trigger fires the loop and the first move after nDelay seconds.
	/// </summary>
	private void GeneralsAttack(ExternalObjectSet objSet, float nDelay, bool bEconNerf, int nAttackerID, int nTEAM)
	{
		int genArmyID = RandomMap.CreateArmy(nAttackerID, "GENERALS_ATTACK");

		// Keys must match exactly; a general missing from the set is skipped, so the army may have
		// fewer than three units.
		foreach (KeyValuePair<string, ObjectDef> kvp in objSet.ObjectList) // Iterate through each pair in our object list
		{
			if (kvp.Key == "CyprusGeneral01") // If we found our object...
			{
				RandomMap.AddUnitsToArmy(nAttackerID, genArmyID, kvp.Value.mID); // Add the unit to the army
			}

			if (kvp.Key == "CyprusGeneral02") // If we found our object...
			{
				RandomMap.AddUnitsToArmy(nAttackerID, genArmyID, kvp.Value.mID); // Add the unit to the army
			}

			if (kvp.Key == "CyprusGeneral03") // If we found our object...
			{
				RandomMap.AddUnitsToArmy(nAttackerID, genArmyID, kvp.Value.mID); // Add the unit to the army
			}
		}

		// Both targets are built from the areas named Player1 and Player2.
		string attackPoint1 = UtilsAH_ConvertAreaToTriggerString("Player1");
		string attackPoint2 = UtilsAH_ConvertAreaToTriggerString("Player2");

		// MOVE02 is created first because its ID is needed as the follow-up of MOVE01.
		int genMoveTrigger = CreateTrigger("GENERALS_ATTACK_MOVE02", false, false);
		TriggerCondition_Timer(7.0f);
		TriggerEffect_ArmyMove(nAttackerID, genArmyID, attackPoint2, "true");

		int attackTrigger = CreateTrigger("GENERALS_ATTACK_MOVE01", false, false);
		TriggerCondition_Timer(7.0f);
		TriggerEffect_ArmyMove(nAttackerID, genArmyID, attackPoint1, "true", genMoveTrigger);

		// some times during the game, the player will forcefully take away the generals' route. if that happens, re-set the move order, because the generals won't.
		int genMoveRepeater = CreateTrigger("GENERALS_ATTACK_LOOP", false, false, true);
		TriggerCondition_Timer(73.0f);
		TriggerEffect_FireEvent(attackTrigger);

		// start the timer
		RandomMap.CreateTrigger("GENERALS_ATTACK_START");
		TriggerCondition_Timer(nDelay);
		TriggerEffect_FireEvent(genMoveRepeater);
		TriggerEffect_FireEvent(attackTrigger);

		// the next trigger listens for this quest var
		TriggerEffect_QuestVarSet("GENERALS_ATTACK_STARTED", 1);

		// if enabled, this will cause the attacking player to have nerfed econ whilst generals are still alive.
		if (bEconNerf) {
			for (int i = 1; i < cNumberPlayers; i++)
			{
				if (GetPlayerTeam(i) == nTEAM)
				{
					// UtilsCT_GrantResources returns a trigger ID, and SwitchToTrigger makes it
					// current so the loop flag and conditions below attach to that drain trigger.
					SwitchToTrigger(UtilsCT_GrantResources(i, -100.0f, -100.0f, -100.0f, -100.0f, 10.0f));
					SetTriggerLoop(true);
					// Both conditions must hold each cycle: the drain of 100 of each resource
					// every 10 seconds runs only after the attack has started and while the
					// attacker still has at least one CyprusGeneral unit.
					TriggerCondition_PlayerUnitCount(nAttackerID, "CyprusGeneral", ">=", 1);
					TriggerCondition_QuestVarCheck("GENERALS_ATTACK_STARTED", ">", 0);
				}
			}
		}
	}
}
