// The start, part one: builds the game scene as the engine would load it (objects, components and
// the fields the scene hands in), then lets the engine stand-in wake it. The art is blank.
using EngineStub;
using UnityEngine;
using UnityEngine.UI;

internal sealed class Scene
{
    /// <summary>
    /// These are handles Game reads for the state line and uses as message targets.
    /// </summary>
    internal GameObject ballz, bottomBound, deadLine, ballGroup, rateModal, shareModal, adModal, toastModal, panel;
    internal GameObject continuePanel, pausePanel, tutorialPanel, shake, doubleSpeed, magnet;
    internal Text score, best, fps, timer, toastText, adName, adDesc;
    internal AudioSource audio;
    internal ParticleSystem particles;

    /// <summary>Ends the old scene, loads a new one with the save folder given.</summary>
    internal static Scene Load(string dataPath)
    {
        // Host.Reset ends every earlier object and sets loading. While loading is set,
        // Host.AwakeTree wakes nothing, so no component added by Build is awoken yet.
        Host.Reset(dataPath);
        Scene s = new Scene();
        s.Build();
        // EndLoad wakes every script on an active object in the order added, after Build has
        // filled in all fields. For example, BallsManager.Awake instantiates a ball from ballMain
        // at ballGroup's position, and both must already be set.
        Host.EndLoad();
        return s;
    }

    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Objects made inactive here, and everything under them, get no Awake at EndLoad and no
        // Start or Update until activated.
        go.SetActive(active);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        return go;
    }

    private static Text MakeText(string name, GameObject parent = null, string text = "", bool active = true)
    {
        Text t = Make(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Each slot is a child of its group. BoxGroup gets MAX_IN_ROW of them and BonusGroup gets one.
    /// </summary>
    private static SpriteRenderer Slot(GameObject parent)
    {
        SpriteRenderer r = Make("Slot", parent).AddComponent<SpriteRenderer>();
        r.sprite = new Sprite("slot", new Vector2(2, 2), null);
        return r;
    }

    private void Build()
    {
        // What outlives the game scene hangs on the objects kept (DontDestroyOnLoad): the ads on
        // GameController's, the panel and the modals under ModalController's.
        GameObject controller = Make("GameController");
        // Add order is Awake order, so GameController wakes before the controllers added after it.
        controller.AddComponent<GameController>();
        Make("StateManager").AddComponent<StateManager>();
        Make("AchieveController").AddComponent<AchieveController>();
        controller.AddComponent<AdsController>();
        Make("IAPController").AddComponent<IAPController>();
        BuildModals();
        GameObject sound = Make("SoundController");
        // The AudioSource goes on first, so it is already on the object when SoundController
        // wakes.
        audio = sound.AddComponent<AudioSource>();
        SoundController sc = sound.AddComponent<SoundController>();
        sc.goodSound = new AudioClip("good");
        sc.badSound = new AudioClip("bad");
        sc.clickSound = new AudioClip("click");
        Make("SkinsController").AddComponent<SkinsController>();
        Make("AppoDealController").AddComponent<AppoDealController>();
        Make("LevelController").AddComponent<LevelController>();

        // The field: bar and dead line, launch point, skill buttons, boxes' and bonuses' slots.
        bottomBound = Make("BottomBound");
        bottomBound.AddComponent<LineRenderer>();
        bottomBound.AddComponent<BoxCollider2D>();
        bottomBound.AddComponent<BottomBoundScript>();
        // The dead line is a child of the bottom bound, placed at y = -400. Game compares box
        // lower edges against this y.
        deadLine = Make("DeadLine", bottomBound);
        deadLine.transform.position = new Vector3(0, -400, 0);
        // The line is a trigger, so boxes report to it with OnTriggerEnter2D rather than a
        // collision.
        deadLine.AddComponent<BoxCollider2D>().isTrigger = true;
        deadLine.AddComponent<DeadLineScript>();
        ballGroup = Make("BallGroup");
        GameObject skills = Make("SkillsButtons");
        SkillsButtons sb = skills.AddComponent<SkillsButtons>();
        // The skill buttons start hidden. SkillsButtons' visibility methods turn them on, and the
        // state line then lists them.
        shake = sb.shakeButton = Make("ShakeButton", skills, false);
        doubleSpeed = sb.doubleSpeedButton = Make("DoubleSpeedButton", skills, false);
        magnet = sb.magnetButton = Make("MagnetButton", skills, false);
        GameObject boxGroup = Make("BoxGroup");
        for (int i = 0; i < BoxesManager.MAX_IN_ROW; i++)
        {
            Slot(boxGroup);
        }
        GameObject ps = Make("Particles");
        particles = ps.AddComponent<ParticleSystem>();
        ps.AddComponent<ParticleSystemRenderer>();
        // BoxGroupScript is given the bottom bound and the particle object before EndLoad wakes
        // it.
        BoxGroupScript bgs = boxGroup.AddComponent<BoxGroupScript>();
        bgs.bottomBound = bottomBound;
        bgs.particles = ps;
        GameObject bonusGroup = Make("BonusGroup");
        Slot(bonusGroup);
        bonusGroup.AddComponent<BonusGroupScript>();
        GameObject line = Make("LineGroup");
        line.AddComponent<LineRenderer>();
        // The LineRenderer is added first, so SwipeScript.Awake can find and disable it. The ball
        // group is its launch point.
        line.AddComponent<SwipeScript>().ballGroup = ballGroup;

        // The panels and texts.
        continuePanel = Make("ContinuePanel", null, false);
        timer = MakeText("Timer", continuePanel);
        // ContinueManager lives on its own active object rather than under the inactive continue
        // panel, so it wakes at EndLoad and Ballz can start its timer.
        Make("ContinueManager").AddComponent<ContinueManager>().timerText = timer;
        pausePanel = Make("PausePanel", null, false);
        tutorialPanel = Make("TutorialPanel");
        // The strike text starts hidden. Ballz receives its object to show.
        Text strike = MakeText("StrikeText", null, "Strike!", false);
        fps = MakeText("Fps");
        score = MakeText("Score", null, "0");
        best = MakeText("Best", null, "0");

        // The game's core, with its templates.
        ballz = Make("Ballz");
        RoundManager rm = ballz.AddComponent<RoundManager>();
        rm.curScore = score;
        rm.bestScore = best;
        rm.gameOverSound = new AudioClip("game_over");
        rm.nextRoundSound = new AudioClip("next_round");
        // Each manager gets an inactive template to copy.
        ballz.AddComponent<BoxesManager>().boxMain = BoxTemplate();
        ballz.AddComponent<BonusManager>().bonusMain = BonusTemplate();
        BallsManager bm = ballz.AddComponent<BallsManager>();
        bm.ballMain = BallTemplate();
        bm.ballGroup = ballGroup;
        Ballz b = ballz.AddComponent<Ballz>();
        b.fps = fps;
        b.continuePanel = continuePanel;
        b.pausePanel = pausePanel;
        b.tutorialPanel = tutorialPanel;
        b.strikeText = strike.gameObject;
        b.strike_sound = new AudioClip("strike");
    }

    private void BuildModals()
    {
        GameObject modals = Make("ModalController");
        ModalController mc = modals.AddComponent<ModalController>();
        // The panel and every modal start hidden as children of ModalController, which is given
        // each of them.
        panel = mc.panel = Make("Panel", modals, false);
        rateModal = mc.rateModal = Make("RateModal", modals, false);
        rateModal.AddComponent<RateScript>();
        shareModal = mc.shareModal = Make("ShareModal", modals, false);
        shareModal.AddComponent<ShareScript>();
        toastModal = mc.toastModal = Make("ToastModal", modals, false);
        // The same Text becomes both ToastScript's field and this scene's toastText, which State
        // prints.
        toastText = toastModal.AddComponent<ToastScript>().toastText = MakeText("ToastText", toastModal);
        adModal = mc.adModal = Make("AdModal", modals, false);
        adModal.AddComponent<Image>();
        AdScript ad = adModal.AddComponent<AdScript>();
        // The top close button starts hidden. The other ad parts are active children of the hidden
        // modal.
        ad.topClose = Make("TopClose", adModal, false);
        ad.header = Make("Header", adModal).AddComponent<Image>();
        ad.icon = Make("Icon", adModal).AddComponent<Image>();
        adName = ad.nameApp = MakeText("Name", adModal);
        adDesc = ad.descApp = MakeText("Desc", adModal);
        ad.rateNum = MakeText("Rate", adModal);
        ad.loadNum = MakeText("Load", adModal);
    }

    private static GameObject BoxTemplate()
    {
        // The template is inactive, so Live, Awake and Update skip it. BallsManager activates its
        // clones itself.
        GameObject box = Make("Box", null, false);
        box.AddComponent<SpriteRenderer>();
        box.AddComponent<BoxCollider2D>();
        box.AddComponent<CircleCollider2D>();
        MakeText("Text", Make("Canvas", box));
        box.AddComponent<BoxScript>().hitSound = new AudioClip("box_hit");
        return box;
    }

    private static GameObject BonusTemplate()
    {
        GameObject bonus = Make("Bonus", null, false);
        bonus.AddComponent<SpriteRenderer>();
        // The Rigidbody2D is what Game reads to tell falling, uncaught and caught bonuses apart.
        bonus.AddComponent<Rigidbody2D>();
        bonus.AddComponent<BoxCollider2D>().isTrigger = true;
        BonusScript bs = bonus.AddComponent<BonusScript>();
        bs.circle = Resources.Load<Sprite>("circle");
        bs.hitSound = new AudioClip("bonus_hit");
        return bonus;
    }

    private static GameObject BallTemplate()
    {
        GameObject ball = Make("Ball", null, false);
        // The "Ball" tag is what Game.Flying filters on.
        ball.tag = "Ball";
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<CircleCollider2D>();
        return ball;
    }
}
