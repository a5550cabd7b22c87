/*
 * Checks single rules one at a time: box colour bands by health, random column places, round
 * growth and step order, catching bonuses, best scores per world, reading an older GameInfo saved
 * with BinaryFormatter, short score text, and swipe direction. Most tests first call Start from
 * Play, while the score and threshold rules are tried on plain objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    [Theory]
    [InlineData(4, "#00B4CF")]
    [InlineData(5, "#009EF5")]
    [InlineData(19, "#1089F4")]
    [InlineData(20, "#3645AF")]
    [InlineData(499, "#370CE8")]
    [InlineData(500, "#2C119D")]
    public void BoxColourBandsChangeAtTheirEdges(int health, string hex)
    {
        Start();
        // Setting Health recolours the box at once; each pair of cases sits on either side of a
        // band edge.
        Boxes()[0].Health = health;
        Assert.Equal(GameController.ColorTypeConverter.HexToColor(hex), Boxes()[0].GetComponent<SpriteRenderer>().material.color);
    }

    [Fact]
    public void PlacesAreDistinctAndBonusesTakeOnlyFreeColumns()
    {
        Start();
        BoxesManager.Place boxes = BoxesManager.instance.getRandomPlaces(7);
        // excludes lists the columns taken, so asking for all seven gives each of 0..6 exactly
        // once.
        Assert.Equal(Enumerable.Range(0, 7), boxes.excludes.OrderBy(c => c));
        // The centre of column c is (c+1)*7.5 + c*60 + 30: 37.5 for column 0 and 442.5 for column
        // 6.
        Assert.Equal(7.5f + 30, boxes.places[boxes.excludes.IndexOf(0)]);
        Assert.Equal(7 * 7.5f + 6 * 60 + 30, boxes.places[boxes.excludes.IndexOf(6)]);
        // Bonuses take only columns that are not in the given list; with all seven taken, there
        // are no places.
        BonusManager.Place bonuses = BonusManager.instance.getRandomPlaces(2, new List<int> { 0, 1, 2, 3, 4 });
        Assert.Equal(new[] { 5, 6 }, bonuses.excludes.OrderBy(c => c));
        Assert.Empty(BonusManager.instance.getRandomPlaces(1, boxes.excludes).places);
    }

    [Fact]
    public void RoundUpGrowsHealthAndLevelKeepsTheNewestStepsFirst()
    {
        Start();
        RoundManager.Step a = new RoundManager.Step(true, false), b = new RoundManager.Step(false, true), c = new RoundManager.Step(false, false);
        RoundManager.Level level = new RoundManager.Level { currentRound = 38, currentBalls = 5, currentHealth = 38, steps = new[] { a, b, c } };
        RoundManager.instance.Restore(level);
        RoundManager.instance.roundUp(5, 1);
        // roundUp raises round and health by one and balls by its second argument: 38, 5, 38
        // becomes 39, 6, 39.
        Assert.Equal(new[] { 39, 6, 39 }, new[] { level.currentRound, level.currentBalls, level.currentHealth });
        Assert.Equal(new[] { a, b, c }, level.steps);
        level.currentRound = 199;
        RoundManager.instance.Restore(level);
        RoundManager.instance.roundUp(5, 0);
        // From round 199 on, health grows by two: 39 becomes 41.
        Assert.Equal(41, level.currentHealth);
        level.Update(7, 1, 1, new List<RoundManager.Step> { c, c, b, a });
        // Update reverses the steps it is given and keeps three, so c, c, b, a becomes a, b, c.
        Assert.Equal(new[] { a, b, c }, level.steps);
    }

    [Fact]
    public void BonusCaughtTwiceCountsOnce()
    {
        do
        {
            Start();
        } while (BonusManager.instance.GetBonuses().Length == 0);
        GameObject bonus = Game.Live<BonusScript>()[0].gameObject;
        BonusManager.instance.BonusCatch(bonus);
        // A second catch of the same object is ignored, so one ball is waiting.
        BonusManager.instance.BonusCatch(bonus);
        Assert.Equal(1, BonusManager.instance.waitBonusCount);
    }

    [Fact]
    public void UncaughtBonusAtTheBottomIsRemoved()
    {
        do
        {
            Start();
        } while (BonusManager.instance.GetBonuses().Length == 0);
        BonusScript bonus = Game.Live<BonusScript>()[0];
        // An uncaught bonus placed 30 above the bottom is removed within 0.1 seconds.
        bonus.transform.position = new Vector3(bonus.transform.position.x, BottomBoundScript.topY + 30, 1);
        game.Frames(0.1f);
        Assert.True(bonus == null);
        Assert.Empty(BonusManager.instance.GetBonuses());
    }

    [Fact]
    public void BestScoreIsKeptPerWorld()
    {
        GameController.GameInfo gi = new GameController.GameInfo(1);
        gi.addScore(5);
        gi.SwitchWorld(2);
        gi.addScore(3);
        gi.addScore(2);
        // Scores go to the best of the current world: 5 in world 1; in world 2, 3 then 2 leaves 3.
        Assert.Equal(new[] { 5, 3 }, new[] { gi.bestSquareScore, gi.bestBallScore });
    }

    [Fact]
    public void OlderGameInfoKeepsItsScores()
    {
        GameController.GameInfo old = new GameController.GameInfo(0) { totalScore = 50, bestScore = 12, soundOn = false };
        using (FileStream file = File.Create(Path.Combine(dir, "gameInfo.dat")))
        {
            new BinaryFormatter().Serialize(file, old);
        }
        Start();
        GameController.GameInfo gi = GameController.control.gi;
        // A code-0 GameInfo is read as code 1, and its bestScore moves to bestSquareScore.
        Assert.Equal(new[] { 1, 50, 12 }, new[] { gi.code, gi.totalScore, gi.bestSquareScore });
        Assert.False(gi.soundOn);
    }

    [Fact]
    public void ShortScoreGivesThousandsMillionsAndBillions()
    {
        // Values are cut down, not rounded: 1999 gives 1K and 2,500,000 gives 2M.
        Assert.Equal("999", GameController.GetShortScore(999));
        Assert.Equal("1K", GameController.GetShortScore(1999));
        Assert.Equal("2M", GameController.GetShortScore(2500000));
        Assert.Equal("2B", GameController.GetShortScore(2000000000));
    }

    [Fact]
    public void SwipeIsRefusedWhilePausedAndAimsAboveTheLaunchPoint()
    {
        Start();
        Ballz.instance.TogglePause();
        game.Shoot(50, -300);
        Assert.Empty(Game.Flying());
        Ballz.instance.TogglePause();
        // Even a swipe with y of -300 launches the ball upward.
        game.Shoot(50, -300);
        game.Frames(0.1f);
        Assert.True(Game.Flying()[0].GetComponent<Rigidbody2D>().velocity.y > 0);
    }
}
