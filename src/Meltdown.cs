/*
 * Runs a timed oracle-destruction event from static state. Start records the oracle and room, adds
 * an ElectricDeath effect and pushes the rain timer past the cycle length; Update, called once per
 * running game frame, then advances a counter that drives a one-time dialog interruption, removal
 * of the oracle at count 200 and a growing effect strength. Reset clears every field and runs when
 * a session ends or the game restarts.
 */
namespace Pokéballs;

internal static class Meltdown
{
    public static bool started = false;
    public static Oracle oracle;
    public static Room room;
    public static int counter;

    public static ElectricDeath electricdeath;
    private static bool shownDialog = false;

    public static void Reset()
    {
        started = false;
        oracle = null;
        room = null;
        counter = 0;

        electricdeath = null;
        shownDialog = false;
    }

    public static void Start(Oracle oracle)
    {
        if (Options.meltdown?.Value == false) return;
        if (oracle?.oracleBehavior == null || oracle?.room?.roomSettings == null) return;
        // Starting again while an event is running clears the old state first, so only one oracle
        // is tracked at a time.
        if (started) Reset();

        Meltdown.oracle = oracle;
        room = oracle.room;
        started = true;

        electricdeath = new(new RoomSettings.RoomEffect(RoomSettings.RoomEffect.Type.ElectricDeath, 0f, false), room);
        room.AddObject(electricdeath);

        if (room.game?.world?.rainCycle != null)
            room.game.world.rainCycle.timer = 20 + room.game.world.rainCycle.cycleLength;

        Plugin.ME.Logger_p.LogDebug("Meltdown.Start: Added RoomEffects");
    }

    public static void Update()
    {
        if (!started || room?.roomSettings == null)
            return;

        counter++;
        // The dialog fires once, after more than 10 counted frames and only if the save has the
        // mark; shownDialog blocks repeats until Reset.
        bool showDialog = counter > 10 && !shownDialog && room?.game?.GetStorySession?.saveState?.deathPersistentSaveData?.theMark == true;
        if (showDialog)
            shownDialog = true;
        if (showDialog)
        {
            // The two MoreSlugcats behavior types are tested before the oracle ID, each with its
            // own line; SL and any other oracle share the same text.
            if (oracle?.oracleBehavior is MoreSlugcats.SSOracleRotBehavior ssRot)
            {
                ssRot.dialogBox?.Interrupt(oracle.oracleBehavior.Translate("ARE YOU SERIO. . . ."), 1);
                ssRot.conversation?.Destroy();
            }
            else if (oracle?.oracleBehavior is MoreSlugcats.CLOracleBehavior clOracle)
            {
                clOracle.dialogBox?.Interrupt(clOracle.Translate("WHY. . . ."), 1);
            }
            else if (oracle?.ID == Oracle.OracleID.SS)
                oracle.oracleBehavior?.dialogBox?.Interrupt(oracle.oracleBehavior?.Translate("WHAT DID YOU D. . . ."), 1);
            else if (oracle?.ID == Oracle.OracleID.SL)
                oracle.oracleBehavior?.dialogBox?.Interrupt(oracle.oracleBehavior?.Translate("NO NOOO DON. . . ."), 1);
            else
                oracle.oracleBehavior?.dialogBox?.Interrupt(oracle.oracleBehavior?.Translate("NO NOOO DON. . . ."), 1);
        }

        // Equality means the removal happens on exactly one frame, the 200th counted, together
        // with any panic display and bot resync objects in the room.
        if (counter == 200)
        {
            oracle?.Destroy();
            oracle?.RemoveFromRoom();
            if (room.updateList != null)
            {
                foreach (var o in room.updateList)
                {
                    if (o is MoreSlugcats.OraclePanicDisplay)
                    {
                        o.Destroy();
                        o.RemoveFromRoom();
                    }
                    if (o is MoreSlugcats.OracleBotResync)
                    {
                        o.Destroy();
                        o.RemoveFromRoom();
                    }
                }
            }
        }

        if (room.game?.world?.rainCycle != null)
            room.game.world.rainCycle.timer += 4;

        // Strength grows linearly with the counter and is capped at 5: a count of 100 gives 0.5,
        // 200 gives 1.0, and from 1000 on it stays at 5; the same value sets the effect amount and
        // the screen shake, while room rain is held at 0.
        float amount = counter / 200f;
        if (amount > 5f)
            amount = 5f;
        if (electricdeath?.effect != null)
            electricdeath.effect.amount = amount;
        room.ScreenMovement(null, default, amount);
        if (room.roomRain != null)
            room.roomRain.intensity = 0f;
    }
}
