/*
 * Saves and loads the in-progress game as JSON in stateInfo.dat: level, boxes, bonuses and ball,
 * plus a needRestore flag that marks whether they should be restored. StartGame must run before
 * UpdateLevel, which reads all four managers from the Ballz object and saves at once. Clear only
 * lowers the flag and saves, leaving the old snapshot in the file.
 */
using UnityEngine;
using System.IO;

public class StateManager : MonoBehaviour
{

	BallsManager ballManager;
	BoxesManager boxManager;
	BonusManager bonusManager;
	RoundManager roundManager;

	public State state;
	int stateCode;

	public static StateManager instance;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;

			instance.Load();
			instance.Save();
		}
	}

	void Start()
	{
	}

	public void StartGame()
	{
		GameObject main = GameObject.Find("Ballz");
		ballManager = main.GetComponent<BallsManager>();
		boxManager = main.GetComponent<BoxesManager>();
		bonusManager = main.GetComponent<BonusManager>();
		roundManager = main.GetComponent<RoundManager>();
	}

	public void Save()
	{
		string json = JsonUtility.ToJson(state);
		File.WriteAllText(Application.persistentDataPath + "/stateInfo.dat", json);
	}

	public void Load()
	{
		if (File.Exists(Application.persistentDataPath + "/stateInfo.dat"))
		{
			try
			{
				state = JsonUtility.FromJson<State>(File.ReadAllText(Application.persistentDataPath + "/stateInfo.dat"));
			}
			catch (System.ArgumentException)
			{
				state = null;
			}
			// A failed parse or a null result starts a new State; a stored code other than
			// stateCode is passed to OldDiff on a new State instead of being used as read.
			if (state == null)
			{
				state = new State(stateCode);
			}
			else if (state.code != stateCode)
			{
				state = new State(stateCode).OldDiff(state);
			}
		}
		else
		{
			state = new State(stateCode);
		}
	}

	public void UpdateLevel()
	{
		var boxes = boxManager.GetBoxes();
		var bonus = bonusManager.GetBonuses();
		var level = roundManager.GetLevel();

		var ball = ballManager.GetBall();

		state.Update(level, boxes, bonus, ball);

		Save();
	}

	public void Clear()
	{
		state.Clear();
		Save();
	}

	[System.Serializable]
	public class State
	{
		public int code;
		public RoundManager.Level level;
		public BoxesManager.Box[] boxes;
		public BonusManager.Bonus[] bonuses;
		public BallsManager.Ball ball;
		public bool needRestore;

		public State(int _code)
		{
			code = _code;
			needRestore = false;
		}

		/// <summary>
		/// Stores references to the given objects, so later changes to them appear in the next
		/// Save.
		/// </summary>
		public void Update(RoundManager.Level _level, BoxesManager.Box[] _boxes, BonusManager.Bonus[] _bonuses, BallsManager.Ball _ball)
		{
			level = _level;
			boxes = _boxes;
			ball = _ball;
			bonuses = _bonuses;
			needRestore = true;
		}

		public void Clear()
		{
			needRestore = false;
		}

		public State OldDiff(State s)
		{
			return this;
		}
	}
}
