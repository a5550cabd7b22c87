/*
 * Plays whole turns through Play's helpers: Shoot launches balls from a swipe, Frames advances
 * time, and Land brings the balls back. Send calls a named method on a named object, the way a UI
 * button would. SaveLevel writes stateInfo.dat into the test's folder before Start, so the game
 * opens mid-run at a chosen round and row. The tests cover launching, breaking boxes, catching
 * bonuses, the end of a round, the skills, saving from round 10, the dead line with its single
 * continue, pausing, the banner and settings.
 */
using System.IO;
using System.Linq;
using EngineStub;
using UnityEngine;
using Xunit;

public class PlayTests : Play
{
    [Fact]
    public void SwipeLaunchesEveryBallOnceARound()
    {
        Start();
        // Two added balls plus the starting one make the three that must be in flight after half a
        // second.
        BallsManager.instance.AddBalls(2);
        game.Shoot(90, 100);
        game.Frames(0.5f);
        Assert.Equal(3, Game.Flying().Count);
        Vector2 v = Game.Flying()[0].GetComponent<Rigidbody2D>().velocity;
        // The launch direction comes from the swipe: for a swipe of (90, 100) the velocity's x to
        // y ratio must be 90/360, to three decimals.
        Assert.Equal(90 / 360f, v.x / v.y, 3);
        // A second swipe while balls are still flying launches nothing, so every ball keeps the x
        // velocity of the first shot.
        game.Shoot(-90, 100);
        Assert.All(Game.Flying(), b => Assert.Equal(v.x, b.GetComponent<Rigidbody2D>().velocity.x));
    }

    [Fact]
    public void ContactsBreakBoxesIntoTheTotalScoreAndAStrike()
    {
        Start();
        game.Shoot(0, 300);
        BoxScript box = Boxes()[0];
        box.Health = 10;
        Assert.Equal(GameController.ColorTypeConverter.HexToColor("#1089F4"), box.GetComponent<SpriteRenderer>().material.color);
        Assert.Null(game.Hit(Game.Column(box.transform.position.x)));
        Assert.Equal(9, box.GetBox().health);
        // One hit takes health from 10 to 9, which crosses a colour edge, so the box is recoloured
        // at once.
        Assert.Equal(GameController.ColorTypeConverter.HexToColor("#009EF5"), box.GetComponent<SpriteRenderer>().material.color);
        // The expected total is the health still standing plus the one point already knocked off,
        // because each point of health broken adds to totalScore.
        int total = Boxes().Sum(b => b.GetBox().health) + 1;
        int count = Boxes().Length;
        BreakAll();
        // Each broken box plays one particle burst.
        Assert.Equal(count, game.scene.particles.plays);
        game.Frames(0.1f);
        // Broken boxes are gone only after a frame has passed.
        Assert.Empty(Boxes());
        game.Land();
        Assert.Equal(total, GameController.control.gi.totalScore);
        // Clearing every box earns the strike sound when the balls land.
        Assert.Contains(game.scene.audio.played, c => c.name == "strike");
    }

    [Fact]
    public void CaughtBonusParksFliesToTheBallAndAddsOne()
    {
        // Start is repeated until the random first round places at least one bonus.
        do
        {
            Start();
        } while (BonusManager.instance.GetBonuses().Length == 0);
        game.Shoot(0, 300);
        BonusScript bonus = Game.Live<BonusScript>()[0];
        Assert.Null(game.Catch(Game.Column(bonus.transform.position.x)));
        Assert.True(bonus.GetComponent<Rigidbody2D>().velocity.y < 0);
        // On reaching the bottom bound, a caught bonus is parked 10 above topY until the balls
        // land.
        bonus.gameObject.SendMessage("OnTriggerEnter2D", game.scene.bottomBound.GetComponent<Collider2D>());
        Assert.Equal(BottomBoundScript.topY + 10, bonus.transform.position.y);
        game.Land();
        game.Frames(0.4f);
        // The caught bonus adds its ball only after landing. Its object is then destroyed, and a
        // destroyed Unity object compares equal to null.
        Assert.Equal(2, BallsManager.instance.ballzCount);
        Assert.True(bonus == null);
    }

