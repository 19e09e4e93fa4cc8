using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Photon.Deterministic;
using Quantum;

namespace Quantum.Example
{
    /// <summary>
    /// The stand-in for the input device. Each line: FROM_TICK PLAYER MOVE_X MOVE_Y FACING_RADIANS
    /// BUTTONS [TARGET_X TARGET_Y]; BUTTONS is four 0/1 digits for abilities 1-4; '#' starts a
    /// comment. A line holds for its player from FROM_TICK until that player's next line.
    /// </summary>
    public static class InputFile
    {
        public static Func<int, int, Input> Load(string path)
        {
            var lines = File.ReadAllLines(path)
                .Select(l => l.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(p => p.Length > 0)
                .Select(p => (tick: int.Parse(p[0]), player: int.Parse(p[1]), input: Parse(p)))
                .OrderBy(l => l.tick).ToArray();
            return (tick, player) =>
            {
                var current = new Input { IsInGameScene = true };
                foreach (var l in lines)
                {
                    if (l.player == player && l.tick <= tick)
                        current = l.input;
                }
                return current;
            };
        }

        static Input Parse(string[] p)
        {
            var input = new Input
            {
                Movement = new FPVector2(Num(p[2]), Num(p[3])),
                FacingAngle = Num(p[4]),
                Ability1 = p[5][0] == '1',
                Ability2 = p[5][1] == '1',
                Ability3 = p[5][2] == '1',
                Ability4 = p[5][3] == '1',
                IsInGameScene = true
            };
            if (p.Length > 7)
                input.AbilityTargetPosition = new FPVector2(Num(p[6]), Num(p[7]));
            return input;
        }

        static FP Num(string s) => AssetLoader.ToFP(decimal.Parse(s, CultureInfo.InvariantCulture));
    }
}
