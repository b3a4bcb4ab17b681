// Stand-in for Futile, the game's sprite library (a plain stand-in, nothing is rendered): nodes,
// containers, sprites of atlas elements and the atlas manager. An FSprite of an element that no
// loaded atlas holds throws, as Futile does; "Futile_White" is built in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class FNode
{
    public float x, y, rotation, scale = 1f, alpha = 1f;
    public FContainer container;

    public void RemoveFromContainer()
    {
        container?.children.Remove(this);
        container = null;
    }
}

public class FContainer : FNode
{
    public readonly List<FNode> children = new();

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }
}

public class FShader
{
    public readonly string name;
    public FShader(string name) => this.name = name;
}

public class FSprite : FNode
{
    public readonly string elementName;
    public Color color = Color.white;
    public FShader shader;

    public FSprite(string elementName, bool quadType = true)
    {
        if (!Futile.atlasManager.DoesContainElementWithName(elementName))
            throw new Exception("Couldn't find element named '" + elementName + "'");
        this.elementName = elementName;
    }
}

public class FAtlasManager
{
    private readonly HashSet<string> elementNames = new() { "Futile_White" };

    public bool DoesContainElementWithName(string name) => elementNames.Contains(name);

    /// <summary>Reads the element names of the atlas's .txt (the "frames" of a TexturePacker
    /// file), found under the folder the host runs from.</summary>
    public void LoadAtlas(string atlasPath)
    {
        var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, atlasPath + ".txt"));
        foreach (Match frame in Regex.Matches(text, "\"([^\"]+)\"\\s*:\\s*\\{\\s*\"frame\""))
            elementNames.Add(Path.GetFileNameWithoutExtension(frame.Groups[1].Value));
    }
}

public static class Futile
{
    public static FAtlasManager atlasManager = new();
}
