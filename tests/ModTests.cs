using System;
using System.Collections.Generic;
using Celeste;
using Celeste.Mod.peldaro.Triggers;
using Microsoft.Xna.Framework;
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

    private NyanTrigger Enter(string eventName)
    {
        NyanTrigger trigger = new(Data("event", eventName), level.LevelOffset);
        level.Add(trigger);
        trigger.OnEnter(player);
        return trigger;
    }

    private void RunCutscene()
    {
        for (int frame = 0; level.Tracker.GetEntity<CutsceneEntity>() != null; frame++)
        {
            Assert.True(frame < 60 * 60, "the cutscene never ended");
            level.Update();
        }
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
}
