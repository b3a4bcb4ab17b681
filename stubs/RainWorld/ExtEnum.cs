// Stand-in for the game's extensible enums (a plain stand-in, no game behind it): values made with
// register true are listed by name, a value is equal to another of the same name, Index is its
// place in the list or -1 for a name that nobody registered, and Unregister takes it off the list.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public abstract class ExtEnum<T> where T : ExtEnum<T>
{
    public static readonly List<string> values = new();
    public readonly string value;

    protected ExtEnum(string value, bool register)
    {
        // The values T declares must be listed before a name is looked up.
        RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
        this.value = value;
        if (register && !values.Contains(value))
            values.Add(value);
    }

    public int Index => values.IndexOf(value);
    public void Unregister() => values.Remove(value);
    public override string ToString() => value;
    public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool register = false) : base(value, register) { }
    public static readonly SoundID Slugcat_Pick_Up_Rock = new(nameof(Slugcat_Pick_Up_Rock), true),
        Slugcat_Throw_Rock = new(nameof(Slugcat_Throw_Rock), true),
        Spear_Fragment_Bounce = new(nameof(Spear_Fragment_Bounce), true),
        Rock_Hit_Creature = new(nameof(Rock_Hit_Creature), true);
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
    {
        public SandboxUnlockID(string value, bool register = false) : base(value, register) { }
        public static readonly SandboxUnlockID Slugcat = new(nameof(Slugcat), true);
    }
}
