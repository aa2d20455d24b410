/*
 * Runs one placed building from construction to sale. Start caches child points and UI panels and
 * swaps every child renderer to a build shader. Update then raises the shader's _Height until it
 * reaches the collider height, restores the original shader and registers the building with
 * GameManager. After that the building regenerates health, shows a fire effect below 75% health,
 * and lets Spawn queue one unit at a time through WaitSpawn, paying supply and energy when the
 * unit appears. Upgrade swaps it for NextUpgrade at the cost difference, and Destroy sells it for
 * a refund scaled by health.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Building : MonoBehaviour 
{
    public string MenuName;
    public List<GameObject> SpawnableObjects;
    public float BuildTime = 2.0f;
    public bool IsBuilding;
    public float SpawnTime = 3.0f;
    public BuildingType Type;
    public List<BuildingType> Dependecies;
    public int EnergyCost;
    public Slider SpawnBar;
    public GameObject NextUpgrade; 

    private Transform TargetPoint;
    private float CurrentSpawnTime;
    private Shader RunShader;
    private float Height;
    private float MaxHeight;
    private GameObject Menu;
    private GameObject FireEffect;
    private Transform Spawnpoint;
    private GameObject IncreaseSupply;
    private GameObject IncreaseEnergy;
    private bool CanSpawn;
    private bool IsSpawning;


	// Use this for initialization
	void Start () 
    {
        Spawnpoint = transform.FindChild("Spawnpoint");
        TargetPoint = transform.FindChild("TargetPoint");

        IncreaseSupply = GameManager.Instance.GetBaracksPanel().transform.FindChild("IncreaseSupply").gameObject;
        IncreaseSupply.SetActive(false);
        IncreaseEnergy = GameManager.Instance.GetBaracksPanel().transform.FindChild("IncreaseEnergy").gameObject;
        IncreaseEnergy.SetActive(false);

        if (TargetPoint != null)
        {
            // The target point is detached so it keeps its world position apart from the building.
            // It stays hidden until ShowMenu runs, and Destroy removes it separately because it is
            // no longer a child.
            TargetPoint.SetParent(null);
            TargetPoint.gameObject.SetActive(false);
        }

        this.FireEffect = transform.FindChild("Fire").gameObject;
        this.FireEffect.SetActive(false);

        // The normal shader is saved before the build shader replaces it, so construction can
        // restore it.
        RunShader = GetComponent<Renderer>().material.shader;
        Utils.SetShaderInChildren(gameObject, Shader.Find("Custom/Builder"));
        Height = 0.0f;
        IsBuilding = true;
        Utils.SetShaderParamInChildren(gameObject, "_Height", Height);
        // The build runs up to the collider's world-space height.
        MaxHeight = GetComponent<BoxCollider>().bounds.size.y;

        switch(MenuName)
        {
            case "BaracksPanel":
                Menu = GameManager.Instance.GetBaracksPanel();
                break;
            case "LightCannon":
                Menu = GameManager.Instance.GetLightCannonPanel();
                break;
            case "MissileTurretSmall":
                Menu = GameManager.Instance.GetMissileTurretSmallPanel();
                break;
            case "MissileTurretMedium":
                Menu = GameManager.Instance.GetMissileTurretMediumPanel();
                break;
            // Any other menu name falls back to the general info panel.
            default:
                
                Menu = GameManager.Instance.GetInfoPanel();
                break;
        }

        CanSpawn = false;

        if (SpawnBar != null)
        {
            GameObject healthbars = GameObject.Find("HealthBars");
            // Each building clones the bar prefab so it has its own bar under HealthBars.
            SpawnBar = Instantiate<Slider>(SpawnBar);
            SpawnBar.transform.SetParent(healthbars.transform);
            SpawnBar.transform.localScale = Vector3.one;
            SpawnBar.gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (IsBuilding)
        {
            if (Height < MaxHeight)
            {
                Utils.SetShaderParamInChildren(gameObject, "_Height", Height);
                // Height grows at MaxHeight / BuildTime per second; a height of 4 with BuildTime 2
                // rises 2 per second and finishes after about 2 seconds. The shader gets the value
                // before the increment, so the last step lands in the else branch.
                Height += MaxHeight / BuildTime * Time.deltaTime;
            }
            else
            {
                Utils.SetShaderInChildren(gameObject, RunShader);
                IsBuilding = false;
                // This branch runs once, because IsBuilding is cleared just above.
                GameManager.Instance.IncrBuilding(this.Type);

                switch(Type)
                {
                    case BuildingType.Warehouse:
                        GameManager.Instance.IncrWarehouse(20);
                        break;
                    case BuildingType.LightCannon:
                    case BuildingType.MissileTurretSmall:
                        Camera.main.GetComponent<Tutorial>().SetHaveDefense();
                        Camera.main.GetComponent<Tutorial>().ShowWaveTutorial();
                        break;
                }

                // Spawning is allowed only from this point on.
                CanSpawn = true;

                Camera.main.GetComponent<Tutorial>().HaveBuilding();
            }
        }
        if(IsSpawning)
        {
            // Once built, Height equals at least MaxHeight, so the bar sits over the building's
            // top.
            Vector2 pos = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, Height, 0));
            RectTransform rt = SpawnBar.GetComponent<RectTransform>();
            rt.position = new Vector3(pos.x, pos.y + rt.sizeDelta.y / 2, rt.position.z);

            // The bar fills from 0 to 1 over SpawnTime.
            SpawnBar.value = CurrentSpawnTime / SpawnTime;
            CurrentSpawnTime += Time.deltaTime;
        }
        
        Health hl = GetComponent<Health>();
        this.FireEffect.SetActive(hl.GetPercent() < 0.75f);
        if(hl.GetPercent() < 1.0f)
        {
            // Below full health the building regains 4 health units per second.
            hl.IncrValue(Time.deltaTime * 4);
        }
	}

    public void Spawn(int goIndex)
    {
        // CanSpawn is false during construction and while a unit is queued, so further requests
        // are ignored silently.
        if (CanSpawn)
        {
            Character ch = SpawnableObjects[goIndex].GetComponent<Character>();
            // Supply is checked first: with 18 used, a cost of 3 and a warehouse of 20, the supply
            // hint appears instead.
            if (GameManager.Instance.WarehouseUsed + ch.SupplyCost <= GameManager.Instance.Warehouse)
            {
                if (ch.EnergyCost <= GameManager.Instance.Energy)
                {
                    // Costs are checked here but deducted only when the unit appears, in
                    // WaitSpawn.
                    StartCoroutine(WaitSpawn(goIndex, ch));
                }
                else
                {
                    IncreaseEnergy.SetActive(true);
                }
            }
            else
            {
                IncreaseSupply.SetActive(true);
            }
        }
    }

    public void Upgrade()
    {
        Building b = NextUpgrade.GetComponent<Building>();
        int costDelta = b.EnergyCost - this.EnergyCost;
        // The comparison is strict: upgrading from cost 60 to 100 needs more than 40 energy, so
        // exactly 40 is not enough.
        if (GameManager.Instance.Energy > costDelta)
        {
            GameObject upg = (GameObject)Instantiate(NextUpgrade, transform.position, transform.rotation);
            // The replacement takes this building's place in GameManager before this object is
            // destroyed.
            GameManager.Instance.Remove(gameObject);
            GameManager.Instance.AddBuilding(upg);
            GameManager.Instance.Energy -= costDelta;

            // The spawn bar, the detached target point and the health bar are separate objects,
            // so they must be destroyed explicitly, as in Destroy.
            if (SpawnBar != null)
            {
                Destroy(SpawnBar.gameObject);
            }
            if (TargetPoint != null)
            {
                Destroy(TargetPoint.gameObject);
            }
            Destroy(GetComponent<Health>().HealthBar.gameObject);
            Destroy(gameObject);
        }
    }

    IEnumerator WaitSpawn(int goIndex, Character ch)
    {       
        CanSpawn = false;
        IsSpawning = true;
        CurrentSpawnTime = 0.0f;
        SpawnBar.gameObject.SetActive(true);
        yield return new WaitForSeconds(SpawnTime);
        CanSpawn = true;
        IsSpawning = false;
        SpawnBar.gameObject.SetActive(false);
        // The unit faces from the spawn point toward the detached target point and is sent there.
        Vector3 forward = TargetPoint.transform.position - Spawnpoint.transform.position;
        GameObject go = (GameObject)Instantiate(SpawnableObjects[goIndex], Spawnpoint.transform.position, Quaternion.LookRotation(forward));
		go.GetComponent<Movable> ().SetTargetPos (TargetPoint.transform.position);
        GameManager.Instance.AddObject(go);
        // Supply and energy are charged only after the delay, when the unit exists.
        GameManager.Instance.WarehouseUsed += ch.SupplyCost;
        GameManager.Instance.Energy -= ch.EnergyCost;
        Camera.main.GetComponent<Tutorial>().SetHaveDefense();
    }

    public void ShowMenu()
    {
        // Clicks during construction open nothing.
        if (!IsBuilding)
        {
            // Any open menu is closed first, along with its linked building's target point, so
            // only one menu is shown.
            if (GameManager.Instance.GetActiveMenu() != null)
            {
                LinkedBuilding lbl = GameManager.Instance.GetActiveMenu().GetComponent<LinkedBuilding>();
                if (lbl != null)
                {
                    lbl.HideTargetPoint();
                }
                GameManager.Instance.GetActiveMenu().SetActive(false);
            }

            LinkedBuilding b = Menu.GetComponent<LinkedBuilding>();
            if (b!=null)
            {
                b.SetBuilding(this);
            }
            Tutorial t = Camera.main.GetComponent<Tutorial>();
            t.SetButtonsActive(false);
            IncreaseEnergy.SetActive(false);
            IncreaseSupply.SetActive(false);

            GameManager.Instance.SetActiveMenu(Menu);
            Menu.SetActive(true);

            if (TargetPoint != null)
            {
                TargetPoint.gameObject.SetActive(true);
            }

            t.HideMenuTutorial();
        }
    }

    public void Destroy()
    {
        Health hl = GetComponent<Health>();
        GameManager.Instance.Remove(gameObject);
        // The refund is half the cost scaled by health; at 80% health with EnergyCost 100, it
        // returns 0.8 × 100 / 2 = 40.
        GameManager.Instance.Energy += hl.GetPercent() * EnergyCost / 2;
        if (SpawnBar != null)
        {
            Destroy(SpawnBar.gameObject);
        }
        if (TargetPoint != null)
        {
            Destroy(TargetPoint.gameObject);
        }
        Destroy(hl.HealthBar.gameObject);
        Destroy(gameObject);
    }

    public float PercentBuilt()
    {
        // Height can pass MaxHeight on the last build step, so this can slightly exceed 1.
        return Height / MaxHeight;
    }

    public Transform GetTargetPoint()
    {
        return TargetPoint;
    }
}
