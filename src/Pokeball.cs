/*
 * Implements a throwable ball that captures a creature it hits, carries it as an abstract creature
 * and releases it later. A throw that hits a creature calls StartStore, which starts
 * captureCounter; each Update then runs CaptureAnimation, which flies the ball toward the target
 * and moves a transfer light, and CaptureFunction, which counts down and at the half-way point
 * calls StoreCreature or RestoreCreature. After a store, acceptCounter drives the flashing and
 * wobbling in AcceptAnimation, and when it runs out CaptureChance decides whether the creature
 * stays or StartRestore releases it. Later impacts, hits and deflections while a creature is held
 * also call StartRestore. StoredCreatureLight pulses the held creature's colour and HealCreature
 * slowly raises its health.
 */
using System;
using System.IO;
using RWCustom;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Pokéballs;

sealed class Pokeball : Weapon
{
    /// <summary>
    /// Darkness at the last drawn position, recomputed on every DrawSprites call; lastDarkness
    /// keeps the value from the frame before.
    /// </summary>
    public float lastDarkness;
    public float darkness;
    /// <summary>
    /// Palette black that the sprite fades toward in the dark; set by ApplyPalette.
    /// </summary>
    Color blackColor;

    public override bool HeavyWeapon => true;

    /// <summary>
    /// Abstract counterpart that holds the captured creature, its light colour, the ball type and
    /// shouldTame, which the methods below read and write.
    /// </summary>
    public PokeballAbstract Abstr { get; }

    public Pokeball(PokeballAbstract abstr, Vector2 pos, Vector2 vel) : base(abstr, abstr.world)
    {
        Abstr = abstr;
        // A single chunk of radius 7 and mass 0.25 that can pass through floors; every later
        // reference goes through firstChunk.
        bodyChunks = new BodyChunk[] { new BodyChunk(this, 0, pos + vel, 7f, 0.25f) { goThroughFloors = true } };
        // DrawSprites interpolates between lastPos and pos, so setting them equal makes the first
        // drawn frame start at the spawn point.
        firstChunk.lastPos = firstChunk.pos;
        firstChunk.vel = vel;
        bodyChunkConnections = new BodyChunkConnection[0];
        tailPos = firstChunk.pos;
        airFriction = 0.999f;
        gravity = 0.9f;
        bounce = 0.6f;
        collisionLayer = 1;
        waterFriction = 0.92f;
        buoyancy = 1.1f;
        canBeHitByWeapons = true;

        // Below zero means no capture, release or wobble is running.
        captureCounter = -1;
        acceptCounter = -1;
        // Longer than the 10-tick ramps of the transfer light at each end.
        captureTicks = 40;
        // Bounds for the wobble length that StoreCreature picks from the capture chance, before a
        // random factor of 0.8 to 1.2.
        acceptTicksMin = 100;
        acceptTicksMax = 300;
        // Hovers two tiles from the target, closing a fifth of the gap each tick.
        distanceToCreature = 40f;
        distanceMovementSpeed = 0.2f;
        // One transfer light colour per PokeballAbstract.Type: Pokeball, Greatball, Masterball.
        transferColor = new Color[] { new(1f, 0.25f, 0.25f), new(0.3f, 0.5f, 1f), new(0.75f, 0.3f, 1f) };
    }

    public override void Destroy()
    {
        base.Destroy();

        // The stored-creature lights are separate room objects, so they are destroyed here or they
        // would stay behind in the room.
        storedLight?.Destroy();
        storedLED?.Destroy();
    }

    public override void Update(bool eu)
    {
        //Check collisionLayer
        if (mode != Mode.Thrown)
        {
            // While not in flight, a held ball uses layer 1 and a loose one layer 2; in flight the
            // layer is left as the throw set it.
            ChangeCollisionLayer(grabbedBy.Count == 0 ? 2 : 1);
        }
        // Terrain collision is off while anything holds the ball, so it follows the grasp through
        // walls.
        firstChunk.collideWithTerrain = grabbedBy.Count == 0;
        firstChunk.collideWithSlopes = grabbedBy.Count == 0;

        //Stop on slopes
        surfaceFriction = 0.55f;
        // Friction is zero on a slope and 0.55 everywhere else.
        if (firstChunk.onSlope != 0)
        {
            surfaceFriction = 0f;
        }

        //base.Update
        doNotTumbleAtLowSpeed = mode == Mode.Thrown;
        // Runs the inherited weapon physics with the layer, terrain, friction and tumble settings
        // chosen above.
        base.Update(eu);

        //Throw/rotate/turn
        if (firstChunk.ContactPoint.y != 0)
        {
            // While touching floor or ceiling, spin moves a third of the way toward five times the
            // horizontal speed: rotationSpeed 0 and vel.x 3 give (0 + 15) / 3 = 5.
            rotationSpeed = (rotationSpeed * 2f + firstChunk.vel.x * 5f) / 3f;
        }

        // Order matters: AcceptAnimation runs before CaptureAnimation and CaptureFunction, so a
        // failed accept that restarts captureCounter is picked up in the same tick, and
        // CaptureAnimation resets actionExecuted whenever captureCounter is below zero.
        FollowCamera();
        StoredCreatureLight();
        AcceptAnimation();
        CaptureAnimation();
        CaptureFunction();
        HealCreature();
    }

