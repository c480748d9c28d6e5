// Plays the loader's and the game's part for the mod, against the stand-in in stubs/Celeste.
// Usage: dotnet run --project example -- <event> <followIndex>
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

// Loads the mod assembly from beside the executable and creates its first EverestModule subclass.
// Load runs before any mod entity is made, and Unload runs only after the results are printed.
Assembly mod = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "peldaro.dll"));
EverestModule module = (EverestModule)Activator.CreateInstance(mod.GetTypes().First(type => type.IsSubclassOf(typeof(EverestModule))));
module.Load();
// Maps every ID named in a CustomEntity attribute to the type that carries it, as the loader does.
// ToDictionary throws if two types claim the same ID.
Dictionary<string, Type> entities = mod.GetTypes()
    .SelectMany(type => (type.GetCustomAttribute<CustomEntityAttribute>()?.IDs ?? Array.Empty<string>()).Select(id => (id, type)))
    .ToDictionary(entry => entry.id, entry => entry.type);

Level level = new(new Session { Level = "c-rift" }, new Dictionary<string, Rectangle>
{
    ["c-rift"] = new Rectangle(10400, -180, 320, 180),
    ["d-boss"] = new Rectangle(10560, -540, 320, 180)
});
Player player = new(new Vector2(10600, -20)) { Dashes = 2 };
level.Add(player);
// Gives the player two strawberry followers with IDs 1 and 2, standing at x 10572 and 10584 (10560
// + 12 × id), so the mod's handling of the leader's followers shows in the final output.
for (int id = 1; id <= 2; id++)
{
    Entity strawberry = new(new Vector2(10560 + 12 * id, -30));
    Follower follower = new(new EntityID("c-rift", id));
    strawberry.Add(follower);
    level.Add(strawberry);
    player.Get<Leader>().Followers.Add(follower);
}

// Calls a mod entity's (EntityData, Vector2) constructor with a single data value and the room
// offset, which is (10400, -180) for c-rift.
Entity Create(string id, string key, object value) =>
    (Entity)Activator.CreateInstance(entities[id], new EntityData { Values = { [key] = value } }, level.LevelOffset);

// Both arguments stay strings inside the data, and a missing argument throws
// IndexOutOfRangeException here.
level.Add(Create("AlbeTra/GlitchTracker", "followIndex", args[1]));
Trigger trigger = (Trigger)Create("AlbeTra/NyanTrigger", "event", args[0]);
level.Add(trigger);
// Enters the trigger by hand and renders once, then runs 1200 updates (20 seconds at 60 frames per
// second) so any cutscene it starts can play out.
trigger.OnEnter(player);
level.Render();
for (int frame = 0; frame < 20 * 60; frame++)
{
    level.Update();
}

Console.WriteLine($"room {level.Session.Level}; player at {player.Position}, state {player.StateMachine.State}, dashes {player.Dashes}, facing {player.Facing}");
Console.WriteLine($"flags [{string.Join(", ", level.Session.Flags)}]; colour grade {level.Session.ColorGrade ?? "none"}; area complete {level.Completed}");
Console.WriteLine("strawberries at " + string.Join(", ", player.Get<Leader>().Followers.Select(follower => follower.Entity.Position)));
Console.WriteLine("entities left: " + string.Join(", ", level.Entities.Select(entity => entity.GetType().Name)));
module.Unload();
