/*
 * Runs one level as a scene-wide singleton. It keeps registries of live units and buildings,
 * per-type building counts, the energy and supply economy and the score, and answers the team and
 * range queries other components use for targeting. Each frame, Update turns a new tap or click
 * into a raycast. The hit fires a rocket volley, selects or orders units, opens a building's menu,
 * places the building pending in the build panel, or moves a rally point. Update then regenerates
 * energy, refreshes the HUD, checks for defeat and victory, paces ads and counts down to the next
 * enemy wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour 
{

    /// <summary>
    /// Assigned in Start rather than Awake. Until then it holds null or the instance from a
    /// previously loaded scene, since static fields outlive scene loads.
    /// </summary>
    public static GameManager Instance = null;
    /// <summary>
    /// Number of waves to survive; the victory check starts once CurrentWave exceeds this value.
    /// </summary>
    public int EnemyWaves;

    /// <summary>
    /// Each spawned enemy is a uniformly random pick from Enemies, placed at a random entry of
    /// EnemySpawnPoints. Both lists must be non-empty when a wave is called, or the indexing
    /// throws.
    /// </summary>
    public List<GameObject> Enemies;
    public List<GameObject> EnemySpawnPoints;

    public GameObject EventSystem, Rocket;

    /// <summary>
    /// Spendable resource. It grows each frame with energy blocks and rises on kills and ads; it
    /// falls for rocket volleys and placed buildings.
    /// </summary>
    public float Energy;
    /// <summary>
    /// Supply capacity and supply in use. Capacity drops by 20 when a Warehouse building is
    /// removed, and use drops by a unit's SupplyCost when a friendly unit is removed.
    /// </summary>
    public int Warehouse, WarehouseUsed;

    /// <summary>
    /// When true, UpdateAds returns at once, so no timed ads are shown.
    /// </summary>
    public bool Premium;

	/// <summary>
	/// Live count per BuildingType, indexed by the enum's integer value, with one slot for each
	/// value from CommandCenter up to, but not including, Count.
	/// </summary>
	List<int> BuildingCount;

	GameObject BuildPanel;
	GameObject BarracksPanel, LightCannonPanel;
	GameObject MissileTurretSmallPanel, MissileTurretMediumPanel;
	GameObject InfoPanel;

    GameObject ActiveMenu;

    GameObject CannotBuild;

    Text EnergyText, WarehouseText, ScoreText;
    List<GameObject> Objects, SelectedObjects, Buildings;
    GameObject Circular, GameOver, LevelComplete;
    /// <summary>
    /// Seconds counted by UpdateAds since the last ad check. It starts at 1 so the whole-second
    /// modulo test is not met immediately: (int)1.0 % 60 is 1.
    /// </summary>
    float AdsTime;
    /// <summary>
    /// Armed by each wave call. The ad timer runs only while this is true, and it disarms the flag
    /// after its check.
    /// </summary>
    bool CanUpdateAds;

    /// <summary>
    /// Set through Shoot. While true, the next world tap launches a rocket volley instead of
    /// selecting or building.
    /// </summary>
    bool ShootRocket;

    /// <summary>
    /// AttackTime counts down to the next wave. AttackTimeTotal is the current interval, shortened
    /// by 10 s per wave while it is above 30 s.
    /// </summary>
    float AttackTime, AttackTimeTotal;
    /// <summary>
    /// EnemyCount is incremented before spawning, so the first wave spawns 6 enemies, the next 7,
    /// and so on.
    /// </summary>
    int EnemyCount, CurrentWave;

    int Score;

    /// <summary>
    /// Static, so advertisement initialisation happens once per application run even when a scene
    /// reload creates a new manager.
    /// </summary>
    static bool AdsInited;

    /// <summary>
    /// GameObject.Find only returns active objects, so every panel and text is located before the
    /// panels are deactivated below. Swapping those steps would leave the fields null. Other
    /// objects must not call AddObject, AddBuilding or IncrBuilding before this runs, because the
    /// lists are created here.
    /// </summary>
    void Start() 
    {
        Instance = this;

        SelectedObjects = new List<GameObject>();
        Objects = new List<GameObject>();
        Buildings = new List<GameObject>();

        BuildingCount = new List<int>();

        // Fills one zero per enum value so IncrBuilding, Remove and IsBuilt can index by type
        // without bounds checks.
        for (BuildingType b = BuildingType.CommandCenter; b != BuildingType.Count; b++)
        {
            BuildingCount.Add(0);
        }

		BuildPanel = GameObject.Find("BuildPanel");
		BarracksPanel = GameObject.Find("BarracksPanel");
		LightCannonPanel = GameObject.Find("LightCannonPanel");
		MissileTurretSmallPanel = GameObject.Find("MissileTurretSmallPanel");
		MissileTurretMediumPanel = GameObject.Find("MissileTurretMediumPanel");
		InfoPanel = GameObject.Find("InfoPanel");
		Circular = GameObject.Find("Circular");
		GameOver = GameObject.Find("GameOver");
        CannotBuild = GameObject.Find("CannotBuild");
        LevelComplete = GameObject.Find("LevelComplete");


		// Resolved while InfoPanel is still active, before it is hidden below.
		EnergyText = Utils.GetChild(InfoPanel.transform, "EnergyText").gameObject.GetComponent<Text>();
		WarehouseText = Utils.GetChild(InfoPanel.transform, "WarehouseText").gameObject.GetComponent<Text>();

		GameObject score = GameObject.Find("Score");
		ScoreText = Utils.GetChild(score.transform, "Text").gameObject.GetComponent<Text>();

        BuildPanel.SetActive(false);
        BarracksPanel.SetActive(false);
		LightCannonPanel.SetActive(false);
		MissileTurretSmallPanel.SetActive(false);
        MissileTurretMediumPanel.SetActive(false);
       	InfoPanel.SetActive(false);
        GameOver.SetActive(false);
        CannotBuild.SetActive(false);
        LevelComplete.SetActive(false);

        AdsTime = 1.0f;
        CanUpdateAds = false;

        // The first wave comes after 140 s. Intervals then run 130, 120, … 40, 30 s and stay at
        // 30.
        AttackTime = AttackTimeTotal = 140.0f;
        EnemyCount = 5;
        CurrentWave = 1;
        Score = 0;

        if (!AdsInited)
        {
            Advertisement.Initialize("YOUR_GAME_ID");
            AdsInited = true;
        }
    }

    public void AddObject(GameObject obj)
    {
        Objects.Add(obj);
    }

    public void AddBuilding(GameObject obj)
    {
        Buildings.Add(obj);
    }

	/// <summary>
	/// Counterpart of the decrement in Remove. IsBuilt and the energy regeneration in UpdateCosts
	/// read this slot.
	/// </summary>
	public void IncrBuilding(BuildingType bt)
	{
	        BuildingCount[(int)bt]++;
    }

    /// <summary>
    /// Raises supply capacity; Remove takes 20 back when a Warehouse building disappears.
    /// </summary>
    public void IncrWarehouse(int count)
    {
        Warehouse += count;
    }

    public void IncrScore(int amount)
    {
        Score += amount;
    }

    /// <summary>
    /// Unregisters an object from every registry. Calling it again does nothing, since List.Remove
    /// returns false once the entry is gone. Team membership is judged against the Character on the
    /// main camera.
    /// </summary>
    public void Remove(GameObject obj)
    {
        SelectedObjects.Remove(obj);

        if (Objects.Remove(obj))
        {
            Character main = Camera.main.GetComponent<Character>();
            Character ch = obj.GetComponent<Character>();

            // Only units on the camera's team give their supply back, so enemy deaths leave
            // WarehouseUsed unchanged.
            if (main.Team == ch.Team)
            {
                WarehouseUsed -= ch.SupplyCost;
            }
        }

        if (Buildings.Remove(obj))
        {
            Building building = obj.GetComponent<Building>();
            // Keeps BuildingCount in step with Buildings, so IsBuilt turns false when the last
            // building of a type is removed.
            BuildingCount[(int)building.Type]--;

            if (building.Type == BuildingType.Warehouse)
                Warehouse -= 20;
        }
    }

	public bool IsBuilt(BuildingType bt)
	{
		return BuildingCount[(int)bt] > 0;
	}

    /// <summary>
    /// Scans only Objects, not Buildings, and skips entries without a Character. Distance is full
    /// 3D, so height difference counts toward range. UpdateCosts passes float.MaxValue to count
    /// every friendly unit.
    /// </summary>
    public List<GameObject> FindSameTeam(Vector3 pos, int team, float range)
    {
        List<GameObject> objs = new List<GameObject>();

        foreach (GameObject go in Objects)
        {
            Character ch = go.GetComponent<Character>();

            if (ch == null)
                continue;

            float d = Vector3.Distance(pos, go.transform.position);

            if (ch.Team == team && d <= range)
            {
                objs.Add(go);
            }
        }

        return objs;
    }

    /// <summary>
    /// Collects hostile units first, then hostile buildings, within range. An entry is kept when
    /// its Character type equals canAttack, or for any type when canAttack is LandAndAir.
    /// </summary>
    public List<GameObject> FindOppositeTeam(Vector3 pos, int team, float range, CharacterType canAttack)
    {
        List<GameObject> objs = new List<GameObject>();

        foreach (GameObject go in Objects)
        {
            Character ch = go.GetComponent<Character>();

            if (ch == null)
                continue;

            float d = Vector3.Distance(pos, go.transform.position);

            if (ch.Team != team && d <= range)
            {
                if (canAttack == CharacterType.LandAndAir || canAttack == ch.Type)
                {
                    objs.Add(go);
                }
            }
        }

        foreach (GameObject go in Buildings)
        {
            Character ch = go.GetComponent<Character>();

            if (ch == null)
                continue;

            float d = Vector3.Distance(pos, go.transform.position);

            if (ch.Team != team && d <= range)
            {
                if (canAttack == CharacterType.LandAndAir || canAttack == ch.Type)
                {
                    objs.Add(go);
                }
            }
        }

        return objs;
    }

    /// <summary>
    /// Keeps same-team units that Line3.Contains accepts and whose Line3 distance is strictly
    /// between 0 and range. A unit at distance exactly 0 is left out.
    /// </summary>
    public List<GameObject> FindBlocking(Line3 line, int team, float range)
    {
        List<GameObject> objs = new List<GameObject>();

        foreach (GameObject go in Objects)
        {
            Character ch = go.GetComponent<Character>();

            if (ch == null)
                continue;

            float d = line.Distance(go.transform.position);

            if (ch.Team == team && d < range && d > 0.0f && line.Contains(go.transform.position))
            {
                objs.Add(go);
            }
        }

        return objs;
    }

    /// <summary>
    /// The target is a fixed offset from the current position. The step length is the length of dir
    /// times distance, because dir is not normalised here.
    /// </summary>
    public void MoveDirection(GameObject obj, Vector3 dir, float distance)
    {
        Movable movable = obj.GetComponent<Movable>();

        movable.SetTargetPos(obj.transform.position + dir * distance);
    }

    /// <summary>
    /// Checks a 5-unit corridor ahead of obj. Each friendly unit within 1 of that line is sent one
    /// step along its own forward plus a random direction whose x and z are both non-negative.
    /// </summary>
    public void FreeWay(GameObject obj)
    {
        Character ch = obj.GetComponent<Character>();
        Line3 line = new Line3(obj.transform.position, obj.transform.position + obj.transform.forward * 5.0f);

        List<GameObject> objs = FindBlocking(line, ch.Team, 1.0f);

        foreach (GameObject go in objs)
        {
            if (obj != go)
            {
                Vector3 rand = new Vector3(Random.Range(0f, 1f), 0, Random.Range(0f, 1f));
                MoveDirection(go, go.transform.forward + rand.normalized, 1.0f);
            }
        }
    }

    /// <summary>
    /// Starts a wave only when less than half the interval remains, so it serves both as the
    /// timer's trigger at zero and as an early call. For example, with a total of 140, a call at
    /// AttackTime 60 spawns and a call at 80 does nothing. The interval shrinks before AttackTime
    /// is reset, so the next countdown already uses the shorter total.
    /// </summary>
    public void CallWave()
    {
        if (AttackTime < 0.5f * AttackTimeTotal)
        {
            if (AttackTimeTotal > 30.0f)
                AttackTimeTotal -= 10.0f;
            AttackTime = AttackTimeTotal;

            EnemyCount += 1;
            CurrentWave += 1;
            CanUpdateAds = true;

            Tutorial tutorial = this.gameObject.GetComponent<Tutorial>();
            tutorial.HideWaveTutorial();
            tutorial.ShowShootTutorial();

            // Each spawned enemy is registered through AddObject so the team and range queries and
            // the victory check see it.
            for (int i = 0; i < EnemyCount; i++)
            {
                GameObject spawnPoint = EnemySpawnPoints[Random.Range(0, EnemySpawnPoints.Count)];
                GameObject enemy = Enemies[Random.Range(0, Enemies.Count)];

                GameObject instance = (GameObject)Instantiate(enemy, spawnPoint.transform.position, spawnPoint.transform.rotation);
                AddObject(instance);
            }
        }
    }

    public void Shoot(bool value)
    {
        ShootRocket = value;
    }

    /// <summary>
    /// Loads the scene at build index 0.
    /// </summary>
    public void LoadMainMenu()
    {
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Reloads the current scene; the static AdsInited flag survives, so ads are not initialised
    /// again.
    /// </summary>
    public void RestartGame()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    public void WatchMovie()
    {
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }

        Energy += 500;
    }

	public GameObject GetBaracksPanel()
	{
		return BarracksPanel;
	}

	public GameObject GetLightCannonPanel()
	{
		return LightCannonPanel;
	}

	public GameObject GetMissileTurretSmallPanel()
	{
		return MissileTurretSmallPanel;
	}

	public GameObject GetMissileTurretMediumPanel()
	{
		return MissileTurretMediumPanel;
	}

	public GameObject GetInfoPanel()
	{
		return InfoPanel;
	}

    public GameObject GetActiveMenu()
    {
        return ActiveMenu;
    }

    public void SetActiveMenu(GameObject menu)
    {
        ActiveMenu = menu;
    }

    /// <summary>
    /// Counts a point as walkable ground only if a navmesh sample within 0.2 lies less than 0.01
    /// away horizontally. The vertical offset is ignored. Update uses this to tell ground taps from
    /// taps on units or buildings.
    /// </summary>
    bool OnNavMesh(Vector3 point)
    {
        NavMeshHit hit;
        bool found = NavMesh.SamplePosition(point, out hit, 0.2f, NavMesh.AllAreas);

        if (found)
        {
            float dx = hit.position.x - point.x;
            float dz = hit.position.z - point.z;
            float distance = Mathf.Sqrt(dx * dx + dz * dz);

            return distance < 0.01f;
        }

        return false;
    }

    /// <summary>
    /// True only in the frame a touch or left click begins, so holding the input does not repeat
    /// the action.
    /// </summary>
    bool Touched()
    {
        if (Application.isMobilePlatform)
        {
            return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
        }
        else
        {
            return Input.GetMouseButtonDown(0);
        }
    }

    /// <summary>
    /// Returns the screen origin when no input is found; Update calls it only after Touched has
    /// reported a new press.
    /// </summary>
    Vector2 TouchPos()
    {
        if (Application.isMobilePlatform)
        {
            if (Input.touchCount > 0)
                return new Vector2(Input.touches[0].position.x, Input.touches[0].position.y);
        }
        else if (Input.GetMouseButtonDown(0))
        {
            return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        return new Vector2();
    }

    /// <summary>
    /// Uses the EventSystem's current selection as the UI test, not a pointer-over-UI check.
    /// </summary>
    bool UITouched()
    {
        return EventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>().currentSelectedGameObject != null;
    }

    /// <summary>
    /// The branch order sets priority. An armed rocket shot with at least 20 energy wins. Otherwise
    /// a tap off the navmesh acts on the object hit. A tap on the navmesh gives a move order, else
    /// places a pending building, else sets a rally point. The three per-frame updates run whether
    /// or not there was input.
    /// </summary>
    void Update()
    {
        if (Touched() && !UITouched())
        {
            Vector2 pos = TouchPos();

            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 200.0f))
            {
                bool onNavMesh = OnNavMesh(hit.point);

                if (ShootRocket && Energy >= 20.0f)
                {
                    StartCoroutine(WaitShoot(hit, onNavMesh));
                }
                else if (!onNavMesh)
                {
					GameObject obj = hit.transform.gameObject;
					Movable movable = obj.GetComponent<Movable>();
                    Character clicked = obj.GetComponent<Character>();

                    // Friend or foe for the clicked unit is decided by the Character on this
                    // object.
                    Character character = GetComponent<Character>();

                    Building building = obj.GetComponent<Building>();

                    if (movable != null)
                    {
                        if (clicked.Team == character.Team)
                        {
                            // SetSelected reports the resulting state. A Grabbed unit stays
                            // selected after SetTargetCh gives an order, and UngrabOther releases
                            // the grab on every other selected unit.
                            eSelection selection = movable.SetSelected(true);

                            if (selection == eSelection.Selected)
                            {
                                SelectedObjects.Add(obj);
                            }
                            else if (selection == eSelection.Deselected)
                            {
                                SelectedObjects.Remove(obj);
                            }

                            if (selection == eSelection.Grabbed)
                            {
                                UngrabOther(obj);
                            }
                        }
                        else
                        {
                            // A tap on a hostile unit orders the current selection toward that
                            // unit's position.
                            SetTargetCh(hit.transform.position);
                        }
                    }
                    else if (building != null)
                    {
						// Opening a building's menu also closes the build panel.
						building.ShowMenu();
						BuildPanel.SetActive(false);
                    }
                }
                else
                {
                    // The rally-point target is read only from the barracks panel's
                    // LinkedBuilding.
                    BuildPanel buildPanel = BuildPanel.GetComponent<BuildPanel>();
                    LinkedBuilding linkedTo = BarracksPanel.GetComponent<LinkedBuilding>();


                    if (SelectedObjects.Count > 0)
                    {
                        SetTargetCh(hit.point);
                    }
                    else if (buildPanel.SelectedObject != null)
                    {
                        // The building is tilted to the surface normal and raised by the y
                        // position stored on the prefab.
                        Quaternion rot = Quaternion.FromToRotation(Vector3.up, hit.normal);
						GameObject go = (GameObject)Instantiate(buildPanel.SelectedObject, 
							new Vector3(hit.point.x, hit.point.y + buildPanel.SelectedObject.transform.position.y, hit.point.z), rot);

                        // The instance is created first and then tested, and it is destroyed if
                        // its bounds overlap any registered building. Energy is charged only on
                        // success. Clearing SelectedObject ends placement, so the next ground tap
                        // does not build again.
                        if (CanBuildNoObstacle(go))
                        {
                            AddBuilding(go);

                            Building selectedBuilding = buildPanel.SelectedObject.GetComponent<Building>();
                            if (selectedBuilding != null)
                                Energy -= selectedBuilding.EnergyCost;

                            buildPanel.SelectedObject = null;
                        }
                        else
                        {
                            CannotBuild.SetActive(true);
                            Destroy(go);
                        }
                    }
                    else if (linkedTo != null && linkedTo.TargetPoint != null)
                    {
                        // Offset 0.05 along the normal and faced into the surface. Clearing
                        // TargetPoint stops later ground taps from moving it.
                        linkedTo.TargetPoint.position = hit.point + hit.normal * 0.05f;
                        linkedTo.TargetPoint.forward = -hit.normal;

                        linkedTo.TargetPoint = null;
                    }
                }
            }
        }

        UpdateCosts();
        UpdateAds();
        UpdateAttack();
    }

    /// <summary>
    /// Charges 20 energy and disarms ShootRocket before the first yield, so the next tap is not
    /// another volley. It then launches 5 rockets 0.4 s apart, about 1.6 s in all, from half a unit
    /// ahead of this object. Each rocket gets random x and z in [-1, 1] with -10 y. A ground tap
    /// aims it at the hit point; otherwise it is aimed at the hit transform with the extra true
    /// flag.
    /// </summary>
    IEnumerator WaitShoot(RaycastHit hit, bool onNavMesh)
    {
        Energy -= 20.0f;
        ShootRocket = false;

        for (int i = 0; i < 5; i++)
        {
            GameObject rocket = (GameObject)Instantiate(Rocket, transform.position + transform.forward * 0.5f, transform.rotation);
            Character chMain = GetComponent<Character>();

            Rocket rocketComp = rocket.GetComponent<Rocket>();

            float px = (Random.Range(0f, 1f) * 2 - 1);
            float pz = (Random.Range(0f, 1f) * 2 - 1);

            if (onNavMesh)
                rocketComp.Init(hit.point, rocket.transform.forward * 5.0f, new Vector3(px, -10.0f, pz), chMain.Team);
            else
                rocketComp.Init(hit.transform, rocket.transform.forward * 5.0f, new Vector3(px, -10.0f, pz), chMain.Team, true);
            yield return new WaitForSeconds(0.4f);
        }
    }

	/// <summary>
	/// Energy regenerates at 5·ln(n+1) per second for n energy blocks. No blocks give 0, one gives
	/// about 3.47/s and three give about 6.93/s, so each extra block adds less.
	/// </summary>
	void UpdateCosts()
	{
		int energyBlocks = Mathf.Max(0, BuildingCount[(int)BuildingType.EnergyBlock]);
		Energy += 5.0f * Mathf.Log(energyBlocks + 1) * Time.deltaTime;
		
		EnergyText.text = "Max Energy\n" + (int)Energy;
		WarehouseText.text = "Max Supply\n" + WarehouseUsed + "/" + Warehouse;

        ScoreText.text = "Score " + Score;

        Character ch = GetComponent<Character>();

        // Defeat requires no energy block, no command center, under 200 energy and no friendly
        // unit left anywhere. GameOver is re-activated every frame while this holds.
        if (!IsBuilt(BuildingType.EnergyBlock) && !IsBuilt(BuildingType.CommandCenter) && Energy < 200)
        {
            List<GameObject> objs = FindSameTeam(new Vector3(), ch.Team, float.MaxValue);

            if (objs.Count == 0)
            {
                GameOver.SetActive(true);
            }
        }

        // Victory needs the last wave to have been called and no hostile unit or building left
        // that the player's Character type can attack. Hostiles it cannot attack do not block
        // completion.
        if (CurrentWave > EnemyWaves)
        {
            List<GameObject> objsO = FindOppositeTeam(new Vector3(), ch.Team, float.MaxValue, ch.CanAttack);

            if (objsO.Count == 0)
            {
                // Writes the next scene index to LevelUnlocked only for scenes below index 7, and
                // only if that raises the stored value. LevelManager reads the same key to decide
                // which buttons stay enabled.
                if (Application.loadedLevel < 7)
                {
                    int level_unlocked = PlayerPrefs.GetInt("LevelUnlocked", 1);

                    if (level_unlocked < Application.loadedLevel + 1)
                    {
                        PlayerPrefs.SetInt("LevelUnlocked", Application.loadedLevel + 1);
                    }

                }

                LevelComplete.SetActive(true);
            }
        }
    }

    /// <summary>
    /// After each wave the counter runs from 1. When its whole-second value hits 60, about 59 s
    /// later, an ad is shown if one is ready, and the timer disarms until the next wave.
    /// </summary>
    void UpdateAds()
    {
        if (Premium)
            return;
        
        if (!CanUpdateAds)
            return;

        int i = (int)AdsTime;

        if ((i % 60) == 0)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }

            AdsTime = 1.0f;
            CanUpdateAds = false;
        }

        AdsTime += Time.deltaTime;
    }

    /// <summary>
    /// Does nothing until the Tutorial reports the game has started. The circular image fills from
    /// 0 to 1 over the countdown: 35 s left of 140 gives 0.75. At zero CallWave always starts a
    /// wave, since 0 is below half of any total of at least 30.
    /// </summary>
    void UpdateAttack()
    {
        Tutorial tutorial = this.gameObject.GetComponent<Tutorial>();

        if (!tutorial.GetStartedGame())
            return;

        AttackTime -= Time.deltaTime;

        Image img = Circular.GetComponent<Image>();
        img.fillAmount = 1.0f - AttackTime / AttackTimeTotal;

        if (AttackTime <= 0)
        {
            CallWave();
        }
    }

    /// <summary>
    /// Compares axis-aligned collider bounds, so a tilted placement can be rejected even where the
    /// meshes do not touch. The candidate is not yet in Buildings, so it is never tested against
    /// itself. Every registered building needs a Collider.
    /// </summary>
    bool CanBuildNoObstacle(GameObject go)
    {
        bool valid = true;
        Bounds bounds = go.GetComponent<Collider>().bounds;

        foreach (GameObject building in Buildings)
        {
            valid = valid && !(building.GetComponent<Collider>().bounds.Intersects(bounds));
        }

        return valid;
    }

    /// <summary>
    /// Clears the grab on every other selected unit.
    /// </summary>
    void UngrabOther(GameObject grabbed)
    {
        foreach (GameObject go in SelectedObjects)
        {
            if (go != grabbed)
            {
                Movable move = go.GetComponent<Movable>();
                move.SetGrabbed(false);
            }
        }
    }

    /// <summary>
    /// Spreads the selected units over a 60° arc around target so they do not stack on one point.
    /// The radius is 1.5/π times the summed x+z bound sizes, so more or larger units spread wider;
    /// three 1×1 units give size 6 and a radius of about 2.86. Afterwards only a grabbed unit stays
    /// selected.
    /// </summary>
    void SetTargetCh(Vector3 target)
    {
        float size = 0;
        Vector3 pos = new Vector3();

        foreach (GameObject obj in SelectedObjects)
        {
            Collider collider = obj.GetComponent<Collider>();

            pos += obj.transform.position;
            size += collider.bounds.size.x + collider.bounds.size.z;
        }

        pos /= SelectedObjects.Count;

        Vector3 dirTotal = (target - pos).normalized;
        // The horizontal perpendicular of dirTotal, used only by AngleComparer to order the units
        // from one side to the other.
        Vector3 dirRight = new Vector3(-dirTotal.z, dirTotal.y, dirTotal.x);

        float radius = (size / Mathf.PI) * 3.0f / 2.0f;

        float deg = 60.0f;
        float current = -deg / 2.0f;
        // Angular gap between neighbours. Four units get 20°, giving offsets of -30, -10, 10 and
        // 30 degrees.
        float step = deg / (SelectedObjects.Count - 1);

        GameObject grabbed = null;

        SelectedObjects.Sort(new AngleComparer(target, dirRight));
        foreach (GameObject obj in SelectedObjects)
        {
            Quaternion rot = Quaternion.AngleAxis(current, Vector3.up);
            Vector3 dir = rot * dirTotal;

            // At 0° the offsets cancel and the unit goes exactly to target. At ±30° the point
            // shifts about 0.52·radius, mostly sideways and slightly past target.
            Vector3 newTarget = target - dir * radius + dirTotal * radius;

            Movable movable = obj.GetComponent<Movable>();
            if (movable != null)
            {
                movable.SetTargetPos(newTarget);

                if (movable.IsGrabbed())
                {
                    grabbed = obj;
                }
                else
                {
                    movable.SetSelected(false);
                }
            }

            current += step;
        }

        SelectedObjects.RemoveAll(obj => obj != grabbed);
    }

    /// <summary>
    /// Moves every selected unit by the same offset, so the group keeps its shape and its centroid
    /// lands on target. Deselected units are collected first and removed afterwards, because the
    /// list cannot change while it is enumerated.
    /// </summary>
    void SetTarget(Vector3 target)
    {
        Vector3 pos;
        pos = new Vector3();

        foreach (GameObject obj in SelectedObjects)
        {
            pos += obj.transform.position;
        }

        pos /= SelectedObjects.Count;

        Vector3 direction = target - pos;

        List<GameObject> deselected = new List<GameObject>();

        foreach (GameObject obj in SelectedObjects)
        {
            Movable movable = obj.GetComponent<Movable>();

            if (movable != null)
            {
                movable.SetTargetPos(obj.transform.position + direction);

                if (!movable.IsGrabbed())
                {
                    movable.SetSelected(false);
                    deselected.Add(obj);
                }
            }
        }

        foreach (GameObject obj in deselected)
        {
            SelectedObjects.Remove(obj);
        }
    }
}

/// <summary>
/// Orders units largest-first by the dot product of their unit direction to the target with the
/// side vector, so List.Sort lines them up from one side to the other.
/// </summary>
class AngleComparer : IComparer<GameObject>
{
    Vector3 Target;
    Vector3 Direction;

    public AngleComparer(Vector3 target, Vector3 dir)
    {
        Target = target;
        Direction = dir;
    }

    public int Compare(GameObject x, GameObject y)
    {
        Vector3 dx = (Target - x.transform.position).normalized;
        Vector3 dy = (Target - y.transform.position).normalized;

        float cx = Vector3.Dot(dx, Direction);
        float cy = Vector3.Dot(dy, Direction);

        return cx < cy ? 1 : cx == cy ? 0 : -1 ;
    }
}
