/*
 * A Celeste map trigger that starts one of three cutscenes the first time the player enters it,
 * chosen by its "event" attribute. A session flag guards each cutscene and is set before the
 * cutscene is added, so it plays once per session, and the trigger then removes itself.
 */
using Microsoft.Xna.Framework;
using Monocle;






using Celeste.Mod.Entities;
using Celeste.Mod.peldaro.Cutscenes;
using Microsoft.Xna.Framework.Input;

namespace Celeste.Mod.peldaro.Triggers
{
	[CustomEntity("AlbeTra/NyanTrigger")]
	public class NyanTrigger : Trigger
	{

		private readonly string eventName;

		public NyanTrigger(EntityData data, Vector2 offset)
		: base(data, offset)
		{
			// Defaults to empty, which matches no event, so entering does nothing.
			eventName = data.Attr("event", "");
		}

		public override void OnEnter(Player player)
		{
			base.OnEnter(player);
			Level level = Scene as Level;
			// Only one branch can match because the event names differ, and the flag check stops a
			// replay within the same session.
			if (eventName == "nyan0" && !level.Session.GetFlag("event_nyan0"))
			{
				level.Session.SetFlag("event_nyan0", true);
				Scene.Add(new Nyan_CS0(player));
				RemoveSelf();
			}
            if (eventName == "nyan1" && !level.Session.GetFlag("event_nyan1"))
            {
                level.Session.SetFlag("event_nyan1", true);
                Scene.Add(new Nyan_CS1(player));
                RemoveSelf();
            }
            if (eventName == "nyan2" && !level.Session.GetFlag("event_nyan2"))
            {
                level.Session.SetFlag("event_nyan2", true);
                Scene.Add(new Nyan_CS2(player));
                RemoveSelf();
            }
        }


	}
}
