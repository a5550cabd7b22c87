/*
 * Checks a freshly started game: the boxes and bonuses of round one, the field geometry that
 * follows from the slot size, the hex colour converter, and the round generator over many draws.
 * Every test except the converter test first calls Start from Play, which builds a game in its own
 * temporary save folder and runs one second of frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests : Play
{
    [Fact]
    public void NewGameBuildsRoundOneSlidDownOneRow()
    {
        Start();
        BoxesManager.Box[] boxes = Boxes().Select(b => b.GetBox()).ToArray();
        // Boxes are compared by Game.Column rather than by raw x, so the distinct check is done
        // per column, and the bonuses below must keep out of these same columns.
        List<int> columns = boxes.Select(b => Game.Column(b.x)).ToList();
        // 2 to 4 boxes of health 1, where a doubled box (health 2) stands in for two.
        Assert.InRange(boxes.Sum(b => b.health), 2, 4);
        Assert.All(boxes, b => Assert.InRange(b.health, 1, 2));
        Assert.Equal(columns.Count, columns.Distinct().Count());
        // Row 1, not row 0: the round is built and then moved down one row before the first shot.
        Assert.All(boxes, b => Assert.Equal(1, b.row));
        foreach (BonusManager.Bonus bonus in BonusManager.instance.GetBonuses())
        {
            Assert.DoesNotContain(Game.Column(bonus.x), columns);
            Assert.Equal(1, bonus.row);
        }
        Assert.Equal("1", game.scene.score.text);
        Assert.Equal("59", game.scene.fps.text);
    }

    [Fact]
    public void FieldIsLaidOutFromTwoUnitSlots()
    {
        Start();
        // These two values set the column places that RuleTests checks and the heights asserted
        // below.
        Assert.Equal(60, BoxGroupScript.instance.realWidth);
        Assert.Equal(7.5f, BoxGroupScript.instance.realPadding);
        // Bar: 800 - (60 + 100 + 60) = 580 leaves 8 rows of 67.5 and a 40 gap over the 100 bar.
        Assert.Equal(-260, BottomBoundScript.topY);
        // The ball group, the shake button and BottomBoundScript.topY share one height, and the
        // dead line sits 29.5 above it.
        Assert.Equal(-260, game.scene.ballGroup.transform.position.y);
        Assert.Equal(-230.5f, game.scene.deadLine.transform.position.y);
        Assert.Equal(-260, game.scene.shake.transform.position.y);
    }

    [Fact]
    public void ColorTypeConverterGoesBothWays()
    {
        // Each hex pair becomes a 0..1 channel: FF gives 1 and 8E gives 142/255.
        Color c = GameController.ColorTypeConverter.HexToColor("#FF8E00");
        Assert.Equal(1f, c.r);
        Assert.Equal(0x8E / 255f, c.g);
        Assert.Equal("#FF8E00", GameController.ColorTypeConverter.ToRGBHex(c));
        // Channels outside 0..1 are clamped before formatting: r 2 becomes FF and g -1 becomes 00.
        // b 0.5 becomes 7F (127), so 127.5 is not rounded up.
        Assert.Equal("#FF007F", GameController.ColorTypeConverter.ToRGBHex(new Color(2, -1, 0.5f, 1)));
    }

    [Fact]
    public void RoundCountsAndHealthKeepTheDoubledBoxInBalance()
    {
        Start();
        bool sawDouble = false;
        // The test relies on 300 random draws to include at least one doubled box, because
        // sawDouble must be true at the end.
        for (int i = 0; i < 300; i++)
        {
            RoundManager.Round r = RoundManager.instance.getCountHealth();
            Assert.Equal(r.count, r.health.Count);
            Assert.InRange(r.health.Sum(), 2, 4);
            Assert.True(r.health.Count(h => h == 2) <= 1 && r.health.All(h => h == 1 || h == 2));
            if (r.health.Contains(2))
            {
                sawDouble = true;
                // One health of 2 with a sum of at most 4 leaves room for at most two more boxes
                // of 1, so count is at most 3.
                Assert.InRange(r.count, 1, 3);
            }
            Assert.InRange(r.bonus, 0, 1);
        }
        Assert.True(sawDouble);
    }
}
