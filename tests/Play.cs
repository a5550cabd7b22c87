using System;
using System.IO;
using System.Linq;
using EngineStub;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started from the example's scene in a save folder of its own.</summary>
public abstract class Play : IDisposable
{
    internal readonly string dir = Directory.CreateTempSubdirectory("ballz").FullName;
    internal Game game;

    internal Game Start()
    {
        Host.print = null;
        game = new Game(dir);
        game.Frames(1);
        return game;
    }

    internal static BoxScript[] Boxes()
    {
        return Game.Live<BoxScript>().ToArray();
    }

    /// <summary>Hits every box until it breaks.</summary>
    internal void BreakAll()
    {
        foreach (BoxScript box in Boxes())
        {
            while (box != null && box.GetBox().health > 0)
            {
                box.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(Game.Flying()[0]));
            }
        }
    }

    /// <summary>Shoots, breaks every box, lands: one round played.</summary>
    internal void Round()
    {
        game.Shoot(0, 300);
        game.Frames(0.1f);
        BreakAll();
        game.Land();
        game.Frames(0.5f);
    }

    public virtual void Dispose()
    {
        Directory.Delete(dir, true);
    }
}
