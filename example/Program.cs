// The host's part and no more: BepInEx creates and enables the plug-in, the game initialises its
// mods, Remix opens the options page, then a slugcat catches a lizard in a ball and lets it out.
using System;
using System.Linq;
using Menu.Remix.MixedUI;
using RWCustom;

var plugin = new Pokéballs.Plugin();
plugin.OnEnable();
var rainWorld = new RainWorld();
rainWorld.OnModsInit();

var page = MachineConnector.GetRegisteredOI(plugin.Info.Metadata.GUID);
page.Initialize();
var labels = page.Tabs[0].items.OfType<OpLabel>().Select(label => label.text).ToList();
var boxes = page.Tabs[0].items.OfType<OpCheckBox>().ToList();
Console.WriteLine($"Options page: {labels[0]}, {labels[1]}");
for (int i = 0; i < boxes.Count; i++)
    Console.WriteLine($"  [{(boxes[i].cfgEntry.Value ? "x" : " ")}] {labels[i + 2]}");

var game = new RainWorldGame(rainWorld);
game.world = new World(game, "SU_A01");
game.session = new StoryGameSession(new SaveState());
var room = game.world.abstractRooms[0].RealizeRoom(game);
var slugcat = (Player)Spawn(new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Slugcat), null, new WorldCoordinate(0, 2, 0, -1), game.GetNewID()));
var lizard = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.GreenLizard), null, new WorldCoordinate(0, 6, 0, -1), game.GetNewID());
Spawn(lizard);
// The game makes an item of a registered type by its type name.
var ball = (Weapon)Spawn(new AbstractPhysicalObject(game.world, new AbstractPhysicalObject.AbstractObjectType("Pokeball"), null, new WorldCoordinate(0, 2, 0, -1), game.GetNewID()));

slugcat.Grab(ball, 0);
slugcat.ThrowObject(0, false);
UpdateUntilTheBallRests();
Console.WriteLine("The ball holds: " + ball.abstractPhysicalObject);

slugcat.Grab(ball, 0);
slugcat.throwDirection = new IntVector2(0, -1);
slugcat.ThrowObject(0, false);
UpdateUntilTheBallRests();
Console.WriteLine($"The lizard is back in {lizard.Room.name} at tile ({lizard.pos.x}, {lizard.pos.y}), tamed: {lizard.abstractAI.RealAI.friendTracker.friend == slugcat}");

plugin.OnDisable();

PhysicalObject Spawn(AbstractPhysicalObject entity)
{
    room.abstractRoom.AddEntity(entity);
    entity.RealizeInRoom();
    return entity.realizedObject;
}

// A ball rests when it lies still and nothing runs inside it, which is when it may be swallowed.
void UpdateUntilTheBallRests()
{
    game.Update();
    for (int tick = 0; tick < 2000 && !(ball.mode == Weapon.Mode.Free && ball.firstChunk.vel.magnitude < 0.01f && slugcat.CanBeSwallowed(ball)); tick++)
        game.Update();
}
