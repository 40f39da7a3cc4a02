// The assets and scenes a build would load from files, made in code with the game's components,
// wired as a scene file wires them. Art is blank: no sprites, silent clips with a length.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // The doll's parts, parents first: name, parent, bone group, mass, box size, centre standing
    // (feet on y 0, arms behind) and seated (on y 0, facing +x: centre and z turn).
    private const string Skeleton =
        "spine1 - Spine 25 .5 .3 0 1.25 0 .17 0|spine2 spine1 Spine 4 .44 .3 0 1.55 0 .47 0|" +
        "spine3 spine2 Spine 4 .5 .3 0 1.85 0 .77 0|head spine3 Head 3 .34 .4 0 2.2 0 1.12 0|" +
        "armLU spine3 Arm 2 .12 .5 -.36 1.75 .55 .82 90|armLL armLU Arm 2 .12 .5 -.36 1.25 1.05 .82 90|" +
        "armRU spine3 Arm 2 .12 .5 -.52 1.75 .55 .66 90|armRL armRU Arm 2 .12 .5 -.52 1.25 1.05 .66 90|" +
        "legLU spine1 Leg 3 .14 .5 -.2 .85 .5 .09 90|legLL legLU Leg 3 .12 .5 -.2 .35 1 .08 90|" +
        "footL legLL Leg 2 .16 .1 -.2 .05 1.32 .1 90|legRU spine1 Leg 3 .14 .5 .2 .85 .5 .35 90|" +
        "legRL legRU Leg 3 .12 .5 .2 .35 1 .34 90|footR legRL Leg 2 .16 .1 .2 .05 1.32 .36 90";

    private static Doll _doll;
    private static readonly List<Transform> _parts = new List<Transform>();

    /// <summary>
    /// Registers the assets and the scene builders, once: App reads the catalogue once.
    /// </summary>
    public static void Setup()
    {
        if (_doll != null) return;
        Host.AddAsset("Music/Menu", AudioClip.Create("Menu", 60));
        _doll = Host.Prefab("Prefabs/Doll", BuildDoll).GetComponent<Doll>();
        // Catalogues are registered out of price order: App sorts them.
        AddVehicle("Rocket", 80, 35);
        AddVehicle("Cart", 0, 20);
        Host.AddAsset("Poses/NoVehicle/Stand", SavePose(0, 0, false, false));
        Host.AddAsset("Poses/NoVehicle/StandBack", SavePose(-2, 0, false, false));
        Host.AddAsset("Poses/NoVehicle/ArmsUp", SavePose(0, 0, false, true));
        AddLevel("Canyon", 50, 12);
        AddLevel("Park", 0, 24);
        AddProp("Boulder", 30, 1.5f);
        AddProp("Crate", 0, 1);

        Host.Scenes["First"] = () => Fill(new GameObject("First").AddComponent<FirstScene>());
        Host.Scenes["Menu"] = BuildMenu;
        Host.Scenes["Game"] = BuildGame;
        Host.Scenes["Replay"] = BuildReplay;
    }

    private static void BuildMenu()
    {
        var manager = new GameObject("MenuScreens").AddComponent<MenuScreensManager>();
        manager.gameObject.AddComponent<MenuController>();
        var levels = Child<LevelsScreen>(manager, "LevelsScreen");
        Set(levels, "_isShowBackground", true);
        Set(manager, "_screens", new BaseMenuScreen[] { Fill(Child<MainScreen>(manager, "MainScreen")), Fill(levels) });
        Fill(manager);
        Get<SpriteRenderer>(manager, "_whiteBack").gameObject.SetActive(false);
        AddMessageBox();
    }

    private static void BuildGame()
    {
        CameraFollow camera;
        var doll = AddDoll(out camera);

        var game = new GameObject("Game").AddComponent<Game>();
        Set(game, "_doll", doll);
        Set(game, "_cameraFollow", camera);
        Set(game, "_replayManager", game.gameObject.AddComponent<ReplayManager>());
        Fill(game);
        Get<MyButton>(game, "_playButton").name = "Start";
        Get<Text>(game, "_tipText").text = "Hold START to charge, let go to launch";
        var propsTitle = Get<Text>(game, "_propsTitle");
        propsTitle.text = "Pick a place for a prop";
        propsTitle.gameObject.SetActive(false);

        AddMessageBox();
        new GameObject("blood").AddComponent<ParticlesManager>();
        new GameObject("FireWorks").AddComponent<ParticlesManager>();
    }

    // The recorded run's doll and level under "Game", as in the Game scene, and the blood it shows.
    private static void BuildReplay()
    {
        CameraFollow camera;
        Set(new GameObject("Game").AddComponent<ReplayScene>(), "_doll", AddDoll(out camera));
        new GameObject("blood").AddComponent<ParticlesManager>();
    }

    // The doll, named "Doll" as the recorded paths have it, and a camera following it.
    private static Doll AddDoll(out CameraFollow camera)
    {
        camera = new GameObject("Camera").AddComponent<CameraFollow>();
        camera.transform.position = new Vector3(0, 1.5f, -10);
        var doll = Object.Instantiate(_doll);
        doll.name = "Doll";
        Set(camera, "_target", doll.transform.Find("spine1"));
        Set(camera, "_isFollowTarget", true);
        Fill(camera);
        return doll;
    }

    // The dialog's text and buttons sit on its panel, which it shows and hides.
    private static void AddMessageBox()
    {
        var box = new GameObject("MessageBox").AddComponent<MessageBox>();
        var panel = Child<Transform>(box, "Panel");
        Set(box, "_panel", panel.gameObject);
        Fill(box, panel);
        Get<MyButton>(box, "_okButton").name = "OK";
    }

    private static void BuildDoll(GameObject go)
    {
        var doll = go.AddComponent<Doll>();
        var parts = new Dictionary<string, DollPart>();
        foreach (var row in Skeleton.Split('|'))
        {
            var a = row.Split(' ');
            var parent = a[1] == "-" ? null : parts[a[1]];
            var part = Child<DollPart>(parent == null ? (Component)go.transform : parent, a[0]);
            part.transform.position = new Vector3(F(a[6]), F(a[7]));
            part.GetComponent<BoxCollider>().size = new Vector3(F(a[4]), F(a[5]), 1);
            var body = part.GetComponent<Rigidbody>();
            body.mass = F(a[3]);
            body.isKinematic = true;
            part.gameObject.AddComponent<HingeJoint>().connectedBody = parent == null ? null : parent.GetComponent<Rigidbody>();
            Set(part, "_desc", a[2]);
            parts[a[0]] = Fill(part);
            _parts.Add(part.transform);
        }
        doll.Holders = new[] { Child<Transform>(parts["armLL"], "HolderL", 0, -.24f), Child<Transform>(parts["armRL"], "HolderR", 0, -.24f) };
        // Joints hold nothing here, so spine1 alone has the mass the default forces are made for.
        // The launch hits it below its centre (a spin) 22 degrees up, clear under spine3.
        doll.ArrowEnd = Child<Transform>(go.transform, "ArrowEnd", 0, 1.2f);
        doll.ArrowStart = Child<Transform>(doll.ArrowEnd, "ArrowStart", -.93f, -.37f);
        Fill(doll).ScreamSound.clip = AudioClip.Create("Scream", 2);
    }

    // Places the doll's prefab at x, y, standing or seated, and saves that as a pose.
    private static DollPose SavePose(float x, float y, bool seated, bool armsUp)
    {
        _doll.transform.position = new Vector3(x, y);
        _doll.ArrowEnd.gameObject.SetActive(!seated);
        var rows = Skeleton.Split('|');
        for (var i = 0; i < rows.Length; i++)
        {
            var a = rows[i].Split(' ');
            var c = seated ? 8 : 6;
            // Arms up: turned over the shoulders, at y 2.
            var up = armsUp && a[2] == "Arm";
            _parts[i].position = new Vector3(x + F(a[c]), y + (up ? 4 - F(a[7]) : F(a[c + 1])));
            _parts[i].eulerAngles = new Vector3(0, 0, seated ? F(a[10]) : up ? 180 : 0);
        }
        var pose = ScriptableObject.CreateInstance<DollPose>();
        pose.Save(_doll);
        return pose;
    }

    // A seat with a bar for the hands on two wheels, all joined to the seat; the poses sit on it,
    // holding the bar or with the arms up.
    private static void AddVehicle(string name, int price, float maxSpeed)
    {
        Host.Prefab("Vehicles/" + name, go =>
        {
            go.transform.position = new Vector3(-.3f, .71f);
            var vehicle = go.AddComponent<Vehicle>();
            var body = AddVehiclePart(go, "Body", .5f, -.15f, 1.9f, .3f, null);
            AddVehiclePart(go, "Bar", 1.45f, .45f, .1f, .9f, body);
            AddVehiclePart(go, "WheelB", 0, -.5f, .4f, .4f, body);
            AddVehiclePart(go, "WheelF", 1, -.5f, .4f, .4f, body);
            Set(vehicle, "_price", price);
            Set(vehicle, "_maxSpeed", maxSpeed);
            Set(vehicle, "_addDollHoldersBreakForce", 100);
            Set(vehicle, "_poses", new[] { SavePose(-.3f, .71f, true, false), SavePose(-.3f, .71f, true, true) });
        });
    }

    private static Rigidbody AddVehiclePart(GameObject vehicle, string name, float x, float y, float width, float height, Rigidbody joinTo)
    {
        var body = AddBox(vehicle.transform, name, x, y, width, height).gameObject.AddComponent<Rigidbody>();
        // The wheels roll on the ground from the start, so only a harder hit breaks them.
        Set(body.gameObject.AddComponent<VehiclePart>(), "_breakVelocity", name.StartsWith("Wheel") ? 40f : 15f);
        body.mass = joinTo == null ? 20 : 4;
        body.isKinematic = true;
        if (joinTo != null) body.gameObject.AddComponent<FixedJoint>().connectedBody = joinTo;
        return body;
    }

    // Thick ground, a wall, two prop places and a spawner of one of two boxes.
    private static void AddLevel(string name, int price, float wallX)
    {
        Host.Prefab("Levels/" + name, go =>
        {
            var level = go.AddComponent<Level>();
            AddBox(go.transform, "Ground", 0, -2, 200, 4).gameObject.AddComponent<Ground>();
            AddBox(go.transform, "Wall", wallX, 10, 1, 20);
            var spawner = Child<Transform>(go.transform, "Spawner");
            AddBox(spawner, "BoxA", 7, .5f, 1, 1).gameObject.SetActive(false);
            AddBox(spawner, "BoxB", 10, 1, 1, 2).gameObject.SetActive(false);
            var places = new PropPlaceholder[2];
            for (var i = 0; i < places.Length; i++)
                places[i] = AddBox(go.transform, i.ToString(), 3 + i * 3, .5f, 1, 1).gameObject.AddComponent<PropPlaceholder>();
            Set(level, "_price", price);
            Set(level, "_propPlaceholders", places);
            Set(level, "_cameraPropsPosition", new Vector2(4, 2));
            Set(level, "_cameraPropsOrtho", 6f);
            Set(level, "_spawners", new[] { spawner });
        });
    }

    // A box put at the centre of its placeholder.
    private static void AddProp(string name, int price, float size)
    {
        Host.Prefab("Props/" + name, go =>
        {
            Set(go.AddComponent<Prop>(), "_price", price);
            go.AddComponent<BoxCollider>().size = Vector3.one * size;
        });
    }

    private static BoxCollider AddBox(Transform parent, string name, float x, float y, float width, float height)
    {
        var box = Child<BoxCollider>(parent, name, x, y);
        box.size = new Vector3(width, height, 1);
        return box;
    }

    // A new object under parent at a local position, with the component T.
    public static T Child<T>(Component parent, string name, float x = 0, float y = 0) where T : Component
    {
        return (T)Child(parent, name, typeof(T), x, y);
    }

    private static Component Child(Component parent, string name, Type type, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y);
        return type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }

    /// <summary>
    /// Gives each empty serialized field of a Component, GameObject or AudioClip type a new child
    /// named after the field ("_prevButton" -> "Prev"), filling new components in turn.
    /// </summary>
    public static T Fill<T>(T component, Transform under = null, int depth = 3) where T : Component
    {
        FillFields(component, under == null ? component.transform : under, depth);
        return component;
    }

    private static void FillFields(object target, Transform under, int depth)
    {
        for (var type = target.GetType(); type.Assembly != typeof(Object).Assembly && type != typeof(object); type = type.BaseType)
            foreach (var field in type.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                var t = field.FieldType;
                if (field.GetValue(target) != null || !field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) continue;
                var name = field.Name.TrimStart('_');
                name = char.ToUpper(name[0]) + name.Substring(1);
                if (name.EndsWith("Button")) name = name.Substring(0, name.Length - 6);
                object value = null;
                if (t == typeof(AudioClip)) value = AudioClip.Create(name, 1);
                else if (t == typeof(GameObject)) value = Child<Transform>(under, name).gameObject;
                else if (typeof(Component).IsAssignableFrom(t) && depth > 0)
                {
                    value = Child(under, name, t);
                    FillFields(value, ((Component)value).transform, depth - 1);
                }
                else if (t.IsClass && !t.IsArray && t.Assembly == type.Assembly && t.IsDefined(typeof(SerializableAttribute), false))
                {
                    value = Activator.CreateInstance(t, true);
                    FillFields(value, under, depth - 1);
                }
                if (value != null) field.SetValue(target, value);
            }
    }

    // Sets a field, private ones of base classes too, as a scene file does.
    public static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)Field(target.GetType(), field).GetValue(target);
    }

    private static FieldInfo Field(Type type, string name)
    {
        return type.GetField(name, Fields) ?? Field(type.BaseType, name);
    }

    private static float F(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
