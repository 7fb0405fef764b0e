// The start: does the engine's part for the map script. Takes NAME=VALUE arguments as the map
// variables, creates RMScript, runs its Main and prints what it asked the engine stand-in for.
using System;

foreach (string arg in args)
{
	int equals = arg.IndexOf('=');
	RandomMap.Variables[arg.Substring(0, equals)] = arg.Substring(equals + 1);
}

new RMScript().Main();

foreach (string line in RandomMap.Log)
{
	Console.WriteLine(line);
}
for (int id = 0; id < RandomMap.Armies.Count; id++)
{
	Army army = RandomMap.Armies[id];
	Console.WriteLine($"army {id} {army.Name} of player {army.Player}: {string.Join(", ", army.Units)}");
}
foreach (Trigger trigger in RandomMap.Triggers)
{
	Console.WriteLine($"trigger {trigger.ID} {trigger.Name} active={trigger.Active} runImmediately={trigger.RunImmediately} loop={trigger.Loop} priority={trigger.Priority}");
	trigger.Conditions.ForEach(condition => Console.WriteLine("    if " + condition));
	trigger.Effects.ForEach(effect => Console.WriteLine("    do " + effect));
}
