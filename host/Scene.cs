// The start: does Unity's part for the game's scripts. It builds the scene as blank placeholders,
// named after the fields that hold them, runs the frame loop at 60 frames a second and passes the
// UI events read from stdin on to the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry point: sets up the save folder, builds the scene once, then answers one command per line
/// of standard input until the input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The save folder comes from the first argument, or else "save" under the working
        // directory. It must be set before JsonWorker is first used, because JsonWorker's static
        // constructor reads the saved Models and Inventroy files from this folder.
        Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save");
        // Creates the folder up front so that JsonWorker.Save can write its files into it. If the
        // folder already exists, the call changes nothing.
        Directory.CreateDirectory(Application.persistentDataPath);
        Scene.Build();
        string line;
        // ReadLine returns null at the end of input, which ends the program. Replies are written
        // without an added newline, because Run's non-empty replies already end with one.
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Scene.Run(line));
        }
    }
}

public static class Scene
{
    /// <summary>
    /// The root that the `show` command prints. Build sets it.
    /// </summary>
    public static Transform canvas;
    /// <summary>
    /// The components whose public fields Place and Fill wire up. The list grows while wiring runs,
    /// since Create and Place add the game's own scripts as they make them.
    /// </summary>
    static List<Component> owners;

    // "parent: child child ...": a child named after a field of a script made so far is made with
    // that field's type and put in it; any other name is a plain object.
    static readonly string[] layout =
    {
        "Canvas: coinTxt levelTxt coindest uiTitle uiPlay uiChoosing uiSetting uiSettingNew uiDying uiDyingPre uiPresent uiIntro inventroy shop signmodule drawModule",
        "uiTitle: titleimg titleNew beginBtn cho invimg shopimg settimg menuAdimg menuVideoImg menuDrawImg drawCountdownTxt_menu presBtn testVatxt testIatxt",
        "presBtn: presCountdownTxt_menu",
        "uiPlay: clock_new rotTxt progress pauseimg itemImg itemNum mist_left mist_right",
        "uiChoosing: coinTxt_cho mdName lockImg usingImg ulc infoPanel",
        "infoPanel: infoTxt",
        "uiSetting: music effects settmusic settsound settlan settLan",
        "uiDying: winWin dieLost distTxt rotatTxt score_new sumDouble winNext dieRecover presBtn_sum uiLight dieRetryBg",
        "presBtn_sum: presCountdownTxt_sum",
        "uiDyingPre: rejuBtnTxt dieReju dieWatch dieCountdown dieSkip",
        "uiPresent: presItem presNum doubleBtn skipBtn",
        "uiIntro: finger hole",
        "inventroy: cointxt ui_chosen",
        "ui_chosen: chosen_img chosen_name chosen_des chosen_des_a",
        "shop: shopcoin shop_img shop_name shop_des",
        "signmodule: getBtn",
        "drawModule: panel",
        "panel: wheel but",
        "but: butlabel drawCountdownTxt_draw",
    };

    /// <summary>
    /// Lengths for asset arrays in Fill when a field has no preset array; any other such field gets
    /// two. For example, a null array field named mats gets six assets, mats0 to mats5.
    /// </summary>
    static readonly Dictionary<string, int> arraySizes = new Dictionary<string, int> { { "numberSp", 10 }, { "themeBgms", 5 }, { "itemimgs", 7 }, { "mats", 6 } };

    // Scripts that sit on an object of the layout.
    static readonly Dictionary<string, Type> scripts = new Dictionary<string, Type> { { "uiChoosing", typeof(ChooseScript) }, { "uiIntro", typeof(IntroScript) }, { "uiPresent", typeof(PresentScript) }, { "dieWatch", typeof(watchVideoScript) } };

    /// <summary>
    /// These objects are switched off only after all wiring is done. Until a script turns one back
    /// on, Run's GameObject.Find cannot reach it and `show` skips it with its whole subtree.
    /// </summary>
    static readonly string[] hidden = { "uiIntro", "uiPresent", "uiSettingNew", "uiDyingPre", "inventroy", "shop", "signmodule", "panel", "settLan", "infoPanel", "getItem", "turnBG", "turnWP" };

