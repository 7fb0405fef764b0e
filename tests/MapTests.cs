using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapTests
{
	/// <summary>
	/// The {0} is filled with the region. After nature, players 1 and 2 are on team 2 with civ 0,
	/// player 3 is on team 1 with civ 5, and player 4 is on team 1 with civ 2. Positions are map
	/// fractions.
	/// </summary>
	private const string Scenario = "region {0}\nplayer 2 0\nplayer 2 0\nplayer 1 5\nplayer 1 2\n" +
		"area Player1 0.2 0.2\narea Player2 0.8 0.2\n" +
		"object CyprusGeneral01 CyprusGeneral 4 0.5 0.8\nobject CyprusGeneral02 CyprusGeneral 4 0.5 0.8\n" +
		"object CyprusGeneral03 CyprusGeneral 4 0.5 0.8\nobject Mine MineGold 0 0.5 0.5\n";

	// Does the engine's part: the map variables ("NAME=VALUE ..."), a scenario file, Main.
	private static RMScript Run(string variables, string region = "Cyprus")
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, string.Format(Scenario, region));
		// Variables survive a new map, so they must be cleared or one test's settings leak into
		// the next.
		RandomMap.Variables.Clear();
		RandomMap.Variables["scenarioFile"] = file;
		// Each word must hold exactly one "=" with no spaces in the value; "scenarioFile=" gives
		// an empty value that replaces the file set above.
		foreach (string[] pair in variables.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => v.Split('=')))
		{
			RandomMap.Variables[pair[0]] = pair[1];
		}
		RMScript script = new RMScript();
		script.Main();
		File.Delete(file);
		return script;
	}

	/// <summary>
	/// Gives null when no trigger has the name, and throws when two share it.
	/// </summary>
	private static Trigger Named(string name) => RandomMap.Triggers.SingleOrDefault(t => t.Name == name);
	/// <summary>
	/// Flattens the effects of every trigger in creation order, losing which trigger holds each.
	/// </summary>
	private static List<string> Effects => RandomMap.Triggers.SelectMany(t => t.Effects).ToList();
	private static List<Trigger> TriggersStartingWith(string name) => RandomMap.Triggers.Where(t => t.Name.StartsWith(name)).ToList();

	[Fact]
	public void MapSetUpLoadsTheScenarioAndEndsDone()
	{
		Run("");
		List<string> log = RandomMap.Log;
		Assert.Contains("GetTerrain(Greek Coast)", log);
		Assert.Contains(log, line => line.StartsWith("InitializeFromScenario("));
		Assert.Contains("SetSkipBeautify(True)", log);
		// The fractions 0.5 and 0.8 of the 400-metre map give 200 and 320.
		Assert.Contains("Placed(CyprusGeneral01, CyprusGeneral, 4, 200, 320)", log);
		Assert.Contains(log, line => line.StartsWith("Info(MAP DATA: scen:[") && line.EndsWith("], bIsREPEAT:[False], bIsLEGENDARY:[False], region:[Cyprus])"));
		// Values are formatted with the invariant culture, so the progress 1.0 prints as "1".
		Assert.Equal("SetStatusText(Done., 1)", log.Last());
	}

	[Fact]
	public void MapSetUpWithoutScenarioFailsAndAddsNoTrigger()
	{
		// An empty scenarioFile replaces the temporary file that Run set.
		Run("scenarioFile=");
		Assert.Equal("SetStatusText(Failed to load. Invalid scenarioFile., 1)", RandomMap.Log.Last());
		Assert.Empty(RandomMap.Triggers);
	}

	// levels 20..40, five levels a tier
	[Theory]
	[InlineData("PlayerLevel=33", 2, "225", "0.27", "0.27")]
	[InlineData("PlayerLevel=3", 0, "150", "0.18", "0.15")]
	[InlineData("PlayerLevel=45", 4, "700", "0.7", "0.7")]
	public void PlayerLevelGivesTheNuggetTierWithinItsLimits(string level, int tier, string hp, string melee, string ranged)
	{
		// The level is clamped before dividing by five: 33 gives (33-20)/5 = 2, 3 clamps to 20 and
		// gives 0, and 45 clamps to 40 and gives 4.
		Run(level);
		// The name expects the tracking counter to stand at 1001 when the tier is set.
		Assert.Equal(new[] { $"QuestVarSet(GT_PlayerTier, {tier})" }, Named("UtilsGT_TRACKING_1001").Effects);
		Assert.Contains($"SetProtounitHitpoints(0, Nugget, {hp})", Effects);
		for (int index = 0; index < 4; index++)
		{
			// The tier code passes one value for all four modifiers, so indexes 0 to 3 carry the
			// same number.
			Assert.Contains($"ModifyProtounitDPS(0, Nugget, True, {index}, {melee})", Effects);
			Assert.Contains($"ModifyProtounitDPS(0, Nugget, False, {index}, {ranged})", Effects);
		}
	}

	[Fact]
	public void TamassosGetsTheTwoMineCaptureObjectives()
	{
		Run("TamassosID=2");
		Assert.Equal(new[] { "QuestVarCheck(BOOL_GOLDMINE_COMPLETE, ==, 1)" }, Named("QUEST_Gold_Mine_COMPLETE").Conditions);
		Assert.Equal(new[] { "QuestObjectiveComplete(2, C12_CaptureGoldMine)" }, Named("QUEST_Gold_Mine_COMPLETE").Effects);
		Assert.Equal(new[] { "QuestVarCheck(BOOL_STONEMINE_COMPLETE, ==, 1)" }, Named("Quest_Stone_Mine_COMPLETE").Conditions);
		Assert.Equal(new[] { "QuestObjectiveComplete(2, C12_CaptureStoneMine)" }, Named("Quest_Stone_Mine_COMPLETE").Effects);

		// Without TamassosID, neither objective trigger exists and Named gives null.
		Run("");
		Assert.Null(Named("QUEST_Gold_Mine_COMPLETE"));
		Assert.Null(Named("Quest_Stone_Mine_COMPLETE"));
	}

	[Fact]
	public void LightingComesFromTheVariableOutsideRepeat()
	{
		Run("lighting=Noon");
		Assert.Contains("SetLightingSet(Noon)", RandomMap.Log);

		Run("lighting=");
		Assert.DoesNotContain(RandomMap.Log, line => line.StartsWith("SetLightingSet("));
	}

	[Theory]
	[InlineData("Minoan Crete", "MinoanMorning")]
	[InlineData("Cyprus", "Morning")]
	public void RepeatPicksEachOfTheFourLightingSets(string region, string morning)
	{
		HashSet<string> picked = new HashSet<string>();
		// In repeat mode the lighting variable does not fix the set. The test gathers 100 runs and
		// expects exactly the four sets to have appeared.
		for (int run = 0; run < 100; run++)
		{
			Run("IsREPEAT=true lighting=Noon", region);
			picked.Add(RandomMap.Log.Single(line => line.StartsWith("SetLightingSet(")));
		}
		string[] sets = { morning, "Noon", "Afternoon", "Evening" };
		Assert.Equal(sets.Select(set => $"SetLightingSet({set})").OrderBy(set => set), picked.OrderBy(set => set));
	}

	[Theory]
	[InlineData("", "-0.3", "40 50 60 70")]
	[InlineData("IsREPEAT=true", "-0.2", "30 40 50 80 120 160")]
	[InlineData("IsREPEAT=true bIsELITE=true", "-0.5", "30 40 50 80 120 160")]
	[InlineData("IsLEGENDARY=true IsREPEAT=true bIsELITE=true", "-0.2", "30 40 50 80 120 160 180")]
	public void EnemyDpsHandlersDebuffTeamOneByMode(string mode, string debuff, string populations)
	{
		Run(mode);
		foreach (int player in new[] { 3, 4 })
		{
			Assert.Contains($"ModifyProtounitDPS({player}, Gr_Inf_Hoplite, True, 0, {debuff})", Effects);
			Assert.Contains($"ModifyProtounitDPS({player}, Gr_Arc_Toxotai, False, 3, {debuff})", Effects);
			// Splitting "PlayerPopulation(3, >=, 40)" on ", " and trimming ")" gives "40".
			// Distinct keeps the first-seen order, so thresholds must be created in ascending
			// order.
			IEnumerable<string> thresholds = RandomMap.Triggers.SelectMany(t => t.Conditions)
				.Where(c => c.StartsWith($"PlayerPopulation({player}, >=, ")).Select(c => c.Split(", ")[2].TrimEnd(')')).Distinct();
			Assert.Equal(populations, string.Join(" ", thresholds));
		}
		// Players 1 and 2 are on team 2, so the debuffs only reach team 1.
		Assert.DoesNotContain(Effects, e => e.StartsWith("ModifyProtounitDPS(1,") || e.StartsWith("ModifyProtounitDPS(2,"));
	}

	[Fact]
	public void PopulationToggleAddsAtThePopulationAndTakesBackBelowIt()
	{
		Run("");
		// First is used because several toggles may share the threshold 40 for player 3. Only the
		// matching "off" trigger fires this "on", so Single holds.
		Trigger on = RandomMap.Triggers.First(t => t.Conditions.Contains("PlayerPopulation(3, >=, 40)"));
		Trigger off = RandomMap.Triggers.Single(t => t.Effects.Contains($"FireEvent({on.ID})"));
		Assert.True(on.Active);
		Assert.False(off.Active);
		Assert.Equal(new[] { "PlayerPopulation(3, <, 40)" }, off.Conditions);
		Assert.Contains("ModifyProtounitDPS(3, Gr_Inf_Spearman, True, 1, 0.1)", on.Effects);
		Assert.Contains("ModifyProtounitDPS(3, Gr_Inf_Spearman, True, 1, -0.1)", off.Effects);
		// The unit effects are added before the FireEvent, so the event is last.
		Assert.Equal($"FireEvent({off.ID})", on.Effects.Last());
	}

	[Theory]
	[InlineData("", 350)]
	[InlineData("IsREPEAT=true", 500)]
	[InlineData("IsREPEAT=true IsLEGENDARY=true", 800)]
	public void MarketManagerTradesTeamOneSurplusForGold(string mode, int goldBonus)
	{
		Run(mode);
		List<Trigger> market = RandomMap.Triggers.Where(t => t.Conditions.Any(c => c.StartsWith("PlayerResource("))).ToList();
		// Two team-1 players (3 and 4) times three sold resources give six triggers.
		Assert.Equal(6, market.Count);
		Trigger stone = market.Single(t => t.Conditions.Contains("PlayerResource(4, Stone, >=, 1500)"));
		Assert.True(stone.Active && stone.Loop);
		// The timer comes first because the grant helper adds it before the market manager
		// switches back and appends the resource checks.
		Assert.Equal(new[] { "Timer(20)", "PlayerResource(4, Stone, >=, 1500)", "PlayerResource(4, Gold, <, 1000)" }, stone.Conditions);
		// Gold precedes Stone because the grant helper walks Food, Wood, Gold, Stone and skips the
		// zero amounts.
		Assert.Equal(new[] { $"GrantResource(4, Gold, {goldBonus})", "GrantResource(4, Stone, -1000)" }, stone.Effects);
	}

	[Theory]
	[InlineData("IsREPEAT=true", "480 900 1200 1800", false)]
	[InlineData("IsREPEAT=true IsLEGENDARY=true", "240 450 600 900", true)]
	public void RepeatBoostsFortressGeneralsAndTimedTechs(string mode, string timers, bool fortressRangedDps)
	{
		Run(mode);
		foreach (int player in new[] { 3, 4 })
		{
			Assert.Contains($"SetProtounitHitpoints({player}, Gr_Bldg_Fortress, 15000)", Effects);
			Assert.Contains($"ModifyProtounitDPS({player}, CyprusGeneral, True, 1, 3)", Effects);
			Assert.Equal(fortressRangedDps, Effects.Contains($"ModifyProtounitDPS({player}, Gr_Bldg_Fortress, False, 1, 0.5)"));
		}
		List<Trigger> upgrades = TriggersStartingWith("UtilsCH_UPGRADE_");
		Assert.Equal(8, upgrades.Count);
		// The range slice turns "Timer(480)" into "480". The count is two players times four
		// levels, so the timer list appears once per player.
		Assert.Equal(timers + " " + timers, string.Join(" ", upgrades.Select(t => t.Conditions.Single()["Timer(".Length..^1])));
	}

	[Fact]
	public void TechUpgradesUseThePlayersCivAndItsDummyAgeTech()
	{
		Run("IsREPEAT=true");
		// A trigger's effects are joined with a space. The second entry holds an age tech and its
		// dummy age tech. Player 3 uses civ 5 and player 4 uses civ 2, both from the scenario.
		Assert.Equal(new[]
		{
			"SetTechStatus(3, 1420, 2)", "SetTechStatus(3, 1483, 2) SetTechStatus(3, 1484, 2)", "SetTechStatus(3, 1418, 2)", "SetTechStatus(3, 1419, 2)",
			"SetTechStatus(4, 780, 2)", "SetTechStatus(4, 773, 2)", "SetTechStatus(4, 774, 2)", "SetTechStatus(4, 775, 2)",
		}, TriggersStartingWith("UtilsCH_UPGRADE_").Select(t => string.Join(" ", t.Effects)));
	}

	[Fact]
	public void GeneralsAttackMovesTheThreeGeneralsAfterTheirTime()
	{
		Run("IsLEGENDARY=true GeneralsPlayerID=4 bEconNerf=true");
		Army army = RandomMap.Armies.Single();
		Assert.Equal("GENERALS_ATTACK", army.Name);
		Assert.Equal(new[] { "CyprusGeneral01", "CyprusGeneral02", "CyprusGeneral03" }, army.Units);
		Trigger move1 = Named("GENERALS_ATTACK_MOVE01");
		Trigger move2 = Named("GENERALS_ATTACK_MOVE02");
		Trigger start = Named("GENERALS_ATTACK_START");
		// Army 0 is the only army. "80,0,80" is area Player1 (0.2, 0.2) in metres, and "320,0,80"
		// is Player2 (0.8, 0.2). MOVE01 chains to MOVE02, which ends the chain with -1.
		Assert.Equal(new[] { $"ArmyMove(4, 0, 80,0,80, true, {move2.ID})" }, move1.Effects);
		Assert.Equal(new[] { "ArmyMove(4, 0, 320,0,80, true, -1)" }, move2.Effects);
		Assert.Equal(new[] { "Timer(2100)" }, start.Conditions);
		Assert.Equal(new[] { $"FireEvent({Named("GENERALS_ATTACK_LOOP").ID})", $"FireEvent({move1.ID})", "QuestVarSet(GENERALS_ATTACK_STARTED, 1)" }, start.Effects);
		// Drains are found by their effect suffix, one per team-1 player.
		List<Trigger> drains = RandomMap.Triggers.Where(t => t.Effects.Any(e => e.EndsWith(", Food, -100)"))).ToList();
		Assert.Equal(new[] { "GrantResource(3, Food, -100)", "GrantResource(4, Food, -100)" }, drains.Select(t => t.Effects[0]));
		Assert.All(drains, drain => Assert.True(drain.Loop));
		Assert.All(drains, drain => Assert.Equal(new[] { "Timer(10)", "PlayerUnitCount(4, CyprusGeneral, >=, 1)", "QuestVarCheck(GENERALS_ATTACK_STARTED, >, 0)" }, drain.Conditions));

		// Without GeneralsPlayerID, no army or generals trigger is made.
		Run("IsLEGENDARY=true");
		Assert.Empty(RandomMap.Armies);
		Assert.Empty(TriggersStartingWith("GENERALS_ATTACK"));
	}

	[Fact]
	public void NuggetDefendersFlagIsSetAtStartOutsideLegendary()
	{
		Run("IsREPEAT=true");
		Trigger checker = Named("CYPRUS_NUGGET_CHECKER");
		Assert.True(checker.Active && checker.RunImmediately);
		Assert.Equal(new[] { "QuestVarSet(CYPRUS_NUGGET_DEFENDERS, 1)" }, checker.Effects);

		Run("IsLEGENDARY=true");
		Assert.Null(Named("CYPRUS_NUGGET_CHECKER"));
	}

	[Fact]
	public void GuardianHealthIsTheRaiderChiefsInLegendaryElseTheFourGuardians()
	{
		Run("IsLEGENDARY=true");
		Assert.Equal(new[] { "SetProtounitHitpoints(0, Nugget_Npc_RaiderChief, 1200)" }, Effects.Where(e => e.StartsWith("SetProtounitHitpoints(0, Nugget_Npc_")));

		Run("");
		Assert.Equal(new[]
		{
			"SetProtounitHitpoints(0, Nugget_Npc_Hippikon, 2500)", "SetProtounitHitpoints(0, Nugget_Npc_GuardWolf, 800)",
			"SetProtounitHitpoints(0, Nugget_Npc_BanditArcher, 800)", "SetProtounitHitpoints(0, Nugget_Npc_BadariSlinger, 800)",
		}, Effects.Where(e => e.StartsWith("SetProtounitHitpoints(0, Nugget_Npc_")));
	}

	// private helpers of the partial class, reached by reflection
	private static int MakeCamp(RMScript script, string method, params object[] args)
	{
		// GetMethod throws when the name is overloaded. Invoke only widens argument types, so
		// float parameters need float literals such as 30.0f and not doubles.
		return (int)typeof(RMScript).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(script, args);
	}

	[Fact]
	public void CampInAreaPlacesItsFactoryAndSpawnsAfterTheDelay()
	{
		RMScript script = Run("");
		// Arguments are positional. Area Player1's centre is 80, 80 metres, and the grouping
		// offset 5, -5 puts it at 85, 75 as asserted below.
		int spawnID = MakeCamp(script, "Core_MakeCampInArea", 2, "SpawnTent", "Warrior", 30.0f, 15.0f, "100,0,100", true, new Class("spawners"),
			RandomMap.GetArea("Player1"), 0.0f, 0.0f, "CampGrouping", 5.0f, -5.0f, false, "", 4, -1);

		Assert.Contains("Placed(UtilsCA_CAMPA_1001_FACTORY, SpawnTent, 2, 80, 80)", RandomMap.Log);
		Assert.Contains("PlaceGroupingAtLoc(UtilsCA_CAMPA_1001_GROUPING_1001, CampGrouping, 2, 85, 75, False, player Grouping)", RandomMap.Log);
		Trigger spawn = RandomMap.Triggers[spawnID];
		Trigger move = Named("UtilsCA_CAMPA_1001_TRIGGER_MOVE");
		Assert.True(spawn.Loop);
		Assert.False(spawn.Active);
		Assert.Equal(new[] { "Timer(15)", "ArmyDistanceToPoint(2, 1, 80,0,80, <, 10)", "PlayerUnitCount(2, Warrior, <, 4)", "PlayerPopulation(2, <, 180)", "QuestVarCheck(ATTACK_COMPLETE, ==, 0)" }, spawn.Conditions);
		Assert.Equal(new[] { "ArmyDeploy(2, 0, Warrior, 80,0,80, 1, true)", $"FireEvent({move.ID})" }, spawn.Effects);
		Assert.Equal(new[] { $"ArmyMove(2, 0, 100,0,100, true, {Named("UtilsCA_CAMPA_1001_TRIGGER_LOOP").ID})" }, move.Effects);
		Assert.Equal(new[] { "Timer(30)" }, Named("UtilsCA_CAMPA_1001_TRIGGER_START").Conditions);
		Assert.Equal(new[] { $"FireEvent({spawnID})" }, Named("UtilsCA_CAMPA_1001_TRIGGER_START").Effects);

		int triggers = RandomMap.Triggers.Count;
		// Without an area the helper returns -1 and adds no trigger.
		Assert.Equal(-1, MakeCamp(script, "Core_MakeCampInArea", 2, "SpawnTent", "Warrior", 30.0f, 15.0f, "100,0,100", true, new Class("spawners"),
			null, 0.0f, 0.0f, "", 0.0f, 0.0f, false, "", 0, -1));
		Assert.Equal(triggers, RandomMap.Triggers.Count);
	}

	[Fact]
	public void CampAtLocWithoutFactorySpawnsAtTheMapSpotAndLoopsTheMove()
	{
		RMScript script = Run("");
		int spawnID = MakeCamp(script, "Core_MakeCampAtLoc", 2, "", "Warrior", 0.0f, 5.0f, "100,0,100", true, new Class("spawners"),
			0.25f, 0.5f, "", 0.0f, 0.0f, false, "CAMP_OFF", 0, null, 0.0f, 0.0f, 12.0f, -1);

		Trigger spawn = RandomMap.Triggers[spawnID];
		Assert.True(spawn.Active);
		Assert.Equal(4, spawn.Priority);
		Assert.Equal(new[] { "Timer(5)", "QuestVarCheck(CAMP_OFF, ==, 0)", "PlayerPopulation(2, <, 180)", "QuestVarCheck(ATTACK_COMPLETE, ==, 0)" }, spawn.Conditions);
		// The map fractions 0.25 and 0.5 give 100, 200 metres.
		Assert.Equal("ArmyDeploy(2, 0, Warrior, 100,0,200, 1, true)", spawn.Effects[0]);
		Trigger loop = Named("UtilsCA_CAMPL_1001_TRIGGER_LOOP");
		Assert.True(loop.Loop);
		Assert.Equal(new[] { "Timer(12)" }, loop.Conditions);
		// The move names the loop trigger as its next trigger, and the loop repeats on its
		// 12-second timer, so the army keeps being re-sent.
		Assert.Equal(new[] { $"ArmyMove(2, 0, 100,0,100, true, {loop.ID})" }, Named("UtilsCA_CAMPL_1001_TRIGGER_MOVE").Effects);
	}
}
