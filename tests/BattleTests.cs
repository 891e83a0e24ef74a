/*
 * Drives battles frame by frame. Every test calls Open(1), most build a small map with Map and
 * SetTile and load it through GM.MapLoader, then Run waits, clicks and button presses before
 * checking units, sprites, camera, logs and turns. Each unit entry in Map is (type, x, y, team
 * index), and UnitAt finds a unit by its cell. Several asserts sit between waits and check a state
 * that a later wait changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Control = MapObject.TeamParameters.ControlType;

public class BattleTests : GameTest
{
    /// <summary>
    /// Sets only the three AI choices the tests vary.
    /// </summary>
    private static MapObject.AISettings AI(bool attack, MapObject.AISettings.AttackPosition from, MapObject.AISettings.Move move)
    {
        return new MapObject.AISettings { AttackIfPossible = attack, AttackFromTile = from, MoveIfCannotAttack = move };
    }

    /// <summary>
    /// One live explosion means one hit is showing; the list is empty once all have gone.
    /// </summary>
    private static List<UnitExplosion> Explosions()
    {
        return Object.FindObjectsOfType<UnitExplosion>().ToList();
    }

    /// <summary>
    /// Both teams are players, so no winner is logged. The attacker at (1,0) hits the defender at
    /// (0,0), and the counter-attack lands only after the defender's health already reads 5.
    /// </summary>
    [Fact]
    public void CounterHitsTheAttackerAndEachHitShowsOnTheUnitsAndTheCamera()
    {
        Open(1);
        MapObject map = Map(3, 1, new[] { Control.Player, Control.Player }, ("Swordsman", 1, 0, 0), ("Swordsman", 0, 0, 1));
        GM.MapLoader.LoadMap(map);
        Unit attacker = UnitAt(1, 0), defender = UnitAt(0, 0);
        SpriteRenderer health = defender.UnitHealth.GetComponent<SpriteRenderer>();
        Assert.Equal("Health_10", health.sprite.name);
        Run("wait 0.1", "click 1 0", "click 0 0", "press Attack");

        // The attacker stands right of its target and is drawn flipped; the defender is not.
        Assert.True(attacker.Visual.IsFlipped && attacker.GetComponent<SpriteRenderer>().flipX);
        Assert.False(defender.Visual.IsFlipped || defender.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(defender.transform.position, Assert.Single(Explosions()).transform.position);
        // The bar reads 9 right after the hit and reaches Health_5 only after the later waits, so
        // it counts down rather than jumping.
        Assert.Equal("Health_9", health.sprite.name);
        // A quarter of the shake's period in, near its top, the shake has only begun to fade.
        Run("wait 0.05");
        Assert.InRange(Camera.main.transform.localPosition.y, 0.03f, 0.05f);
        Run("wait 0.4");
        Assert.Equal(5, defender.Health);
        Assert.Equal(10, attacker.Health);
        // The counter's 2 damage lands in this extra 0.1 seconds, with its explosion on the
        // attacker.
        Run("wait 0.1");
        Assert.Equal(8, attacker.Health);
        Assert.Equal(attacker.transform.position, Assert.Single(Explosions()).transform.position);

        Run("wait 1");
        Assert.Equal("Health_5", health.sprite.name);
        // Having acted, the attacker has neither move nor attack and is drawn at half alpha.
        Assert.False(attacker.MoveAvailible || attacker.AttackAvailible);
        Assert.Equal(0.5f, attacker.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1f, defender.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
        Assert.Empty(Explosions());
        Assert.DoesNotContain(Logs, l => l.StartsWith("Game finished"));
    }

    [Fact]
    public void FightRulesCountTilesRangeAndDeath()
    {
        Open(1);
        // Swordsman on hills, archer beside it, swordsman and bandit on forest.
        MapObject map = Map(3, 2, new[] { Control.Player, Control.Player },
            ("Swordsman", 0, 0, 0), ("Archer", 1, 0, 1), ("Swordsman", 0, 1, 1), ("Bandit", 1, 1, 1));
        SetTile(map, 0, 0, "Hills");
        SetTile(map, 0, 1, "Forest");
        SetTile(map, 1, 1, "Forest");
        GM.MapLoader.LoadMap(map);
        FightManager fights = GM.FightManager;

        FightManager.FightResult fight = fights.CalculateFight(UnitAt(0, 0), UnitAt(0, 1));
        // The target on forest cuts the base 5 to 3.5; the counter is expected as 0.5 × 6 × 0.6 =
        // 1.8.
        Assert.Equal(5 * 0.7f, fight.AttackerDamage, 3);
        Assert.Equal(0.5f * (10 - 4) * 0.6f, fight.DefenderDamage, 3);

        // Against the archer on plain ground the full 5 lands, and no counter comes back.
        fight = fights.CalculateFight(UnitAt(0, 0), UnitAt(1, 0));
        Assert.Equal(5f, fight.AttackerDamage, 3);
        Assert.Equal(0f, fight.DefenderDamage);

        // After 3 damage the expected hit is 7 with no counter.
        UnitAt(1, 1).RecieveDamage(3);
        fight = fights.CalculateFight(UnitAt(0, 1), UnitAt(1, 1));
        Assert.Equal(7f, fight.AttackerDamage, 3);
        Assert.Equal(0f, fight.DefenderDamage);
    }

    [Fact]
    public void TurnsPassThroughEveryKindOfTeam()
    {
        Open(1);
        MapObject map = Map(4, 1, new[] { Control.Player, Control.AI, Control.NPC, Control.IdleAI },
            ("Swordsman", 0, 0, 0), ("Bandit", 3, 0, 1));
        // The swordsman ends its move on this village and goes from 5 to 7 health once play
        // returns to team 0.
        SetTile(map, 1, 0, "Village");
        map.Teams[1].AI = AI(false, MapObject.AISettings.AttackPosition.Nearest, MapObject.AISettings.Move.None);
        GM.MapLoader.LoadMap(map);
        Unit swordsman = UnitAt(0, 0), bandit = UnitAt(3, 0);
        swordsman.RecieveDamage(5);
        var turns = new List<int>();
        GM.TurnManager.OnNextTurn += (turn, team) => turns.Add(turn);

        // 1.4 seconds after the turn is ended, only turns 0 and 1 have been announced.
        Run("wait 0.1", "click 0 0", "click 1 0", "wait 1", "press NextTurn", "wait 1.4");
        Assert.False(swordsman.MoveAvailible);
        Assert.False(bandit.MoveAvailible || bandit.AttackAvailible);
        Assert.Equal(new[] { 0, 1 }, turns);
        Run("wait 0.2");
        Assert.Contains(2, turns);
        Assert.Equal(3, GM.TurnManager.CurrentTurn);
        // The NPC team passed at once, from inside the announcement of its turn.
        Assert.Equal("Turn: 3", Find<Text>("TurnInfo").text);
        // Health is still 5 here; the healing arrives with team 0's next turn, which also restores
        // move and attack.
        Run("wait 0.7");
        Assert.Equal(5, swordsman.Health);
        Run("wait 0.4");
        Assert.Equal(0, turns.Last());
        Assert.True(swordsman.MoveAvailible && swordsman.AttackAvailible);
        Assert.Equal(7, swordsman.Health);
        Assert.Equal(3, bandit.X);
    }

    [Fact]
    public void TavernKeepsTeamZeroAndTheHeroMovesAgain()
    {
        // The scene's own map is used. The hero walks two single steps, waiting between them, and
        // ends on (3,2).
        Open(1);
        Unit hero = UnitAt(1, 2);
        Run("click 1 2", "click 2 2", "wait 1", "click 2 2", "click 3 2", "wait 1");
        Assert.Same(hero, UnitAt(3, 2));
        GM.TurnManager.NextTurn();
        Assert.Equal(0, GM.TurnManager.CurrentTurn);
    }

    [Fact]
    public void MovedUnitLeavesItsCellAndStandsLikeASpawnedOne()
    {
        Open(1);
        MapObject map = Map(4, 2, new[] { Control.Player, Control.Player }, ("Swordsman", 0, 0, 0), ("Archer", 0, 1, 0), ("Bandit", 3, 1, 1));
        GM.MapLoader.LoadMap(map);
        Unit swordsman = UnitAt(0, 0), archer = UnitAt(0, 1), bandit = UnitAt(3, 1);
        // After 0.1 seconds the grid already holds the swordsman at (2,0) while its drawn x is
        // still between cells.
        Run("wait 0.1", "click 0 0", "click 2 0", "wait 0.1");
        Assert.Same(swordsman, UnitAt(2, 0));
        Assert.Null(UnitAt(0, 0));
        Assert.InRange(swordsman.transform.localPosition.x, 0.1f, 1.5f);
        // A second order after moving does nothing, and the swordsman keeps its attack.
        Run("wait 1", "click 2 0", "click 1 0", "wait 1");
        Assert.Same(swordsman, UnitAt(2, 0));
        Assert.True(swordsman.AttackAvailible);
        // The units are one cell apart on each axis, and their local positions differ by exactly
        // (-1,-1), as spawned units do. The archer below, unlike the swordsman, loses its attack
        // by moving.
        Assert.Equal(bandit.transform.localPosition + new Vector3(-1, -1), swordsman.transform.localPosition);

        Run("click 0 1", "click 1 1", "wait 1");
        Assert.Same(archer, UnitAt(1, 1));
        Assert.False(archer.AttackAvailible);
    }

    [Fact]
    public void AIAttacksTheTargetThatHitsBackLeastFromTheBestDefence()
    {
        // The AI swordsman skips the adjacent swordsman, walks to the village at (3,2) and hits
        // the archer down to 5. Then the turn passes to 1.
        Open(1);
        MapObject map = Map(4, 3, new[] { Control.AI, Control.Player }, ("Swordsman", 1, 1, 0), ("Swordsman", 1, 0, 1), ("Archer", 3, 1, 1));
        SetTile(map, 3, 2, "Village");
        map.Teams[0].AI = AI(true, MapObject.AISettings.AttackPosition.BestDefence, MapObject.AISettings.Move.None);
        GM.MapLoader.LoadMap(map);
        Unit swordsman = UnitAt(1, 1), archer = UnitAt(3, 1);
        Run("wait 3");
        Assert.Same(swordsman, UnitAt(3, 2));
        Assert.Equal(5, archer.Health);
        Assert.Equal(10, UnitAt(1, 0).Health);
        Assert.Equal(1, GM.TurnManager.CurrentTurn);
    }

    [Fact]
    public void AIWithoutTargetsMovesToDefenceOrTowardsTheEnemy()
    {
        // The loop stops after three turn announcements or 600 frames. Team 0 stops on the hills
        // at x 2, and team 1 walks from x 7 to x 4.
        Open(1);
        MapObject map = Map(8, 1, new[] { Control.AI, Control.AI }, ("Bandit", 0, 0, 0), ("Bandit", 7, 0, 1));
        SetTile(map, 2, 0, "Hills");
        map.Teams[0].AI = AI(false, MapObject.AISettings.AttackPosition.Nearest, MapObject.AISettings.Move.BestDefence);
        map.Teams[1].AI = AI(false, MapObject.AISettings.AttackPosition.Nearest, MapObject.AISettings.Move.NearestEnemy);
        GM.MapLoader.LoadMap(map);
        Unit first = UnitAt(0, 0), second = UnitAt(7, 0);
        var turns = new List<int>();
        GM.TurnManager.OnNextTurn += (turn, team) => turns.Add(turn);
        for (int i = 0; i < 600 && turns.Count < 3; i++)
        {
            Host.Frames(1);
        }
        Assert.Equal(2, first.X);
        Assert.Equal(4, second.X);
    }

    [Fact]
    public void AStarTakesTheCheapestWayAroundImpassableTiles()
    {
        Open(1);
        // y=2: . . . . .
        // y=1: . F H F .   the cheapest way to (4,1) runs along the top row
        // y=0: R H W F F
        MapObject map = Map(5, 3, new[] { Control.Player }, ("Rider", 0, 0, 0));
        SetTile(map, 1, 1, "Forest");
        SetTile(map, 2, 1, "Hills");
        SetTile(map, 3, 1, "Forest");
        SetTile(map, 1, 0, "Hills");
        SetTile(map, 2, 0, "Water");
        SetTile(map, 3, 0, "Forest");
        SetTile(map, 4, 0, "Forest");
        GM.MapLoader.LoadMap(map);
        MapManager tiles = GM.MapManager;

        // The top-row way (0,0) → (0,2) → (4,2) → (4,1) is seven steps, so ReachScore is 7.
        // BackwardsPath holds 8 tiles, both ends included. The water target has no path.
        AStar.Path path = GM.AStar.GetMinimalPath(tiles.GetMapTile(0, 0), tiles.GetMapTile(4, 1), UnitAt(0, 0));
        Assert.Equal(7, path.ReachScore);
        Assert.Equal(8, path.BackwardsPath.Count);
        Assert.Null(GM.AStar.GetMinimalPath(tiles.GetMapTile(0, 0), tiles.GetMapTile(2, 0), UnitAt(0, 0)));
    }

    [Fact]
    public void ConverseBringsAnEnemyIntoTeamZero()
    {
        // Converse moves the bandit to team 0, and the team lists follow it.
        Open(1);
        GM.MapLoader.LoadMap(Map(3, 1, new[] { Control.Player, Control.AI }, ("Swordsman", 0, 0, 0), ("Bandit", 2, 0, 1)));
        Unit bandit = UnitAt(2, 0);
        GM.UnitsManager.Converse();
        Assert.Equal(0, bandit.TeamIndex);
        Assert.Contains(bandit, GM.UnitsManager.GetTeamUnits(0));
        Assert.Empty(GM.UnitsManager.GetTeamUnits(1));
    }
}
