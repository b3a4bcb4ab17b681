// Stand-in for Rain World's Remix menu (a plain stand-in, nothing is drawn): an options page binds
// its configurables, MachineConnector keeps each mod's page, and a tab keeps its elements.
using System.Collections.Generic;
using Menu.Remix.MixedUI;
using UnityEngine;

/// <summary>
/// Settings here live only in memory: Bind returns a fresh Configurable holding its default value,
/// and nothing is stored or read back. Remix, by contrast, keeps each bound configurable in its
/// holder and saves it to the mod's config file.
/// </summary>
public class ConfigurableInfo
{
    public readonly string description;
    public readonly object[] Tags;

    public ConfigurableInfo(string description, params object[] tags)
    {
        this.description = description;
        Tags = tags;
    }
}

public class Configurable<T>
{
    public readonly string key;
    public readonly T defaultValue;
    public readonly ConfigurableInfo info;
    public T Value;

    public Configurable(string key, T defaultValue, ConfigurableInfo info)
    {
        this.key = key;
        this.defaultValue = Value = defaultValue;
        this.info = info;
    }
}

public abstract class OptionInterface
{
    public readonly ConfigHolder config = new();
    public OpTab[] Tabs;

    public virtual void Initialize() { }

    public class ConfigHolder
    {
        public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info = null) => new(key, defaultValue, info);
    }
}

public static class MachineConnector
{
    private static readonly Dictionary<string, OptionInterface> registeredOIs = new();

    public static bool SetRegisteredOI(string modID, OptionInterface oi)
    {
        registeredOIs[modID] = oi;
        return true;
    }

    public static OptionInterface GetRegisteredOI(string modID) => registeredOIs.TryGetValue(modID, out var oi) ? oi : null;
}

namespace Menu
{
    public static class MenuColorEffect
    {
        public static readonly Color rgbMediumGrey = new(0.4f, 0.4f, 0.4f);
    }
}

namespace Menu.Remix.MixedUI
{
    public abstract class UIelement
    {
        public Vector2 pos, size;
        public string description = "";
        protected UIelement(Vector2 pos, Vector2 size) { this.pos = pos; this.size = size; }
    }

    public class OpTab
    {
        public readonly OptionInterface owner;
        public readonly string name;
        public readonly List<UIelement> items = new();
        public OpTab(OptionInterface owner, string name = "") { this.owner = owner; this.name = name; }
        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpLabel : UIelement
    {
        public string text;
        public bool bigText;
        public Color color = MenuColorEffect.rgbMediumGrey;

        public OpLabel(Vector2 pos, Vector2 size, string text = "", bool bigText = false) : base(pos, size)
        {
            this.text = text;
            this.bigText = bigText;
        }

        public OpLabel(float posX, float posY, string text = "", bool bigText = false) : this(new Vector2(posX, posY), new Vector2(100f, 20f), text, bigText) { }
    }

    public class OpCheckBox : UIelement
    {
        public readonly Configurable<bool> cfgEntry;
        public Color colorEdge = MenuColorEffect.rgbMediumGrey;
        public OpCheckBox(Configurable<bool> config, Vector2 pos) : base(pos, new Vector2(24f, 24f)) => cfgEntry = config;
    }

    public class OpKeyBinder : UIelement
    {
        public enum BindController { AnyController }

        public Color colorEdge = MenuColorEffect.rgbMediumGrey;
        public OpKeyBinder(Configurable<KeyCode> config, Vector2 pos, Vector2 size, bool collisionCheck = true, BindController controllerNo = BindController.AnyController) : base(pos, size) { }
    }

    public class OpRect : UIelement
    {
        public float alpha;
        public OpRect(Vector2 pos, Vector2 size, float alpha = 0.3f) : base(pos, size) => this.alpha = alpha;
    }
}
