using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the balls, launches them and brings them back
/// Do not confuse it with Bonus class
/// </summary>
public class BallsManager : MonoBehaviour
{
    public static BallsManager instance;
    /// <summary>
    /// Ball prefab, tagged "Ball"
    /// </summary>
    public GameObject ballMain;
    /// <summary>
    /// Launch point, moved to the first ball back
    /// </summary>
    public GameObject ballGroup;
    [HideInInspector]
    public int ballzCount;

    private List<GameObject> balls;
    private List<GameObject> flying;
    private GameObject firstBall;
    private int launched;
    private Color color = new Color(1, 1, 1, 1);
    private float speed = 800;
    private float launchDelay = 0.08f;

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
        balls = new List<GameObject>();
        flying = new List<GameObject>();
        AddBalls(1);
    }

    public void AddBalls(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject ball = Instantiate(ballMain);
            ball.SetActive(true);
            ball.transform.position = ballGroup.transform.position;
            ball.GetComponent<SpriteRenderer>().material.color = color;
            balls.Add(ball);
        }
        ballzCount = balls.Count;
    }

    public void PrepareColors(Color c)
    {
        color = c;
        for (int i = 0; i < balls.Count; i++)
        {
            balls[i].GetComponent<SpriteRenderer>().material.color = c;
        }
    }

    /// <summary>
    /// Fires every ball, one after another, from the launch point toward pos
    /// </summary>
    public void LaunchTo(Vector3 pos)
    {
        firstBall = null;
        launched = 0;
        StartCoroutine(Launch(pos));
    }

    private IEnumerator Launch(Vector3 pos)
    {
        Vector3 start = ballGroup.transform.position;
        Vector2 velocity = ((Vector2)(pos - start)).normalized * speed;
        for (int i = 0; i < balls.Count; i++)
        {
            balls[i].transform.position = start;
            balls[i].GetComponent<Rigidbody2D>().velocity = velocity;
            flying.Add(balls[i]);
            launched++;
            yield return new WaitForSeconds(launchDelay);
        }
    }

    /// <summary>
    /// A ball reached the bottom bound: it stops; the first one back is the next launch point,
    /// the last one back ends the round
    /// </summary>
    public void BallLanded(GameObject ball)
    {
        if (!flying.Remove(ball))
        {
            return;
        }
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        ball.transform.position = new Vector3(ball.transform.position.x, ballGroup.transform.position.y, 0);
        if (firstBall == null)
        {
            firstBall = ball;
            ballGroup.transform.position = ball.transform.position;
        }
        if (flying.Count == 0 && launched == balls.Count)
        {
            Ballz.instance.RoundEnd(firstBall);
        }
    }

    /// <summary>
    /// Shake skill: nudges the balls still flying downward
    /// </summary>
    public void Shake()
    {
        for (int i = 0; i < flying.Count; i++)
        {
            Rigidbody2D body = flying[i].GetComponent<Rigidbody2D>();
            body.velocity = (body.velocity.normalized + Vector2.down * 2).normalized * speed;
        }
    }

    public Ball GetBall()
    {
        return new Ball(ballzCount, ballGroup.transform.position.x);
    }

    /// <summary>
    /// Restore balls from StateManager (app restart)
    /// </summary>
    public void Restore(Ball b)
    {
        Vector3 pos = ballGroup.transform.position;
        ballGroup.transform.position = new Vector3(b.x, pos.y, pos.z);
        AddBalls(b.count - ballzCount);
    }

    [Serializable]
    public class Ball
    {
        public int count;
        public float x;

        public Ball(int _count, float _x)
        {
            count = _count;
            x = _x;
        }
    }
}
