/*
 * Runs the scripts the scenes and the SDK depend on, each alone on a fresh engine or a started
 * scene. These are the level exporter, the keyboard and cooldown helpers, the editor helpers, the
 * UI rotation, the effect helpers, the gift box, the time formats and the Taltetix bridge and
 * listener. Engine.Reset clears the world before objects are built by hand. Blank makes a
 * placeholder object whose named children can be found. Player.Wait steps time forward.
 */
using System.IO;
using NorvaDex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The scripts offered to the scenes and the SDK: the level exporter, the small scripts,
/// the time formats and the native bridge.</summary>
public class ScriptTests
{
    static GameObject Blank(string name) { return GameObject.Placeholder(name); }

    [Fact]
    public void The_exporter_writes_a_level_that_the_game_loads() => Isolated.Run(() =>
    {
        // A unique temp folder keeps the export from touching the shared resources under
        // Isolated.Root.
        string dir = Path.Combine(Path.GetTempPath(), "export-" + System.Guid.NewGuid());
        string res = Path.Combine(Isolated.Root, "Assets", "Resources");
        // Only these resource folders are copied, and Data gets empty Scene, Ornament and Prop
        // folders for the exporter to write into.
        foreach (string sub in new[] { "Scenes/Sand", "Props", "Cars", "Bullets", "raw", "Data" })
        {
            Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources", sub));
            foreach (string f in Directory.GetFiles(Path.Combine(res, sub)))
                File.Copy(f, Path.Combine(dir, "Assets/Resources", sub, Path.GetFileName(f)));
        }
        foreach (string sub in new[] { "Scene", "Ornament", "Prop" }) Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Data", sub));
        // The exporter writes relative paths, so the working folder must point at the copy before
        // the scene loads.
        Directory.SetCurrentDirectory(dir);
        Engine.Reset();
        // The builder makes three roots, one per ExportInfo type: scene pieces at z 0, 80 and 160,
        // one ornament at x 12 turned 90 degrees, and props at z 30 and 110.
        Engine.SceneBuilder = name =>
        {
            string[] layers = { "Default", "Ornament", "Prop" };
            string[][] names = { new[] { "Start_1", "Road_2", "End_3" }, new[] { "Tree_1" }, new[] { "Candy_1", "Box_2" } };
            for (int k = 0; k < 3; k++)
            {
                GameObject root = new GameObject("Export" + k);
                root.AddComponent<ExportInfo>().type = (ExportInfo.Type)k;
                for (int i = 0; i < names[k].Length; i++)
                {
                    // Props load the prefab named before the underscore, and every other child
                    // reuses the road prefab.
                    GameObject child = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(k == 2 ? "Props/" + names[k][i].Split('_')[0] : "Scenes/Sand/Road"));
                    child.name = names[k][i];
                    child.layer = LayerMask.NameToLayer(layers[k]);
                    child.transform.parent = root.transform;
                    child.transform.position = new Vector3(k == 1 ? 12 : 0, 0, i * 80 + (k == 2 ? 30 : 0));
                    if (k == 1) child.transform.eulerAngles = new Vector3(0, 90, 0);
                }
                // A prop without an Item, which makes no record.
                if (k == 2) new GameObject("Sign_3") { layer = LayerMask.NameToLayer("Prop") }.transform.parent = root.transform;
            }
            return true;
        };
        // These layer numbers must be defined before LoadScene, since the children were placed on
        // these layer names.
        LayerMask.Define(10, "Ornament");
        LayerMask.Define(11, "Prop");
        Engine.LoadScene("0_0");
        Player.Wait(0.1f);
        // Road_2 is written as Road at z 80, so names are recorded only up to the underscore.
        Assert.Contains("{\"name\":\"Road\",\"x\":0.0,\"y\":0.0,\"z\":80.0}", File.ReadAllText(Path.Combine(dir, "Assets/Resources/Data/Scene/Scene0_0.txt")));
        Assert.Contains("\"aY\":90.0", File.ReadAllText(Path.Combine(dir, "Assets/Resources/Data/Ornament/Ornament0_0.txt")));
        Play.Start("lv0");
        Play.Do("wait 2");
        // The level length of 160 matches the End_3 piece at 2 times 80.
        Assert.Equal(160, Game.levelTotalDis);
        Assert.Equal(2, Game.instance.items.Count);
        // Only the two props with an Item are loaded back, in their placement order.
        Assert.Equal(new[] { "Candy", "Box" }, Game.instance.items.ConvertAll(i => i.name));
        // The working folder is restored before the temp folder is deleted, since a folder in use
        // as the working directory may not delete.
        Directory.SetCurrentDirectory(Isolated.Root);
        Directory.Delete(dir, true);
    });

    [Fact]
    public void KeyTest_buttons_held_down_move_the_car() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        new GameObject("Keys").AddComponent<KeyTest>();
        Play.Do("wait 0.1");
        float x = Race.Car.position.x;
        // The press at screen point 50, 205 is held for 0.1 s and must move the car more than 0.5
        // left.
        Play.Do("press 50 205", "wait 0.1", "release 50 205");
        Assert.True(Race.Car.position.x < x - 0.5f);
    });

    [Fact]
    public void The_cooldown_ring_empties_over_3_s_then_refills() => Isolated.Run(() =>
    {
        Engine.Reset();
        GameObject ring = Blank("Ring");
        ring.AddComponent<Test>();
        UISprite frame = ring.transform.Find("CdFrame").GetComponent<UISprite>();
        Player.Wait(1.5f);
        // At 1.5 s, halfway through the 3 s cycle, the ring is about half full, and by 3.1 s it
        // has nearly refilled.
        Assert.InRange(frame.fillAmount, 0.45f, 0.55f);
        Player.Wait(1.6f);
        Assert.True(frame.fillAmount > 0.9f);
    });

    [Fact]
    public void The_editor_helpers_strip_cubes_place_ornament_parts_and_build_the_clip_mesh() => Isolated.Run(() =>
    {
        Engine.Reset();
        GameObject cubes = Blank("Cubes");
        cubes.AddComponent<CubeTest>();
        GameObject cube = cubes.transform.Find("Cube").gameObject;
        cube.AddComponent<MeshFilter>();
        cube.AddComponent<MeshRenderer>();
        GameObject ornament = Blank("Tree");
        ornament.AddComponent<Ornament>();
        ornament.transform.Find("Object002").gameObject.AddComponent<MeshRenderer>().transform.localScale = new Vector3(1, 1, 10);
        ornament.transform.Find("Leaves");
        GameObject clip = Blank("Clip");
        clip.AddComponent<MeshCarClip>();
        Player.Wait(0.1f);
        // CubeTest strips both mesh components from its Cube child.
        Assert.Empty(cube.GetComponents<MeshFilter>());
        Assert.Empty(cube.GetComponents<MeshRenderer>());
        // Object002 is given a z scale of 10, and Leaves is expected at z -5.
        Assert.Equal(new Vector3(0, 0, -5), ornament.transform.Find("Leaves").localPosition);
        Mesh mesh = clip.GetComponent<MeshFilter>().mesh;
        // The clip mesh has exactly 71 vertices and a whole number of triangles.
        Assert.Equal(71, mesh.vertices.Length);
        Assert.True(mesh.triangles.Length > 0 && mesh.triangles.Length % 3 == 0);
    });

    [Fact]
    public void The_ui_rotation_swings_between_its_bounds_or_spins() => Isolated.Run(() =>
    {
        Engine.Reset();
        UIAutoRotate swing = Blank("Swing").AddComponent<UIAutoRotate>();
        swing.rotateDis = 1;
        swing.max = 10;
        swing.min = -10;
        UIAutoRotate spin = Blank("Spin").AddComponent<UIAutoRotate>();
        spin.rotateDis = 2;
        spin.rotateCircle = true;
        float low = 0, high = 0;
        for (int i = 0; i < 100; i++)
        {
            Player.Wait(0.02f);
            // DeltaAngle maps angles such as 350 to -10, so the swing can be checked against its
            // bounds around zero.
            float z = Mathf.DeltaAngle(0, swing.transform.eulerAngles.z);
            low = System.Math.Min(low, z);
            high = System.Math.Max(high, z);
        }
        // The range allows up to two degrees past each bound of 10.
        Assert.InRange(low, -12, -9);
        Assert.InRange(high, 9, 12);
        // The spinner turns 2 degrees every physics step, so its angle is the step count times 2,
        // wrapped to 360.
        Assert.Equal(Mathf.Repeat((float)System.Math.Round(Time.fixedTime / Time.fixedDeltaTime) * 2, 360), spin.transform.eulerAngles.z, 1);
    });

    [Fact]
    public void The_effect_helpers_face_a_random_way_and_delete_after_their_delay() => Isolated.Run(() =>
    {
        Engine.Reset();
        GameObject effect = Blank("Effect");
        WFX_Demo_DeleteAfterDelay delete = effect.AddComponent<WFX_Demo_DeleteAfterDelay>();
        delete.delay = 0.5f;
        WFX_Demo_RandomDir dir = effect.AddComponent<WFX_Demo_RandomDir>();
        Vector3 angles = effect.transform.eulerAngles;
        // RandomDir sets only the y angle, strictly between 0 and 360.
        Assert.True(angles.x == 0 && angles.z == 0 && angles.y > 0 && angles.y < 360);
        Player.Wait(0.4f);
        // With a 0.5 s delay the object still exists at 0.4 s and is destroyed by 0.6 s, and a
        // destroyed Unity object tests false.
        Assert.True(effect);
        Player.Wait(0.2f);
        Assert.False(effect);
    });

    [Fact]
    public void The_gift_box_hides_until_shown_and_its_Box_opens_more_games() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        GameObject box = Blank("GiftBoxes");
        GiftBox gift = box.AddComponent<GiftBox>();
        // The gift box hides itself as soon as it is added and reaches full scale within 0.3 s of
        // show.
        Assert.False(box.activeSelf);
        gift.show();
        Play.Do("wait 0.3");
        Assert.Equal(Vector3.one, box.transform.localScale);
        Play.Do("click /GiftBoxes/Box");
        Assert.Contains("[native] more games", Play.Log);
    });

    [Fact]
    public void Times_format_as_minutes_seconds_and_a_fraction() => Isolated.Run(() =>
    {
        // 65432 ms gives 01 minutes and 05 seconds, and the 432 ms are cut to two digits, 43, by
        // default, to one digit, 4, or padded to three, 043 for 65043.
        Assert.Equal("01:05:43", TimeUtil.FormatMilliSecondsToString(65432));
        Assert.Equal("01:05:4", TimeUtil.FormatMilliSecondsToString(65432, 1));
        Assert.Equal("01:05:043", TimeUtil.FormatMilliSecondsToString(65043, 3));
        // 3661 s reads as 1 hour, 01 minute and 01 second, and passing false gives an empty
        // string.
        Assert.Equal("1:01:01", TimeUtil.FormatSecondToString(3661));
        Assert.Equal("", TimeUtil.FormatSecondToString(3661, false));
    });

    [Fact]
    public void Before_the_bridge_starts_its_calls_fall_back_and_after_they_reach_the_native_side() => Isolated.Run(() =>
    {
        Play.Start("SplashTV");
        // Before the splash scene's first frame the facade answers on its own: the toast is not
        // logged, music reads on and billing reads off.
        TaltetixFacade.Instance.Toast("early");
        Assert.True(TaltetixFacade.Instance.IsMusicOn());
        Assert.False(TaltetixFacade.Instance.IsBillingSupported());
        Assert.DoesNotContain("[toast] early", Play.Log);
        // After 0.1 s the bridge has started, and calls reach the native log.
        Play.Do("wait 0.1");
        TaltetixFacade.Instance.Toast("late");
        Assert.Contains("[toast] late", Play.Log);
        Assert.True(TaltetixFacade.Instance.IsBillingSupported());
    });

    [Fact]
    public void A_listener_placed_in_a_scene_wakes_with_its_facade() => Isolated.Run(() =>
    {
        Engine.Reset();
        System.Text.StringBuilder log = new System.Text.StringBuilder();
        // Engine output is captured so that any exception raised while the listener wakes can be
        // seen.
        Engine.Output = line => log.AppendLine(line);
        new GameObject("TaltetixListener").AddComponent<TaltetixListener>();
        Assert.DoesNotContain("[exception]", log.ToString());
    });

    [Fact]
    public void The_listener_turns_payment_callbacks_into_its_events() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        Play.Do("wait 0.1");
        int failed = -1;
        TaltetixListener.OnPaymentCancelEvent += (id, text) => failed = id;
        // The id before the colon, here 5, is passed to the cancel event, and the cancel also
        // shows the failure toast.
        com.unity3d.player.UnityPlayer.UnitySendMessage("TaltetixListener", "TaltetixPaymentOnCancel", "5:cancelled");
        Play.Do("wait 0.1");
        Assert.Equal(5, failed);
        Assert.Contains("[toast] The purchase did not go through.", Play.Log);
    });
}
