/*
 * Everest module entry point that keeps the constructed instance in a static field for global
 * access, while loading and unloading hook nothing.
 */
using Microsoft.Xna.Framework;
using Monocle;
using Celeste.Mod.peldaro.Cutscenes;
using FMOD.Studio;

namespace Celeste.Mod.peldaro
{
	public class peldaroModule : EverestModule
	{
        public static peldaroModule Instance;
        public peldaroModule()
		{
			Instance = this;
		}

        public override void Load()
        {
            //nothing
        }
        public override void Unload()
        {
            //nothing
        }
    }
}
