using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// The game's opening room, "RmFur", built as Unity would load it, with blank placeholder prefabs
/// under the Resources paths the scripts load. No art: only the children and components the scripts look up.
public static class OpeningRoom
{
    public const string Scene = "RmFur";

    /// <summary>
    /// Creates a named, tagged GameObject. SetParent with worldPositionStays false makes x, y and z
    /// local to the parent; with no parent they are world coordinates.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// A tappable object on layer 9 with a collider and a sprite.
    public static GameObject Tappable(string name, float x, float z, string tag, float width = 1)
    {
        GameObject g = Obj(name, null, x, 0, z, tag);
        // Layer 9 is the only layer in the mask Gesture_system.RaycastTouch casts against, so taps
        // can only land on objects like this one.
        g.layer = 9;
        // The box is centred on the object's origin, so it spans y from -1 to 1 and is width by
        // width on the ground.
        g.AddComponent<BoxCollider>().size = new Vector3(width, 2, width);
        Sprite(g, 1).transform.localPosition = new Vector3(0, 1, 0);
        return g;
    }

    public static GameObject Sprite(GameObject parent, float size)
    {
        GameObject sprite = Obj("SPRITE", parent);
        // In the stub, a renderer's bounds come from this size, so the sprite is twice as tall as
        // it is wide.
        sprite.AddComponent<SpriteRenderer>().size = new Vector3(size, 2 * size, size);
        sprite.AddComponent<Animator>();
        return sprite;
    }

    /// A walking character: NavMeshAgent, collider and a SPRITE child, at the scale the game uses.
    public static GameObject Walker(string name, float scale)
    {
        GameObject g = Obj(name);
        g.transform.localScale = new Vector3(scale, scale, scale);
        g.AddComponent<UnityEngine.AI.NavMeshAgent>();
        BoxCollider collider = g.AddComponent<BoxCollider>();
        // Each size is divided by the scale, so the world size is always 1 by 2 by 1. With scale
        // 10, a size of 0.1, 0.2, 0.1 times 10 gives 1, 2, 1.
        collider.size = new Vector3(1 / scale, 2 / scale, 1 / scale);
        collider.isTrigger = true;
        Sprite(g, 1 / scale);
        return g;
    }

    /// A comic panel prefab: ALL/Rotate/BG, FG, IT and ALL/StencilPlane, and a text to fill in.
    public static GameObject Panel(string name)
    {
        GameObject panel = Obj(name);
        // StoryEvent.SetRotateCam looks up "ALL/Rotate" on each panel, so that path has to exist
        // for the panel to turn toward the camera.
        GameObject all = Obj("ALL", panel);
        GameObject rotate = Obj("Rotate", all);
        Obj("BG", rotate); Obj("FG", rotate); Obj("IT", rotate);
        Obj("StencilPlane", all).AddComponent<MeshRenderer>();
        Obj("NameText", rotate).AddComponent<Text>().text = "NameText at LocationText";
        return panel;
    }

    /// A story event prefab with its panels as children.
    public static StoryEvent Event(string name, int panels, Action<StoryEvent> set = null)
    {
        GameObject root = Obj(name);
        // The panels become children in index order, and StoryEvent.Start reads its children in
        // that order, so panel i is shown i-th.
        for (int i = 0; i < panels; i++) Panel("Ev010_HorB_0" + i).transform.SetParent(root.transform, false);
        StoryEvent storyEvent = root.AddComponent<StoryEvent>();
        // The callback runs before registration, so the registered prefab already carries the
        // question and result settings.
        set?.Invoke(storyEvent);
        // The folder is the first ten characters of the name. "SE000_RmFr_Intro_0" registers as
        // "90_StoryEvent/SE000_RmFr/SE000_RmFr_Intro_0", and "Door_StrtStart" goes under
        // "Door_StrtS". A name shorter than ten characters makes Substring throw.
        string folder = name.Substring(0, 10);
        Host.RegisterPrefab("90_StoryEvent/" + folder + "/" + name, root);
        return storyEvent;
    }

    public static ItemVariables ItemPrefab(string code, string itemName)
    {
        GameObject g = Obj(code);
        g.AddComponent<SpriteRenderer>();
        ItemVariables itemVariables = g.AddComponent<ItemVariables>();
        // The item gets an empty story text, value 10 and amount 1. Its path folder is also the
        // first ten characters, e.g. "It010_RmFr_Floppy" goes under "It010_RmFr".
        itemVariables.item = new Item(code, itemName, "", 10, 1);
        Host.RegisterPrefab("40_item/" + code.Substring(0, 10) + "/" + code, g);
        return itemVariables;
    }

