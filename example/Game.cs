// The start, part two: the engine's part while the game runs. It steps frames, turns commands into
// pointer input, contacts and button clicks (SendMessage), delivers the contacts the engine would
// (a box reaching the dead line, an uncaught bonus sliding onto the bottom bound) and prints one line
// of what a player sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EngineStub;
using UnityEngine;

internal sealed class Game
{
    /// <summary>
    /// One frame is a sixtieth of a second, so Frames(1) runs 60 steps and Frames(0.5f) runs 30.
    /// </summary>
    internal const float FRAME = 1 / 60f;
    internal readonly Scene scene;
    /// <summary>
    /// Boxes that have already been sent the dead-line trigger. HashSet.Add returns false for a box
    /// already in the set, so each box is reported at most once, however many frames it stays below
    /// the line.
    /// </summary>
    private readonly HashSet<GameObject> atDeadLine = new HashSet<GameObject>();
    /// <summary>
    /// The x of the last shot, clamped by Shoot. Land moves every flying ball to this x before
    /// landing it, so the first ball back, and with it the next launch point, sits where the player
    /// aimed.
    /// </summary>
    private float aimX;

    internal Game(string dataPath)
    {
        scene = Scene.Load(dataPath);
    }

    internal void Frames(float seconds)
    {
        // The bound is rounded seconds times 60: 0.1 s gives 6 frames and 0.5 s gives 30.
        for (int i = 0; i < Math.Round(seconds / FRAME); i++)
        {
            Host.Step(FRAME);
            // Contacts are checked after every step, the way physics callbacks follow a frame's
            // movement.
            Contacts();
        }
    }

    private void Contacts()
    {
        // Half a box width is the distance from a centre to its lower edge. It is used for bonuses
        // as well as boxes.
        float half = BoxGroupScript.instance.realWidth / 2;
        foreach (BoxScript box in Live<BoxScript>())
        {
            // This fires when the box's lower edge is at or below the dead line. With the line at
            // -400 (set in Scene) and a realWidth of, say, 60, a box centred at -370 or lower
            // triggers.
            if (box.transform.position.y - half <= scene.deadLine.transform.position.y && atDeadLine.Add(box.gameObject))
            {
                // The message goes to the dead line and carries the box's collider, so
                // DeadLineScript can find the BoxScript on the collider's object.
                scene.deadLine.SendMessage("OnTriggerEnter2D", box.GetComponent<Collider2D>());
            }
        }
        foreach (BonusScript bonus in Live<BonusScript>())
        {
            // This fires for a bonus with a non-static body and no vertical speed whose lower edge
            // is within 0.01 of the bottom bound's top.
            if (Uncaught(bonus) && bonus.transform.position.y - half <= BottomBoundScript.topY + 0.01f)
            {
                // Unlike the dead line, here the bonus receives the trigger, with the bottom
                // bound's collider as the other party.
                bonus.gameObject.SendMessage("OnTriggerEnter2D", scene.bottomBound.GetComponent<Collider2D>());
            }
        }
    }

    internal static List<T> Live<T>() where T : Component
    {
        // The result is copied into a list, so callers can send messages that add or end
        // components while they loop. Inactive templates and destroyed components are left out.
        return Host.components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
    }

    internal static List<GameObject> Flying()
    {
        // A ball counts as flying while any velocity component is non-zero.
        // BallsManager.BallLanded sets a landed ball's velocity to zero, which drops it from this
        // list.
        return Live<Rigidbody2D>().Where(b => b.gameObject.tag == "Ball" && (b.velocity.x != 0 || b.velocity.y != 0)).Select(b => b.gameObject).ToList();
    }

    private static bool Uncaught(BonusScript bonus)
    {
        Rigidbody2D body = bonus.GetComponent<Rigidbody2D>();
        // A bonus whose body has been made Static, or that is falling (negative y speed), does not
        // count here. Land handles the falling ones.
        return body.bodyType != RigidbodyType2D.Static && body.velocity.y == 0;
    }

