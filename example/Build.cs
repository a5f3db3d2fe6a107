using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// What the scene files and the inspector would give: named objects, their components and the
/// references between them. Art is blank named placeholders.
/// </summary>
static class Build
{
    /// <summary>The prefabs of the scene built last, by name, for the place command.</summary>
    public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static GameObject Obj(string name, Object parent = null, bool active = true)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent is GameObject g ? g.transform : (parent as Component)?.transform);
        o.SetActive(active);
        return o;
    }

    public static T Add<T>(string name, Object parent = null, bool active = true) where T : Component, new() =>
        Obj(name, parent, active).AddComponent<T>();

    public static Text Text(string name, Object parent = null, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Button Button(string name, Object parent, params UnityAction[] onClick)
    {
        Button button = Add<Button>(name, parent);
        foreach (UnityAction call in onClick) button.onClick.AddListener(call);
        return button;
    }

    /// <summary>An image that is also a button, as the settings switches are.</summary>
    public static Image ImageButton(string name, Object parent, string sprite, params UnityAction[] onClick)
    {
        Image image = Button(name, parent, onClick).gameObject.AddComponent<Image>();
        image.sprite = Sprite(sprite);
        return image;
    }

    public static Sprite Sprite(string name) => new Sprite { name = name };

    public static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Sprite(name + i);
        return sprites;
    }

    public static AudioSource Sound(string name, Object parent = null) => Add<AudioSource>(name, parent);

    /// <summary>A private [SerializeField] field, as the inspector sets it.</summary>
    public static void Field(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    public static GameObject Prefab(GameObject asset)
    {
        prefabs[asset.name] = Engine.Prefab(asset);
        return asset;
    }

    /// <summary>The maze pieces, with what Collisions and the editor read of them.</summary>
    public static void MazePrefabs(mazeManager maze, bool editor = false)
    {
        GameObject Piece(string name, string tag, bool? trigger, bool animated, bool arrow = false)
        {
            GameObject piece = Obj(name);
            piece.tag = tag;
            if (trigger != null) piece.AddComponent<Collider>().isTrigger = trigger.Value;
            if (editor) piece.AddComponent<EditorModeScript>();
            if (tag == "Lock") piece.AddComponent<Animation>();
            if (animated) Add<Animation>(name + "Mesh", piece);
            if (arrow) Add<SpriteRenderer>(name + "Sprite", piece).sprite = Sprite("arrowOff");
            return Prefab(piece);
        }
        maze.wallObj = Prefab(Obj("Wall"));
        maze.floorObj = Prefab(Obj("Floor"));
        maze.lockObj = Piece("Lock", "Lock", false, false);
        maze.keyObj = Piece("Key", "Key", true, true);
        maze.energyObj = Piece("Energy", "Energy", true, true);
        maze.artefactObj = Piece("Coin", "Artefact", true, true);
        maze.arrowObj = Piece("Arrow", "GroundArrow", true, false, true);
        maze.obstacleObj = Piece("Obstacle", "Obstacle", false, false);
    }
}