    public void FollowCamera()
    {
        // Keeps the held abstract creature's position on the ball and pulls any camera that
        // follows it into the ball's room, so a captured player's view travels with the ball.
        if (Abstr.storedCreature != null && abstractPhysicalObject?.pos != null)
        {
            Abstr.storedCreature.pos = abstractPhysicalObject.pos;

            //Follow by camera
            for (int i = 0; i < room?.game?.cameras?.Length; i++)
            {
                if (Abstr.storedCreature.FollowedByCamera(i))
                {
                    if (room.game.cameras[i]?.room != room)
                    {
                        room.game.cameras[i].MoveCamera(room, -1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ticks left in the open/close animation; below zero when idle. A value of 0 is used when the
    /// animation option is off, so the action fires on the next CaptureFunction call.
    /// </summary>
    public int captureCounter;
    public int captureTicks;
    /// <summary>
    /// Set once the half-way store or restore has run; CaptureAnimation clears it when
    /// captureCounter drops below zero.
    /// </summary>
    public bool actionExecuted;
    /// <summary>
    /// Tile where a release puts the creature, and where the animation aims when there is no
    /// creatureToStore.
    /// </summary>
    public WorldCoordinate actionPos;
    /// <summary>
    /// Creature being captured; after RestoreCreature it is the released creature, which the
    /// closing half of the animation then tracks.
    /// </summary>
    public Creature creatureToStore;

    /// <summary>
    /// Counts captureCounter down once per tick and runs the action once, at the half-way point.
    /// With captureTicks 40, a counter set to 40 reaches 20 on the twentieth call, which triggers
    /// the action, and ends at -1 after 41 calls.
    /// </summary>
    public void CaptureFunction()
    {
        //Counter
        if (captureCounter < 0)
        {
            return;
        }
        captureCounter--;

        //Solve problem Meltdown.room == null (may set captureCounter = -1 inside RestoreCreature > WorldCoordinate, can't fix, but modified)
        if (Meltdown.started && Meltdown.room != null)
        {
            // Resetting to 21 after each decrement keeps the counter one tick above the half-way
            // check, so the action waits as long as this condition holds.
            captureCounter = captureTicks / 2 + 1;
        }

        //Half animation, execute CatchFunction
        if (captureCounter <= captureTicks / 2 && !actionExecuted)
        {
            // A held creature means this run is a release; otherwise it is a capture.
            // StoreCreature returns at once for a null creature, as after an oracle hit.
            if (Abstr.storedCreature != null)
            {
                RestoreCreature();
            }
            else if (creatureToStore != null)
            {
                StoreCreature(creatureToStore);
            }
            // Set even when nothing was stored or restored, so the action cannot repeat within the
            // same run.
            actionExecuted = true;
        }
    }

    /// <summary>
    /// Adds 0.0001 health per tick while below 1, so a creature at 0 needs 10000 ticks to reach 1,
    /// and the last step can pass 1 slightly. A missing heal option counts as on; a missing revive
    /// option counts as off for dead creatures.
    /// </summary>
    public void HealCreature()
    {
        if (Abstr.storedCreature?.state == null)
        {
            return;
        }
        if (!(Abstr.storedCreature?.state is HealthState))
        {
            return;
        }
        if (Abstr.storedCreature.state.dead)
        {
            if (Options.revive?.Value != true)
            {
                return;
            }
        }
        if (Options.heal?.Value == false)
        {
            return;
        }
        HealthState health = Abstr.storedCreature.state as HealthState;
        if (health.health < 1f)
        {
            health.health += 0.0001f;
        }
    }

    //Item
    public override void PickedUp(Creature upPicker)
    {
        room?.PlaySound(SoundID.Slugcat_Pick_Up_Rock, firstChunk);
    }

    /// <summary>
    /// Last creature to throw the ball; TameStoredCreature makes it the released creature's friend,
    /// but only if it is a Player.
    /// </summary>
    public Creature trainer;

    public override void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos,
        RWCustom.IntVector2 throwDir, float frc, bool eu)
    {
        base.Thrown(thrownBy, thrownPos, firstFrameTraceFromPos, throwDir, frc, eu);
        room?.PlaySound(SoundID.Slugcat_Throw_Rock, firstChunk);
        trainer = thrownBy;
    }

    /// <summary>
    /// Being hit while holding a creature releases it; StartRestore ignores this while another
    /// animation is running.
    /// </summary>
    public override void HitByWeapon(Weapon weapon)
    {
        base.HitByWeapon(weapon);

        if (Abstr.storedCreature != null)
        {
            StartRestore();
        }
    }

    public override void HitByExplosion(float hitFac, Explosion explosion, int hitChunk)
    {
        base.HitByExplosion(hitFac, explosion, hitChunk);

        if (Abstr.storedCreature != null)
        {
            StartRestore();
        }
    }

    public override void TerrainImpact(int chunk, RWCustom.IntVector2 direction, float speed, bool firstContact)
    {
        base.TerrainImpact(chunk, direction, speed, firstContact);

        // The bounce sound plays above speed 10, but only a thrown ball landing at 15 or more
        // stops flying and releases its creature.
        if (speed > 10f)
        {
            room?.PlaySound(SoundID.Spear_Fragment_Bounce, firstChunk.pos, 0.35f, 2f);
        }
        if (mode != Mode.Thrown || speed < 15f)
        {
            return;
        }
        ChangeMode(Mode.Free);

        if (Abstr.storedCreature != null)
        {
            StartRestore();
        }
    }

    public override bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        // modeBefore is kept because the base call may change mode, and only a hit made while the
        // ball was thrown starts a capture or a release.
        var modeBefore = mode;
        bool collide = base.HitSomething(result, eu);

        //Mid-air collision
        if (firstChunk.vel.magnitude < 5f && firstChunk.ContactPoint.y != 0)
        {
            ChangeMode(Mode.Free);
            if (Abstr.storedCreature != null)
            {
                StartRestore();
            }
        }

        //Creature or Terrain was hitted
        if (!collide || room == null)
        {
            return collide;
        }
        room.PlaySound(SoundID.Rock_Hit_Creature, firstChunk);

        //Not thrown
        if (modeBefore != Mode.Thrown)
        {
            return collide;
        }

        //Capability to restore when throwing
        if (Abstr.storedCreature != null)
        {
            StartRestore();
        }
        //Start capture hitted creature
        else if (result.obj is Creature)
        {
            // A capture starts only when the ball was thrown and empty.
            StartStore(result.obj as Creature);
        }
        //Start capture hitted oracle
        else if (result.obj is Oracle)
        {
            // An oracle is not stored: the meltdown starts, the animation aims at the oracle's
            // tile, and StartStore(null) runs the close animation with nothing to store.
            Meltdown.Start(result.obj as Oracle);
            actionPos = (result.obj as Oracle).abstractPhysicalObject.pos;
            StartStore(null);
        }

        return collide;
    }

    public override void HitSomethingWithoutStopping(PhysicalObject obj, BodyChunk chunk, PhysicalObject.Appendage appendage)
    {
        //Capability to restore when throwing
        if (mode != Mode.Thrown)
        {
            // Only a thrown ball reacts; it switches to Free and then releases its creature or
            // starts a capture.
            return;
        }
        ChangeMode(Mode.Free);

        if (Abstr.storedCreature != null)
        {
            StartRestore();
        }
        else if (obj is Creature)
        {
            StartStore(obj as Creature);
        }
    }

    public override void WeaponDeflect(Vector2 inbetweenPos, Vector2 deflectDir, float bounceSpeed)
    {
        // A deflected ball releases its creature in the same way as an impact.
        base.WeaponDeflect(inbetweenPos, deflectDir, bounceSpeed);

        //Restore if bounced
        if (Abstr.storedCreature != null)
        {
            StartRestore();
        }
    }

    public override void ChangeMode(Weapon.Mode newMode)
    {
        base.ChangeMode(newMode);
    }

    public void StartRestore()
    {
        // actionPos is taken from the ball even when the call is then ignored because a capture or
        // accept animation is running. A missing sound option counts as on and a missing tame
        // option as true.
        actionPos = abstractPhysicalObject.pos;

        if (captureCounter >= 0 || acceptCounter >= 0)
        {
            return;
        }
        // 40 ticks normally; 0 when the open/close animation is off, so RestoreCreature runs on
        // the next CaptureFunction call.
        captureCounter = Options.openCloseAnimation?.Value == false ? 0 : captureTicks;

        if (Options.enableSoundEffects?.Value == null || Options.enableSoundEffects.Value)
        {
            room?.PlaySound(Enums.PokeballOpening, firstChunk);
        }
        Abstr.shouldTame = Options.tameCreatures?.Value ?? true;
    }

    public void RestoreCreature()
    {
        // Puts the held creature back into the world at actionPos; CaptureFunction calls it at the
        // half-way point of a release.
        Plugin.ME.Logger_p.LogDebug("RestoreCreature: " + Abstr.storedCreature?.ToString());
        if (Abstr.storedCreature == null)
        {
            return;
        }

        // With revive on, a dead creature comes back alive with at least 0.01 health.
        if (Options.revive?.Value == true)
        {
            if (Abstr.storedCreature.state?.alive == false)
            {
                if (Abstr.storedCreature.state is HealthState && (Abstr.storedCreature.state as HealthState).health < 0.01f)
                {
                    (Abstr.storedCreature.state as HealthState).health = 0.01f;
                }
                Abstr.storedCreature.state.alive = true;
                Plugin.ME.Logger_p.LogDebug("RestoreCreature: Revived creature");
            }
        }

        //Revive animal/player
        Abstr.storedCreature.pos = actionPos;
        // Position and world come first, then Abstractize at actionPos, AddEntity in that room,
        // and finally RealizeInRoom to give the creature a body there.
        Abstr.storedCreature.world = abstractPhysicalObject.world;
        Abstr.storedCreature.abstractAI?.NewWorld(abstractPhysicalObject.world);
        Abstr.storedCreature.Abstractize(actionPos);
        Abstr.storedCreature.Room?.AddEntity(Abstr.storedCreature);
        Abstr.storedCreature.RealizeInRoom();

        //Tame if required, icon, ai, update
        if (Abstr.shouldTame)
        {
            // shouldTame was set by StartRestore and cleared by a failed accept, so a rejected
            // creature comes out untamed.
            TameStoredCreature();
        }

        //getting after capture
        creatureToStore = Abstr.storedCreature.realizedCreature;
        // Undoes the stomach save in StoreCreature: the saved item string is turned back into an
        // object and then cleared; an empty string means an empty stomach.
        if (creatureToStore is Player)
        {
            //Spear in stomach fix
            if (string.IsNullOrEmpty((creatureToStore as Player).playerState?.swallowedItem))
            {
                (creatureToStore as Player).objectInStomach = null;
            }
            else
            {
                (creatureToStore as Player).objectInStomach = SaveState.AbstractPhysicalObjectFromString(Abstr.world, (creatureToStore as Player).playerState.swallowedItem);
                (creatureToStore as Player).playerState.swallowedItem = "";
            }
        }
        //dropping capture
        Abstr.storedCreature = null;
    }

    public void StartStore(Creature c)
    {
        // Non-NPC players are refused when catchPlayers is off. creatureToStore is updated even
        // when an animation is already running, so the running animation takes it as its target.
        if (Options.catchPlayers?.Value == false && c is Player && !(c as Player).isNPC)
        {
            return;
        }
        creatureToStore = c;

        if (captureCounter >= 0)
        {
            return;
        }
        if (Options.openCloseAnimation?.Value == false)
        {
            captureCounter = 0;
        }
        else
        {
            captureCounter = captureTicks;
        }

        if (Options.enableSoundEffects?.Value == null || Options.enableSoundEffects.Value)
        {
            room?.PlaySound(Enums.PokeballClosing, firstChunk);
        }
    }

    public void StoreCreature(Creature c)
    {
        // Removes c from the room, keeps its abstract creature in Abstr and then sets
        // acceptCounter for the wobble; CaptureFunction passes creatureToStore as c.
        Plugin.ME.Logger_p.LogDebug("StoreCreature: " + c?.ToString());
        if (c == null)
        {
            return;
        }
        // Restarts the pulse phase; StoredCreatureLight keeps the light dark until the phase
        // passes π.
        storedCounter = 0f;

        //Save spear in stomach, drop slug from back
        if (creatureToStore is Player)
        {
            // The stomach object is saved as a string in playerState for RestoreCreature to
            // rebuild, and any slugcat on the back, or carrying this one, is dropped.
            if ((creatureToStore as Player).playerState != null)
            {
                (creatureToStore as Player).playerState.swallowedItem = (creatureToStore as Player).objectInStomach?.ToString();
            }
            (creatureToStore as Player).slugOnBack?.DropSlug();
            (creatureToStore as Player).onBack?.slugOnBack?.DropSlug();
            (creatureToStore as Player).slugOnBack = null;
            (creatureToStore as Player).onBack = null;
        }

        //Losing now
        if (c.grabbedBy != null)
        {
            // Iterates from the end, so the loop still works if Release removes the grasp from the
            // list.
            for (int i = c.grabbedBy.Count - 1; i >= 0; i--)
            {
                c.grabbedBy[i]?.Release();
            }
        }
        c.LoseAllGrasps();

        //Catch result
        Abstr.creatureColor = c.ShortCutColor();
        // Only the abstract creature is kept. Players are just removed from the room; other
        // creatures are destroyed as objects while their abstract creature lives on in Abstr.
        Abstr.storedCreature = c.abstractCreature;
        c.RemoveFromRoom();
        Abstr.storedCreature.Room?.RemoveEntity(Abstr.storedCreature);
        if (!(c is Player))
        {
            c.Destroy();
        }

        // A creature that is already a player's friend with tempLike above 0.5 skips the wobble:
        // acceptCounter is not set, so no new accept check starts.
        if (Abstr.storedCreature?.abstractAI?.RealAI?.friendTracker?.friend is Player)
        {
            var rel = Abstr.storedCreature.abstractAI.RealAI.friendTracker.friendRel;
            //If already tamed
            if (rel?.tempLike > 0.5f)
            {
                return;
            }
        }

        //Only if not tamed before
        float chance = CaptureChance();
        if (chance > 0.5f)
        {
            chance = Math.Abs(chance - 1f);
        }
        chance *= 2f;
        acceptCounter = (int)((acceptTicksMin + (acceptTicksMax - acceptTicksMin) * chance) * Random.Range(0.8f, 1.2f));

        // With acceptCounter at 1, the result is decided two AcceptAnimation ticks later, without
        // a full wobble.
        if (Options.acceptAnimation?.Value == false)
        {
            acceptCounter = 1;
        }
    }

    /// <summary>
    /// Returns the probability, from 0 to 1, that the held creature stays. Each type has a chance
    /// at full health and a minChance at zero health, and health blends between them. It reads
    /// Abstr.storedCreature, so it only has meaning after StoreCreature; without a template type it
    /// returns 0.
    /// </summary>
    public float CaptureChance()
    {
        //Check template
        CreatureTemplate template = Abstr.storedCreature?.creatureTemplate;
        if (template?.type == null)
        {
            return 0f;
        }
        // Default for any type not listed below: 0.5 at full health, or 1 for small creatures.
        float captureChance = 0.5f;
        if (template.smallCreature)
        {
            captureChance = 1f;
        }
        // Each listed type matches at most one of the checks below, and the one that matches sets
        // both values.
        float minChance = 1f;    //when creature dead already

        //Availability
        //Non-animals
        //player_0-4, slugcat
        if (template.type == CreatureTemplate.Type.Slugcat)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //White lizard type
        //pink_1, pinklizard
        if (template.type == CreatureTemplate.Type.PinkLizard)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //pink_2, greenlizard
        if (template.type == CreatureTemplate.Type.GreenLizard)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //pink_3, bluelizard
        if (template.type == CreatureTemplate.Type.BlueLizard)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //pink_4, yellowlizard
        if (template.type == CreatureTemplate.Type.YellowLizard)
        {
            captureChance = 0.4f;
            minChance = 1f;
        }
        //pink_4, whitelizard
        //It's hard to capture yet for some reasons
        if (template.type == CreatureTemplate.Type.WhiteLizard)
        {
            captureChance = 0.3f;
            minChance = 1f;
        }
        //redlizard, redlizard
        if (template.type == CreatureTemplate.Type.RedLizard)
        {
            // For example, a red lizard has 0.05 at full health rising to 0.2 at zero health; at
            // health 0.5 the blend gives 0.125.
            captureChance = 1f / 20f;
            minChance = 1f / 5f;
        }
        //cc, blacklizard
        if (template.type == CreatureTemplate.Type.BlackLizard)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //cc, salamander
        if (template.type == CreatureTemplate.Type.Salamander)
        {
            captureChance = 0.4f;
            minChance = 1f;
        }
        //sc, cyanlizard
        if (template.type == CreatureTemplate.Type.CyanLizard)
        {
            captureChance = 1f / 10f;
            minChance = 0.6f;
        }
        //Animals
        //clutter_0
        if (template.type == CreatureTemplate.Type.Fly)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //clutter_0, clutter_1
        if (template.type == CreatureTemplate.Type.Leech)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //clutter_0, clutter_3, clutter_4
        if (template.type == CreatureTemplate.Type.SeaLeech)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        if (template.type == CreatureTemplate.Type.Snail)
        {
            captureChance = 0.9f;
            minChance = 1f;
        }
        if (template.type == CreatureTemplate.Type.Vulture)
        {
            captureChance = 1f / 5f;
            minChance = 0.5f;
        }
        if (template.type == CreatureTemplate.Type.GarbageWorm)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //Normal
        //CreatureTemplate.Type:
        if (template.type == CreatureTemplate.Type.LanternMouse)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.CicadaA:
        if (template.type == CreatureTemplate.Type.CicadaA)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.CicadaB:
        if (template.type == CreatureTemplate.Type.CicadaB)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.Spider:
        if (template.type == CreatureTemplate.Type.Spider)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.JetFish:
        if (template.type == CreatureTemplate.Type.JetFish)
        {
            captureChance = 0.8f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.BigEel:
        if (template.type == CreatureTemplate.Type.BigEel)
        {
            captureChance = 1f / 20f;
            minChance = 1f / 5f;
        }
        //CreatureTemplate.Type.Deer:
        if (template.type == CreatureTemplate.Type.Deer)
        {
            captureChance = 0.8f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.TubeWorm:
        if (template.type == CreatureTemplate.Type.TubeWorm)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.DaddyLongLegs:
        if (template.type == CreatureTemplate.Type.DaddyLongLegs)
        {
            captureChance = 1f / 20f;
            minChance = 0.3f;
        }
        //CreatureTemplate.Type.BrotherLongLegs:
        if (template.type == CreatureTemplate.Type.BrotherLongLegs)
        {
            captureChance = 1f / 10f;
            minChance = 0.6f;
        }
        //CreatureTemplate.Type.TentaclePlant:
        if (template.type == CreatureTemplate.Type.TentaclePlant)
        {
            captureChance = 0.5f;
            minChance = 0.9f;
        }
        //CreatureTemplate.Type.PoleMimic:
        if (template.type == CreatureTemplate.Type.PoleMimic)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.MirosBird:
        if (template.type == CreatureTemplate.Type.MirosBird)
        {
            captureChance = 1f / 20f;
            minChance = 0.3f;
        }
        //CreatureTemplate.Type.TempleGuard:
        if (template.type == CreatureTemplate.Type.TempleGuard)
        {
            captureChance = 1f / 20f;
            minChance = 0.1f;
        }
        //CreatureTemplate.Type.Centipede:
        if (template.type == CreatureTemplate.Type.Centipede)
        {
            captureChance = 1f / 5f;
            minChance = 0.7f;
        }
        //CreatureTemplate.Type.RedCentipede:
        if (template.type == CreatureTemplate.Type.RedCentipede)
        {
            captureChance = 1f / 20f;
            minChance = 1f / 5f;
        }
        //CreatureTemplate.Type.Centiwing:
        if (template.type == CreatureTemplate.Type.Centiwing)
        {
            captureChance = 0.3f;
            minChance = 0.6f;
        }
        //CreatureTemplate.Type.SmallCentipede:
        if (template.type == CreatureTemplate.Type.SmallCentipede)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.Scavenger:
        if (template.type == CreatureTemplate.Type.Scavenger)
        {
            captureChance = 0.5f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.Overseer:
        if (template.type == CreatureTemplate.Type.Overseer)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.VultureGrub:
        if (template.type == CreatureTemplate.Type.VultureGrub)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.EggBug:
        if (template.type == CreatureTemplate.Type.EggBug)
        {
            captureChance = 0.6f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.BigSpider:
        if (template.type == CreatureTemplate.Type.BigSpider)
        {
            captureChance = 1f / 10f;
            minChance = 0.5f;
        }
        //CreatureTemplate.Type.SpitterSpider:
        if (template.type == CreatureTemplate.Type.SpitterSpider)
        {
            captureChance = 1f / 10f;
            minChance = 0.4f;
        }
        //CreatureTemplate.Type.SmallNeedleWorm:
        if (template.type == CreatureTemplate.Type.SmallNeedleWorm)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.BigNeedleWorm:
        if (template.type == CreatureTemplate.Type.BigNeedleWorm)
        {
            captureChance = 0.3f;
            minChance = 0.7f;
        }
        //CreatureTemplate.Type.DropBug:
        if (template.type == CreatureTemplate.Type.DropBug)
        {
            captureChance = 0.5f;
            minChance = 1f;
        }
        //CreatureTemplate.Type.KingVulture:
        if (template.type == CreatureTemplate.Type.KingVulture)
        {
            captureChance = 1f / 20f;
            minChance = 0.2f;
        }
        //CreatureTemplate.Type.Hazer:
        if (template.type == CreatureTemplate.Type.Hazer)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //MSCreatureType.MirosVulture
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture)
        {
            captureChance = 1f / 20f;
            minChance = 0.2f;
        }
        //MSCreatureType.SpitLizard
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SpitLizard)
        {
            captureChance = 0.3f;
            minChance = 1f;
        }
        //MSCreatureType.EelLizard
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.EelLizard)
        {
            captureChance = 0.3f;
            minChance = 1f;
        }
        //MSCreatureType.MotherSpider
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider)
        {
            captureChance = 1f / 10f;
            minChance = 0.4f;
        }
        //MSCreatureType.TerrorLongLegs
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs)
        {
            captureChance = 1f / 20f;
            minChance = 0.1f;
        }
        //MSCreatureType.AquaCenti
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.AquaCenti)
        {
            captureChance = 1f / 20f;
            minChance = 1f / 5f;
        }
        //MSCreatureType.HunterDaddy
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy)
        {
            captureChance = 1f / 20f;
            minChance = 0.3f;
        }
        //MSCreatureType.FireBug
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.FireBug)
        {
            captureChance = 1f / 10f;
            minChance = 0.6f;
        }
        //MSCreatureType.StowawayBug
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.StowawayBug)
        {
            captureChance = 0.3f;
            minChance = 0.5f;
        }
        //MSCreatureType.ScavengerElite
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite)
        {
            captureChance = 0.2f;
            minChance = 0.6f;
        }
        //MSCreatureType.ScavengerKing
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing)
        {
            captureChance = 0f;
            minChance = 1f / 10f;
        }
        //MSCreatureType.Inspector
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Inspector)
        {
            captureChance = 0.4f;
            minChance = 0.9f;
        }
        //MSCreatureType.Yeek
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Yeek)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //MSCreatureType.BigJelly
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.BigJelly)
        {
            captureChance = 1f / 20f;
            minChance = 1f / 5f;
        }
        //MSCreatureType.SlugNPC
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //MSCreatureType.JungleLeech
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.JungleLeech)
        {
            captureChance = 1f;
            minChance = 1f;
        }
        //MSCreatureType.ZoopLizard
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ZoopLizard)
        {
            captureChance = 0.3f;
            minChance = 1f;
        }
        //MSCreatureType.TrainLizard
        if (template.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard)
        {
            captureChance = 1f / 20f;
            minChance = 1f / 5f;
        }

        // Creatures without a HealthState count as full health.
        float realHealth = 1f;
        if (Abstr.storedCreature?.state is HealthState)
        {
            realHealth = (Abstr.storedCreature.state as HealthState).health;
        }
        // Mathf.Lerp clamps its factor to 0..1, so health above 1 gives captureChance and health
        // below 0 gives minChance.
        float minCPoke = Mathf.Lerp(minChance, captureChance, realHealth);

        //Tame diff
        float tameDifficlty = 0f;
        // With the vanillaTameDiff option the table is replaced by 1 / (1 + tamingDifficulty) /
        // health: difficulty 1 at health 0.5 gives 1 / 2 / 0.5 = 1. At health 0 the float division
        // gives infinity, which the clamp below turns into 1.
        if (Abstr.storedCreature?.abstractAI?.RealAI?.friendTracker?.tamingDifficlty != null)
        {
            tameDifficlty = 1f + Abstr.storedCreature.abstractAI.RealAI.friendTracker.tamingDifficlty;
            if (Options.vanillaTameDiff?.Value == true)
            {
                minCPoke = 1f / tameDifficlty / realHealth;
            }
        }
        // A dead creature gets 1, and after the clamp the later steps leave it at 1.
        if (Abstr.storedCreature?.state?.dead == true)
        {
            minCPoke = 1f;
        }

        //Buff
        if (Abstr.pokeballType == PokeballAbstract.Type.Greatball)
        {
            // The Greatball adds a flat 0.2 after health and taming are applied, before the clamp.
            minCPoke += 0.2f;
        }

        if (Abstr.pokeballType == PokeballAbstract.Type.Masterball)
        {
            minCPoke = 1f;
        }

        minCPoke = Mathf.Clamp(minCPoke, 0f, 1f);

        if (logDebugCaptureChance)
        {
            Plugin.ME.Logger_p.LogDebug("CaptureChance, template.type=" + template.type +
            ", health=" + realHealth + ", tamingDifficulty=" + (tameDifficlty - 1f) + ", chance=" + minCPoke);
        }
        // The flag flips on every call, so only every second call logs; both StoreCreature and the
        // end of AcceptAnimation call this method.
        logDebugCaptureChance = !logDebugCaptureChance;

        return minCPoke;
    }

    /// <summary>
    /// Ticks left in the wobble after a store; below zero when idle. It only counts down while
    /// captureCounter is below zero.
    /// </summary>
    public int acceptCounter;
    public int acceptTicksMin;
    public int acceptTicksMax;
    bool logDebugCaptureChance;

    /// <summary>
    /// Works only for a Player trainer with an abstract creature: raises the creature's social
    /// relationship toward the trainer and, for AIs with a friend tracker, makes the trainer its
    /// friend. RestoreCreature calls it when shouldTame is set.
    /// </summary>
    public void TameStoredCreature()
    {
        if (trainer?.abstractCreature == null || Abstr.storedCreature == null)
        {
            return;
        }

        ArtificialIntelligence real_ai = Abstr.storedCreature.abstractAI?.RealAI;
        if (!(trainer is Player))
        {
            return;
        }

        //Relationship
        if (real_ai is IUseARelationshipTracker)
        {
            //Init
            var relationship = Abstr.storedCreature.state?.socialMemory?.GetOrInitiateRelationship(trainer.abstractCreature.ID);
            // Each value is pushed only when below its target: tempLike and like below 1, know
            // below 0.25.
            if (relationship != null && relationship.tempLike < 1f)
            {
                relationship.InfluenceTempLike(2f);
            }
            if (relationship != null && relationship.like < 1f)
            {
                relationship.InfluenceLike(2f);
            }
            if (relationship != null && relationship.know < 0.25f)
            {
                relationship.InfluenceKnow(0.25f);
            }
            if (relationship != null)
            {
                // With tameIncreasesRep on, the player's standing with the creature's community in
                // this region is raised as well.
                if (Options.tameIncreasesRep?.Value == true)
                {
                    Abstr.world?.game?.session?.creatureCommunities?.InfluenceLikeOfPlayer(
                        Abstr.storedCreature.creatureTemplate.communityID, Abstr.world.RegionNumber, (trainer.abstractCreature.state as PlayerState).playerNumber,
                        0.03f, 0.15f, 0.2f);
                }
                Plugin.ME.Logger_p.LogDebug("TameStoredCreature, SocialMemory.Relationship data set: like=" + relationship.like +
                     ", tempLike=" + relationship.tempLike + ", know=" + relationship.know);
            }

            //Tame
            if (real_ai is FriendTracker.IHaveFriendTracker && real_ai.friendTracker != null)
            {
                real_ai.friendTracker.friend = trainer;
                // An existing friendRel is kept; otherwise the relationship taken from social
                // memory is used.
                if (real_ai.friendTracker.friendRel == null)
                {
                    real_ai.friendTracker.friendRel = relationship;
                }
                Plugin.ME.Logger_p.LogDebug("TameStoredCreature, FriendTracker data set");
            }
        }
    }

    //Sprites
    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // One sprite named after the ball type, taken from the atlas that LoadSprites loads.
        sLeaser.sprites = new FSprite[1];
        sLeaser.sprites[0] = new FSprite("pokeballs" + Abstr.pokeballType.ToString(), true);
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        // Position is interpolated between the last two physics ticks by timeStacker for smooth
        // drawing.
        Vector2 drawPos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
        float num = Mathf.InverseLerp(305f, 380f, timeStacker);
        drawPos.y -= 20f * Mathf.Pow(num, 3f);
        lastDarkness = darkness;
        // Darkness comes from the room and is cut by at most half where a light source shines on
        // the ball; it fades the sprite toward the palette black.
        darkness = rCam.room.Darkness(drawPos);
        darkness *= (1f - 0.5f * rCam.room.LightSourceExposure(drawPos));
        for (int i = 0; i < sLeaser.sprites.Length; i++)
        {
            sLeaser.sprites[i].x = drawPos.x - camPos.x;
            sLeaser.sprites[i].y = drawPos.y - camPos.y;
            // Rotation is slerped between the last two rotation vectors and turned into an angle.
            sLeaser.sprites[i].rotation = Custom.AimFromOneVectorToAnother(
                new Vector2(0f, 0f), Vector3.Slerp(lastRotation, rotation, timeStacker));
        }
        // A blink overrides the darkness tint.
        if (blink > 0)
        {
            sLeaser.sprites[0].color = blinkColor;
        }
        else
        {
            sLeaser.sprites[0].color = Color.Lerp(Color.white, blackColor, darkness);
        }

        //Destroy/remove
        if (slatedForDeletetion || room != rCam.room)
        {
            // Sprites are dropped once the ball is deleted or has left the camera's room.
            sLeaser.CleanSpritesAndRemove();
        }
    }

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        blackColor = palette.blackColor;
    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer = null)
    {
        // Defaults to the Items container; each sprite is removed from its current container
        // first, so this also moves sprites between containers.
        if (newContainer == null)
        {
            newContainer = rCam.ReturnFContainer("Items");
        }
        foreach (FSprite fsprite in sLeaser.sprites)
        {
            fsprite.RemoveFromContainer();
            newContainer.AddChild(fsprite);
        }
    }

    //Sprites loader
    public static void LoadSprites()
    {
        // Loads the atlas from the sprites folder using the platform's path separator. A failure
        // is logged rather than thrown, and the debug line is written either way.
        try
        {
            Futile.atlasManager.LoadAtlas("sprites" + Path.DirectorySeparatorChar + "pokeballs");
        }
        catch (Exception e)
        {
            Plugin.ME.Logger_p.LogError("LoadSprites exception: " + e);
        }
        Plugin.ME.Logger_p.LogDebug("LoadSprites called");
    }

    /// <summary>
    /// Two lights shown while a creature is held: storedLight glows around the ball and storedLED
    /// is a flat light of radius 6.
    /// </summary>
    LightSource storedLight, storedLED;
    /// <summary>
    /// Phase of the stored-light pulse, advanced by 0.02 each tick; StoreCreature and
    /// AcceptAnimation reset it to 0.
    /// </summary>
    public float storedCounter;
    public void StoredCreatureLight()
    {
        storedCounter += 0.02f;

        // Lights are made only while a creature is held and no open/close animation is running.
        if (Abstr.storedCreature?.creatureTemplate != null && captureCounter < 0)
        {
            if (storedLight == null)
            {
                storedLight = new LightSource(firstChunk.pos, false, Abstr.creatureColor, this);
                room?.AddObject(storedLight);
            }

            if (storedLED == null)
            {
                storedLED = new LightSource(firstChunk.pos, true, Abstr.creatureColor, this);
                storedLED.flat = true;
                storedLED.rad = 6f;
                room?.AddObject(storedLED);
            }
        }

        // Dark until the phase reaches π, about 157 ticks after a reset; after that |sin| pulses
        // with a period of π, another 157 ticks per pulse.
        float value = (storedCounter < Mathf.PI)
            ? 0f
            : Math.Abs((float)Math.Sin(storedCounter));

        if (storedLight != null)
        {
            storedLight.setPos = firstChunk.pos;
            // Alpha from 0 to 2 and radius from 0 to 60 follow the pulse.
            storedLight.setAlpha = value * 2f;
            storedLight.setRad = value * 60f;
            storedLight.color = Abstr.creatureColor;
        }

        if (storedLED != null)
        {
            storedLED.HardSetPos(firstChunk.pos);
            storedLED.alpha = value;
            storedLED.color = Abstr.creatureColor;
        }

        //Destroy STORED light sources
        if (Abstr.storedCreature?.creatureTemplate == null || captureCounter >= 0 ||
            storedLight?.room != room || storedLED?.room != room)
        {
            // Both lights are destroyed and cleared together, so the next tick that meets the
            // conditions above makes a fresh pair.
            storedLight?.Destroy();
            storedLight = null;
            storedLED?.Destroy();
            storedLED = null;
        }
    }

    public void AcceptAnimation()
    {
        // Runs the wait after a store: counts acceptCounter down, flashes and wobbles, and at -1
        // decides with CaptureChance. It waits while captureCounter is running, so the wobble
        // starts only after the close animation ends.
        if (acceptCounter < 0 || captureCounter >= 0)
        {
            return;
        }
        acceptCounter--;
        // Holding the pulse phase at 0 leaves the lights to the flash below during the wobble.
        storedCounter = 0f;

        if (acceptCounter == -1)
        {
            //Result
            float chance = CaptureChance();
            if (Options.alwaysAccept?.Value == true)
            {
                chance = 1f;
            }
            // Random.value lies in 0..1, so a chance c keeps the creature with a probability of
            // about c, and exactly 1 always keeps it.
            if (chance != 1f && chance <= Random.value)
            {
                StartRestore();
                // Skips the opening half: with captureTicks 40 the counter starts at 20 and
                // CaptureFunction restores on its next call. With the animation off, StartRestore
                // has already set 0.
                if (captureCounter > 0)
                {
                    captureCounter = captureTicks / 2;
                }
                // A rejected creature comes out untamed.
                Abstr.shouldTame = false;
                return;
            }

            //Succeed
            for (int i = 0; i < 15; i++)
            {
                // 15 sparks in random directions, at speeds up to 10, mark the success.
                room?.AddObject(new Spark(firstChunk.pos, Custom.RNV() * Random.value * 10f, Color.white, null, 30, 120));
            }
            if (Options.enableSoundEffects?.Value == null || Options.enableSoundEffects.Value)
            {
                room?.PlaySound(Enums.PokeballCaptured, firstChunk);
            }
            return;
        }

        //Flash on/off
        float flash = ((acceptCounter % 20 < 10) ? 0f : 1f);
        // The lights alternate 10 ticks off and 10 ticks on, in the ball type's transfer colour
        // instead of the creature colour.
        if (storedLight != null)
        {
            storedLight.setAlpha = flash * 2f;
            storedLight.setRad = flash * 60f;
            storedLight.color = transferColor[(int)Abstr.pokeballType];
        }
        if (storedLED != null)
        {
            storedLED.alpha = flash;
            storedLED.color = transferColor[(int)Abstr.pokeballType];
        }

        //Wobble
        bool dir = acceptCounter % 120 < 60;
        // Every 60 ticks the ball is pushed by +0.5, -1 and +0.5 at phases 30, 40 and 50, which
        // nets to zero; dir flips every 60 ticks, so the wobbles alternate sides.
        switch (acceptCounter % 60)
        {
            //Sound
            case 30:
                firstChunk.vel += new Vector2(0.5f * (dir ? 1 : -1), 0f);
                if (Options.enableSoundEffects?.Value == null || Options.enableSoundEffects.Value)
                {
                    room?.PlaySound(Enums.PokeballWobble, firstChunk);
                }
                break;

            case 40:
                firstChunk.vel += new Vector2(-1f * (dir ? 1 : -1), 0f);
                break;

            case 50:
                firstChunk.vel += new Vector2(0.5f * (dir ? 1 : -1), 0f);
                break;
        }
    }

    //Minimal distance to success capture pose
    public float distanceToCreature;
    //Move pokeball toward success pose
    public float distanceMovementSpeed;

    /// <summary>
    /// Light that travels between ball and target during the open/close animation; made once per
    /// run and destroyed when captureCounter drops below zero.
    /// </summary>
    TransferLight transferLight;
    public Color[] transferColor;

    /// <summary>
    /// Drives the open/close animation while captureCounter is running: the ball floats without
    /// gravity toward a point beside the target and moves the transfer light; when idle it clears
    /// the state of the last run.
    /// </summary>
    public void CaptureAnimation()
    {
        //Gravity
        gravity = EffectiveRoomGravity;

        if (captureCounter < 0)
        {
            // Clears actionExecuted, the light and creatureToStore so the next run starts fresh.
            actionExecuted = false;
            transferLight?.Destroy();
            transferLight = null;
            creatureToStore = null;
            return;
        }
        gravity = 0f;

        // The run is cancelled if the ball has no room or if, before the half-way action, the
        // target has left the room.
        if (room == null || (!actionExecuted && creatureToStore != null && creatureToStore?.room != room))
        {
            captureCounter = -1;
            return;
        }

        //Animation results
        if (creatureToStore?.abstractCreature?.pos != null)
        {
            actionPos = creatureToStore.abstractCreature.pos;
        }
        // Aims at the creature's body, or at the middle of the actionPos tile when there is none,
        // as for an oracle or a release before the creature exists.
        Vector2 targetPos = creatureToStore?.firstChunk?.pos ?? room.MiddleOfTile(actionPos);
        Vector2 targetDirVec = Custom.DirVec(targetPos, firstChunk.pos).normalized;
        // successPos lies distanceToCreature (40) from the target, on the ball's side.
        Vector2 successPos = targetPos + targetDirVec * distanceToCreature;
        // pokeXFac ramps the light intensity up over the first 10 ticks and down over the last 10:
        // with captureTicks 40, a counter of 35 gives 0.5, 20 gives 1 and 5 gives 0.5.
        float pokeXFac = captureCounter / 10f;
        if (captureCounter > 10)
        {
            pokeXFac = (captureTicks - captureCounter) / 10f;
        }
        if (pokeXFac > 1f)
        {
            pokeXFac = 1f;
        }
        if (pokeXFac < 0f)
        {
            pokeXFac = 0f;
        }
        // creatureXFac places the light between the ball (0) and the target (1). Capturing: 1
        // before the store, then 1 down to 0 as the counter goes from 20 to 0. Releasing: 0 up to
        // 1 as the counter goes from 40 to 20, then 1 once the creature is out.
        float creatureXFac = (Abstr.storedCreature != null ? 0f : 1f);
        if (Abstr.storedCreature != null)
        {
            creatureXFac = Mathf.InverseLerp((actionExecuted ? 0 : captureTicks), captureTicks / 2, captureCounter);
        }
        if (creatureXFac < 0f)
        {
            creatureXFac = 0f;
        }
        if (creatureXFac > 1f)
        {
            creatureXFac = 1f;
        }

        //Apply animation
        if (captureCounter < captureTicks - 3)
        {
            // Once the counter is below captureTicks - 3, a loose ball closes a fifth of the gap
            // to successPos each tick; a held ball is not moved.
            if (!(grabbedBy?.Count > 0))
            {
                // The velocity is 0.2 × (successPos - pos), so a ball 100 units away steps 20.
                firstChunk.vel = Vector2.Lerp(firstChunk.pos, successPos, distanceMovementSpeed) - firstChunk.pos;
            }
            if (transferLight == null)
            {
                transferLight = new TransferLight(targetPos, transferColor[(int)Abstr.pokeballType]);
                room.AddObject(transferLight);
                room.AddObject(transferLight.backgroundLight);
            }
            transferLight.setPos = Vector2.Lerp(firstChunk.pos, targetPos, creatureXFac);
            transferLight.intensity = pokeXFac;
            // The smaller light is used while a creature is held.
            transferLight.small = Abstr.storedCreature != null;
        }
    }
}
