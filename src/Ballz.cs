/*
 * Runs the round loop of a ball-shooting game. Start takes the sibling manager components and then
 * either prepares a fresh round or rebuilds a saved one. NextRound places boxes first, then places
 * bonuses in the columns the boxes left free. LaunchTo blocks new shots and fires the balls.
 * RoundEnd resets the skill buttons, turns collected bonuses into balls, starts the next round and
 * reopens shooting after 0.3 s. When boxes reach the bottom, ShowContinue either offers a continue
 * or calls GameOver, and ReleaseGame resumes play after a continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Core game script
/// </summary>
public class Ballz : MonoBehaviour
{
    /// <summary>
    /// Singleton instance for game
    /// </summary>
    [HideInInspector]
    public static Ballz instance;
    /// <summary>
    /// LaunchTo and ShowContinue clear this; ReleaseSwipe (only while isGame) and ReleaseGame set
    /// it again.
    /// </summary>
    [HideInInspector]
    public bool canStart = true;
    private BallsManager ballManager;
    private BoxesManager boxManager;
    private BonusManager bonusManager;
    private RoundManager roundManager;
    private ContinueManager continueManager;
    public Text fps;
    public GameObject continuePanel;
    public GameObject pausePanel;
    public GameObject tutorialPanel;
    public GameObject strikeText;
    public bool paused = false;
    /// <summary>
    /// False from ShowContinue until ReleaseGame, which stops ReleaseSwipe from reopening shots and
    /// stops NextRound from saving the level.
    /// </summary>
    public bool isGame = true;
    public AudioClip strike_sound;
    /// <summary>
    /// Round number from the latest getCountHealth call; ShakeController compares against it to
    /// detect that a new round began.
    /// </summary>
    private int currentRound;

	private void Awake()
	{
        // This always ends as the static reference; an earlier Ballz component, if any, is
        // destroyed.
        if (instance == null)
        {
			instance = this;
		}
        else if (instance != this)
        {
            Destroy(instance);
		}
		instance = this;
	}

    private void Start()
    {
        // These managers must be on this same GameObject, and ContinueManager.manager must already
        // be set.
        ballManager = gameObject.GetComponent<BallsManager>();
        boxManager = gameObject.GetComponent<BoxesManager>();
        bonusManager = gameObject.GetComponent<BonusManager>();
        roundManager = gameObject.GetComponent<RoundManager>();
        continueManager = ContinueManager.manager;
        StateManager.instance.StartGame();
        PrepareColors();
        // A saved state rebuilds the board instead of starting a new round; the tutorial is hidden
        // in that case.
        if (!StateManager.instance.state.needRestore)
        {
            // Prepare must run before the first NextRound reads round data.
            roundManager.Prepare();
            NextRound();
        }
        else
        {
            Debug.Log("try restore level");
            Restore();
            tutorialPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Use dynamic color settings for bottom line
    /// And box when game is ended
    /// </summary>
    private void PrepareColors()
    {
        Skin skin = SkinsController.control.GetSkin(GameController.control.gi.currentSkin);
        Color c = GameController.ColorTypeConverter.HexToColor(skin.GetColor());
        // Requires a scene object named LineGroup with a SwipeScript.
        GameObject.Find("LineGroup").GetComponent<SwipeScript>().PrepareColor(c);
        ballManager.PrepareColors(c);
    }

    /// <summary>
    /// Go to next round
    /// </summary>
    public void NextRound()
    {
        RoundManager.Round r = roundManager.getCountHealth();
        currentRound = r.num;
        // Equality means the banner is requested only on the round that reaches 3, not on later
        // rounds.
        if(currentRound == 3)
        {
            AppoDealController.control.showBanner();
        }
        // The returned column indices are passed as exclusions, so no bonus is placed in the same
        // column as a new box.
        List<int> placeInRow = boxManager.AddBoxes(r);
        bonusManager.AddBonuses(r, placeInRow);
        // From round 10 on, during play, the level is saved 0.4 s later through DelayUpdate.
        if(currentRound >= 10 && isGame)
        {
            StartCoroutine("DelayUpdate");
        }
    }

    /// <summary>
    /// In case app restarts, auto restore level
    /// </summary>
    private void Restore()
    {
        // The round is restored first so that getCountHealth returns the saved round number.
        roundManager.Restore(StateManager.instance.state.level);
        RoundManager.Round r = roundManager.getCountHealth();
        currentRound = r.num;
        boxManager.Restore(StateManager.instance.state.boxes);
        bonusManager.Restore(StateManager.instance.state.bonuses);
        ballManager.Restore(StateManager.instance.state.ball);
        AppoDealController.control.showBanner();
    }

    /// <summary>
    /// Need to SafeTime work
    /// </summary>
    private IEnumerator DelayUpdate()
    {
        yield return new WaitForSeconds(0.4f);
        Debug.Log("Update level");
        StateManager.instance.UpdateLevel();
    }

    /// <summary>
    /// Check is player waits to too long
    /// </summary>
    public IEnumerator ShakeController(int startRound)
    {
        // Polls once per second, up to five times. For example, if shots launched in round 12
        // finish and NextRound sets currentRound to 13 within 5 s, the loop exits and no button is
        // shown. A timeScale of 0 also stalls these waits.
        int i = 0;
        while(i < 5 && startRound == currentRound)
        {
            yield return new WaitForSeconds(1.0f);
            i++;
        }
        if (startRound == currentRound)
        {
            SkillsButtons.instance.ShowShakeVisibility(true);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Shows the frame rate as 1/smoothDeltaTime, e.g. 0.0167 s gives 59 after truncation; a
    /// paused frame, whose scaled time is 0, keeps the last one.
    /// </summary>
    private void OnGUI()
    {
        //Show the current framerate
        if (Time.smoothDeltaTime > 0)
        {
            fps.text = ((int)(1/Time.smoothDeltaTime)).ToString();
        }
    }

    public bool GetPause()
    {
        return paused;
    }

    /// <summary>
    /// Pause game on non active app
    /// </summary>
    public void TogglePause()
    {
        // Toggles on timeScale rather than on paused, so a pause set by OnApplicationPause is
        // undone by the next call.
        if(Time.timeScale == 0)
        {
            Time.timeScale = 1;
            paused = false;
        }
        else
        {
            Time.timeScale = 0;
            paused = true;
        }
    }

    /// <summary>
    /// Make shots
    /// </summary>
    /// <param name="pos">Position of click(curr, max available of swipe ends)</param> 
    public void LaunchTo(Vector3 pos)
    {
        canStart = false;
        ballManager.LaunchTo(pos);
        // From round 70 on, the double-speed button appears while the balls are flying.
        if (currentRound >= 70)
        {
            SkillsButtons.instance.DoubleSpeedVisibility(true);
        }
        StartCoroutine(ShakeController(currentRound));
    }

    /// <summary>
    /// When shoots are all done in once round
    /// </summary>
    /// <param name="ball">Ball that collects the caught bonuses</param> 
    public void RoundEnd(GameObject ball)
    {
        SkillsButtons.instance.DoubleSpeedVisibility(false);
        SkillsButtons.instance.ShowShakeVisibility(false);
        SkillsButtons.instance.ShowMagnetVisibility(false);
        SkillsButtons.instance.ReleaseSpeed();
        if (boxManager.IsStrike())
        {
            StartCoroutine(Strike());
        }
        LevelController.control.Up();
        // Both counts are read before NextRound, because AddBonuses resets waitBonusCount to 0.
        // roundUp also sees the ball count before AddBalls adds the collected bonuses.
        RoundManager.instance.roundUp(ballManager.ballzCount, bonusManager.waitBonusCount);
        ballManager.AddBalls(bonusManager.waitBonusCount);
        bonusManager.CollectAll(ball);
        NextRound();
        StartCoroutine("ReleaseSwipe");
        boxManager.CollectTotal();
    }

    private IEnumerator ReleaseSwipe()
    {
        yield return new WaitForSeconds(0.3f);
        if (isGame){
            canStart = true;
        }
    }

    /// <summary>
    /// When boxes reach bottom line
    /// First call to continue, when its not available - go to GameOver
    /// </summary>
    public IEnumerator ShowContinue()
    {
        Debug.Log("ShowContinue");
        // Cleared first so that a pending ReleaseSwipe does not reopen shooting after the loss.
        isGame = false;
        roundManager.GameOver();
        yield return new WaitForSeconds(0.100f);
        canStart = false;
        Debug.Log("check Someready");
        ContinueAdDecision();
    }

    public void ContinueAdDecision() 
    {
        // A continue panel needs both a ready rewarded ad and a remaining continue; otherwise the
        // game ends at once.
        if (AppoDealController.control.IsRewardReady() && ContinueManager.manager.AvailableContinue())
        {
            Debug.Log("Someready");
            continuePanel.SetActive(true);
            StartCoroutine(continueManager.SetTimer());
        }
        else
        {
            GameOver();
        }
    }

    public void GameOver()
    {
        AppoDealController.control.HideBanner();
        // Only one of these is shown, in this order: ad, then rate prompt, then share prompt.
        if (AdsController.instance.IsAdAvailable())
        {
            AdsController.instance.ShowAd(false);
        }
        else if (AchieveController.instance.IsRateAvailable())
        {
            AchieveController.instance.CheckRate(false);
        }
        else if (AchieveController.instance.IsShareAvailable())
        {
            AchieveController.instance.CheckShare(false);
        }
        Debug.Log("Game Over");
        SceneManager.LoadScene(3);
        // Clearing the state means the next Start begins a fresh game instead of restoring this
        // one.
        StateManager.instance.Clear();
    }

    /// <summary>
    /// Free all elements for Job done
    /// </summary>
    public void ReleaseGame()
    {
        // Undoes the pause and the game-over flags, then removes all bonuses except the newest row
        // and grants 10 balls.
        Time.timeScale = 1;
        paused = false;
        pausePanel.SetActive(false);
        isGame = true;
        canStart = true;
        continuePanel.SetActive(false);
        DeadLineScript.instance.Release();
        Debug.Log("Release Game");
        boxManager.ReleaseReward();
        bonusManager.ReleaseReward();
        ballManager.AddBalls(10);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("Pause state " + pauseStatus);
        // Only the pause case is handled; on resume the pause panel stays up and timeScale stays
        // 0.
        if (pauseStatus)
        {
            paused = pauseStatus;
            tutorialPanel.SetActive(false);
            pausePanel.SetActive(true);
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Make text animation
    /// </summary>
    public IEnumerator Strike()
    {
        SoundController.control.PlayClip(strike_sound);
        strikeText.SetActive(true);
        // The font grows by 5 per step from 1 to 151, then shrinks to -4 before the text is
        // hidden. That is 30 steps each way, and each 0.001 s wait lasts at least one frame.
        int counter = 1;
        while (counter < 150)
        {
            yield return new WaitForSeconds(0.001f);
            counter += 5;
            strikeText.GetComponent<Text>().fontSize = counter;
        }
        while (counter > 0)
        {
            yield return new WaitForSeconds(0.001f);
            counter -= 5;
            strikeText.GetComponent<Text>().fontSize = counter;
        }
        strikeText.SetActive(false);
    }
}
