/*
 * Builds the game's menu scene and main scene in code and registers both builders with the host by
 * name. Make creates each object under its parent at a local position. Add attaches a component
 * and fills the named fields through Host.Set, while Set fills fields later, once the objects they
 * point at exist. Prefabs are made inside Host.Asset, so they stay out of the scene and serve only
 * as templates for copies. The host runs a builder while behaviours are held back, so each Awake
 * comes after the whole scene and its fields are in place.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes, built in code as the scene files would hold them: objects, components,
/// prefabs (assets), serialized fields and the buttons' and sliders' wiring.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The first scene added is the one the host loads at start, so MainMenu must stay ahead of
        // the main scene.
        Host.AddScene("MainMenu", MainMenu);
        // This full name, with its " + EventMemory" part, is the key a scene load must use; any
        // other name is logged and nothing loads.
        Host.AddScene("MainScene + EventMemory", MainScene);
    }

    // Spawn points about 2.5 apart around the player; the cancer cell reaches at most the three on the right.
    static readonly (float x, float y)[] SpawnPoints =
    {
        (-2.5f, 2.5f), (0, 2.5f), (2.5f, 2.5f), (-2.5f, 0), (2.5f, 0), (-2.5f, -2.5f),
        (0, -2.5f), (2.5f, -2.5f), (-5, 0), (5, 2.5f), (5, 0), (5, -2.5f)
    };

    static void MainMenu()
    {
        Add<Camera>(Make("Main Camera", z: -10));
        AddAudioManager();
        Add<GameManager>(Make("GameManager"));

        var ui = Make("UIManager");
        var loading = Make("LoadingScreen", ui);
        // The LoadingScreen handed to UIManager is the scene's own child object, not an asset, and
        // its Animator is set as anim while the component is added.
        var loadingScreen = Add<LoadingScreen>(loading, ("anim", Add<Animator>(loading)));
        Add<UIManager>(ui, ("loadingScreenPrefab", loadingScreen));

        var canvas = Make("Canvas");
        var buttons = Add<ButtonManager>(Make("ButtonManager", canvas));
        // The host's click command finds a live Button by its object name, so these names are what
        // input scripts type, such as "click PlayButton".
        AddButton("PlayButton", canvas, buttons.Play);
        AddButton("AboutUsButton", canvas, buttons.ShowAboutUs);
        AddButton("SettingsButton", canvas, buttons.ShowSettings);
        AddButton("ExitButton", canvas, buttons.ExitGame);

        var aboutUs = Make("AboutUsPanel", canvas);
        AddText("AboutUsText", aboutUs, "A small team made this game.");
        AddButton("HideAboutUsButton", aboutUs, buttons.HideAboutUs);

        var settings = Make("SettingsPanel", canvas);
        foreach (var (sliderName, isBgm) in new[] { ("BgmSlider", true), ("SfxSlider", false) })
        {
            var go = Make(sliderName, settings);
            var slider = Add<Slider>(go);
            // A new slider holds 0 with a top of 1, so this change to 1 fires onValueChanged while
            // it has no listener yet, and building the scene adjusts no volume.
            slider.value = 1;
            slider.onValueChanged.AddListener(Add<VolumeSliderAwake>(go, ("isBgm", isBgm)).AdjustVolume);
        }
        AddButton("FullscreenButton", settings, buttons.ToggleFullscreen);
        AddButton("TestSfxButton", settings, buttons.TestSFX);
        AddButton("HideSettingsButton", settings, buttons.HideSettings);
        // The panels are set here rather than in Add because the ButtonManager had to exist first
        // so that the buttons' listeners could name its methods.
        Set(buttons, ("aboutUsPanel", aboutUs), ("settingsPanel", settings));
    }

    static void MainScene()
    {
        var camera = Make("Main Camera", z: -20);
        Add<Camera>(camera);
        Add<CameraFollow>(camera);
        AddAudioManager();

        var globalLight = Add<Light2D>(Make("Global Light"));
        globalLight.intensity = 0.2f;
        // Made within Host.Asset, this light belongs to no scene and is left out of the screen
        // listing; LightManager receives it only as a template.
        var lightPrefab = Host.Asset(() => Add<Light2D>(Make("Light")));
        Add<LightManager>(Make("LightManager"), ("lightsPrefab", lightPrefab), ("globalLight", globalLight));
        Add<LineManager>(Make("LineManager"), ("linePrefab", Host.Asset(() => Add<LineRenderer>(Make("Line")))));

        var player = Make("Player", layer: "neuron");
        Add<CircleCollider2D>(player);
        Add<LineRenderer>(player);
        Add<UserLineRenderer>(player);
        Add<FieldOfView>(player, ("_testValue", 5f));
        var playerNeuron = Add<PlayerNeuron>(player, ("bpCaptureCost", 10), ("brainPowerMaxValue", 100));

        var spawner = Make("NeuronSpawner");
        // Each point is a child of the spawner, which sits at the origin, so its local offset from
        // SpawnPoints is also its world position.
        foreach (var (x, y) in SpawnPoints) Make("SpawnPoint", spawner, x, y);
        var neuron = Host.Asset(() =>
        {
            var go = Make("Neuron", layer: "neuron");
            Add<CircleCollider2D>(go);
            Add<Animator>(go);
            Add<NeutralNeurons>(go);
            return go;
        });
        Add<NeuronSpawner>(spawner, ("neuron", neuron));
        Add<BadMemory>(Make("BadMemory", x: -2.5f, y: -1.25f));
        Add<CancerCell>(Make("CancerCell", x: 14));

        var memories = Make("EventMemoryManager");
        var maze = Host.Asset(() =>
        {
            var go = Make("Maze");
            Add<CircleCollider2D>(Make("Start", go, -3));
            Add<CircleCollider2D>(Make("End", go, 3));
            // The host's contact pass sends OnCollisionEnter when a vertex of an enabled
            // MeshCollider's mesh first falls inside an enabled BoxCollider, so this wall is the
            // only part of the maze such contacts can reach; Start and End carry 2D circle
            // colliders, which that pass ignores.
            Add<BoxCollider>(Make("Wall", go, 0, -1)).size = new Vector3(1, 4, 1);
            return Add<Maze>(go);
        });
        var prompt = Host.Asset(() =>
        {
            var go = Make("EventMemoryPrompt");
            return Add<EventMemoryPrompt>(go, ("btn", Add<Button>(Make("StartButton", go))));
        });
        var dialogue = Make("Dialogue", memories);
        var background = Make("DialogueBackground", memories);
        var image = Make("MemoryImage", memories);
        var tracer = Make("MazeTracer", memories);
        var drag = Add<DrawLineMouseDrag>(tracer);
        drag.Line = Add<LineRenderer>(tracer);
        // Five memories, Memory 1 to Memory 5 with sprites memory1 to memory5, all share the one
        // maze prefab.
        var memoryManager = Add<EventMemoryManager>(memories,
            ("memoryData", Enumerable.Range(1, 5).Select(i => new EventMemory
            {
                MemoryName = $"Memory {i}",
                EventDialogue = $"Memory {i} comes back.",
                Sprite = new Sprite($"memory{i}"),
                Maze = maze
            }).ToArray()),
            ("prompt", prompt),
            ("dialogue", Add<NarrationDialogue>(dialogue, ("textMesh", Add<TextMeshProUGUI>(dialogue)))),
            ("dialogueTextBackground", background),
            ("image", Add<Image>(image)),
            ("imageAnim", Add<Animator>(image)),
            ("mouseControl", drag));
        // These are switched off while the scene is still being built, so no OnDisable runs. Their
        // behaviours, NarrationDialogue and DrawLineMouseDrag among them, are not woken with the
        // scene and get Awake only when something activates them.
        foreach (var go in new[] { dialogue, background, image, tracer }) go.SetActive(false);

        var canvas = Make("Canvas");
        var brainPower = Add<Slider>(Make("BrainPower", canvas));
        // maxValue must be set first: with the default top of 1, setting 20 would be clamped to 1.
        brainPower.maxValue = 100;
        brainPower.value = 20;
        var captureTimer = Make("CaptureTimer", canvas);
        // The text fields get GameObjects, since AddText returns the object rather than its
        // TextMeshProUGUI.
        Set(playerNeuron, ("brainPower", brainPower), ("captureTimerObject", captureTimer),
            ("timer", Add<Slider>(Make("Timer", captureTimer))),
            ("lowBPText", AddText("LowBPText", canvas, "Not enough brain power.")),
            ("failedText", AddText("FailedText", canvas, "The link failed.")),
            ("cancerText", AddText("CancerText", canvas, "Cancer is spreading!")),
            ("helpObject", AddText("Help", canvas, "Drag from your neuron to a neuron in the light.")));
        Set(memoryManager, ("brainPowerObject", brainPower.gameObject));

        var end = Make("GameEndPanels");
        var panels = Add<GameEndPanelsManager>(end);
        var first = Make("FirstPanel", end);
        var second = Make("SecondPanel", end);
        // The count and verdict fields take the TextMeshProUGUI found on the new object, and the
        // other texts take its GameObject; sprites holds lose at index 0 and win at index 1.
        Set(panels, ("FirstPanel", first), ("SecondPanel", second),
            ("GameEndedTMPFirst", AddText("GameEndedTMPFirst", first, "The game has ended.")),
            ("YouDidTMP", AddText("YouDidTMP", first, "You claimed and the bad memory took:")),
            ("GoodImage", Make("GoodImage", first)),
            ("GoodCountTMP", AddText("GoodCountTMP", first, "").GetComponent<TextMeshProUGUI>()),
            ("BadImage", Make("BadImage", first)),
            ("BadCountTMP", AddText("BadCountTMP", first, "").GetComponent<TextMeshProUGUI>()),
            ("GameEndedTMPSecond", AddText("GameEndedTMPSecond", second, "The game has ended.")),
            ("VerdictTMP", AddText("VerdictTMP", second, "Your verdict:")),
            ("image", Add<Image>(Make("WinLoseImage", second))),
            ("sprites", new[] { new Sprite("lose"), new Sprite("win") }),
            ("WinLoseTMP", AddText("WinLoseTMP", second, "").GetComponent<TextMeshProUGUI>()),
            ("MemoryCountTMP", AddText("MemoryCountTMP", second, "").GetComponent<TextMeshProUGUI>()),
            ("ReplayButton", AddButton("ReplayButton", second, panels.ReplayScene)),
            ("MenuButton", AddButton("MenuButton", second, panels.BackToMenu)),
            ("BackgroundImage", Make("BackgroundImage", end)));
        Set(playerNeuron, ("endPanels", panels));

        var quit = Make("QuitMenu");
        var quitMenu = Add<QuitMenu>(quit);
        var quitPanel = Make("QuitPanel", quit);
        AddButton("YesButton", quitPanel, quitMenu.YesQuit);
        AddButton("NoButton", quitPanel, quitMenu.NoQuit);
        Set(quitMenu, ("panel", quitPanel));
    }

    /// <summary>Both scenes' AudioManager: children BGM and SFX, an AudioSource each, and the clips by name.</summary>
    static void AddAudioManager()
    {
        var go = Make("AudioManager");
        // Each field name must match the AudioManager's field exactly, underscores included,
        // because Host.Set throws for a name it cannot find.
        Add<AudioManager>(go,
            ("_bgmAudioSource", Add<AudioSource>(Make("BGM", go))),
            ("_sfxAudioSource", Add<AudioSource>(Make("SFX", go))),
            ("_bgmAudioClips", Clips("bgmfiltered", "gameendbgm")),
            ("_sfxAudioClips", Clips("ButtonClick", "StringWhip", "StringConnect", "FailedConnect", "EnemyPlotted",
                "EventMemoryFound", "EventMemorySuccess", "EventMemoryFailed", "CancerSpreading", "CellInfected",
                "CellDead", "GameEndPop", "YouWin", "YouLose")));
    }

    static List<AudioClip> Clips(params string[] names) => names.Select(name => new AudioClip(name)).ToList();

    /// <summary>
    /// SetParent is told not to keep the world position, so x, y and z are local to the parent;
    /// with no parent, the object is a root and they are world values.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Fields are set straight after AddComponent, and because scenes are built while behaviours
    /// are held back, they are in place before Awake. A misspelt field throws ArgumentException
    /// from Host.Set.
    /// </summary>
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    /// <summary>
    /// Host.Set looks each name up as a field, then as an auto-property's backing field, climbing
    /// through the base types.
    /// </summary>
    static void Set(Object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) Host.Set(target, field, value);
    }

    static GameObject AddText(string name, GameObject parent, string text)
    {
        var go = Make(name, parent);
        Add<TextMeshProUGUI>(go).text = text;
        return go;
    }

    static GameObject AddButton(string name, GameObject parent, UnityAction onClick)
    {
        var go = Make(name, parent);
        Add<Button>(go).onClick.AddListener(onClick);
        return go;
    }
}