    public static void Build()
    {
        // Build starts by resetting the engine before any object is made.
        Engine.Reset();
        owners = new List<Component>();
        // Scene stays inactive until every field is set, so scripts on it start with their
        // references in place. ChooseScript.OnEnable, for one, uses bs, choosingBar and mdName.
        // Prefabs stays inactive for good; it only holds templates.
        Transform root = Make("Scene", null).transform;
        root.gameObject.SetActive(false);
        Transform prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        // This object is made but not passed to Own, so Fill never fills its fields.
        Make("LocalizationManager", root, typeof(LocalizationManager));
        // Own keeps the component that Make already added and puts it on the owners list, so the
        // layout lines and Fill wire its fields.
        GameControl gc = Own<GameControl>(Make("GameControl", root, typeof(GameControl)));
        GameObject cam = Make("Main Camera", root, typeof(Camera), typeof(Rigidbody));
        cam.tag = "MainCamera";
        cam.GetComponent<Rigidbody>().useGravity = false;
        cam.transform.position = new Vector3(12, 3, 0);
        canvas = Make("Canvas", root, typeof(Canvas)).transform;
        canvas.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Transform world = Make("World", root).transform;

        // The tunnel turns about its axis x = y = 0, where GameControl places segments; the player
        // runs on the bottom lane at y -2.
        GameObject race = Make("raceTrack", world, typeof(Animation));
        gc.raceTrack = race.transform;
        gc.floorAnim = race.GetComponent<Animation>();
        // Eight turn clips of 0.2 s each. For k = 1, rotateCCW1 runs 0 to 90 degrees and rotateCW1
        // runs 90 to 0; for k = 4, rotateCCW4 runs 270 to 360 and rotateCW4 runs 360 to 270.
        for (int k = 1; k <= 4; k++)
        {
            AddTurn(gc.floorAnim, "rotateCCW" + k, (k - 1) * 90, k * 90);
            AddTurn(gc.floorAnim, "rotateCW" + k, k * 90, (k - 1) * 90);
        }

        // Thirty model templates, md00 to md45: set s from 0 to 4 and model i from 0 to 5. These
        // are the names that ChooseScript.AddMdByNum loads into its six playerModels for the
        // centre set.
        for (int s = 0; s < 5; s++)
        {
            for (int i = 0; i < 6; i++)
            {
                GameObject md = Make("md" + s + i, prefabs);
                Make("md" + s + i + "body", md.transform);
                Make("md" + s + i + "head", md.transform);
                Resources.prefabs["md" + s + i] = md;
            }
        }
        GameObject player = Make("player", world, typeof(PlayerScript), typeof(Rigidbody), typeof(BoxCollider), typeof(Animation));
        player.tag = "Player";
        player.transform.position = new Vector3(0, 0.5f, 0);
        player.GetComponent<Rigidbody>().useGravity = false;
        // The box runs from the bottom lane up to just under the player's place, where the magnet
        // draws coins, short of the top lane's doors (y 0.4) and between the side lanes' (x 0.4).
        player.GetComponent<BoxCollider>().center = new Vector3(0, -1.35f, 0);
        // With centre -1.35 and height 2.3, the box spans y -2.5 to -0.2 relative to the player,
        // which is -2.0 to 0.3 in the world with the player at 0.5. Its width of 0.6 spans x -0.3
        // to 0.3.
        player.GetComponent<BoxCollider>().size = new Vector3(0.6f, 2.3f, 0.8f);
        PlayerScript ps = Own<PlayerScript>(player);
        ps.anim = player.GetComponent<Animation>();
        gc.player = player.transform;
        // The holder must be the player's first child, and the model copy its first child.
        // ChooseScript.OnUseClick destroys player.GetChild(0).GetChild(0) and puts the new model
        // in the same holder.
        UnityEngine.Object.Instantiate((GameObject)Resources.prefabs["md00"], Make("holder", player.transform).transform);

        gc.choosingBar = Make("choosingBar", world).transform;
        gc.choosingBan = Make("choosingBan", world, typeof(BannerScript)).transform;
        gc.bs = Own<BannerScript>(gc.choosingBan.gameObject);
        // Five places and five banners match the five-entry modNum and bannerNum arrays, which
        // reach them by GetChild(i). Each banner needs a SpriteRenderer, because BannerScript sets
        // its sprite.
        for (int i = 0; i < 5; i++)
        {
            Make("place" + i, gc.choosingBar);
            Make("banner" + i, gc.choosingBan, typeof(SpriteRenderer));
        }
        gc.testbin = Make("Testbin", world);
        gc.fireworks = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            gc.fireworks[i] = Make("fireworks" + i, world);
            gc.fireworks[i].SetActive(false);
        }
        // Templates are made before the layout, so their scripts are already on the owners list
        // when Fill runs.
        BuildPrefabs(gc, prefabs);

