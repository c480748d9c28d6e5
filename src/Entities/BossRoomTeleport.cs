/*
 * Moves the player into the "d-boss" room after a short delay. Update counts frames at 60 fps.
 * Once the count reaches 10, about a sixth of a second, it marks the player's followers to survive
 * the unload. It then queues the room swap for the end of the frame, which reloads the level and
 * places the player, followers, effects and two dash blocks.
 */
using Monocle;
using System;
using Microsoft.Xna.Framework;
using Celeste.Mod.Entities;

namespace Celeste.Mod.peldaro.Entities;
public class BossRoomTeleport : Entity
{
    public Level level;
    public Player player;
    public float timer;
    public BossRoomTeleport(Level lvl, Player pl)
    {
        level = lvl;
        player = pl;
        timer = 0f;
    }

    public override void Update()
    {
        base.Update();
        // The timer counts in 60 fps frames, so 10 equals about 0.167 s whatever the real frame
        // rate.
        timer += Engine.DeltaTime * 60f;
        if (timer >= 10f)
        {
            Vector2 followerPos = Vector2.Zero;
            var leader = player.Get<Leader>();
            // followerPos keeps only the last follower's position. Global tagging lets followers
            // outlive UnloadLevel, and DoNotLoad keeps their map copies from loading again.
            foreach (Follower follower in leader.Followers)
            {
                if (follower.Entity != null)
                {
                    follower.Entity.AddTag((int)Tags.Global);
                    level.Session.DoNotLoad.Add(follower.ParentEntityID);
                    followerPos = follower.Entity.Position;
                }
            }
            // Deferred to the end of the frame so the level is unloaded and reloaded outside the
            // entity update pass.
            level.OnEndOfFrame += delegate
            {
                var oldOffset = level.LevelOffset;
                var facing = player.Facing;

                level.Remove(player);
                level.UnloadLevel();
                level.Session.Level = "d-boss";
                // Session.Level is set first, so Bounds already describes d-boss and the spawn
                // nearest its top-left corner is chosen.
                level.Session.RespawnPoint = level.GetSpawnPoint(new Vector2(level.Bounds.Left, level.Bounds.Top));
                level.Session.FirstLevel = false;
                level.LoadLevel(Player.IntroTypes.None, false);
                level.Camera.Position = level.LevelOffset;
                level.Session.Inventory.Dashes = 1;
                player.Dashes = Math.Min(player.Dashes, 1);
                level.Add(player);
                // X is an absolute world coordinate; Y is 19 tiles (152 px) below the new room's
                // top edge.
                player.Position = new Vector2(10636, level.LevelOffset.Y + (19f * 8f));
                foreach (Follower follower in leader.Followers)
                {
                    // Every follower gets the same spot: 360 px below the saved position, so (100,
                    // -500) becomes (100, -140).
                    follower.Entity.Position = followerPos + new Vector2(0f, 360f);
                }

                player.Facing = facing;

                // Shifting the hair by the offset change keeps it from stretching across the old
                // and new room positions.
                player.Hair.MoveHairBy(level.LevelOffset - oldOffset);

                if (level.Wipe != null)
                {
                    level.Wipe.Cancel();
                }


                level.Flash(Color.White, false);
                level.Shake(0.3f);
                level.Add(new LightningStrike(new Vector2(player.X + 60, level.Bounds.Bottom - 180), 10, 200f));
                level.Add(new LightningStrike(new Vector2(player.X + 220, level.Bounds.Bottom - 180), 40, 200f, 0.25f));
                Audio.Play("event:/new_content/game/10_farewell/lightning_strike");
                // Both blocks are 64 by 64 at the player's 152 px height, placed 64 and 192 px
                // right of the camera's left edge.
                level.Add(new DashBlock(new Vector2(level.Camera.X + 64, level.Camera.Y + (19f * 8f)), 'n', 64, 64, false, false, false, new EntityID("cynelin/albetra/bmap", 2999)));
                level.Add(new DashBlock(new Vector2(level.Camera.X + 192, level.Camera.Y + (19f * 8f)), 'n', 64, 64, false, false, false, new EntityID("cynelin/albetra/bmap", 3000)));

            };
            Distort.Anxiety = 0f;
        }
    }
}
