/*
 * Draws a flickering flash sprite and a background LightSource at a position set from outside,
 * scaled by intensity. Each tick, Update copies setPos into pos and rolls a new random flash
 * radius, alpha and offset. It keeps the previous values so DrawSprites can blend between them
 * with timeStacker. The small form keeps a fixed flash radius of 30, no offset and a light radius
 * of 100 × intensity. The large form reaches up to 200 and 600. Intensity starts at 0, so nothing
 * is visible until a caller raises it.
 */
using RWCustom;
using UnityEngine;

namespace Pokéballs;

public class TransferLight : UpdatableAndDeletable, IDrawable
{
    public Color color = Color.white;
    public bool small = true;
    public Vector2 setPos;
    public float intensity;

    private Vector2 pos;
    private Vector2 lastPos;
    private float lastFlashRad;
    private float flashRad;
    private float lastFlashAlpha;
    private float flashAlpha;
    private Vector2 lastFlickerDir = Vector2.zero;
    private Vector2 flickerDir = Vector2.zero;
    private float flickerDist = 25f;

    public LightSource backgroundLight;

    public TransferLight(Vector2 initPos, Color color)
    {
        this.color = color;
        pos = initPos;
        lastPos = initPos;
        setPos = initPos;

        backgroundLight = new(initPos, false, color, null);
    }

    public override void Destroy()
    {
        base.Destroy();
        // The background light is destroyed together with this object so it does not outlive the
        // flash.
        backgroundLight.Destroy();
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        lastPos = pos;
        pos = setPos;

        backgroundLight.color = this.color;
        backgroundLight.setPos = setPos;
        // For example, a small light at intensity 0.5 gets radius 50; a large one gets 300.
        backgroundLight.setRad = (small ? 100 : 600) * intensity;
        // The 0.3 power skews the random value toward 1: a roll of 0.1 becomes about 0.5, so the
        // light mostly stays bright with occasional dips.
        backgroundLight.setAlpha = Mathf.Pow(UnityEngine.Random.value, 0.3f) * intensity;

        lastFlickerDir = flickerDir;
        // Small lights get a zero offset, so only large ones flicker sideways, by up to
        // flickerDist × intensity.
        flickerDir = Custom.DegToVec(UnityEngine.Random.value * 360f) * (small ? 0 : flickerDist) * intensity;
        lastFlashAlpha = flashAlpha;
        flashAlpha = Mathf.Pow(UnityEngine.Random.value, 0.3f) * intensity / 2f;
        lastFlashRad = flashRad;
        flashRad = small ? 30 : Mathf.Pow(UnityEngine.Random.value, 0.3f) * intensity * 200;

        if (Meltdown.started && Meltdown.room != null)
        {
            // The multiplier is the counter divided by 50, capped at 10. A counter of 250 gives 5,
            // scaling flashRad by 7.5. A counter of 1000 is capped at 10, scaling it by 15.
            float multiplier = Meltdown.counter / 50f;
            if (multiplier > 10)
                multiplier = 10;

            flashRad *= 1.5f * multiplier;
            flashAlpha *= multiplier;
        }
    }
    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[1];
        // This scale is overwritten in every DrawSprites call.
        sLeaser.sprites[0] = new FSprite("Futile_White", true);
        sLeaser.sprites[0].scale = 2.5f;
        this.AddToContainer(sLeaser, rCam, null);
    }
    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        if (newContainer == null)
        {
            newContainer = rCam.ReturnFContainer("Items");
        }
        // The sprite always goes into the Water container, whatever container is passed in.
        rCam.ReturnFContainer("Water").AddChild(sLeaser.sprites[0]);
    }
    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        sLeaser.sprites[0].color = color;
    }
    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        Vector2 vector = Vector2.Lerp(this.lastPos, this.pos, timeStacker);
        // Adds up to 2 pixels of random jitter every frame, on top of the flicker offset.
        vector += Custom.DegToVec(UnityEngine.Random.value * 360f) * 2f * UnityEngine.Random.value;
        sLeaser.sprites[0].shader = rCam.room.game.rainWorld.Shaders["FlareBomb"];
        sLeaser.sprites[0].x = vector.x - camPos.x + Mathf.Lerp(lastFlickerDir.x, flickerDir.x, timeStacker);
        sLeaser.sprites[0].y = vector.y - camPos.y + Mathf.Lerp(lastFlickerDir.y, flickerDir.y, timeStacker);
        // For example, the small flash radius of 30 gives a scale of 1.875.
        sLeaser.sprites[0].scale = Mathf.Lerp(lastFlashRad, flashRad, timeStacker) / 16f;
        sLeaser.sprites[0].alpha = Mathf.Lerp(lastFlashAlpha, flashAlpha, timeStacker);

        // The sprite is removed once this object is slated for deletion or the camera is showing
        // another room.
        if (slatedForDeletetion || room != rCam.room)
            sLeaser.CleanSpritesAndRemove();
    }
}
