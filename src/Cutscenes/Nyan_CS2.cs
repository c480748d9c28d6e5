/*
 * Plays the closing cutscene that ends the area. The player is frozen as a dummy and turned right.
 * The color grade is faded twice around a dialog. WalkRight runs as a parallel coroutine so the
 * player keeps walking during the final 6-second wait. CompleteArea is called before EndCutscene.
 */
using Monocle;
using System.Collections;
using Microsoft.Xna.Framework;
using Celeste.Mod.peldaro.Entities;

namespace Celeste.Mod.peldaro.Cutscenes;

public class Nyan_CS2 : CutsceneEntity
{
    private Player player;

    public Nyan_CS2(Player player)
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
        player.ForceCameraUpdate = false;
        yield return 2f;
        player.Facing = Facings.Right;
        // The second argument is the blend rate per second: 0.4 finishes the fade in 2.5 s, inside
        // the 3.3 s wait that follows.
        Level.NextColorGrade("cynelin/albetra/riftend", 0.4f);
        yield return 3.3f;
        yield return Textbox.Say("cynelin_albetra_ending");
        // Started as its own coroutine so the walk runs alongside the 6-second wait instead of
        // blocking it.
        Add(new Coroutine(WalkRight(), true));
        // At rate 0.2 the fade to this grade takes 5 s, so it completes before the 6 s wait ends.
        Level.NextColorGrade("cynelin/albetra/black", 0.2f);
        yield return 6f;
        Level.CompleteArea(false, false);
        EndCutscene(Level, true);
    }
    public IEnumerator WalkRight() 
    {
        yield return player.DummyWalkTo(20000, false, 0.8f);
    }
    public override void OnEnd(Level level)
    {
        player.StateMachine.State = Player.StNormal;
        player.DummyGravity = true;
        Distort.Anxiety = 0f;
        level.ResetZoom();
    }
}