    internal static int Column(float x)
    {
        float w = BoxGroupScript.instance.realWidth, pad = BoxGroupScript.instance.realPadding;
        // This finds the nearest column index, where column i is centred at -WORLD_WIDTH + pad +
        // w/2 + i(w + pad). With, say, WORLD_WIDTH 250, w 60 and pad 10, x = -210 gives 0 and x =
        // -140 gives 70/70 = 1.
        return (int)Math.Round((x + BoxGroupScript.WORLD_WIDTH - pad - w / 2) / (w + pad));
    }

    /// <summary>Pointer pressed at the launch point, dragged and released at X,Y.</summary>
    internal void Shoot(float x, float y)
    {
        Vector3 target = new Vector3(x, y, 0);
        // The three flags go from pressed to held to released, the states SwipeScript reads as
        // button down, button held and button up. Each state gets its own step so that
        // SwipeScript's Update sees it. The press is at the launch point, and the drag and release
        // are at the target.
        Input.Set(true, true, false, scene.ballGroup.transform.position);
        Host.Step(FRAME);
        Input.Set(false, true, false, target);
        Host.Step(FRAME);
        Input.Set(false, false, true, target);
        Host.Step(FRAME);
        // Everything is cleared so that later frames see no button held.
        Input.Set(false, false, false, target);
        // The value is kept within ±230: "shoot 300 100" stores 230.
        aimX = Math.Max(-230, Math.Min(230, x));
    }

