/*
 * Runs the cutscene that removes the GlitchTracker and sets up the boss-room teleport. The player
 * is made a dummy and walked to a fixed x, then a dialog runs KillTracker as a dialog event, which
 * destroys the tracker with effects. OnEnd gives control back and adds a BossRoomTeleport, which
 * moves the player once its own timer passes.
 */
using Monocle;
using System.Collections;
using Celeste.Mod.peldaro.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.peldaro.Cutscenes;

public class Nyan_CS1 : CutsceneEntity
{
    private Player player;

    public Nyan_CS1(Player player)
        : base(true, false)
    {
        this.player = player;
    }

    public override void OnBegin(Level level)
    {
        Add(new Coroutine(Cutscene(), true));
    }

    private IEnumerator Cutscene()
    {
        player.StateMachine.State = Player.StDummy;
        player.ForceCameraUpdate = true;
        yield return player.DummyWalkTo(10652, false, 1f);
        // KillTracker is passed as a dialog event, so it runs when the dialog reaches its trigger
        // rather than before or after the text.
        yield return Textbox.Say("cynelin_albetra_compooter5", KillTracker);
        EndCutscene(Level, true);
    }
    private IEnumerator KillTracker() 
    {
        Level level = Scene as Level;
        // GetEntity can find the tracker only because GlitchTracker is marked [Tracked]. This step
        // relies on one being in the scene.
        GlitchTracker tracker = Scene.Tracker.GetEntity<GlitchTracker>();
        tracker.RemoveSelf();
        // The burst, sound and death effect all use the tracker's last position, which RemoveSelf
        // does not change.
        level.Displacement.AddBurst(tracker.Center, 0.5f, 0f, 80f, 0.666f, Ease.QuadOut, Ease.QuadOut);
        Audio.Play("event:/char/madeline/death", tracker.Position);
        level.Shake(0.2f);
        Add(new DeathEffect(Calc.HexToColor("CCCCDD"), tracker.Position));
        // The true argument makes the player walk backwards, at 1.5 times speed, to x = 10636.
        // BossRoomTeleport places the player at the same x.
        yield return player.DummyWalkTo(10636, true, 1.5f);
        yield return 0.5f;
    }
    public override void OnEnd(Level level)
    {
        // The teleport is added while the player is back in the normal state; it swaps rooms only
        // after its timer passes.
        level.Add(new BossRoomTeleport(level, player));
        level.Session.SetFlag("boss_start_tele", true);
        player.StateMachine.State = Player.StNormal;
        player.DummyGravity = true;
        Distort.Anxiety = 0f;
        level.ResetZoom();
    }
}
