/*
 * Produces each new row's box count, health values and bonus, tuning the odds by round number and
 * by the last recorded Step, and raises box health as rounds advance. Each generated row appends a
 * Step. roundUp copies round, balls, health and the latest steps into level, which Restore later
 * takes back. It also keeps the current and best score texts in step with GameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoundManager : MonoBehaviour
{
	public static RoundManager instance;

	private GameController gameController;
	private int currentRound;
	private int currentBalls;
	private int currentHealth;

	List<Step> steps;

	public Text curScore;
	public Text bestScore;

	public AudioClip gameOverSound;
	public AudioClip nextRoundSound;

	[HideInInspector]
	public Level level;


	void Awake()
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

		steps = new List<Step>();

		level = new Level();
	}

	void Start()
	{
		gameController = GameController.control;
	}

	void Update()
	{

	}

	public void Prepare()
	{
		currentRound = 1;
		updateScores(currentRound);
		currentHealth = 1;
		currentBalls = 1;
	}


	public Round getCountHealth()
	{
		var r = new System.Random();
		var balance = calculateBalance();

		int minCount = 2;
		// r.Next(0, 100) <= p succeeds for p + 1 of 100 values, so maxPercent 55 gives a 56%
		// chance of the wider range; Next's upper bound is exclusive, so count is 2 to 4 with
		// maxCount 5, or 2 to 3 with 4.
		int maxCount = r.Next(0, 100) <= balance.maxPercent ? BoxesManager.MAX_IN_ROW - 2 : minCount + 2;
		bool isMax = maxCount == BoxesManager.MAX_IN_ROW - 2;
		bool hasDouble = r.Next(0, 100) <= balance.doublePercent;
		int count = r.Next(minCount, maxCount);
		bool hasDoubleDouble = r.Next(0, 100) <= balance.doubleDoublePercent;

		// Each doubled box takes the place of one plain box: e.g. count 3 with a double becomes 2
		// boxes, one with twice currentHealth.
		if (hasDouble)
		{
			if (count - 2 > minCount && hasDoubleDouble)
			{
				count--;
			}
			else
			{
				hasDoubleDouble = false;
			}
			count--;
		}

		var health = new List<int>();
		fillHealth(health, count, hasDouble, hasDoubleDouble);
		// With maxBonus 2, r.Next(1, 2) always returns 1.
		var bonus = r.Next(0, 100) <= balance.bonusPercent ? r.Next(1, balance.maxBonus) : 0;

		steps.Add(new Step(isMax, hasDoubleDouble));

		return new Round(currentRound, count, health, bonus);
	}

	Balance calculateBalance()
	{
		var maxPercent = 90;
		var doubleDoublePercent = 15;
		var bonusPercent = 70;
		var maxBonus = 2;
		var doublePercent = 25;

		if (currentRound < 15)
		{
			maxPercent = 55;
		}
		else if (currentRound < 50)
		{
			maxPercent = 70;
		} else if(currentRound < 100) {
			maxPercent = 75;
		} else if(currentRound < 200) {
			maxPercent = 85;
		}


		// History-based tweaks apply only once more than two steps exist; a bonus is then certain
		// while balls do not exceed the round number, and impossible otherwise.
		if (steps.Count > 2)
		{
			var last = steps[steps.Count - 1];

			if (currentBalls <= currentRound)
			{
				bonusPercent = 100;
			}
			else
			{
				bonusPercent = 0;
			}

			if (last.hasDoubleDouble)
			{
				doubleDoublePercent = 10;
			}
			if (last.maxWay)
			{
				maxPercent = 60;
			}
		}

		return new Balance(maxPercent, doubleDoublePercent, bonusPercent, maxBonus, doublePercent);
	}

	public void Restore(Level l)
	{
		level = l;
		steps = new List<Step>();
		currentRound = level.currentRound;
		currentBalls = level.currentBalls;
		currentHealth = level.currentHealth;
		// level.steps holds the newest step first, so copying backwards restores oldest-first
		// order with the newest at the end, where calculateBalance reads it.
		for (int i = level.steps.Length - 1; i >= 0; i--)
		{
			steps.Add(level.steps[i]);
		}
		Debug.Log("currentRound = " + currentRound);

		StartCoroutine(DelayedUpdateScore());
	}

	private IEnumerator DelayedUpdateScore()
	{
		yield return new WaitForSeconds(0.3f);
		updateScores(currentRound);
	}

	private void fillHealth(List<int> health, int count, bool hasDouble, bool hasDoubleDouble)
	{
		for (int i = 0; i < count; i++)
		{
			health.Add(currentHealth);
		}
		if (hasDouble)
		{
			var r = new System.Random();
			var ind = r.Next(0, health.Count);
			health[ind] += currentHealth;

			if (hasDoubleDouble)
			{
				var ind2 = r.Next(0, health.Count);
				var i = 0;
				// Retries until a different box is picked, giving up after 1000 tries so a one-box
				// row cannot loop forever; the same box then gains health a second time.
				while (ind2 == ind)
				{
					ind2 = r.Next(0, health.Count);
					i++;
					if (i > 1000)
					{
						break;
					}
				}
				health[ind2] += currentHealth;
			}
		}
	}

	public void roundUp(int balls, int bonusWait)
	{
		currentRound++;
		updateScores(currentRound);
		currentBalls = balls + bonusWait;
		var r = new System.Random();
		// Health growth per round: +1 below round 40, +2 with a 41% chance below 100, +2 with a
		// 61% chance below 200, then always +2.
		if (currentRound < 40)
		{
			currentHealth++;
		}
		else if (currentRound < 100)
		{
			currentHealth += r.Next(0, 100) <= 40 ? 2 : 1;
		}
		else if (currentRound < 200)
		{
			currentHealth += r.Next(0, 100) <= 60 ? 2 : 1;
		}
		else
		{
			currentHealth += 2;
		}

		// Before round 6, level keeps whatever it held, so early rounds leave no new snapshot.
		if (currentRound > 5)
		{
			level.Update(currentRound, currentBalls, currentHealth, steps);
		}

		SoundController.control.PlayClip(nextRoundSound);
	}

	public Level GetLevel()
	{
		return level;
	}

	public void GameOver()
	{
		SoundController.control.PlayClip(gameOverSound);
	}

	public void updateScores(int score)
	{
		Debug.Log("updateScores " + score);
		// The shown score only rises, and curScore.text must hold an integer or int.Parse throws.
		// World 1 compares against the best square score, any other world against the best ball
		// score.
		if (int.Parse(curScore.text) < score)
		{
			curScore.text = score.ToString();
			Debug.Log("set score ");
			if (gameController.gi.currentWorld == 1)
			{
				if (score > gameController.gi.bestSquareScore)
				{
					gameController.AddScore(score);
					bestScore.text = score.ToString();
				}
			}
			else
			{
				if (score > gameController.gi.bestBallScore)
				{
					gameController.AddScore(score);
					bestScore.text = score.ToString();
				}
			}
		}
	}

	private class Balance
	{
		public int maxPercent;
		public int doubleDoublePercent;
		public int bonusPercent;
		public int maxBonus;
		public int doublePercent;

		public Balance(int _maxPercent, int _doubleDoublePercent, int _bonusPercent, int _maxBonus, int _doublePercent)
		{
			maxPercent = _maxPercent;
			doubleDoublePercent = _doubleDoublePercent;
			bonusPercent = _bonusPercent;
			maxBonus = _maxBonus;
			doublePercent = _doublePercent;
		}
	}

	[System.Serializable]
	public class Step
	{
		public bool maxWay;
		public bool hasDoubleDouble;

		public Step(bool _maxWay, bool _hasDoubleDouble)
		{
			maxWay = _maxWay;
			hasDoubleDouble = _hasDoubleDouble;
		}
	}

	[System.Serializable]
	public class Level
	{
		public int currentRound;
		public int currentBalls;
		public int currentHealth;

		public Step[] steps;

		public Level()
		{
			steps = new Step[3];
		}

		public void Update(int _currentRound, int _currentBalls, int _currentHealth, List<Step> _steps)
		{
			currentRound = _currentRound;
			currentBalls = _currentBalls;
			currentHealth = _currentHealth;
			// Copies at most the three latest steps, newest first: steps a, b, c, d give d, c, b.
			var total = _steps.Count < 3 ? _steps.Count : 3;
			if (total > 0)
			{
				for (int i = 0; i < total; i++)
				{
					steps[i] = _steps[_steps.Count - 1 - i];
				}
			}
		}
	}

	public class Round
	{
		public int num;
		public int count;
		public List<int> health;
		public int bonus;

		public Round(int _num, int _count, List<int> _health, int _bonus)
		{
			num = _num;
			count = _count;
			health = _health;
			bonus = _bonus;
		}
	}
}
