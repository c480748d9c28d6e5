/*
 * Runs a short stop-in-midair cutscene. Cutscene starts DontGrav as a second coroutine on this
 * entity, which keeps slowing the player to a standstill while the main coroutine waits, switches
 * off dummy gravity and shows the dialog. OnEnd then hands the player to the temple-fall state
 * with gravity back on.
 */
using Monocle;
using System.Collections;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.peldaro.Cutscenes;

public class Nyan_CS0 : CutsceneEntity
{
    private Player player;

    public Nyan_CS0(Player player)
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
        Add(new Coroutine(DontGrav(player), true));
        // The 2-second wait lets DontGrav bleed off the player's momentum before gravity is
        // switched off.
        yield return 2f;
        player.DummyGravity = false;
        yield return Textbox.Say("cynelin_albetra_compooter4");
        
        player.ForceCameraUpdate = true;
        EndCutscene(Level, true);
    }
    private IEnumerator DontGrav(Player player)
    {
        // The loop has no exit of its own; it stops only when this entity stops updating the
        // coroutine.
        while (true)
        {
            // Calc.Approach moves the vector at most 1000 * DeltaTime toward zero each frame, so
            // at 60 fps about 16.7 per frame: a speed of (300, 0) reaches zero in 18 frames.
            player.Speed = Calc.Approach(player.Speed, Vector2.Zero, 1000f * Engine.DeltaTime);
            yield return null;
        }
    }
    public override void OnEnd(Level level)
    {
        player.StateMachine.State = Player.StTempleFall;
        player.DummyGravity = true;
        level.ResetZoom();
    }
}
