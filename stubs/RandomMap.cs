// A stand-in for the game engine's random-map API, not the engine: it records what a map script
// asks for (log lines, placements, armies, triggers with their conditions and effects) so that a
// host program or a test can print or read it. It draws, simulates and places by constraint
// nothing. Only the members that the script calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

public class Class
{
	internal readonly string Name;

	public Class(string name)
	{
		Name = name;
	}
}

public class Area
{
	public float mCenterX;
	public float mCenterZ;
}

public class Constraint
{
}

public class EdgeDistanceConstraint : Constraint
{
	public EdgeDistanceConstraint(string name, Area area, float distance)
	{
	}
}

public class ClassDistanceConstraint : Constraint
{
	public ClassDistanceConstraint(string name, Class cls, float distance)
	{
	}
}

public class TerrainData
{
}

public class AnimalCollective
{
}

public enum TerrainPickerRegionType
{
}

public class ExternalObjectSet
{
	public Dictionary<string, ObjectDef> ObjectList = new Dictionary<string, ObjectDef>();
}

public class ObjectDef
{
	public int mID;
	internal readonly string Name;
	private readonly List<string> items = new List<string>();
	private readonly Dictionary<int, int> unitOfPlayer = new Dictionary<int, int>();

	public ObjectDef(string name)
	{
		Name = name;
		mID = RandomMap.AddObjectDef(this);
	}

	public void AddItem(string protoUnit, int count, float distance) => items.Add(protoUnit);
	public void AddToClass(Class cls) { }
	public void AddConstraint(Constraint constraint) { }
	public void SetMinDistance(float distance) { }
	public void SetMaxDistance(float distance) { }

	public void PlaceInArea(int player, Area area, int count) => PlaceAtLoc(player, area.mCenterX, area.mCenterZ, count);

	public void PlaceAtLoc(int player, float x, float z, int count)
	{
		float metersX = RandomMap.XFractionToMeters(x);
		float metersZ = RandomMap.ZFractionToMeters(z);
		unitOfPlayer[player] = RandomMap.AddUnit(metersX, metersZ);
		RandomMap.Record(RandomMap.Log, "Placed", Name, string.Join("+", items), player, metersX, metersZ);
	}

	public int GetUnitPlacedOfPlayer(int player) => unitOfPlayer.TryGetValue(player, out int unit) ? unit : -1;
}

public class Army
{
	public int Player;
	public string Name;
	public List<string> Units = new List<string>();
}

public class Trigger
{
	public int ID;
	public string Name;
	public bool Active;
	public bool RunImmediately;
	public bool Loop;
	public int Priority;
	public List<string> Conditions = new List<string>();
	public List<string> Effects = new List<string>();
}

public abstract class RandomMap
{
	private const float MapSizeMeters = 400.0f;

	// The map variables are the host's: a new map keeps them.
	public static Dictionary<string, string> Variables = new Dictionary<string, string>();

	public static List<string> Log = new List<string>();
	public static List<Army> Armies = new List<Army>();
	public static List<Trigger> Triggers = new List<Trigger>();

	public static string region = "";
	public static int cNumberPlayers => players.Count;

	private static List<(int Team, int Civ)> players = new List<(int, int)>();
	private static Dictionary<string, Area> areas = new Dictionary<string, Area>();
	private static List<(string Name, string ProtoUnit, int Player, float X, float Z)> externalObjects = new List<(string, string, int, float, float)>();
	private static List<ObjectDef> objectDefs = new List<ObjectDef>();
	private static List<(float X, float Z)> units = new List<(float, float)>();
	private static Trigger currentTrigger;
	private static readonly Random random = new Random();

	// A new map script starts a new map: everything recorded is cleared, player 0 is nature.
	protected RandomMap()
	{
		Log = new List<string>();
		Armies = new List<Army>();
		Triggers = new List<Trigger>();
		region = "";
		players = new List<(int, int)> { (0, 0) };
		areas = new Dictionary<string, Area>();
		externalObjects = new List<(string, string, int, float, float)>();
		objectDefs = new List<ObjectDef>();
		units = new List<(float, float)>();
		currentTrigger = null;
	}

	public abstract void Main();