    [Fact]
    public void LastBallBackFinishesTheRound()
    {
        Start();
        game.Shoot(0, 300);
        game.Land();
        // Landing the only ball ends round 1, so score and best both become 2.
        Assert.Equal("2", game.scene.score.text);
        Assert.Equal("2", game.scene.best.text);
        Assert.Equal(1, LevelController.control.rounds);
        Assert.False(Ballz.instance.canStart);
        game.Frames(0.3f);
        // A new shot is refused until the round's move-down has run, which takes at most 0.3
        // seconds.
        Assert.True(Ballz.instance.canStart);
        // The old row has moved to row 2, and the new row 1 has health of at least 2 for round 2.
        Assert.All(Boxes().Select(b => b.GetBox()).Where(b => b.row == 1), b => Assert.True(b.health >= 2));
        Assert.Contains(Boxes(), b => b.GetBox().row == 2);
        // Load reads the saved game info back, which shows that the best score was written to
        // disk.
        GameController.control.Load();
        Assert.Equal(2, GameController.control.gi.bestSquareScore);
    }

    [Fact]
    public void StalledShotShowsShakeAndFromRound70DoubleSpeed()
    {
        // Starting from a save at round 70 makes the double-speed button appear on the first shot.
        SaveLevel(70);
        Start();
        game.Shoot(0, 300);
        Assert.True(game.scene.doubleSpeed.activeSelf);
        game.Send("SkillsButtons", "DoubleSpeed", null);
        Assert.Equal(2, Time.timeScale);
        game.Frames(2.6f);
        Assert.True(game.scene.shake.activeSelf);
        game.Send("SkillsButtons", "Shake", null);
        // Shake turns every flying ball downward, and landing hides both buttons and resets the
        // time scale.
        Assert.All(Game.Flying(), b => Assert.True(b.GetComponent<Rigidbody2D>().velocity.y < 0));
        game.Land();
        Assert.False(game.scene.shake.activeSelf || game.scene.doubleSpeed.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    /// <summary>A saved game: a box of column 2 on the row given, older than the boxes given.</summary>
    private void SaveLevel(int round, int row = 2, BonusManager.Bonus[] bonuses = null, params BoxesManager.Box[] boxes)
    {
        // The box at x -67.5 with health 40 is put before the given boxes, so it is stored first.
        StateManager.State s = new StateManager.State(0);
        RoundManager.Level level = new RoundManager.Level { currentRound = round, currentBalls = 3, currentHealth = round };
        // Three steps give the level a history; only the first step has its first flag set.
        level.steps = new[] { new RoundManager.Step(true, false), new RoundManager.Step(false, false), new RoundManager.Step(false, false) };
        s.Update(level, boxes.Prepend(new BoxesManager.Box(-67.5f, row, 40)).ToArray(), bonuses ?? new BonusManager.Bonus[0], new BallsManager.Ball(3, 50));
        // Start reads the state back from stateInfo.dat in the save folder.
        File.WriteAllText(Path.Combine(dir, "stateInfo.dat"), JsonUtility.ToJson(s));
    }

    [Fact]
    public void GameIsSavedFromRound10AndRestored()
    {
        Start();
        // Nine rounds starting from round 1 reach round 10, where the game is first saved for
        // restore.
        for (int i = 1; i < 10; i++)
        {
            Round();
        }
        Assert.True(StateManager.instance.state.needRestore);
        // The boxes are compared as sorted x:row:health strings, so the order in which they were
        // created does not matter.
        string boxes = string.Join(" ", Boxes().Select(b => b.GetBox()).Select(b => b.x + ":" + b.row + ":" + b.health).OrderBy(s => s));
        int bonuses = BonusManager.instance.GetBonuses().Length;
        int balls = BallsManager.instance.ballzCount;
        // A second Start in the same folder restores the saved game.
        Start();
        Assert.Equal("10", game.scene.score.text);
        Assert.Equal(boxes, string.Join(" ", Boxes().Select(b => b.GetBox()).Select(b => b.x + ":" + b.row + ":" + b.health).OrderBy(s => s)));
        Assert.Equal(bonuses, BonusManager.instance.GetBonuses().Length);
        Assert.Equal(balls, BallsManager.instance.ballzCount);
        Assert.True(AdNetwork.Ads.bannerShown);
        Ballz.instance.GameOver();
        StateManager.instance.Load();
        // GameOver clears needRestore, and Load confirms the cleared flag was saved.
        Assert.False(StateManager.instance.state.needRestore);
    }

    private void PlayToDeadLine()
    {
        // Stops after 20 rounds, when the continue panel shows, or once a scene load is recorded
        // in Host.scene.
        for (int i = 0; i < 20 && !game.scene.continuePanel.activeSelf && Host.scene == null; i++)
        {
            game.Shoot(0, 300);
            game.Land();
            game.Frames(0.5f);
        }
    }

    [Fact]
    public void DeadLineOffersOneContinueThenEndsTheGame()
    {
        // A box saved on row 7 reaches the dead line within a few rounds.
        SaveLevel(30, 7);
        Start();
        PlayToDeadLine();
        Assert.False(Ballz.instance.isGame);
        Assert.Equal("5", game.scene.timer.text);
        game.Send("ContinueManager", "Continue", null);
        game.Frames(0.1f);
        Assert.False(game.scene.continuePanel.activeSelf);
        // After Continue, every box and bonus that is left stands on row 1.
        Assert.All(Boxes(), b => Assert.Equal(1, b.GetBox().row));
        Assert.All(BonusManager.instance.GetBonuses(), b => Assert.Equal(1, b.row));
        // Continue also lifts the ball count from the saved 3 to 13.
        Assert.Equal(13, BallsManager.instance.ballzCount);
        Assert.True(Ballz.instance.canStart);
        PlayToDeadLine();
        // There is no second continue: scene 3 is loaded and the banner is hidden.
        Assert.Equal(3, Host.scene);
        Assert.False(AdNetwork.Ads.bannerShown);
        game.Frames(1);
        Assert.True(game.scene.ballz == null && game.scene.continuePanel == null);
        // The save on disk no longer asks for a restore, so a fresh Start begins at score 1.
        Assert.Contains("\"needRestore\":false", File.ReadAllText(Path.Combine(dir, "stateInfo.dat")));
        Start();
        Assert.Equal("1", game.scene.score.text);
    }

    [Fact]
    public void RestoredGameAtTheDeadLineContinuesWithItsNewestRow()
    {
        // The box saved on row 8 is already at the dead line, so the continue panel shows on load.
        // Only the row-1 box at x 0 and the row-1 bonus at x 135 belong to the newest row.
        SaveLevel(30, 8, new[] { new BonusManager.Bonus(67.5f, 2), new BonusManager.Bonus(135, 1) }, new BoxesManager.Box(0, 1, 31));
        Start();
        Assert.True(game.scene.continuePanel.activeSelf);
        game.Send("ContinueManager", "Continue", null);
        game.Frames(0.1f);
        Assert.Equal(0, Assert.Single(Boxes()).GetBox().x);
        Assert.Equal(135, Assert.Single(BonusManager.instance.GetBonuses()).x);
        Assert.Equal(13, BallsManager.instance.ballzCount);
        game.Shoot(0, 300);
        game.Land();
        // Score 31 shows that play goes on from the saved round 30.
        Assert.Equal("31", game.scene.score.text);
    }

    [Fact]
    public void ContinueKeepsWhatIsLeftOfTheNewestRow()
    {
        SaveLevel(30, 8, new[] { new BonusManager.Bonus(67.5f, 2), new BonusManager.Bonus(135, 1), new BonusManager.Bonus(-135, 1) }, new BoxesManager.Box(0, 1, 31), new BoxesManager.Box(67.5f, 1, 5));
        Start();
        // The box at x 0 is broken and the bonus at x 135 caught before Continue, so only the box
        // at 67.5 and the bonus at -135 are left of row 1.
        BoxesManager.instance.BoxDie(Boxes().Single(b => b.GetBox().x == 0).gameObject, 31);
        BonusManager.instance.BonusCatch(Game.Live<BonusScript>().Single(b => b.GetBonus().x == 135).gameObject);
        game.Send("ContinueManager", "Continue", null);
        game.Frames(0.1f);
        Assert.Equal(67.5f, Assert.Single(Boxes()).GetBox().x);
        // The live objects and BoxesManager's own record must agree.
        Assert.Equal(67.5f, Assert.Single(BoxesManager.instance.GetBoxes()).x);
        Assert.Equal(-135, Assert.Single(BonusManager.instance.GetBonuses()).x);
    }

    [Fact]
    public void ContinueTimerRunningOutEndsTheGame()
    {
        Start();
        PlayToDeadLine();
        // Without Continue, the continue timer runs out: nothing is loaded at 4.5 seconds, and
        // scene 3 is loaded one second later.
        game.Frames(4.5f);
        Assert.Null(Host.scene);
        game.Frames(1);
        Assert.Equal(3, Host.scene);
        Assert.False(StateManager.instance.state.needRestore);
    }

    [Fact]
    public void BackgroundPausesAndTogglePauseResumes()
    {
        Start();
        // Going to the background pauses the game, sets the time scale to 0 and refuses shots.
        game.Send("Ballz", "OnApplicationPause", "true");
        Assert.True(game.scene.pausePanel.activeSelf && Ballz.instance.GetPause());
        Assert.Equal(0, Time.timeScale);
        game.Shoot(0, 300);
        Assert.Empty(Game.Flying());
        game.Send("Ballz", "TogglePause", null);
        Assert.False(Ballz.instance.GetPause());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void BannerShowsFromRound3UntilGameOver()
    {
        Start();
        Round();
        // No banner after round 1; it shows once round 2 has been played and stays until game
        // over.
        Assert.False(AdNetwork.Ads.bannerShown);
        Round();
        Assert.True(AdNetwork.Ads.bannerShown);
        Ballz.instance.GameOver();
        Assert.False(AdNetwork.Ads.bannerShown);
    }

    [Fact]
    public void SettingsSilenceRoundTheBoxesAndColourTheBalls()
    {
        Start();
        game.Send("GameController", "SwitchSound", null);
        game.Send("GameController", "SwitchWorld", "2");
        game.Send("GameController", "SelectSkin", "2");
        // The settings are sent by message, and a second Start shows that they were saved.
        Start();
        Color skin = GameController.ColorTypeConverter.HexToColor("#E81457");
        Assert.Equal(skin, Game.Live<SpriteRenderer>().First(r => r.gameObject.tag == "Ball").material.color);
        Assert.Equal(skin, GameObject.Find("LineGroup").GetComponent<LineRenderer>().material.color);
        // World 2 turns boxes into circles: the circle collider is on, the box collider off, and
        // the sprite is box_ball.
        Assert.All(Boxes(), b => Assert.True(b.GetComponent<CircleCollider2D>().enabled && !b.GetComponent<BoxCollider2D>().enabled));
        Assert.Equal("box_ball", Boxes()[0].GetComponent<SpriteRenderer>().sprite.name);
        game.Shoot(0, 300);
        game.Land();
        // With sound switched off, landing plays nothing.
        Assert.Empty(game.scene.audio.played);
    }
}
