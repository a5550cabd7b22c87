/*
 * Spawns and tracks the box grid: each new row is placed in distinct random columns at the top,
 * then every box slides down one cell. It keeps the live box list, a count used for strike
 * detection, the summed health of destroyed boxes for scoring, and the newest row, which
 * ReleaseReward keeps. GetBoxes and Restore convert boxes to and from serializable Box records.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxesManager : MonoBehaviour
{

	public GameObject boxMain;

	private int boxesCount;

	public static int MAX_IN_ROW = 7; // width

	public static float PADDING_TRACE_VAL = 5f;

	public static BoxesManager instance;
	private List<GameObject> boxes;
	private List<GameObject> newestRow;

	int totalHealth;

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

		boxes = new List<GameObject>();
	}

	public List<int> AddBoxes(RoundManager.Round r)
	{
		newestRow = new List<GameObject>();

		var finalPlace = getRandomPlaces(r.count);

		// Equals WORLD_HEIGHT - TOP_BAR_HEIGHT - realWidth / 2: the centre of a box touching the
		// underside of the top bar.
		float height = BoxGroupScript.WORLD_HEIGHT + BoxGroupScript.instance.realWidth / 2 - (BoxGroupScript.instance.realWidth + BoxGroupScript.TOP_BAR_HEIGHT);

		for (int i = 0; i < r.count; i++)
		{
			var box = Instantiate(boxMain);
			box.SetActive(true);
			box.GetComponent<BoxScript>().Health = r.health[i];

			box.transform.position = new Vector3(-BoxGroupScript.WORLD_WIDTH + finalPlace.places[i], height, 1);

			boxes.Add(box);
			newestRow.Add(box);
		}

		// The new boxes are already in boxes, so they slide too, by one cell: box width plus
		// padding.
		StartCoroutine(SlideAll(BoxGroupScript.instance.realWidth + BoxGroupScript.instance.realPadding));

		boxesCount += r.count;
		return finalPlace.excludes;
	}

	public Place getRandomPlaces(int count)
	{
		var realWidth = BoxGroupScript.instance.realWidth;
		var realSize = realWidth / 2;
		var finalPlaces = new List<float>(count);
		var padding = BoxGroupScript.instance.realPadding;
		var excludes = new List<int>(count);
		var r = new System.Random();
		// Draws columns from 0 to MAX_IN_ROW - 1 and keeps only unseen ones, so at most MAX_IN_ROW
		// places come back; the 1000 draws bound the loop.
		for (int i = 0; i < 1000; i++)
		{
			var elem = r.Next(0, MAX_IN_ROW);
			if (!excludes.Contains(elem))
			{
				excludes.Add(elem);
				// Centre of column elem: e.g. padding 0.1 and width 1 give column 2 at 0.3 + 2 +
				// 0.5 = 2.8.
				finalPlaces.Add(((padding + padding * elem) + (elem * realWidth) + realSize));
			}

			if (finalPlaces.Count >= count)
			{
				break;
			}
		}

		return new Place(finalPlaces, excludes);
	}

	IEnumerator SlideAll(float height)
	{
		var steps = 10;
		var delay = 0.02f;
		var way = height / steps;
		for (var i = 0; i < steps; i++)
		{
			for (int j = 0; j < boxes.Count; j++)
			{
				boxes[j].transform.position += Vector3.down * way;
			}
			yield return new WaitForSeconds(delay);
		}

		for (int j = 0; j < boxes.Count; j++)
		{
			boxes[j].GetComponent<BoxScript>().UpdateRow();
		}
	}

	public void Restore(Box[] boxes)
	{
		newestRow = new List<GameObject>();
		for (int i = 0; i < boxes.Length; i++)
		{
			RestoreBox(boxes[i]);
		}
		boxesCount = boxes.Length;
	}

	public void RestoreBox(Box b)
	{
		var box = Instantiate(boxMain);
		box.SetActive(true);
		Debug.Log("b.row = " + b.row);
		box.GetComponent<BoxScript>().Health = b.health;

		float height = BoxGroupScript.WORLD_HEIGHT + BoxGroupScript.instance.realWidth / 2 - (BoxGroupScript.instance.realWidth + BoxGroupScript.TOP_BAR_HEIGHT);

		// Rows are counted downward from the spawn height, one cell of width plus padding per row.
		float step = (BoxGroupScript.instance.realWidth + BoxGroupScript.instance.realPadding) * b.row;

		box.transform.position = new Vector3(b.x, height - step, 1);

		box.GetComponent<BoxScript>().SetRow((int)b.row);
		boxes.Add(box);
		// Row 1 is the newest row, which ReleaseReward keeps.
		if (b.row == 1)
		{
			newestRow.Add(box);
		}
	}

	public void CollectTotal()
	{
		GameController.control.AddTotalScore(totalHealth);
		totalHealth = 0;
	}

	public void BoxDie(GameObject box, int health)
	{
		totalHealth += health;
		boxes.Remove(box);
		Destroy(box);
		boxesCount--;

		// Particles still receives the box, since Unity's Destroy takes effect at the end of the
		// frame.
		BoxGroupScript.instance.Particles(box);
	}

	public void ReleaseReward()
	{
		// Destroys everything except the newest row, then keeps only what is left of that row.
		for (int i = 0; i < boxes.Count; i++)
		{
			if (!newestRow.Contains(boxes[i]))
			{
				Destroy(boxes[i]);
				boxesCount--;
			}
		}
		// Boxes of that row already removed by BoxDie are dropped, and afterwards boxes and
		// newestRow refer to the same list.
		newestRow.RemoveAll(box => !boxes.Contains(box));
		boxes = newestRow;
	}

	public bool IsStrike()
	{
		return boxesCount == 0;
	}

	public Box[] GetBoxes()
	{
		var arr = new Box[boxes.Count];
		for (int i = 0; i < boxes.Count; i++)
		{
			arr[i] = boxes[i].GetComponent<BoxScript>().GetBox();
		}
		return arr;
	}

	[System.Serializable]
	public class Box
	{
		public float x;
		public float row;
		public int health;

		public Box(float _x, float _row, int _health)
		{
			x = _x;
			row = _row;
			health = _health;
		}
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

}
