/*
 * Provides a map-placed marker that hovers above the player and rotates toward one of two fixed
 * world points. Update moves it to 8 px above the player's top every frame. Render picks the goal
 * from followIndex and draws the texture with a black outline at that angle. It is tracked so
 * Nyan_CS1 can find and remove it.
 */
using System;
using Microsoft.Xna.Framework;
using Monocle;
using Celeste.Mod.Entities;

namespace Celeste.Mod.peldaro.Entities;

[CustomEntity("AlbeTra/GlitchTracker")]
[Tracked(false)]
public class GlitchTracker : Entity
{
    private MTexture texture;

    private int followIndex;

    public GlitchTracker(EntityData data, Vector2 offset)
        : base(data.Position + offset)
    {
        texture = GFX.Game["cynelin/albetra/tracker"];
        followIndex = data.Int("followIndex");
        // Depth -100 draws the marker in front of entities with a higher depth.
        base.Depth = -100;
    }

    public override void Update()
    {
        base.Update();
        Player player = base.Scene.Tracker.GetEntity<Player>();
        if (player != null)
        {
            Position = new Vector2(player.Position.X, player.Top - 8f);
        }
    }

    public override void Render()
    {
        base.Render();
        Vector2 goal;
        // Only 0 selects the first goal; any other followIndex selects the second.
        if (followIndex == 0)
        {
            goal = new Vector2(2367f, -1112f);
        }
        else
        {
            goal = new Vector2(10687f, -40f);
        }
        // The angle is that of the vector from the goal to the marker. A marker 100 px straight
        // right of the goal gets angle 0.
        float angle = (float)Math.Atan2(Position.Y - goal.Y, Position.X - goal.X);
        // The outline is drawn first so the white texture covers its center and only the border
        // shows.
        texture.DrawOutlineCentered(Position, Color.Black, 1f, angle);
        texture.DrawCentered(Position, Color.White, 1f, angle);
    }
}
