// The host's part: builds each scene as the engine's scene files would hold it. Art is left out:
// blank placeholders (a box collider, an empty object, a one-quad mesh) stand in for the models.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each builder fills a fresh scene with objects, wires their fields and puts the spawnable ones in
/// Prefabs; Register maps scene numbers to builders, and Load picks a builder by name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Scene number for the demo, past the menu at 0 and the levels at 1 to 7.
    /// </summary>
    public const int Demo = 8;

    // The prefabs of the scene that is loaded, by name.
    public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Shared by the helpers during one build: Unit and Building read HealthBar, and the unit and
    /// turret helpers read RocketPrefab and Shot, so BuildLevel sets these first.
    /// </summary>
    static GameObject HealthBar;
    static GameObject RocketPrefab;
    static AudioClip Shot;

    public static void Register()
    {
        Host.Scenes[Demo] = BuildDemo;
        Host.Scenes[0] = BuildMenu;
        for (int level = 1; level <= 7; level++)
        {
            // A fresh copy on each pass; otherwise every lambda would capture the one loop
            // variable and see 8 once the loop has ended.
            int l = level;
            Host.Scenes[l] = () => BuildLevel(l);
        }
    }

    // "demo", "menu" (scene 0) or a level 1 to 7; the scene's first frame is played, as the engine
    // does before anything is seen.
    public static void Load(string scene)
    {
        // Any other name must be a number, e.g. 3 loads level 3.
        Host.Load(scene == "demo" ? Demo : scene == "menu" ? 0 : int.Parse(scene));
        Host.Frame();
    }

    static GameObject Make(string name, GameObject parent, Vector3 localPosition, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // worldPositionStays is false, so the localPosition set below is relative to the parent.
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Make(string name, GameObject parent, params Type[] components) => Make(name, parent, Vector3.zero, components);

    /// <summary>
    /// RectTransform leads the component list, so it is in place before the UI components are
    /// added.
    /// </summary>
    static GameObject UI(string name, GameObject parent, params Type[] components) =>
        Make(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());

    static GameObject Label(string name, GameObject parent, string text)
    {
        GameObject go = UI(name, parent, typeof(Text));
        go.GetComponent<Text>().text = text;
        return go;
    }

    static GameObject Prefab(GameObject go)
    {
        // The entry stores what Host.Prefab returns, but the scene object is what comes back, so
        // callers can go on configuring it or wire it into fields; a later object of the same name
        // replaces the entry.
        Prefabs[go.name] = Host.Prefab(go);
        return go;
    }

    static void BuildDemo()
    {
        // The demo's Effect array must already hold at least ten slots.
        Prefabs.Clear();
        Make("Camera", null, new Vector3(0, 1, -10), typeof(Camera));
        GUIText text = Make("Text1", null, typeof(GUIText)).GetComponent<GUIText>();
        DemoSceneCode demo = Make("DemoScene", null, typeof(DemoSceneCode)).GetComponent<DemoSceneCode>();
        demo.Text1 = text;
        for (int i = 0; i < 10; i++)
        {
            GameObject effect = Make("Explosion" + (i + 1), null, typeof(DestroyEffect), typeof(ParticleSystem));
            // Each explosion gets a light one unit above it, and its csLightControl is given that
            // Light.
            GameObject light = Make("Light", effect, new Vector3(0, 1, 0), typeof(Light), typeof(csLightControl));
            light.GetComponent<csLightControl>()._lihgt = light.GetComponent<Light>();
            demo.Effect[i] = Prefab(effect).transform;
        }
    }

    static void BuildMenu()
    {
        Prefabs.Clear();
        Make("Camera", null, typeof(Camera));
        GameObject menu = UI("MainMenu", null);
        UI("ProgressBar", null, typeof(Slider));
        LevelManager manager = Make("LevelManager", null, typeof(LevelManager)).GetComponent<LevelManager>();
        manager.LevelButtons = new List<Button>();
        // Buttons Level1 to Level7 are added in order, so LevelButtons[0] is Level1.
        for (int i = 1; i <= 7; i++)
            manager.LevelButtons.Add(UI("Level" + i, menu, typeof(Button)).GetComponent<Button>());
    }

    static void BuildLevel(int level)
    {
        // Order matters below: the health bar and the rocket come before the units, the units
        // before the barracks that lists them, and the camera with its references comes last.
        Prefabs.Clear();
        Shot = new AudioClip { name = "Shot" };

        GameObject canvas = UI("Canvas", null);
        UI("HealthBars", canvas);
        // The health bar sits at the root, not under the canvas, and is registered as a prefab
        // that every unit and building points to.
        HealthBar = UI("HealthBar", null, typeof(Slider));
        UI("Background", HealthBar, typeof(Image));
        UI("Fill", HealthBar, typeof(Image));
        Prefab(HealthBar);
        GameObject spawnBar = Prefab(UI("SpawnBar", null, typeof(Slider)));
        UI("BuildPanel", canvas, typeof(BuildPanel));
        GameObject barracksPanel = UI("BarracksPanel", canvas, typeof(LinkedBuilding));
        Label("IncreaseSupply", barracksPanel, "Build a warehouse");
        Label("IncreaseEnergy", barracksPanel, "More energy needed");
        UI("LightCannonPanel", canvas, typeof(LinkedBuilding));
        UI("MissileTurretSmallPanel", canvas, typeof(LinkedBuilding));
        UI("MissileTurretMediumPanel", canvas, typeof(LinkedBuilding));
        GameObject info = UI("InfoPanel", canvas, typeof(LinkedBuilding));
        Label("EnergyText", info, "");
        Label("WarehouseText", info, "");
        UI("Circular", canvas, typeof(Image));
        Label("GameOver", canvas, "Game Over");
        Label("CannotBuild", canvas, "Cannot build here");
        Label("LevelComplete", canvas, "Level Complete");
        Label("Text", UI("Score", canvas), "");

        GameObject eventSystem = Make("EventSystem", null, typeof(EventSystem));
        // A 40 x 1 x 40 box centred at y = -0.5, so its top face is y = 0 and it spans -20 to 20
        // in x and z.
        Make("Ground", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        var spawnPoints = new List<GameObject> { Make("EnemySpawnPoint1", null, new Vector3(-8, 0, 8)), Make("EnemySpawnPoint2", null, new Vector3(8, 0, 8)) };
        Make("Background", null, typeof(MeshRenderer), typeof(DisplayColor));
        GameObject scenery = Make("Scenery", null, typeof(CombineChildren));
        Material rock = new Material(Shader.Find("Standard"));
        // Two unit quads lie in the ground plane at x = -4 and x = 4, z = -4, both children of
        // Scenery and sharing one material.
        for (int i = 0; i < 2; i++)
        {
            GameObject part = Make("Rock" + (i + 1), scenery, new Vector3(8 * i - 4, 0, -4), typeof(MeshFilter), typeof(MeshRenderer));
            // The winding 0,2,1 / 0,3,2 is clockwise seen from above, so the quads face +y, toward
            // the camera placed above.
            part.GetComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1) },
                triangles = new[] { 0, 2, 1, 0, 3, 2 },
            };
            part.GetComponent<MeshRenderer>().sharedMaterial = rock;
        }

        RocketPrefab = Prefab(Make("Rocket", null, typeof(Rocket)));
        Rocket rocket = RocketPrefab.GetComponent<Rocket>();
        // Damage on the Rocket object is raised from its default of 10 to 20.
        rocket.Damage = 20;
        // Team 0 is the player's side; the enemy list uses team 1 and adds an air fighter.
        GameObject vanguard = Vanguard("Vanguard", 0);
        GameObject assaultMech = AssaultMech("AssaultMech", 0);
        var enemies = new List<GameObject> { Vanguard("EnemyVanguard", 1), AssaultMech("EnemyAssaultMech", 1), AirFighter() };
        Buildings(vanguard, assaultMech, spawnBar.GetComponent<Slider>());

        // The camera object also carries the game's managers; at y = 10 and turned 90 degrees
        // about x, it looks straight down at the ground.
        GameObject cam = Make("Camera", null, new Vector3(0, 10, 0), typeof(Camera), typeof(GameManager), typeof(Character),
            typeof(Tutorial), typeof(CameraPose), typeof(WebcamManager));
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameManager manager = cam.GetComponent<GameManager>();
        // EnemyWaves is set to the level number, e.g. 3 for level 3.
        manager.EnemyWaves = level;
        manager.Enemies = enemies;
        manager.EnemySpawnPoints = spawnPoints;
        manager.EventSystem = eventSystem;
        manager.Rocket = RocketPrefab;
        // 500 covers the CommandCenter's cost of 300, and the CommandCenter is the only building
        // BuildPanel lets the player select before one is built.
        manager.Energy = 500;
        manager.Warehouse = 10;
        cam.GetComponent<Character>().CanAttack = CharacterType.LandAndAir;
        Tutorial tutorial = cam.GetComponent<Tutorial>();
        tutorial.BuildTutorial = Label("BuildTutorial", canvas, "Place a building on the table");
        tutorial.MenuTutorial = Label("MenuTutorial", canvas, "Tap a building to open its menu");
        tutorial.WaveTutorial = Label("WaveTutorial", canvas, "Call the next wave");
        tutorial.ShootTutorial = Label("ShootTutorial", canvas, "Fire rockets at the enemy");
        tutorial.CameraTutorial = Label("CameraTutorial", canvas, "Rockets at the camera: move it");
        tutorial.Buttons = new List<GameObject> { UI("BuildButton", canvas, typeof(Button)), UI("WaveButton", canvas, typeof(Button)),
            UI("ShootButton", canvas, typeof(Button)) };
    }

    static Character Unit(string name, int team, float size, params Type[] types)
    {
        // The requested types come first, then the collider, Character, Health and Impact that
        // every unit has.
        GameObject go = Make(name, null, types.Concat(new[] { typeof(BoxCollider), typeof(Character), typeof(Health), typeof(Impact) }).ToArray());
        BoxCollider box = go.GetComponent<BoxCollider>();
        // Centring the box at half its size puts its bottom on the origin: size 2 spans y 0 to 2.
        box.center = new Vector3(0, size / 2, 0);
        box.size = Vector3.one * size;
        go.GetComponent<Health>().HealthBar = HealthBar.GetComponent<Slider>();
        go.GetComponent<Impact>().Impacts = new List<GameObject> { Make("Impact", go, new Vector3(0, size / 2, 0), typeof(ParticleSystem)) };
        Character ch = go.GetComponent<Character>();
        ch.Team = team;
        // AutoAttack is on for every team except 0.
        ch.AutoAttack = team != 0;
        return ch;
    }

    static GameObject Vanguard(string name, int team)
    {
        // A size 1 unit that can attack Land targets within range 3.
        Character ch = Unit(name, team, 1, typeof(Movable), typeof(Animator));
        ch.Range = 3;
        ch.EnergyCost = 50;
        ch.SupplyCost = 2;
        ch.CanAttack = CharacterType.Land;
        ch.GetComponent<Movable>().Speed = 2;
        // The muzzle flash sits at z 0.6, just past the box's front face at 0.5.
        Make("MuzzleFlash", ch.gameObject, new Vector3(0, 0.5f, 0.6f));
        Host.Clip(ch.GetComponent<Animator>(), "Shoot", 1, new VanguardAnim(), "SendDamage");
        return Prefab(ch.gameObject);
    }

    static GameObject AssaultMech(string name, int team)
    {
        // Size 2, with 200 maximum health, damage 5 and range 4 against land and air.
        Character ch = Unit(name, team, 2, typeof(Movable), typeof(Animator), typeof(AssaultMech));
        ch.Range = 4;
        ch.Damage = 5;
        ch.EnergyCost = 120;
        ch.SupplyCost = 4;
        ch.CanAttack = CharacterType.LandAndAir;
        ch.GetComponent<Health>().MaxValue = 200;
        ch.GetComponent<Movable>().Speed = 1.5f;
        AssaultMech mech = ch.GetComponent<AssaultMech>();
        mech.Rocket = RocketPrefab;
        mech.ShootSound = Shot;
        mech.RocketRacks = new List<Transform>();
        GameObject body = Make("Body", ch.gameObject, new Vector3(0, 1.5f, 0));
        // Each side gets a rocket rack and an arm on the body at x = -0.8 or 0.8, and the arm
        // holds that side's muzzle flash half a unit further forward.
        foreach (string side in new[] { "Left", "Right" })
        {
            float x = side == "Left" ? -0.8f : 0.8f;
            mech.RocketRacks.Add(Make("Rack" + side, body, new Vector3(x, 0.5f, 0)).transform);
            Make("MuzzleFlash" + side, Make("Arm" + side, body, new Vector3(x, 0, 0.5f)), new Vector3(0, 0, 0.5f));
        }
        Animator anim = ch.GetComponent<Animator>();
        Host.Clip(anim, "Shoot", 1, new MechAnim(), "SetLeftMFVisible 1", "SetRightMFVisible 1");
        Host.Clip(anim, "Rocket", 1, null, "FireRockets");
        return Prefab(ch.gameObject);
    }

    static GameObject AirFighter()
    {
        // No Movable or Animator is added; Type is Air and the team is always 1.
        Character ch = Unit("EnemyAirFighter", 1, 1, typeof(AirFighter));
        ch.Type = CharacterType.Air;
        ch.Range = 5;
        ch.EnergyCost = 80;
        ch.CanAttack = CharacterType.LandAndAir;
        AirFighter fighter = ch.GetComponent<AirFighter>();
        fighter.Rocket = RocketPrefab;
        fighter.Speed = 2;
        fighter.ReloadTime = 2;
        fighter.RocketRacks = new List<Transform> { Make("RackLeft", ch.gameObject, new Vector3(-0.5f, 0, 0)).transform,
            Make("RackRight", ch.gameObject, new Vector3(0.5f, 0, 0)).transform };
        return Prefab(ch.gameObject);
    }

    static Building Building(string name, BuildingType type, int cost, string menu, params Type[] types)
    {
        // Placed at y = 1 with a 2-unit box, so it spans y 0 to 2 and stands on the ground's top
        // face.
        GameObject go = Make(name, null, new Vector3(0, 1, 0),
            types.Concat(new[] { typeof(BoxCollider), typeof(MeshRenderer), typeof(Character), typeof(Health), typeof(Building) }).ToArray());
        go.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        go.GetComponent<Health>().HealthBar = HealthBar.GetComponent<Slider>();
        Make("Fire", go, typeof(ParticleSystem));
        Building b = go.GetComponent<Building>();
        b.Type = type;
        b.EnergyCost = cost;
        b.MenuName = menu;
        b.Dependecies = new List<BuildingType>();
        // Every type except CommandCenter depends on it, so BuildPanel.Select refuses them until a
        // command centre is built.
        if (type != BuildingType.CommandCenter)
            b.Dependecies.Add(BuildingType.CommandCenter);
        return b;
    }

    static MissileTurret Turret(string name, BuildingType type, int cost, float reload)
    {
        // The turret's name also serves as its menu name.
        Building b = Building(name, type, cost, name, typeof(MissileTurret));
        b.GetComponent<Character>().Range = 6;
        b.GetComponent<Character>().CanAttack = CharacterType.LandAndAir;
        MissileTurret turret = b.GetComponent<MissileTurret>();
        turret.Rocket = RocketPrefab;
        turret.ReloadTime = reload;
        // The racks sit half a unit to either side, one unit above the building's origin.
        turret.RocketRacks = new List<Transform> { Make("RackLeft", b.gameObject, new Vector3(-0.5f, 1, 0)).transform,
            Make("RackRight", b.gameObject, new Vector3(0.5f, 1, 0)).transform };
        return turret;
    }

    static void Buildings(GameObject vanguard, GameObject assaultMech, Slider spawnBar)
    {
        // Costs: CommandCenter 300, EnergyBlock and Warehouse 100, Barracks 150, LightCannon 100,
        // and the turrets 60 and 100.
        Prefab(Building("CommandCenter", BuildingType.CommandCenter, 300, "InfoPanel").gameObject);
        Prefab(Building("EnergyBlock", BuildingType.EnergyBlock, 100, "InfoPanel").gameObject);
        Prefab(Building("Warehouse", BuildingType.Warehouse, 100, "InfoPanel").gameObject);

        Building barracks = Building("Barracks", BuildingType.Barracks, 150, "BaracksPanel");
        // The barracks offers the scene objects returned for Vanguard and AssaultMech, in that
        // order.
        barracks.SpawnableObjects = new List<GameObject> { vanguard, assaultMech };
        barracks.SpawnBar = spawnBar;
        // At y = -1 relative to the building, both points lie at ground level, 1.5 and 4 units
        // ahead of it.
        Make("Spawnpoint", barracks.gameObject, new Vector3(0, -1, 1.5f));
        Make("TargetPoint", barracks.gameObject, new Vector3(0, -1, 4));
        Prefab(barracks.gameObject);

        Building cannon = Building("LightCannon", BuildingType.LightCannon, 100, "LightCannon", typeof(Cannon), typeof(Animator));
        cannon.GetComponent<Character>().Range = 5;
        cannon.GetComponent<Cannon>().Tower = Make("Tower", cannon.gameObject, new Vector3(0, 1, 0));
        cannon.GetComponent<Cannon>().ShootSound = Shot;
        Host.Clip(cannon.GetComponent<Animator>(), "Shoot", 1, null, "SendDamage", "PlaySound");
        Prefab(cannon.gameObject);

        // The medium turret is built first so the small one can name it as its NextUpgrade; the
        // medium costs 100 and reloads in 0.5, and the small costs 60 and reloads in 1.
        MissileTurret medium = Turret("MissileTurretMedium", BuildingType.MissileTurretMedium, 100, 0.5f);
        MissileTurret small = Turret("MissileTurretSmall", BuildingType.MissileTurretSmall, 60, 1);
        small.GetComponent<Building>().NextUpgrade = Prefab(medium.gameObject);
        Prefab(small.gameObject);
    }
}