    /// <summary>A flying ball strikes the lowest box of the column.</summary>
    internal string Hit(int column)
    {
        List<GameObject> flying = Flying();
        // This picks the box with the smallest y among those whose centre maps to the column, or
        // null if the column is empty.
        BoxScript box = Live<BoxScript>().Where(b => Column(b.transform.position.x) == column).OrderBy(b => b.transform.position.y).FirstOrDefault();
        if (flying.Count == 0 || box == null)
        {
            // The ball check comes first, so when neither exists the reply is "no ball is flying".
            return flying.Count == 0 ? "no ball is flying" : "no box in column " + column;
        }
        // Only the first flying ball is used as the collider in the collision.
        box.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(flying[0]));
        return null;
    }

    /// <summary>A flying ball crosses the lowest bonus of the column.</summary>
    internal string Catch(int column)
    {
        List<GameObject> flying = Flying();
        // Caught or falling bonuses are skipped, so a column holding only those reports no bonus.
        BonusScript bonus = Live<BonusScript>().Where(b => Column(b.transform.position.x) == column && Uncaught(b))
            .OrderBy(b => b.transform.position.y).FirstOrDefault();
        if (flying.Count == 0 || bonus == null)
        {
            return flying.Count == 0 ? "no ball is flying" : "no bonus in column " + column;
        }
        bonus.gameObject.SendMessage("OnTriggerEnter2D", flying[0].GetComponent<Collider2D>());
        return null;
    }

    /// <summary>Falling bonuses and flying balls reach the bottom bound, the balls still to be
    /// launched too, as they come.</summary>
    internal void Land()
    {
        // Each pass lands whatever is falling or flying and then runs 0.1 s, which is 6 frames.
        // Balls that the launch coroutine has not yet released (0.08 s apart) come out and are
        // landed on a later pass. The loop stops after 100 passes even if balls still fly.
        for (int i = 0; i < 100; i++)
        {
            // Only bonuses moving downward are sent to the bottom bound. Still ones are left to
            // Contacts.
            foreach (BonusScript bonus in Live<BonusScript>().Where(b => b.GetComponent<Rigidbody2D>().velocity.y < 0))
            {
                bonus.gameObject.SendMessage("OnTriggerEnter2D", scene.bottomBound.GetComponent<Collider2D>());
            }
            foreach (GameObject ball in Flying())
            {
                // BallsManager keeps the x and only resets y, so this x becomes the launch point
                // of the first ball back.
                ball.transform.position = new Vector3(aimX, ball.transform.position.y, 0);
                scene.ballz.SendMessage("BallLanded", ball);
            }
            Frames(0.1f);
            if (Flying().Count == 0)
            {
                return;
            }
        }
    }

    /// <summary>A button click or an engine message to the named object.</summary>
    internal string Send(string name, string method, string arg)
    {
        // "no active object" refers to GameObject.Find, which in Unity finds only active objects.
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            return "no active object " + name;
        }
        object value = arg;
        // "true"/"false" become a bool, whole numbers become an int, and anything else stays a
        // string. A missing argument fails both parses and stays null.
        if (bool.TryParse(arg, out bool b))
        {
            value = b;
        }
        else if (int.TryParse(arg, out int i))
        {
            value = i;
        }
        go.SendMessage(method, value);
        return null;
    }

    /// <summary>Runs one command line, then half a second of frames; gives the state line.</summary>
    internal string Command(string line)
    {
        // Empty entries are dropped, so repeated spaces between words do no harm.
        string[] p = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        try
        {
            // An empty line becomes "", which falls to the usage text.
            switch (p.Length > 0 ? p[0] : "")
            {
                // A missing argument throws IndexOutOfRangeException and a non-number throws
                // FormatException. Both are caught below.
                case "shoot": Shoot(Num(p[1]), Num(p[2])); break;
                case "hit": error = Hit(int.Parse(p[1])); break;
                case "catch": error = Catch(int.Parse(p[1])); break;
                case "land": Land(); break;
                case "send": error = Send(p[1], p[2], p.Length > 3 ? p[3] : null); break;
                case "wait": Frames(Num(p[1])); break;
                default: error = "commands: shoot X Y | hit C | catch C | land | send OBJECT METHOD [ARG] | wait S"; break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            error = "bad command: " + line;
        }
        // Half a second runs even after an error, so the state line always reflects time passing.
        Frames(0.5f);
        return (error == null ? "" : error + "\n") + State();
    }

    private static float Num(string s)
    {
        // Invariant culture means "1.5" parses the same whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>What a player sees.</summary>
    internal string State()
    {
        StringBuilder sb = new StringBuilder();
        // The round comes from the score text that RoundManager writes. The score comes from the
        // save data.
        sb.Append("round ").Append(scene.score.text).Append(" | score ").Append(GameController.control.gi.totalScore);
        sb.Append(" | best ").Append(scene.best.text).Append(" | balls ").Append(BallsManager.instance.ballzCount);
        sb.Append(" flying ").Append(Flying().Count).Append(" | boxes");
        // Boxes are listed in row order, then by x. Each is written as column:row:health.
        foreach (BoxesManager.Box b in Live<BoxScript>().Select(s => s.GetBox()).OrderBy(b => b.row).ThenBy(b => b.x))
        {
            sb.Append(' ').Append(Column(b.x)).Append(':').Append(b.row).Append(':').Append(b.health);
        }
        sb.Append(" | bonuses");
        // Once another scene is loaded, the game scene's objects are gone.
        foreach (BonusManager.Bonus b in scene.ballz == null ? new BonusManager.Bonus[0] : BonusManager.instance.GetBonuses())
        {
            sb.Append(' ').Append(Column(b.x)).Append(':').Append(b.row);
        }
        // This is BonusManager's count of bonuses waiting to be counted after being caught.
        sb.Append(" caught ").Append(BonusManager.instance.waitBonusCount).Append(" |");
        GameObject[] shown = { scene.tutorialPanel, scene.pausePanel, scene.continuePanel, scene.rateModal, scene.shareModal, scene.adModal, scene.toastModal, scene.shake, scene.doubleSpeed, scene.magnet };
        // Null entries are skipped. Each active one is listed by its object name.
        foreach (GameObject go in shown.Where(g => g != null && g.activeSelf))
        {
            sb.Append(' ').Append(go.name);
        }
        // The countdown is shown only while the continue panel is up.
        if (scene.continuePanel != null && scene.continuePanel.activeSelf)
        {
            sb.Append(" timer ").Append(scene.timer.text);
        }
        if (scene.adModal.activeSelf)
        {
            sb.Append(" \"").Append(scene.adName.text).Append(": ").Append(scene.adDesc.text).Append('"');
        }
        if (scene.toastModal.activeSelf)
        {
            sb.Append(" \"").Append(scene.toastText.text).Append('"');
        }
        // The banner state is read straight from the ad stub's flag.
        sb.Append(" | banner ").Append(AdNetwork.Ads.bannerShown ? "on" : "off").Append(" | fps ").Append(scene.fps.text);
        // This shows "-" until a scene has been loaded since the last Host.Reset.
        sb.Append(" | scene ").Append(Host.scene.HasValue ? Host.scene.ToString() : "-");
        return sb.ToString();
    }
}