	internal static void Record(List<string> list, string what, params object[] args)
	{
		list.Add(what + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
	}

	internal static int AddObjectDef(ObjectDef def)
	{
		objectDefs.Add(def);
		return objectDefs.Count - 1;
	}

	internal static int AddUnit(float x, float z)
	{
		units.Add((x, z));
		return units.Count - 1;
	}

	private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	// ---- map variables, log and set-up ----

	public static T VariableGet<T>(string name, T defaultValue)
	{
		if (!Variables.TryGetValue(name, out string value))
		{
			return defaultValue;
		}
		return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public static void SetStatusText(string text, float progress) => Record(Log, "SetStatusText", text, progress);
	public static void Info(string text) => Record(Log, "Info", text);
	public static void GetTerrain(string name) => Record(Log, "GetTerrain", name);
	public static void SetSkipBeautify(bool skip) => Record(Log, "SetSkipBeautify", skip);
	public static void SetLightingSet(string name) => Record(Log, "SetLightingSet", name);

	public static int RandInt(int min, int max) => random.Next(min, max + 1);

	// A plain text scenario, one item a line, '#' starts a comment:
	//   region NAME…  |  player TEAM CIV  |  area NAME X Z  |  object NAME PROTOUNIT PLAYER X Z
	// Positions are map fractions.
	public static void InitializeFromScenario(string file)
	{
		Record(Log, "InitializeFromScenario", file);
		foreach (string fullLine in File.ReadAllLines(file))
		{
			string line = fullLine.Split('#')[0].Trim();
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (words.FirstOrDefault())
			{
				case "region":
					region = line.Substring("region".Length).Trim();
					break;
				case "player":
					players.Add((int.Parse(words[1]), int.Parse(words[2])));
					break;
				case "area":
					areas[words[1]] = new Area { mCenterX = Number(words[2]), mCenterZ = Number(words[3]) };
					break;
				case "object":
					externalObjects.Add((words[1], words[2], int.Parse(words[3]), Number(words[4]), Number(words[5])));
					break;
			}
		}
	}

	public static int GetPlayerTeam(int player) => players[player].Team;
	public static int GetPlayerCiv(int player) => players[player].Civ;
	public static Area GetArea(string name) => areas.GetValueOrDefault(name);

	// ---- placement ----

	public static float XFractionToMeters(float fraction) => fraction * MapSizeMeters;
	public static float ZFractionToMeters(float fraction) => fraction * MapSizeMeters;

	public static ExternalObjectSet PlaceExternalObjects(Class cls, float distance)
	{
		ExternalObjectSet set = new ExternalObjectSet();
		foreach (var obj in externalObjects)
		{
			ObjectDef def = new ObjectDef(obj.Name);
			def.AddItem(obj.ProtoUnit, 1, 0.0f);
			def.AddToClass(cls);
			def.PlaceAtLoc(obj.Player, obj.X, obj.Z, 1);
			set.ObjectList[obj.Name] = def;
		}
		return set;
	}

	public static void PlaceGroupingAtLoc(string name, string grouping, int player, float x, float z, bool rotate, Class cls)
	{
		Record(Log, "PlaceGroupingAtLoc", name, grouping, player, x, z, rotate, cls.Name);
	}

	public static void GetUnitPosition(int unit, out float x, out float z) => (x, z) = units[unit];

	public static string GetTriggerLocationString(float x, float z) => string.Format(CultureInfo.InvariantCulture, "{0},0,{1}", x, z);

	// ---- armies ----

	public static int CreateArmy(int player, string name)
	{
		Armies.Add(new Army { Player = player, Name = name });
		return Armies.Count - 1;
	}

	public static void AddUnitsToArmy(int player, int army, int objectDefID) => Armies[army].Units.Add(objectDefs[objectDefID].Name);

	// ---- triggers: the current one gets the settings, conditions and effects ----

	public static int CreateTrigger(string name, bool active = true, bool runImmediately = false, bool loop = false, int priority = 0, bool unusedFlag1 = false, bool unusedFlag2 = false)
	{
		currentTrigger = new Trigger { ID = Triggers.Count, Name = name, Active = active, RunImmediately = runImmediately, Loop = loop, Priority = priority };
		Triggers.Add(currentTrigger);
		return currentTrigger.ID;
	}

	public static void SwitchToTrigger(int id) => currentTrigger = Triggers[id];
	public static void SetTriggerActive(bool active) => currentTrigger.Active = active;
	public static void SetTriggerPriority(int priority) => currentTrigger.Priority = priority;
	public static void SetTriggerLoop(bool loop) => currentTrigger.Loop = loop;

	private static void Condition(string what, params object[] args) => Record(currentTrigger.Conditions, what, args);
	private static void Effect(string what, params object[] args) => Record(currentTrigger.Effects, what, args);

	public static void TriggerCondition_Timer(float seconds) => Condition("Timer", seconds);
	public static void TriggerCondition_ArmyDistanceToPoint(int player, int army, string location, string op, float distance) => Condition("ArmyDistanceToPoint", player, army, location, op, distance);
	public static void TriggerCondition_PlayerUnitCount(int player, string protoUnit, string op, int count) => Condition("PlayerUnitCount", player, protoUnit, op, count);
	public static void TriggerCondition_QuestVarCheck(string questVar, string op, int value) => Condition("QuestVarCheck", questVar, op, value);
	public static void TriggerCondition_PlayerPopulation(int player, string op, int population) => Condition("PlayerPopulation", player, op, population);
	public static void TriggerCondition_PlayerResource(int player, string resource, string op, float amount) => Condition("PlayerResource", player, resource, op, amount);

	public static void TriggerEffect_ArmyMove(int player, int army, string location, string run, int nextTrigger = -1) => Effect("ArmyMove", player, army, location, run, nextTrigger);
	public static void TriggerEffect_ArmyDeploy(int player, int army, string protoUnit, string location, int count, string bypassPopCheck) => Effect("ArmyDeploy", player, army, protoUnit, location, count, bypassPopCheck);
	public static void TriggerEffect_FireEvent(int trigger) => Effect("FireEvent", trigger);
	public static void TriggerEffect_QuestObjectiveComplete(int player, string objective) => Effect("QuestObjectiveComplete", player, objective);
	public static void TriggerEffect_QuestVarSet(string questVar, int value) => Effect("QuestVarSet", questVar, value);
	public static void TriggerEffect_SetProtounitHitpoints(int player, string protoUnit, float hitpoints) => Effect("SetProtounitHitpoints", player, protoUnit, hitpoints);
	public static void TriggerEffect_ModifyProtounitDPS(int player, string protoUnit, bool melee, int index, float modifier) => Effect("ModifyProtounitDPS", player, protoUnit, melee, index, modifier);
	public static void TriggerEffect_GrantResource(int player, string resource, float amount) => Effect("GrantResource", player, resource, amount);
	public static void TriggerEffect_SetTechStatus(int player, int tech, int status) => Effect("SetTechStatus", player, tech, status);
}
