// Stand-in for the game Celeste, its Monocle engine and the Everest loader: only what the mod calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public enum Facings
{
    Right = 1,
    Left = -1
}

public enum Tags
{
    Global = 1
}

public record struct EntityID(string Level, int ID);

public class Player : Entity
{
    public const int StNormal = 0;
    public const int StDummy = 11;
    public const int StTempleFall = 20;

    public enum IntroTypes
    {
        None
    }

    public Vector2 Speed;
    public bool DummyGravity = true;
    public bool ForceCameraUpdate;
    public readonly StateMachine StateMachine = new();
    public Facings Facing = Facings.Right;
    public int Dashes;
    public readonly PlayerHair Hair = new();

    public Player(Vector2 position)
        : base(position)
    {
        Add(new Leader());
    }

    public override float Top => Y - 11f;

    /// <summary>
    /// Moves X straight toward x and never touches Speed, unlike the game, which walks the player
    /// by driving Speed.
    /// </summary>
    public IEnumerator DummyWalkTo(float x, bool walkBackwards = false, float speedMultiplier = 1f)
    {
        while (X != x)
        {
            Facing = (x > X) != walkBackwards ? Facings.Right : Facings.Left;
            float step = 64f * speedMultiplier * Engine.DeltaTime;
            X += Math.Clamp(x - X, -step, step);
            yield return null;
        }
    }
}

public class PlayerHair
{
    public void MoveHairBy(Vector2 amount) { }
}

public class Leader : Component
{
    /// <summary>
    /// Only a list here; the game's Leader also drags each follower along the player's path.
    /// </summary>
    public readonly List<Follower> Followers = new();
}

public class Follower : Component
{
    public EntityID ParentEntityID;

    public Follower(EntityID entityID)
    {
        ParentEntityID = entityID;
    }
}

public class EntityData
{
    public Vector2 Position;
    public Dictionary<string, object> Values = new();

    public int Int(string key, int defaultValue = 0) =>
        Values.TryGetValue(key, out object value) ? Convert.ToInt32(value) : defaultValue;

    public string Attr(string key, string defaultValue = "") =>
        Values.TryGetValue(key, out object value) ? value.ToString() : defaultValue;
}

public class Trigger : Entity
{
    public Trigger(EntityData data, Vector2 offset)
        : base(data.Position + offset) { }

    public virtual void OnEnter(Player player) { }
}

public abstract class CutsceneEntity : Entity
{
    public Level Level;

    public CutsceneEntity(bool fadeInOnSkip = true, bool endingChapterAfter = false) { }

    public override void Added(Scene scene)
    {
        Level = scene as Level;
        OnBegin(Level);
    }

    public abstract void OnBegin(Level level);

    public abstract void OnEnd(Level level);

    public void EndCutscene(Level level, bool removeSelf = true)
    {
        OnEnd(level);
        if (removeSelf)
        {
            RemoveSelf();
        }
    }
}

public class PlayerInventory
{
    public int Dashes = 1;
}

public class Session
{
    public string Level;
    public Vector2? RespawnPoint;
    public bool FirstLevel = true;
    public PlayerInventory Inventory = new();
    public HashSet<EntityID> DoNotLoad = new();
    public string ColorGrade;
    public HashSet<string> Flags = new();

    public void SetFlag(string flag, bool setTo = true) => _ = setTo ? Flags.Add(flag) : Flags.Remove(flag);

    public bool GetFlag(string flag) => Flags.Contains(flag);
}

public class DisplacementRenderer
{
    public void AddBurst(Vector2 position, float duration, float radiusFrom, float radiusTo, float alpha,
        Ease.Easer alphaEaser = null, Ease.Easer radiusEaser = null) { }
}

public class ScreenWipe
{
    public void Cancel() { }
}

public class Level : Scene
{
    public Session Session;
    public Rectangle Bounds;
    public Camera Camera = new();
    public DisplacementRenderer Displacement = new();
    public ScreenWipe Wipe;
    public bool Completed;
    private readonly Dictionary<string, Rectangle> rooms;

    public Level(Session session, Dictionary<string, Rectangle> rooms)
    {
        Session = session;
        this.rooms = rooms;
        LoadLevel(Player.IntroTypes.None, true);
    }

    public Vector2 LevelOffset => Bounds.Location.ToVector2();

    public void ResetZoom() { }

    public void Shake(float time = 0.3f) { }

    public void Flash(Color color, bool drawPlayerOver = false) { }

    /// <summary>
    /// Switches the grade at once, where the game blends toward it at the given speed.
    /// </summary>
    public void NextColorGrade(string next, float speed = 1f)
    {
        if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Graphics/ColorGrading", next + ".png")))
        {
            throw new FileNotFoundException("No colour grade " + next);
        }
        Session.ColorGrade = next;
        Console.WriteLine("colour grade " + next);
    }

    /// <summary>
    /// Only sets Completed, where the game also starts the chapter-end sequence.
    /// </summary>
    public void CompleteArea(bool spotlightWipe = true, bool skipScreenWipe = false)
    {
        Completed = true;
        Console.WriteLine("area complete");
    }

    public void UnloadLevel()
    {
        foreach (Entity entity in Entities.ToArray())
        {
            if ((entity.Tag & (int)Tags.Global) == 0)
            {
                Remove(entity);
            }
        }
    }

    /// <summary>
    /// Only looks up Bounds, where the game also builds the room's entities and places the player.
    /// </summary>
    public void LoadLevel(Player.IntroTypes playerIntro, bool isFromLoader = false)
    {
        Bounds = rooms[Session.Level];
        Console.WriteLine($"room {Session.Level} loaded at {Bounds}");
    }

    public Vector2 GetSpawnPoint(Vector2 from) => rooms[Session.Level].Location.ToVector2();
}

public static class Textbox
{
    /// <summary>
    /// Prints lines from Dialog/English.txt, one per frame, where the game shows a textbox and
    /// waits for input. A {trigger n} line runs events[n] as a nested routine.
    /// </summary>
    public static IEnumerator Say(string dialog, params Func<IEnumerator>[] events)
    {
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Dialog/English.txt"));
        int start = Array.FindIndex(lines, line => line.Trim() == dialog + "=");
        return start < 0
            ? throw new KeyNotFoundException("No dialog " + dialog)
            : Show(lines.Skip(start + 1).Select(line => line.Trim()).TakeWhile(line => !line.EndsWith('=')), events);
    }

    private static IEnumerator Show(IEnumerable<string> lines, Func<IEnumerator>[] events)
    {
        foreach (string line in lines.Where(line => line.Length > 0 && !line.StartsWith('#')))
        {
            if (line.StartsWith("{trigger "))
            {
                yield return events[int.Parse(line[9..^1])]();
            }
            else
            {
                Console.WriteLine("say: " + line);
                yield return null;
            }
        }
    }
}

public static class GFX
{
    public static readonly Atlas Game = new();
}

public static class Audio
{
    public static EventInstance Play(string path, Vector2? position = null)
    {
        Console.WriteLine("sound " + path + (position == null ? "" : " at " + position));
        return new EventInstance();
    }
}

public static class Distort
{
    public static float Anxiety;
}

public class DeathEffect : Component
{
    public DeathEffect(Color color, Vector2? offset = null) { }
}

public class LightningStrike : Entity
{
    public LightningStrike(Vector2 position, int seed, float height, float delay = 0f)
        : base(position) { }
}

public class DashBlock : Entity
{
    public DashBlock(Vector2 position, char tiletype, float width, float height, bool blendIn, bool permanent,
        bool canDash, EntityID id)
        : base(position) { }
}