    /// Registers the placeholder prefabs and the room scene (also as "StrtStart", the street behind its door).
    public static void Register()
    {
        ItemPrefab("It010_RmFr_Floppy", "Floppy disk");
        ItemPrefab("It020_RmFr_Lamp", "Lamp");
        ItemPrefab("It030_JkYd_010_Intake", "Intake");
        Host.RegisterPrefab("10_event/Ev060_Thnk/Ev060_Thnk_01", Panel("Ev060_Thnk_01"));
        Event("SE000_RmFr_Intro_0", 2, e => e.ResultOfEvent.GotoStoryPoint = 5);
        Event("SE010_RmFr_Mel_0", 2, e =>
        {
            // QuestionPanel is a zero-based index, so 1 is the second of this event's two panels.
            e.QuestionPanel = 1;
            e.ResultOfYES = new StoryEvent.Result { AddBatteries = 10, AddCharacter = "Chr020_Mel", AddItem = "It030_JkYd_010_Intake", GotoStoryPoint = 10 };
            e.ResultOfNO = new StoryEvent.Result { GotoStoryPoint = 6 };
        });
        Event("It020_RmFr_Lamp_0", 1, e => e.ResultOfEvent.AddItem = "It020_RmFr_Lamp");
        Event("Door_StrtStart", 1);
        // Registers four droid events, each with one panel under folder "SE095_Droi", e.g.
        // "SE095_Droi_It020_RmFr_Lamp_0".
        foreach (string talk in new[] { "Talk", "It010_RmFr_Floppy", "It020_RmFr_Lamp", "It030_JkYd_010_Intake" }) Event("SE095_Droi_" + talk + "_0", 1);
        Host.RegisterScene(Scene, Build);
        // Both names load the same Build, so going through the door rebuilds this same layout.
        Host.RegisterScene("StrtStart", Build);
    }

    public static void Build()
    {
        // The 10 by 1 by 40 box centred at y -0.5 puts its top at y 0 and spans z from -20 to 20.
        // Being on layer 9, a tap on bare floor gives a walk destination.
        GameObject floor = Obj("Floor", null, 0, -0.5f, 0);
        floor.layer = 9;
        floor.AddComponent<BoxCollider>().size = new Vector3(10, 1, 40);

        GameObject player = Walker("Chr010_Fer_AI_WalkPath", 10);
        player.AddComponent<CharacterWalk>().CharacterCode = "Chr010_Fer";
        GameObject startPoint = Obj("StartWhenPreviousSceneIsNull", null, 0, 0, 0);
        // The entry path runs from z 8 to the trigger box at z 5.
        GameObject startTarget = Obj("StartTarget", null, 0, 0, 8);
        GameObject endTarget = Obj("EndTarget", null, 0, 0, 5);
        endTarget.AddComponent<BoxCollider>().isTrigger = true;
        StartSpecialPositionPath entry = Obj("StartSpecialPositionPath").AddComponent<StartSpecialPositionPath>();
        entry.StartTarget = startTarget;
        entry.EndTarget = endTarget;
        entry.Character = player;

        GameObject droid = Walker("Chr030_Drd_AI_WalkPath", 8);
        // The droid stands at z -3, behind the player's start at the origin.
        droid.transform.position = new Vector3(0, 0, -3);
        DroidInvWalk droidInvWalk = droid.AddComponent<DroidInvWalk>();
        droidInvWalk.Character = player;
        droidInvWalk.ItemCollectPoint = Obj("ItemCollectPoint", droid).transform;
        droidInvWalk.DetailTouchSet = Tappable("SE095_Droi_Talk", 0, 0, "Item_Msg");
        // With worldPositionStays false the talk tappable keeps local position 0, so it sits on
        // the droid's origin.
        droidInvWalk.DetailTouchSet.transform.SetParent(droid.transform, false);
        // Scale 0.125 is 1/8 and cancels the droid's scale of 8, so the tappable's collider keeps
        // its 1 by 2 by 1 world size.
        droidInvWalk.DetailTouchSet.transform.localScale = new Vector3(0.125f, 0.125f, 0.125f);
        DroidStory droidStory = droid.AddComponent<DroidStory>();
        // This marker has no collider, so taps cannot hit it.
        droidStory.StartPointInRoom = Obj("SE000_RmFr_Intro", null, 0, 0, -1, "Item_Msg");

        Story story = BuildStory();
        // Find only succeeds because BuildStory has just created "CameraRoot". Called earlier, it
        // gives null and AddComponent throws.
        GameObject cameraRoot = GameObject.Find("CameraRoot");
        FollowCharacterCamera follow = cameraRoot.AddComponent<FollowCharacterCamera>();
        follow.RootCamera = cameraRoot;
        follow.CameraMainLocal = story.MainSetCamera.gameObject;
        follow.MoveWithOffsetLR = true;

        // Each tappable's name matches the start of an event registered in Register, e.g.
        // "SE010_RmFr_Mel" and "SE010_RmFr_Mel_0". The lamp is half as wide, at 0.5.
        Tappable("SE010_RmFr_Mel", 0, 6, "NPC");
        Tappable("It020_RmFr_Lamp", 0, -6, "Item", 0.5f);
        Tappable("Door_StrtStart", 0, 12, "Item");
    }

