using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Control = MapObject.TeamParameters.ControlType;

public class StartTests : GameTest
{
    [Fact]
    public void PossibleMovesFollowMovePricesAndUnits()
    {
        Open(1);
        // y=2: . . . . .
        // y=1: S o F W .   S the swordsman, o its team mate, F forest, W water
        // y=0: . . e . e   e enemies
        MapObject map = Map(5, 3, new[] { Control.Player, Control.AI },
            ("Swordsman", 0, 1, 0), ("Swordsman", 1, 1, 0), ("Bandit", 2, 0, 1), ("Bandit", 4, 0, 1));
        SetTile(map, 2, 1, "Forest");
        SetTile(map, 3, 1, "Water");
        GM.MapLoader.LoadMap(map);

        Unit.PossibleMoves moves = UnitAt(0, 1).GetPossibleMoves();

        var cells = moves.Tiles.Select(t => (t.X, t.Y)).OrderBy(c => c).ToList();
        Assert.Equal(new List<(int, int)> { (0, 0), (0, 1), (0, 2), (1, 0), (1, 1), (1, 2), (2, 1), (2, 2) }, cells);
        Assert.Equal(0, moves.Tiles.Find(t => t.X == 2 && t.Y == 1).MovePointsLeft);
        Assert.False(moves.Tiles.Find(t => t.X == 1 && t.Y == 1).CanStopOnTile);

        Unit.AttackableUnit target = Assert.Single(moves.AttackableUnits);
        Assert.Same(UnitAt(2, 0), target.Unit);
        Assert.Equal((1, 0), (target.Tile.BestPosition.X, target.Tile.BestPosition.Y));
        Assert.Empty(moves.AttackableFromCurrentTile);
    }

    [Fact]
    public void IntroDemoBattleEndsAndLoadsTheNextMap()
    {
        Open(0);
        // The length of the log at each map load, to see which loads follow the end of a battle.
        var loads = new List<int>();
        GM.MapLoader.OnMapLoaded += () => loads.Add(Logs.Count);
        int finished = -1;

        for (int i = 0; i < 600 && finished < 0; i++)
        {
            Host.Wait(1);
            finished = Logs.FindIndex(line => line.StartsWith("Game finished, winner: "));
        }

        Assert.NotEqual(-1, finished);
        Assert.Contains(Logs.Take(finished), line => line.StartsWith("Dead: "));
        Assert.Contains(loads, at => at > finished);
        Assert.True(GM.UnitsManager.GetTeamUnits(0).Count > 0 && GM.UnitsManager.GetTeamUnits(1).Count > 0);
        // The demo plays its own music over every map.
        Assert.Equal(new[] { "SoundKit: play music Intro volume 1" }, Logs.Where(line => line.Contains(" music ")));
    }
}
