/*
 * Reads options in name-value pairs, runs one match up to the tick limit, then prints every
 * character's final state.
 */
using System;
using Quantum;
using Quantum.Example;

// dotnet run --project example -- [--players 1-5] [--seed N] [--ai on|off] [--ticks N] [--input FILE]
int players = 1, seed = 1, ticks = 12000;
bool ai = true;
string input = null;
// An option given last without a value is ignored.
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        // Out-of-range counts are clamped, so 9 becomes 5.
        case "--players": players = Math.Clamp(int.Parse(args[i + 1]), 1, 5); break;
        case "--seed": seed = int.Parse(args[i + 1]); break;
        // Any value other than "off" turns AI on.
        case "--ai": ai = args[i + 1] != "off"; break;
        case "--ticks": ticks = int.Parse(args[i + 1]); break;
        case "--input": input = args[i + 1]; break;
        // An unknown option exits with code 1 before a match is built.
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 1;
    }
}

var match = new Match(players, seed, ai);
// Without a file, each player gets the match's default idle input.
if (input != null)
    match.Input = InputFile.Load(input);
match.Run(ticks);
PrintResult(match);
return 0;

static unsafe void PrintResult(Match match)
{
    var f = match.Frame;
    Console.WriteLine($"Result after {f.Number} ticks, state {match.State}");
    var iterator = f.GetAllCharacters();
    while (iterator.Next())
    {
        var c = iterator.Current;
        var hp = c->Statistic.BaseStats((int)StatName.Hp);
        Console.WriteLine($"  player {(int)c->Player,2} {(c->IsAI ? "AI   " : "human")} pos ({c->Transform2D.Position.X}, {c->Transform2D.Position.Y})"
            + $" Hp {hp->CurrentValue}/{hp->FinalValue}{(c->IsDead ? " dead" : "")} kills {c->Kills} damage {c->TotalDamageDealt} heals {c->TotalHeals}");
    }
}
