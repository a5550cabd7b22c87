using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Core for bonuses
/// Bonus big circle, which can caught by player
/// Do not confuse it with Ball class
/// </summary>
public class BonusManager : MonoBehaviour
{
    /// <summary>
    /// Maximum 7 circles in Row
    /// </summary>
    public static int MAX_IN_ROW = 7;
    /// <summary>
    /// Padding for bonus position
    /// </summary>
    public static float PADDING_TRACE_VAL = 5f; 
    /// <summary>
    /// Currend bonus prefab
    /// </summary>
    public GameObject bonusMain;

    /// <summary>
    /// How many bonuses on Scene
    /// </summary>
    private int bonusCount;

    /// <summary>
    /// Current bonuses on Scene, which was not collected
    /// </summary>
    private List<GameObject> bonuses;

    /// <summary>
    /// Bonuses spawned in the latest round. ReleaseReward keeps only these.
    /// </summary>
    private List<GameObject> newestRow;
    /// <summary>
    /// Bonuses hit this shot that are waiting to fly to the ball.
    /// </summary>
    private List<GameObject> catched;

    /// <summary>
    /// Singleton instance
    /// </summary>
    public static BonusManager instance;

    /// <summary>
    /// How many bonuses player collected and waits for next round
    /// </summary>
    public int waitBonusCount;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(instance);
        }
        instance = this;
        bonuses = new List<GameObject>();
        catched = new List<GameObject>();
    }
    
    /// <summary>
    /// Creating new bonuses, when next round starts. Count bonuses - 1 per round
    /// </summary>
    /// <param name="rnd">Round information</param>
    /// <param name="excludes">Copus bonuses are not placed in row</param>
    public void AddBonuses(RoundManager.Round rnd, List<int> excludes)
    {
        // waitBonusCount restarts at 0 each round, so callers must read it before the next round
        // is added.
        newestRow = new List<GameObject>();
        waitBonusCount = 0;
        // Columns already used by new boxes are excluded, so a bonus never shares a slot with a
        // box.
        Place place = getRandomPlaces(rnd.bonus, excludes);
        // Spawn height is one box plus the top bar below the top edge. SlideAll then lowers
        // everything by one row.
        float height = BoxGroupScript.WORLD_HEIGHT + BoxGroupScript.instance.realWidth / 2 - (BoxGroupScript.instance.realWidth + BoxGroupScript.TOP_BAR_HEIGHT);
        for (int i = 0; i < rnd.bonus; i++){
            GameObject bonus = Instantiate(bonusMain);
            bonus.SetActive(true);
            bonus.transform.position = new Vector3(-BoxGroupScript.WORLD_WIDTH + place.places[i], height, 1);
            bonuses.Add(bonus);
            newestRow.Add(bonus);
        }
        // All bonuses on the board move down together by one row step, box width plus padding.
        StartCoroutine(SlideAll(BoxGroupScript.instance.realWidth + BoxGroupScript.instance.realPadding));
        bonusCount += rnd.bonus;
    }

    /// <summary>
    /// Init random places in column per bonus
    /// </summary>
    /// <param name="count">Total count</param>
    /// <param name="excepts">Do not use copies for that group</param>
    public Place getRandomPlaces(int count, List<int> excepts)
    {
        float boxWidth = BoxGroupScript.instance.realWidth;
        float halfWidth = boxWidth / 2;
        List<float> places = new List<float>(count);
        float paddingVal = BoxGroupScript.instance.realPadding;
        List<int> numbers = new List<int>(count);
        int total = 0;
        System.Random random = new System.Random();
        while (total < 1000)
        {
            int val = random.Next(0, MAX_IN_ROW);
            if (!numbers.Contains(val) && !excepts.Contains(val))
            {
                numbers.Add(val);
                // Column centre x offset, e.g. column 2 with padding 3.75 and width 30 gives
                // 3.75+7.5+60+15 = 86.25.
                places.Add(paddingVal + paddingVal * val + val * boxWidth + halfWidth);
            }
            total++;
            if (total >= 1000 || places.Count >= count) break;
        }
        return new Place(places, numbers);
    }

    public class Place
    {
        public List<float> places;
        public List<int> excludes;
        public Place(List<float> _places, List<int> _excludes)
        {
            places = _places;
            excludes = _excludes;
        }
    }

    private IEnumerator SlideAll(float height)
    {
        // The move is split into 10 steps of 0.02 s, about 0.2 s. Row numbers rise only after the
        // slide finishes.
        int steps = 10;
        float delay = 0.02f;
        float way = height / steps;
        for (int i = 0; i < steps; i++)
        {
            for (int j = 0; j < bonuses.Count; j++)
            {
                bonuses[j].transform.position += Vector3.down * way;
            }
            yield return new WaitForSeconds(delay);
        }
        for(int j = 0; j < bonuses.Count; j++)
        {
            bonuses[j].GetComponent<BonusScript>().UpdateRow();
        }
    }

    /// <summary>
    /// If player loose view ads or miss with balls, and has opportunity to
    /// continue, call method for remove not collected bonuses from scene
    /// </summary>
    public void ReleaseReward()
    {
        for(int i = 0; i < bonuses.Count; i++)
        {
            if (!newestRow.Contains(bonuses[i]))
            {
                Destroy(bonuses[i]);
                bonusCount--;
            }
        }
        newestRow.RemoveAll(bonus => !bonuses.Contains(bonus));
        bonuses = newestRow;
    }

    /// <summary>
    /// At least one bonuse Die, start autocollect after shot
    /// </summary>
    public void CollectAll(GameObject ball)
    {
        StartCoroutine(Collect(ball));
    }

    /// <summary>
    /// Restore bonuses from StateManager (app restart)
    /// </summary>
    public void Restore(Bonus[] bonuses)
    {
        newestRow = new List<GameObject>();
        for(int i = 0; i < bonuses.Length; i++)
        {
            RestoreBonus(bonuses[i]);
        }
        bonusCount = bonuses.Length;
    }

    public void RestoreBonus(Bonus b)
    {
        GameObject bonus = Instantiate(bonusMain);
        bonus.SetActive(true);
        float height = BoxGroupScript.WORLD_HEIGHT + BoxGroupScript.instance.realWidth / 2 - (BoxGroupScript.instance.realWidth + BoxGroupScript.TOP_BAR_HEIGHT);
        float heightCnt = (BoxGroupScript.instance.realWidth + BoxGroupScript.instance.realPadding) * b.row;
        bonus.transform.position = new Vector3(b.x, height - heightCnt, 1);
        bonus.GetComponent<BonusScript>().SetRow((int)b.row);
        bonuses.Add(bonus);
        // Row 1 is the newest row, which ReleaseReward keeps.
        if (b.row == 1)
        {
            newestRow.Add(bonus);
        }
    }

    /// <summary>
    /// Send caught bonuses to the ball, then remove them
    /// </summary>
    private IEnumerator Collect(GameObject ball)
    {
        for(int i = 0; i < catched.Count; i++)
        {
            catched[i].GetComponent<BonusScript>().target = ball.transform;
        }
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < catched.Count; i++)
        {
            Destroy(catched[i]);
            bonusCount--;
        }
        catched = new List<GameObject>();
    }

    public void BonusCatch(GameObject bonus)
    {
        // The Contains check makes a repeated catch of the same bonus count only once.
        if (bonuses.Contains(bonus))
        {
            waitBonusCount++;
            bonuses.Remove(bonus);
            catched.Add(bonus);
            Debug.Log("bonuses = " + bonuses.Count);
        }
    }

    public void BonusDie(GameObject bonus)
    {
        if (bonuses.Contains(bonus))
        {
            bonuses.Remove(bonus);
            Destroy(bonus);
        }
    }

    public Bonus[] GetBonuses()
    {
        Bonus[] arr = new Bonus[bonuses.Count];
        for(int i = 0; i < bonuses.Count; i++)
        {
            arr[i] = bonuses[i].GetComponent<BonusScript>().GetBonus();
        }
        return arr;
    }

    [Serializable]
    public class Bonus
    {
        public float x;
        /// <summary>
        /// Row is stored as float but is always set from an int row.
        /// </summary>
        public float row;
        public Bonus(float _x, float _row)
        {
            x = _x;
            row = _row;
        }
    }
}
