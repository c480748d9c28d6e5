// Stand-in for the game Celeste, its Monocle engine and the Everest loader: only what the mod calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine
{
    /// <summary>
    /// Fixed at one 60th of a second, where Monocle measures each frame and scales it by the time
    /// rate.
    /// </summary>
    public static float DeltaTime => 1f / 60f;
}

public class TrackedAttribute : Attribute
{
    public TrackedAttribute(bool inherited = false) { }
}

public class Component
{
    public Entity Entity;

    public virtual void Update() { }
}

public class Coroutine : Component
{
    private readonly Stack<IEnumerator> stack = new();
    private readonly bool removeOnComplete;
    private float wait;

    public Coroutine(IEnumerator functionCall, bool removeOnComplete = true)
    {
        stack.Push(functionCall);
        this.removeOnComplete = removeOnComplete;
    }

    public override void Update()
    {
        wait -= Engine.DeltaTime;
        while (wait <= 0f && stack.Count > 0 && Entity.Scene != null)
        {
            IEnumerator now = stack.Peek();
            if (!now.MoveNext())
            {
                stack.Pop();
            }
            else if (now.Current is IEnumerator inner)
            {
                stack.Push(inner);
            }
            else
            {
                wait = now.Current as float? ?? 0f;
                return;
            }
        }
        if (stack.Count == 0 && removeOnComplete)
        {
            Entity.Components.Remove(this);
        }
    }
}

public class Entity
{
    public Scene Scene;
    public Vector2 Position;
    public int Depth;
    public int Tag;
    internal readonly List<Component> Components = new();

    public Entity() { }

    public Entity(Vector2 position)
    {
        Position = position;
    }

    public float X { get => Position.X; set => Position.X = value; }

    public float Y { get => Position.Y; set => Position.Y = value; }

    public virtual float Top => Y;

    public Vector2 Center => Position;

    public void Add(Component component)
    {
        component.Entity = this;
        Components.Add(component);
    }

    public T Get<T>() where T : Component => Components.OfType<T>().FirstOrDefault();

    public void AddTag(int tag) => Tag |= tag;

    public void RemoveSelf() => Scene?.Remove(this);

    public virtual void Added(Scene scene) { }

    public virtual void Update()
    {
        foreach (Component component in Components.ToArray())
        {
            if (Scene != null && component.Entity == this)
            {
                component.Update();
            }
        }
    }

    public virtual void Render() { }
}

public class Scene
{
    public readonly List<Entity> Entities = new();
    public readonly Tracker Tracker;
    public event Action OnEndOfFrame;

    public Scene()
    {
        Tracker = new Tracker(this);
    }

    /// <summary>
    /// Sets Scene and calls Added at once, where Monocle queues the entity until the scene next
    /// updates its lists.
    /// </summary>
    public void Add(Entity entity)
    {
        entity.Scene = this;
        Entities.Add(entity);
        entity.Added(this);
    }

    public void Remove(Entity entity)
    {
        entity.Scene = null;
        Entities.Remove(entity);
    }

    public void Update()
    {
        foreach (Entity entity in Entities.ToArray())
        {
            if (entity.Scene == this)
            {
                entity.Update();
            }
        }
        Action endOfFrame = OnEndOfFrame;
        OnEndOfFrame = null;
        endOfFrame?.Invoke();
    }

    public void Render()
    {
        foreach (Entity entity in Entities.ToArray())
        {
            entity.Render();
        }
    }
}

public class Tracker
{
    private readonly Scene scene;

    public Tracker(Scene scene)
    {
        this.scene = scene;
    }

    /// <summary>
    /// Scans every entity, where Monocle's tracker only answers for types marked Tracked and throws
    /// for any other type.
    /// </summary>
    public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}

public class Camera
{
    public Vector2 Position;

    public float X => Position.X;

    public float Y => Position.Y;
}

public class MTexture
{
    private readonly string path;

    public MTexture(string path)
    {
        this.path = path;
    }

    public void DrawCentered(Vector2 position, Color color, float scale, float rotation) =>
        Console.WriteLine($"draw {path} at {position} rotation {rotation}");

    public void DrawOutlineCentered(Vector2 position, Color color, float scale, float rotation) =>
        Console.WriteLine($"draw outline {path} at {position} rotation {rotation}");
}

public class Atlas
{
    public MTexture this[string path] =>
        File.Exists(Path.Combine(AppContext.BaseDirectory, "Graphics/Atlases/Gameplay", path + ".png"))
            ? new MTexture(path)
            : throw new FileNotFoundException("No texture " + path);
}

public class StateMachine
{
    public int State;
}

public static class Calc
{
    public static Vector2 Approach(Vector2 value, Vector2 target, float maxMove)
    {
        Vector2 difference = target - value;
        return difference.Length() <= maxMove ? target : value + Vector2.Normalize(difference) * maxMove;
    }

    /// <summary>
    /// Reads exactly six hex digits from index 0, where the game's version also skips a leading #.
    /// </summary>
    public static Color HexToColor(string hex) =>
        new(Convert.ToByte(hex[..2], 16), Convert.ToByte(hex[2..4], 16), Convert.ToByte(hex[4..6], 16));
}

public static class Ease
{
    public delegate float Easer(float t);

    public static readonly Easer QuadOut = t => 1f - (1f - t) * (1f - t);
}