    /// StatQuo, the scene changer, the main camera with Gesture_system and Story with what it is connected to.
    public static Story BuildStory()
    {
        GameObject statQuoObject = Obj("StatQuo");
        StatQuo statQuo = statQuoObject.AddComponent<StatQuo>();
        statQuo.Ship = "St010_Whal";
        statQuo.Location = "Bg010_Spce_01";
        statQuo.Batteries = 100;
        statQuo.CharacterList = new List<Character> { new Character("Chr010_Fer", "Fer", "Room_Location_0", Vector3.zero) };
        statQuo.RoomList = new[] { new RoomVariables { RoomCode = "Rm010_Cock" }, new RoomVariables { RoomCode = "Rm050_Carg" },
                                   new RoomVariables { RoomCode = "Rm900_Lckd" }, new RoomVariables { RoomCode = "Rm900_Lckd" } };
        statQuo.CraneStory = new CraneStatData(false, false, false);

        GameObject sceneChanger = Obj("SceneChanger");
        sceneChanger.AddComponent<SceneChanger>().MinimumSecs = 1;
        FadeToBlackAndFadeOut fade = sceneChanger.AddComponent<FadeToBlackAndFadeOut>();
        fade.masterMixer = new AudioMixer();
        fade.LoadingScreenAnim = Obj("LoadingScreen", sceneChanger);
        fade.LoadingScreenAnim.AddComponent<Animator>();

        GameObject cameraRoot = Obj("CameraRoot");
        // The camera sits at local (12, 10, 0) under CameraRoot. The MainCamera tag lets
        // Camera.main and ScreenPoint find it. The angles yaw it to look along -x, tilted 30
        // degrees down.
        GameObject mainCamera = Obj("MainSet_camera", cameraRoot, 12, 10, 0, "MainCamera");
        mainCamera.transform.localEulerAngles = new Vector3(30, -90, 0);
        Camera camera = mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<Gesture_system>();

        GameObject canvas = Obj("Canvas");
        // Content needs a RectTransform for sizeDelta. The 1080 by 1920 area becomes Story's
        // ParentContent, under which StoryEvent moves itself.
        GameObject content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(canvas.transform, false);
        ((RectTransform)content.transform).sizeDelta = new Vector2(1080, 1920);
        GameObject barCamera = Obj("BarCamera", null, 0, 0, -10);

        Story story = Obj("Story").AddComponent<Story>();
        story.StatQuo = statQuoObject;
        story.MainSetCamera = camera;
        story.ParentContent = content;
        story.Camera = barCamera;
        GameObject buttons = Obj("Buttons", canvas);
        GameObject flip = Obj("FLIP", buttons);
        story.Buttons_YesNo = AnswerButtons("Buttons_YesNo", flip, ("YES", story.AnswerYes), ("NO", story.AnswerNo));
        // GIVE is wired to AnswerYes and REFUSE to AnswerNo, so the give/sell/refuse set reuses
        // the yes/no handlers and adds AnswerSell.
        story.Buttons_GiveSellRefuse = AnswerButtons("Buttons_GiveSellRefuse", flip, ("GIVE", story.AnswerYes), ("SELL", story.AnswerSell), ("REFUSE", story.AnswerNo));
        story.DroidTracker = Obj("DroidTracker", canvas);
        Obj("DroidTrackerBar", story.DroidTracker);
        Obj("DroidTrackerLoot", story.DroidTracker);
        story.SequenceMain = Obj("SequenceMain", canvas);
        return story;
    }

    /// <summary>
    /// Each set gets an Animator and an "EV" child. Each answer gets one Button child, named as the
    /// answer, whose onClick calls that method, plus a Text child showing the name.
    /// </summary>
    static GameObject AnswerButtons(string name, GameObject parent, params (string name, UnityEngine.Events.UnityAction answer)[] answers)
    {
        GameObject buttons = Obj(name, parent);
        buttons.AddComponent<Animator>();
        Obj("EV", buttons);
        foreach (var (buttonName, answer) in answers)
        {
            GameObject button = Obj(buttonName, buttons);
            button.AddComponent<Button>().onClick.AddListener(answer);
            Obj("Text", button).AddComponent<Text>().text = buttonName;
        }
        return buttons;
    }

    /// The screen point whose tap ray from the main camera passes through a world position.
    public static Vector2 ScreenPoint(Vector3 world)
    {
        Camera camera = Camera.main;
        // Projects the offset from the camera onto its right and up axes. Depth along forward is
        // dropped, so every point on one tap ray maps to the same screen point.
        Vector3 d = world - camera.transform.position;
        float x = Vector3.Dot(d, camera.transform.right), y = Vector3.Dot(d, camera.transform.up);
        float height = 2 * camera.orthographicSize, width = height * Screen.width / Screen.height;
        // Divides by the view size and shifts by half a screen. With orthographicSize 5 on a 1000
        // by 500 screen, height is 10 and width is 20, so a point 2 units right gives x = (2/20 +
        // 0.5) * 1000 = 600.
        return new Vector2((x / width + 0.5f) * Screen.width, (y / height + 0.5f) * Screen.height);
    }

    /// Presses the answer button of that name (YES, NO, GIVE, SELL, REFUSE) if it is showing.
    public static bool Answer(string buttonName)
    {
        // Only the first button with the exact name is pressed. Invoke runs every listener on it,
        // and the method returns false when no button of that name is found.
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (button.name == buttonName)
            {
                button.onClick.Invoke();
                return true;
            }
        }
        return false;
    }
}