        // Each line's parent is looked up by name under Scene, so a line has to come after the
        // line that makes its parent. For example, "presBtn: ..." follows the uiTitle line.
        // RemoveEmptyEntries drops the space that follows the colon.
        foreach (string line in layout)
        {
            string[] parts = line.Split(':');
            Transform parent = Find(root, parts[0]);
            foreach (string name in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                Place(name, parent);
            }
        }
        // The ChooseScript here is the one Place added to uiChoosing through the scripts table.
        gc.cs = Find(root, "uiChoosing").GetComponent<ChooseScript>();
        Find(root, "uiPresent").gameObject.AddComponent<Animation>();
        Find(root, "dieCountdown").gameObject.AddComponent<Text>();
        Find(root, "coindest").gameObject.tag = "coindest";
        Find(root, "coindest").localPosition = new Vector3(-860, 480, 0);
        Find(root, "menuDrawImg").localPosition = new Vector3(800, -300, 0);
        // Puts the two mist objects mirrored at either side of the centre.
        gc.mist_left.localPosition = new Vector3(-450, 0, 0);
        gc.mist_right.localPosition = new Vector3(450, 0, 0);
        // A Button makes each of these a Selectable. Run then refuses clicks on it while it is not
        // interactable, and `show` marks it "(off)".
        foreach (string name in new[] { "presBtn", "presBtn_sum", "but", "cho", "ulc", "beginBtn", "sumDouble" })
        {
            Find(root, name).gameObject.AddComponent<Button>();
        }
        Find(root, "butlabel").gameObject.AddComponent<Text>().text = "Draw";
        // Settings start shown as "On", with the music slider at half.
        gc.settmusic.text = "On";
        gc.settsound.text = "On";
        gc.music.value = 0.5f;
        // Rows drop slower than the player runs (0.2 s a row), so a player who taps at once clears
        // every trick row of the shipped tracks; the worst, late in level 49, needs 0.27 s.
        gc.dropInterval = 0.3f;

