// Stand-in for the game Celeste, its Monocle engine and the Everest loader: only what the mod calls.
using System;

namespace Celeste.Mod
{
    public abstract class EverestModule
    {
        public abstract void Load();

        public abstract void Unload();
    }
}

namespace Celeste.Mod.Entities
{
    public class CustomEntityAttribute : Attribute
    {
        public string[] IDs;

        public CustomEntityAttribute(params string[] ids)
        {
            IDs = ids;
        }
    }
}

namespace FMOD.Studio
{
    public class EventInstance { }
}
