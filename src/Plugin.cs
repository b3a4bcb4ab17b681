/*
 * Entry point loaded by BepInEx: the constructor keeps a weak reference so static code can reach
 * the instance through ME, OnEnable registers the enum values, the Fisobs content and the hooks
 * before copying the plugin metadata, and OnDisable removes the hooks and then the enums.
 */
using System;

using BepInEx;

namespace Pokéballs;

[BepInPlugin("drasavan.pokeballs", "Pokéballs", "0.2.6")]
public class Plugin : BaseUnityPlugin
{
    private static WeakReference __me;
    
    public string GUID;
    public string Name;
    public string Version;

    public Plugin()
    {
        __me = new WeakReference(this);
    }

    public static Plugin ME
    {
        get
        {
            return __me?.Target as Plugin;
        }
    }
    public BepInEx.Logging.ManualLogSource Logger_p
    {
        get
        {
            return base.Logger;
        }
    }

    private static bool IsEnabled;

    public void OnEnable()
    {
        // The static flag turns a repeated OnEnable or OnDisable into a no-op until the other has
        // run.
        if (IsEnabled) return;
        IsEnabled = true;
    
        Enums.RegisterValues();
        Fisobs.Core.Content.Register(new PokeballFisob());
        Hooks.Apply();
        GUID = Info.Metadata.GUID;
        Name = Info.Metadata.Name;
        Version = Info.Metadata.Version.ToString();
        ME.Logger_p.LogInfo(nameof(OnEnable) + " called");
    }

    public void OnDisable()
    {
        if (!IsEnabled) return;
        IsEnabled = false;
        
        Hooks.Unapply();
        Enums.UnregisterValues();
        ME.Logger_p.LogInfo(nameof(OnDisable) + " called");
    }
}