        // The inventroy field of GameControl was filled by Place from the Canvas line. Here its
        // panel is the object itself.
        Inventroy inv = gc.inventroy;
        inv.panel = inv.gameObject;
        inv.slots = new List<Slot>();
        gc.shop.slots = new List<Slot>();
        // Six cells, matching the six entries JsonWorker makes for a new inventory. Each cell
        // holds a chosen marker and a frame with a slot; the slot has an image, a number, a name
        // and an equip toggle. Six shop slots are made alongside.
        for (int i = 0; i < 6; i++)
        {
            Transform cell = Make("cell" + i, inv.transform).transform;
            Make("cell" + i + "chosen", cell);
            Slot slot = MakeSlot("slot" + i, Make("cell" + i + "frame", cell).transform);
            Toggle toggle = Make("slot" + i + "equip", slot.transform, typeof(Toggle)).GetComponent<Toggle>();
            slot.equipTxt = Make("slot" + i + "equiptxt", toggle.transform, typeof(Text)).GetComponent<Text>();
            // Each change of the toggle calls that slot's OnEquipToggle with the new value.
            toggle.onValueChanged.AddListener(slot.OnEquipToggle);
            inv.slots.Add(slot);
            gc.shop.slots.Add(MakeSlot("shopslot" + i, gc.shop.transform));
        }
        // Seven sign-in toggles, named day1 to day7.
        gc.signmodule.toggles = new Toggle[7];
        for (int i = 0; i < 7; i++)
        {
            gc.signmodule.toggles[i] = Make("day" + (i + 1), gc.signmodule.transform, typeof(Toggle)).GetComponent<Toggle>();
        }
        // The draw wheel has eight sectors. Each sector holds a DisplayNumber with three digit
        // images, sector i digit 0 to 2.
        for (int i = 0; i < 8; i++)
        {
            GameObject sector = Make("sector" + i, gc.drawModule.wheel, typeof(Image));
            GameObject number = Make("sector" + i + "num", sector.transform, typeof(DisplayNumber));
            number.GetComponent<DisplayNumber>().bSwitch = true;
            for (int d = 0; d < 3; d++)
            {
                Make("sector" + i + "digit" + d, number.transform, typeof(Image));
            }
        }
        GameObject getItem = Make("getItem", gc.drawModule.transform, typeof(GetItem), typeof(Image));
        gc.drawModule.getItem = getItem.GetComponent<GetItem>();
        gc.drawModule.getItem.img = getItem.GetComponent<Image>();
        gc.drawModule.getItem.wait = 0.3f;

        // The intro pages are made here rather than by the layout. Each page gets a Text and an
        // IntroText, and IntroScript reaches all nine through introPages.
        IntroScript intro = Find(root, "uiIntro").GetComponent<IntroScript>();
        intro.bs = gc.bs;
        intro.cs = gc.cs;
        intro.introPages = new Transform[9];
        for (int i = 0; i < 9; i++)
        {
            intro.introPages[i] = Make("page" + i, intro.transform, typeof(Text), typeof(IntroText)).transform;
            intro.introPages[i].GetComponent<IntroText>().name = "intro" + i;
        }
        // intro.finger was set by Place. The uiIntro line's Place added IntroScript to owners
        // before "finger" was placed, and Place checks the parent's scripts first.
        intro.finger.AddComponent<FingerScr>();
        intro.cho = Find(root, "cho");
        intro.ulc = Find(root, "ulc");
        // The hole gets a Mask over its shade. `show` prints the stencil test found on an image's
        // modified material.
        Make("shade", Find(root, "hole"), typeof(HoleImage));
        Find(root, "hole").gameObject.AddComponent<Mask>();
        gc.settlan.gameObject.AddComponent<IntroText>().name = "lan";
        Find(root, "beginBtn").gameObject.AddComponent<Text>();
        Find(root, "beginBtn").gameObject.AddComponent<IntroText>().name = "begin";

