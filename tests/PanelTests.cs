/*
 * Tests comic panel layout, the sequence and transition loaders, panel parallax rotation and
 * stencils. Page resets the world, registers panel, art and stencil prefabs, and loads a scene
 * whose builder fills the static content, sequenceMain and barCamera before running the test's own
 * build callback. Loader, TransLoader and Rotator wire components to those statics, so they are
 * only valid inside or after Page. Rotation tests feed mouse, touch, acceleration or gyro input
 * through Host and read Euler angles through Signed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static OpeningRoom;

/// J21 panel parallax, J22 comic panel page, J23 travel transition, J29 stencils.
public class PanelTests
{
    /// <summary>
    /// Maps a 0–360 Euler angle to -180–180; for example, 350 becomes -10.
    /// </summary>
    static float Signed(float angle) => angle > 180 ? angle - 360 : angle;

    static GameObject Art(string path, string name)
    {
        GameObject art = Obj(name);
        art.AddComponent<MeshRenderer>();
        Host.RegisterPrefab(path, art);
        return art;
    }

    /// <summary>
    /// Set by the Page scene builder and shared by the loader helpers; they refer to whichever page
    /// was loaded last.
    /// </summary>
    static RectTransform content;
    static GameObject sequenceMain, barCamera;

    /// <summary>
    /// The build callback runs inside the scene builder, so the components it adds start together
    /// with the scene on load.
    /// </summary>
    static void Page(System.Action build)
    {
        World.Reset();
        Host.RegisterPrefab("10_event/Ev010_HorB/Ev010_HorB_01", Panel("Ev010_HorB_01"));
        Host.RegisterPrefab("10_event/Ev030_Dial/Ev030_Dial_01", Panel("Ev030_Dial_01"));
        Art("20_bg/Bg040_Plnt/Bg040_Plnt_01_Ext", "Bg040_Plnt_01_Ext");
        Art("30_fg/Chr020_Mel/Chr020_Mel_Talk_01", "Chr020_Mel_Talk_01");
        Art("40_item/It030_JkYd/It030_JkYd_030_Gear", "It030_JkYd_030_Gear");
        Art("10_event/Ev005_Various/Ev005_PlaneBlack", "Ev005_PlaneBlack");
        Art("10_event/Ev005_Various/Ev005_PlaneBG", "Ev005_PlaneBG");
        Host.RegisterAsset("UI_Stencil_1", new Material("UI_Stencil_1"));
        Host.RegisterAsset("UI_Stencil_2", new Material("UI_Stencil_2"));
        Host.RegisterScene("Page", () =>
        {
            GameObject canvas = Obj("Canvas");
            GameObject contentObject = new GameObject("Content", typeof(RectTransform));
            contentObject.transform.SetParent(canvas.transform, false);
            content = (RectTransform)contentObject.transform;
            // Content is 1080 × 1920; later asserts expect the width to stay 1080 and the first
            // panel's goal x to be half of it, 540.
            content.sizeDelta = new Vector2(1080, 1920);
            barCamera = Obj("BarCamera", null, 0, 0, -10);
            Obj("PanelLog").AddComponent<PanelLog>().panelList = Log();
            sequenceMain = Obj("SequenceMain", canvas);
            build();
        });
        Host.LoadScene("Page");
    }

    /// <summary>
    /// Returns a new list on each call, with two entries that differ only in their panel prefab.
    /// </summary>
    static List<Panel> Log() => new List<Panel>
    {
        new Panel("Ev030_Dial_01", "Bg040_Plnt_01_Ext", "Chr020_Mel_Talk_01", "It030_JkYd_030_Gear", "Mel", "Gear", "Planet", 5),
        new Panel("Ev010_HorB_01", "Bg040_Plnt_01_Ext", "Chr020_Mel_Talk_01", "It030_JkYd_030_Gear", "Mel", "Gear", "Planet", 5),
    };

    static LoadPanels Loader(bool sequence)
    {
        LoadPanels loader = sequenceMain.AddComponent<LoadPanels>();
        // True selects sequence mode, where panels drop in one at a time and are cleared at the
        // end.
        loader.IsSequenceInGame = sequence;
        loader.PanelLog = GameObject.Find("PanelLog");
        loader.ParentContent = content.gameObject;
        loader.Camera = barCamera;
        loader.SequenceMain = sequenceMain;
        return loader;
    }

    [Fact]
    public void LoadPanelsLaysOutEachPanelWithItsArtTextsAndStencilsAndMovesItToItsGoal()
    {
        LoadPanels loadPanels = null;
        Page(() =>
        {
            loadPanels = Loader(false);
            // The two log entries plus this one give three panels under content.
            loadPanels.PanelLog.GetComponent<PanelLog>().panelList.Add(Log()[0]);
        });
        Host.Step();
        Assert.Equal(3, content.childCount);
        Transform first = content.GetChild(0);
        Assert.Equal("Ev030_Dial_01(Clone)", first.name);
        Assert.NotNull(first.Find("ALL/Rotate/BG/Bg040_Plnt_01_Ext(Clone)"));
        Assert.NotNull(first.Find("ALL/Rotate/FG/Chr020_Mel_Talk_01(Clone)"));
        Assert.NotNull(first.Find("ALL/Rotate/IT/It030_JkYd_030_Gear(Clone)"));
        Assert.NotNull(first.Find("ALL/Rotate").GetComponent<RotateCameraUser>());
        Text text = content.GetChild(1).GetComponentInChildren<Text>();
        // The texts combine into "Mel at Planet"; the panel at index 1 gets stencil 2 on both its
        // text material and its stencil plane.
        Assert.Equal("Mel at Planet", text.text);
        Assert.Equal("UI_Stencil_2", text.material.name);
        Assert.Equal(2, content.GetChild(1).Find("ALL/StencilPlane").GetComponent<Renderer>().material.GetFloat("_Stencil"));
        Assert.True(content.sizeDelta.y > 0 && content.sizeDelta.x == 1080);
        Assert.Equal(1080 * 0.5f, loadPanels.PositionGoalArray[0].x, 1);
        Host.Run(2);
        // After two seconds each panel's y matches its goal, rounded to whole units.
        for (int i = 0; i < 3; i++) Assert.Equal(loadPanels.PositionGoalArray[i].y, loadPanels.PanelArray[i].transform.localPosition.y, 0);
    }

    [Fact]
    public void J22_InSequenceModeThePanelsDropInOneByOneOverTheBlackPlaneAndAreClearedAtTheEnd()
    {
        LoadPanels loadPanels = null;
        Page(() => loadPanels = Loader(true));
        Host.Run(0.5f);
        Assert.NotNull(content.Find("Ev005_PlaneBlack(Clone)"));
        // The black plane keeps a local z of 0.
        Assert.Equal(0, content.Find("Ev005_PlaneBlack(Clone)").localPosition.z); // the plane keeps its depth
        GameObject first = loadPanels.PanelArray[0], second = loadPanels.PanelArray[1];
        Assert.True(first.transform.localPosition.y > -3000);
        // In sequence mode the second panel waits at -9000 while the first is already moving up.
        Assert.Equal(-9000, second.transform.localPosition.y);
        Host.Run(1);
        Assert.True(second.transform.localPosition.y > -9000);
        float goal = loadPanels.PositionGoalArray[1].y;
        Host.Run(0.5f);
        // The goal positions keep rising while the sequence runs, so the page pans upward.
        Assert.True(loadPanels.PositionGoalArray[1].y > goal + 20); // the page pans up while the sequence runs
        Host.Run(2);
        Assert.False(sequenceMain.activeSelf);
        // Unity's equality treats destroyed objects as null, so this checks that both panels were
        // destroyed.
        Assert.True(first == null && second == null);
        Assert.Null(content.Find("Ev005_PlaneBlack(Clone)"));
    }

    /// <summary>
    /// Like Loader but for the transition loader, which has no sequence flag.
    /// </summary>
    static LoadTransPanels TransLoader()
    {
        LoadTransPanels trans = sequenceMain.AddComponent<LoadTransPanels>();
        trans.PanelLog = GameObject.Find("PanelLog");
        trans.ParentContent = content.gameObject;
        trans.Camera = barCamera;
        trans.SequenceMain = sequenceMain;
        return trans;
    }

    [Fact]
    public void BothLoadersLayOutEveryPanelOfALogOfMoreThanTen()
    {
        LoadPanels loadPanels = null;
        LoadTransPanels trans = null;
        Page(() =>
        {
            // Nine more entries, alternating between the two, give eleven panels, so index 10 must
            // exist in both loaders.
            for (int i = 0; i < 9; i++) GameObject.Find("PanelLog").GetComponent<PanelLog>().panelList.Add(Log()[i % 2]);
            loadPanels = Loader(false);
            trans = TransLoader();
        });
        Host.Step();
        Assert.Equal(11, loadPanels.PanelArray.Length);
        Assert.True(loadPanels.PanelArray[10] != null && trans.PanelArray[10] != null);
    }

    [Fact]
    public void J23_TheTransitionFadesTheBlackPlaneInDropsThePanelsThenClearsIt()
    {
        LoadTransPanels trans = null;
        Page(() => trans = TransLoader());
        Host.Run(1);
        Renderer plane = content.Find("Ev005_PlaneBG(Clone)").GetComponent<Renderer>();
        // One second in, the background plane is almost opaque and the panels have started
        // dropping; by 2.5 seconds it fades below 0.9 alpha, and by 3.5 seconds everything has
        // been cleared.
        Assert.True(plane.material.color.a > 0.9f);
        Assert.True(trans.PanelArray[1].transform.localPosition.y > -3000);
        Host.Run(1.5f);
        Assert.True(plane.material.color.a < 0.9f);
        Host.Run(1);
        Assert.False(sequenceMain.activeSelf);
        Assert.True(plane == null && trans.PanelArray[0] == null);
    }

    /// <summary>
    /// Builds a page with a Rotate object and a camera at the given position; aim sets how far the
    /// panel turns toward the camera.
    /// </summary>
    static RotateCameraUser Rotator(Vector3 camera, float aim = 0)
    {
        RotateCameraUser rotate = null;
        Page(() =>
        {
            rotate = Obj("Rotate").AddComponent<RotateCameraUser>();
            rotate.Camera = Obj("Cam", null, camera.x, camera.y, camera.z);
            rotate.AimPanelsAtCamera = aim;
        });
        return rotate;
    }

    [Fact]
    public void J21_OnAPcAMouseDragTurnsThePanelWhichEasesBackAfterwards()
    {
        RotateCameraUser rotate = Rotator(new Vector3(0, 0, -10));
        Host.Run(2);
        Assert.InRange(Signed(rotate.transform.localEulerAngles.y), -1, 1);
        Host.Press(new Vector2(500, 500));
        // Nine frames of drag, 25 pixels right and 12 up per frame, ending at (725, 608); both the
        // y and x angles must pass -2.
        for (int frame = 1; frame <= 9; frame++)
        {
            Host.Move(new Vector2(500 + 25 * frame, 500 + 12 * frame));
            Host.Step();
        }
        float turned = Signed(rotate.transform.localEulerAngles.y);
        Assert.True(turned < -2);
        Assert.True(Signed(rotate.transform.localEulerAngles.x) < -2);
        Host.Release();
        Host.Run(5);
        // After release, the y angle eases back toward 0: turned is negative, so turned / 4 is the
        // lower bound.
        Assert.InRange(Signed(rotate.transform.localEulerAngles.y), turned / 4, 1);
    }

    [Fact]
    public void OnAndroidTouchAndTiltTurnThePanelAndOnIPhoneTheGyro()
    {
        RotateCameraUser rotate = Rotator(new Vector3(0, 0, -10));
        // The Android path reads touch deltas and acceleration; a touch moved 300 pixels up tips x
        // negative, and a tilt of 0.5 along x turns y negative.
        Application.platform = RuntimePlatform.Android;
        Host.Run(2);
        Host.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(0, 300) });
        Host.Run(0.3f);
        Assert.True(Signed(rotate.transform.localEulerAngles.x) < -2);
        Host.SetTouches();
        Host.Run(3);
        Host.SetAcceleration(new Vector3(0.5f, 0, 0));
        Host.Run(0.3f);
        Assert.True(Signed(rotate.transform.localEulerAngles.y) < -2);

        rotate = Rotator(new Vector3(0, 0, -10));
        // On iPhone the gyro drives rotation: a rate of 5 on x turns x positive.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Host.Run(2);
        Host.SetGyro(new Vector3(5, 0, 0));
        Host.Run(0.3f);
        Assert.True(Signed(rotate.transform.localEulerAngles.x) > 2);
    }

    [Fact]
    public void ThePanelIsAimedAtTheCameraAndFlipped()
    {
        RotateCameraUser rotate = Rotator(new Vector3(10, 0, -10), 0.5f);
        Host.Run(0.5f);
        // The camera sits at x 10, z -10, 45 degrees off the z axis; an aim of 0.5 gives about
        // 22.5, and FlipX -1 mirrors the sign.
        Assert.InRange(Signed(rotate.transform.localEulerAngles.y), -23.5f, -21.5f);
        rotate.FlipX = -1;
        Host.Run(0.1f);
        Assert.InRange(Signed(rotate.transform.localEulerAngles.y), 21.5f, 23.5f);
    }

    [Fact]
    public void J29_StencilPickerSetsItsStencilOnEveryRendererBelowIt()
    {
        Renderer child = null, grandChild = null;
        Page(() =>
        {
            StencilPicker picker = Obj("Picker").AddComponent<StencilPicker>();
            // Stencil 7 must reach both the child MeshRenderer and the grandchild SpriteRenderer.
            picker.Stencil = 7;
            child = Obj("Child", picker.gameObject).AddComponent<MeshRenderer>();
            grandChild = Obj("GrandChild", child.gameObject).AddComponent<SpriteRenderer>();
        });
        Host.Step();
        Assert.Equal(7, child.material.GetFloat("_Stencil"));
        Assert.Equal(7, grandChild.material.GetFloat("_Stencil"));
    }
}
