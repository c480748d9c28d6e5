/*
 * Runs the mod's NyanTrigger, GlitchTracker and BossRoomTeleport with xUnit against the stub
 * level. xUnit builds a new instance for each test, so each test starts with its own level holding
 * rooms c-rift and d-boss and a player standing in c-rift. A test enters a trigger or adds an
 * entity, steps Level.Update frame by frame, and then checks session flags, player state,
 * positions and the console text the stubs print. Cutscenes run until no CutsceneEntity is left in
 * the scene, and printed text is caught by swapping Console.Out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.peldaro.Entities;
using Celeste.Mod.peldaro.Triggers;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

namespace peldaro.Tests;

public class ModTests
{
    private readonly Level level = new(new Session { Level = "c-rift" }, new Dictionary<string, Rectangle>
    {
        ["c-rift"] = new Rectangle(10400, -180, 320, 180),
        ["d-boss"] = new Rectangle(10560, -540, 320, 180)
    });
    private readonly Player player = new(new Vector2(10600, -20));

    public ModTests()
    {
        level.Add(player);
    }

    private static EntityData Data(string key, object value) => new() { Values = { [key] = value } };

    /// <summary>
    /// Places the trigger at the room offset and adds it so it has a scene, then calls OnEnter
    /// directly, as if the player had walked in.
    /// </summary>
    private NyanTrigger Enter(string eventName)
    {
        NyanTrigger trigger = new(Data("event", eventName), level.LevelOffset);
        level.Add(trigger);
        trigger.OnEnter(player);
        return trigger;
    }

    private void RunCutscene()
    {
        // Steps frames until no CutsceneEntity remains. It fails after 3600 frames, which is one
        // minute at the stub's fixed 60 frames per second.
        for (int frame = 0; level.Tracker.GetEntity<CutsceneEntity>() != null; frame++)
        {
            Assert.True(frame < 60 * 60, "the cutscene never ended");
            level.Update();
        }
    }

    /// <summary>
    /// Restores Console.Out in finally, so a failing assertion inside the action cannot leave later
    /// output captured.
    /// </summary>
    private static string Output(Action action)
    {
        StringWriter output = new();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void TriggerStartsNothingWithoutItsEventOrOnceItsFlagIsSet()
    {
        // The flag is set before entering, so nyan0 counts as already played. Both triggers must
        // stay in the level without adding any cutscene.
        level.Session.SetFlag("event_nyan0");
        NyanTrigger empty = Enter("");
        NyanTrigger played = Enter("nyan0");
        Assert.Same(level, empty.Scene);
        Assert.Same(level, played.Scene);
        Assert.Null(level.Tracker.GetEntity<CutsceneEntity>());
    }

    [Fact]
    public void Nyan0StopsThePlayerTalksAndLetsThePlayerFall()
    {
        player.Speed = new Vector2(90f, -40f);
        NyanTrigger trigger = Enter("nyan0");
        RunCutscene();
        Assert.Equal(Vector2.Zero, player.Speed);
        Assert.True(level.Session.GetFlag("event_nyan0"));
        Assert.Null(trigger.Scene);
        Assert.Equal(Player.StTempleFall, player.StateMachine.State);
        Assert.True(player.DummyGravity);
    }

    [Fact]
    public void Nyan2FadesToBlackAndCompletesTheArea()
    {
        Enter("nyan2");
        RunCutscene();
        Assert.True(level.Completed);
        Assert.Equal("cynelin/albetra/black", level.Session.ColorGrade);
        Assert.Equal(Player.StNormal, player.StateMachine.State);
    }

    [Fact]
    public void TrackerStaysPutWithoutAPlayerElseFloatsOverItAndTurnsTowardItsGoal()
    {
        GlitchTracker first = new(Data("followIndex", 0), level.LevelOffset);
        GlitchTracker second = new(Data("followIndex", 1), level.LevelOffset);
        // Without a player, the first update must leave the tracker at the level offset (10400,
        // -180). After the player is added back, it must sit 8 above the player's Top (Y - 11), at
        // (10600, -39).
        level.Remove(player);
        level.Add(first);
        level.Add(second);
        level.Update();
        Assert.Equal(level.LevelOffset, first.Position);
        level.Add(player);
        level.Update();
        Assert.Equal(new Vector2(player.X, player.Top - 8f), first.Position);
        string drawn = Output(level.Render);
        // Each drawn rotation is atan2 of the tracker's offset from a fixed point per index:
        // (2367, -1112) for index 0 and (10687, -40) for index 1.
        Assert.Contains($"rotation {(float)Math.Atan2(first.Y + 1112f, first.X - 2367f)}", drawn);
        Assert.Contains($"rotation {(float)Math.Atan2(second.Y + 40f, second.X - 10687f)}", drawn);
    }

    [Fact]
    public void Nyan1RemovesTheMarkerMidDialogueAndLeavesThePlayerAtTheBossStart()
    {
        GlitchTracker tracker = new(Data("followIndex", 1), level.LevelOffset);
        level.Add(tracker);
        Enter("nyan1");
        string said = Output(RunCutscene);
        // Splitting the output at the death sound requires dialogue both before and after the
        // marker is removed.
        int death = said.IndexOf("sound event:/char/madeline/death");
        Assert.Contains("say:", said[..death]);
        Assert.Contains("say:", said[death..]);
        Assert.Null(tracker.Scene);
        Assert.Contains($"death at {tracker.Position}", said);
        Assert.Equal(10636f, player.X);
        Assert.True(level.Session.GetFlag("boss_start_tele"));
    }

    [Fact]
    public void BossRoomMoveKeepsThePlayerAndFollowersAndHappensOnce()
    {
        // The two berries start at different spots but must both end at (10590, 320), still in the
        // level, with their IDs 0 and 1 recorded in DoNotLoad.
        Entity[] berries = { new(new Vector2(10580, -30)), new(new Vector2(10590, -40)) };
        for (int id = 0; id < 2; id++)
        {
            Follower follower = new(new EntityID("c-rift", id));
            berries[id].Add(follower);
            level.Add(berries[id]);
            player.Get<Leader>().Followers.Add(follower);
        }
        player.Dashes = 2;
        level.Add(new BossRoomTeleport(level, player));
        // After 40 frames the level must be d-boss, and it must hold exactly two DashBlocks, which
        // checks that the move ran only once.
        for (int frame = 0; frame < 40; frame++)
        {
            level.Update();
        }
        Assert.Equal("d-boss", level.Session.Level);
        Assert.Same(player, level.Tracker.GetEntity<Player>());
        // The top of d-boss is -540, so the player must stand at (10636, -388), keeping one of its
        // two dashes.
        Assert.Equal(new Vector2(10636, level.Bounds.Top + 152), player.Position);
        Assert.Equal(1, player.Dashes);
        Assert.Equal(1, level.Session.Inventory.Dashes);
        Assert.All(berries, berry => Assert.Equal(new Vector2(10590, 320), berry.Position));
        Assert.All(berries, berry => Assert.Same(level, berry.Scene));
        Assert.Equal(new[] { 0, 1 }, level.Session.DoNotLoad.Select(id => id.ID).Order());
        Assert.Equal(2, level.Entities.OfType<DashBlock>().Count());
    }
}