        // An index loop is used because Fill can add new script components to owners through
        // Create. The loop reads Count on each pass, so those components are filled in this same
        // pass.
        for (int i = 0; i < owners.Count; i++)
        {
            Fill(owners[i]);
        }
        // Find ignores the active state, so these objects can be found and hidden here even though
        // they sit under the still inactive Scene.
        foreach (string name in hidden)
        {
            Find(root, name).gameObject.SetActive(false);
        }
        root.gameObject.SetActive(true);
        // One frame runs before the first command is read.
        Engine.Frame();
    }

    /// <summary>
    /// Builds the inactive templates that GameControl receives in trackElement and walls, and those
    /// that are registered in Resources.prefabs.
    /// </summary>
    static void BuildPrefabs(GameControl gc, Transform prefabs)
    {
        // A floor row: lanes 0-3 around the tunnel, then the tile, its edge and the trap tile.
        GameObject floor = Make("floor", prefabs, typeof(FloorScript), typeof(Rigidbody), typeof(BoxCollider));
        // A kinematic body with gravity off: the row is not moved by physics.
        floor.GetComponent<Rigidbody>().isKinematic = true;
        floor.GetComponent<Rigidbody>().useGravity = false;
        // The row's box spans the tunnel, so the player touches the row at every turn.
        floor.GetComponent<BoxCollider>().size = new Vector3(4, 4, 0.9f);
        // The lane offsets are bottom, right, top and left. Lane j is turned 90 times j degrees
        // about z, so each lane's local up points at the tunnel axis. For example, lane 1 at x 2,
        // turned 90 degrees, has up along -x.
        Vector3[] lanes = { new Vector3(0, -2, 0), new Vector3(2, 0, 0), new Vector3(0, 2, 0), new Vector3(-2, 0, 0) };
        for (int j = 0; j < 4; j++)
        {
            Transform lane = Make("lane" + j, floor.transform).transform;
            lane.localPosition = lanes[j];
            lane.localEulerAngles = new Vector3(0, 0, 90 * j);
        }
        Make("tile", floor.transform);
        Make("edge", floor.transform);
        // The trap tile starts off.
        Make("traptile", floor.transform).SetActive(false);

        // The second argument of Box raises the collider's centre. The coin's 0.6 cube is centred
        // 0.5 above its origin, and its trail starts disabled.
        GameObject coin = Box(Make("coin", prefabs, typeof(CoinScr), typeof(TrailRenderer)), 0.5f, new Vector3(0.6f, 0.6f, 0.6f));
        coin.GetComponent<TrailRenderer>().enabled = false;
        GameObject door = Box(Make("door", prefabs, typeof(DoorScript), typeof(Animation)), 0.8f, new Vector3(1.6f, 1.6f, 0.4f));
        door.GetComponent<DoorScript>().selflight = Make("selflight", door.transform, typeof(Light)).GetComponent<Light>();
        // This clip has no curves, only two events. OnAniEnd is called at 0.5 s and OnFaceHitTrans
        // at 0.8 s on the door's scripts.
        AnimationClip open = new AnimationClip();
        open.name = "door";
        AddEvent(open, 0.5f, "OnAniEnd");
        AddEvent(open, 0.8f, "OnFaceHitTrans");
        door.GetComponent<Animation>().AddClip(open, "door");
        GameObject trap = Box(Make("trap", prefabs, typeof(TrapScript), typeof(SpriteRenderer)), 0.1f, new Vector3(1.6f, 0.2f, 0.6f));
        trap.tag = "Trap";
        GameObject tresure = Box(Make("tresure", prefabs, typeof(Tresure), typeof(Animation)), 0.5f, new Vector3(0.8f, 0.8f, 0.8f));
        // The position in this array is each element's index: floor 0, coin 1, the plain element2
        // 2, door 3, trap 4, tresure 5.
        gc.trackElement = new[] { floor.transform, coin.transform, Make("element2", prefabs).transform, door.transform, trap.transform, tresure.transform };
        gc.walls = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            gc.walls[i] = Box(Make("wall" + i, prefabs, typeof(WallScript)), 0.6f, new Vector3(1.6f, 1.2f, 0.4f)).transform;
        }
        gc.trackTrigger = Make("trackTrigger", prefabs, typeof(BoxCollider)).transform;
        // The trap's TrapScript is put on the owners list, so Fill gives its empty public fields
        // objects under the trap template.
        Own<TrapScript>(trap);

        Resources.prefabs["Turn_CCW"] = Make("Turn_CCW", prefabs, typeof(SpriteRenderer));
        Resources.prefabs["Turn_CW"] = Make("Turn_CW", prefabs, typeof(SpriteRenderer));
        Resources.prefabs["ShowTrickNum"] = Make("ShowTrickNum", prefabs, typeof(SpriteRenderer));
        // The excavator starts at the player's place and, as its collider, sits in the bottom lane;
        // the grenade spins about its own centre, so it starts in the bottom lane.
        GameObject bomb = Box(Make("ItemBomb", prefabs, typeof(ItemBomb), typeof(Rigidbody)), 0, new Vector3(0.5f, 0.5f, 0.5f));
        GameObject bull = Box(Make("ItemBull", prefabs, typeof(ItemBull), typeof(ItemBullRun), typeof(Rigidbody)), -2, new Vector3(1.4f, 1, 0.8f));
        bull.GetComponent<ItemBullRun>().wheels = new[] { Make("wheel0", bull.transform).transform, Make("wheel1", bull.transform).transform };
        // Both items have gravity off and are registered under their object names, ItemBomb and
        // ItemBull.
        foreach (GameObject item in new[] { bomb, bull })
        {
            item.GetComponent<Rigidbody>().useGravity = false;
            Resources.prefabs[item.name] = item;
        }
    }

    /// <summary>
    /// SetParent with false keeps the default local position, so the new object sits at its
    /// parent's origin. A null parent makes a top-level object. Components are added in the order
    /// given.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (Type t in types)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// Reuses a component that Make already added instead of adding a second one, then lists it for
    /// wiring.
    /// </summary>
    static T Own<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        owners.Add(c);
        return c;
    }

    static GameObject Box(GameObject go, float up, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, up, 0);
        box.size = size;
        return go;
    }

    /// <summary>
    /// A linear curve on the animated object's own localEulerAngles.z, running from `from` to `to`
    /// degrees over 0.2 s.
    /// </summary>
    static void AddTurn(Animation anim, string name, float from, float to)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.SetCurve("", typeof(Transform), "localEulerAngles.z", AnimationCurve.Linear(0, from, 0.2f, to));
        anim.AddClip(clip, name);
    }

    static void AddEvent(AnimationClip clip, float time, string function)
    {
        AnimationEvent e = new AnimationEvent();
        e.time = time;
        e.functionName = function;
        clip.AddEvent(e);
    }

    /// <summary>
    /// The slot and its three parts are named from one stem. For example, "slot0" gets slot0img,
    /// slot0num and slot0name.
    /// </summary>
    static Slot MakeSlot(string name, Transform parent)
    {
        Slot slot = Make(name, parent, typeof(Slot)).GetComponent<Slot>();
        slot.img = Make(name + "img", slot.transform, typeof(Image)).GetComponent<Image>();
        slot.numTxt = Make(name + "num", slot.transform, typeof(Text)).GetComponent<Text>();
        slot.nameTxt = Make(name + "name", slot.transform, typeof(Text)).GetComponent<Text>();
        return slot;
    }

    /// <summary>
    /// Depth-first search that checks the object itself before its children in child order. It
    /// returns the first match, ignores the active state, and returns null when nothing matches.
    /// </summary>
    static Transform Find(Transform t, string name)
    {
        if (t.name == name)
            return t;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform found = Find(t.GetChild(i), name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Makes the object for a layout name: the first null field of that name, on the parent's
    /// scripts or on any script made so far, gets an object of its type.
    /// </summary>
    static void Place(string name, Transform parent)
    {
        // The parent's own scripts come first, then every owner in the order listed. Only the
        // first null field with this name is set, so a second script with the same field name is
        // left for Fill.
        foreach (Component owner in owners.FindAll(o => o.transform == parent).Concat(owners))
        {
            FieldInfo f = owner.GetType().GetField(name);
            if (f != null && f.GetValue(owner) as UnityEngine.Object == null)
            {
                f.SetValue(owner, Create(f.FieldType, name, parent));
                break;
            }
        }
        // If a field was set, Find returns the object Create just made under the parent. Otherwise
        // the name becomes a plain object.
        Transform made = Find(parent, name) ?? Make(name, parent).transform;
        if (scripts.ContainsKey(name))
            owners.Add(made.gameObject.AddComponent(scripts[name]));
    }

    static object Create(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject))
            return Make(name, parent);
        if (type == typeof(Transform))
            return Make(name, parent).transform;
        Component c = Make(name, parent, type).GetComponent(type);
        // Only the game's own script types, those in GameControl's assembly, join owners and have
        // their fields wired in turn. Engine components such as Text do not.
        if (type.Assembly == typeof(GameControl).Assembly)
            owners.Add(c);
        return c;
    }

    /// <summary>
    /// Gives every public field still empty a blank placeholder: objects under the script's own
    /// object, assets named after the field.
    /// </summary>
    static void Fill(Component owner)
    {
        foreach (FieldInfo f in owner.GetType().GetFields())
        {
            Type t = f.FieldType;
            // Statics, non-null values and empty arrays are skipped. The exception is an array
            // whose first element is null: BannerScript's new Sprite[5] is filled with five
            // sprites named bannerTexes0 to bannerTexes4.
            if (f.IsStatic || (f.GetValue(owner) != null && !(f.GetValue(owner) is Array a && a.Length > 0 && a.GetValue(0) == null)))
                continue;
            // Empty object and component fields get a new object, named after the field, under the
            // owner's own object.
            if (t == typeof(GameObject) || t == typeof(Transform) || typeof(Component).IsAssignableFrom(t))
                f.SetValue(owner, Create(t, f.Name, owner.transform));
            else if (t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) && !typeof(Component).IsAssignableFrom(t.GetElementType()) && t.GetElementType() != typeof(GameObject))
            {
                int n = f.GetValue(owner) is Array preset ? preset.Length : arraySizes.TryGetValue(f.Name, out int size) ? size : 2;
                Array assets = Array.CreateInstance(t.GetElementType(), n);
                for (int i = 0; i < n; i++)
                {
                    assets.SetValue(Asset(t.GetElementType(), f.Name + i), i);
                }
                f.SetValue(owner, assets);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
                f.SetValue(owner, Asset(t, f.Name));
        }
    }

    static UnityEngine.Object Asset(Type t, string name)
    {
        // Needs a public parameterless constructor on the asset type. The name lets `show` print
        // which sprite an image holds.
        UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(t);
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// One command: `wait N` runs N frames, `key K` presses a key for a frame, `show` lists the
    /// screen, and `object Method [arg]` calls the public method (or sets the property) on the
    /// named active object's component, then runs a frame.
    /// </summary>
    public static string Run(string line)
    {
        // Words are split on spaces, with repeated spaces ignored. A blank line gives an empty
        // reply.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (w.Length == 0)
                return "";
            if (w[0] == "wait")
            {
                // A missing or non-numeric count throws, and the catch below turns that into an
                // error reply.
                for (int i = 0; i < int.Parse(w[1]); i++)
                {
                    Engine.Frame();
                }
                return "";
            }
            if (w[0] == "key")
            {
                // The key is parsed by its KeyCode name, with case significant. For example, "key
                // Space" presses Space and then runs one frame.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                Engine.Frame();
                return "";
            }
            if (w[0] == "show")
            {
                StringBuilder sb = new StringBuilder();
                Show(canvas, 0, sb);
                return sb.ToString();
            }
            // GameObject.Find sees only active objects, so commands cannot reach hidden screens.
            GameObject go = GameObject.Find(w[0]);
            if (go == null)
                return "no active object " + w[0] + "\n";
            // Both the target and a named argument object must accept clicks. If either is a
            // Selectable that is not interactable, the command is refused.
            foreach (string name in w.Length > 2 ? new[] { w[0], w[2] } : new[] { w[0] })
            {
                Selectable control = GameObject.Find(name) == null ? null : GameObject.Find(name).GetComponent<Selectable>();
                if (control != null && !control.interactable)
                    return name + " takes no clicks\n";
            }
            // As Unity's event system does, the event goes up to the nearest object that handles it.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // Within each object, components are checked in order. On each component, a public
                // method with the given name and one parameter per argument is tried first. A
                // writable property is used only when exactly one argument is given.
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == w[1] && x.GetParameters().Length == w.Length - 2);
                    PropertyInfo p = c.GetType().GetProperty(w[1]);
                    if (m != null)
                    {
                        // A method with no parameters is invoked with null arguments. Otherwise
                        // the single word is converted to the parameter's type.
                        m.Invoke(c, w.Length > 2 ? new[] { Arg(m.GetParameters()[0].ParameterType, w[2]) } : null);
                    }
                    else if (p != null && p.CanWrite && w.Length == 3)
                    {
                        p.SetValue(c, Arg(p.PropertyType, w[2]));
                    }
                    else
                    {
                        continue;
                    }
                    Engine.Frame();
                    return "";
                }
            }
            // No object on the parent chain has a matching method or property.
            return "no " + w[1] + " on " + w[0] + "\n";
        }
        catch (Exception e)
        {
            // Reflection wraps a script's exception in an outer one, so the inner message is
            // reported when there is one.
            return "error: " + (e.InnerException ?? e).Message + "\n";
        }
    }

    static object Arg(Type t, string s)
    {
        // A GameObject argument is looked up by name among active objects. A component argument is
        // taken from the object of that name.
        if (t == typeof(GameObject))
            return GameObject.Find(s);
        if (typeof(Component).IsAssignableFrom(t))
            return GameObject.Find(s).GetComponent(t);
        // Other types are converted with the invariant culture, so "0.5" becomes 0.5 whatever the
        // machine's locale.
        return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The renderer's stand-in: every active object under the canvas, with its text, sprite,
    /// fill, stencil test, colour, toggle and slider state, and "(off)" for a control that takes
    /// no clicks.
    /// </summary>
    static void Show(Transform t, int depth, StringBuilder sb)
    {
        // An inactive object ends the walk for its whole subtree. Its children are not visited
        // even if they are active themselves.
        if (!t.gameObject.activeSelf)
            return;
        // Each level of depth indents by two spaces. Text has its newlines written as \n, so each
        // object stays on one line.
        sb.Append(' ', depth * 2).Append(t.name);
        Text text = t.GetComponent<Text>();
        Image img = t.GetComponent<Image>();
        if (text != null)
            sb.Append(": ").Append(text.text == null ? "" : text.text.Replace("\n", "\\n"));
        if (img != null && img.enabled)
        {
            // The sprite name is printed in brackets. A fill below 1 is added with two decimals;
            // for example, a sprite clock at fill 0.25 prints "[clock 0.25]".
            sb.Append(" [").Append(img.sprite == null ? "" : img.sprite.name).Append(img.fillAmount < 1 ? " " + img.fillAmount.ToString("0.00") : "").Append("]");
            // As Unity's renderer does, the image is asked for its material; a stencil test shows
            // as its compare function.
            Material mat = img.GetModifiedMaterial(img.material);
            // A value of 0 is CompareFunction.Disabled, so only an actual stencil test is printed;
            // 3, for example, prints Equal.
            if (mat != null && mat.GetInt("_StencilComp") != 0)
                sb.Append(' ').Append((UnityEngine.Rendering.CompareFunction)mat.GetInt("_StencilComp"));
        }
        // Any colour other than white, tinted or faded, prints as "grey".
        if (img != null && img.color != Color.white)
            sb.Append(" grey");
        if (t.GetComponent<Toggle>() != null)
            sb.Append(t.GetComponent<Toggle>().isOn ? " [x]" : " [ ]");
        // A slider prints its value with two decimals; one at 0.5 prints "= 0.50".
        if (t.GetComponent<Slider>() != null)
            sb.Append(" = ").Append(t.GetComponent<Slider>().value.ToString("0.00"));
        if (t.GetComponent<Selectable>() != null && !t.GetComponent<Selectable>().interactable)
            sb.Append(" (off)");
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), depth + 1, sb);
        }
    }
}
