/*
 * Tracks an object's hit points and drives a screen-space health bar cloned under the scene's
 * HealthBars object. Each frame the bar follows a point one collider height above the object's
 * pivot. Its fill shades from dark red when empty to green when full. During construction it shows
 * the lower of build progress and health. ReceiveDamage plays an Impact effect; at zero it
 * unregisters the object, rewards kills of enemy movable units and destroys the object and its
 * bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class Health : MonoBehaviour 
{
    public int MaxValue = 100;
    public int BarLength = 120;
    public Slider HealthBar;

    float Value;
    float Height;

    bool Dead;

	void Start () 
    {
        Height = this.GetComponent<BoxCollider>().bounds.size.y;
        Value = MaxValue;

        Dead = false;

        if (HealthBar != null)
        {
            GameObject healthBars = GameObject.Find("HealthBars");

            // The prefab reference is replaced by a fresh instance, so each object owns its bar
            // and later Destroy calls affect only that copy.
            HealthBar = Instantiate(HealthBar);
            HealthBar.transform.SetParent(healthBars.transform, false);
            HealthBar.transform.localScale = Vector3.one;

            RectTransform rt = HealthBar.GetComponent<RectTransform>();

            rt.sizeDelta = new Vector2(BarLength, rt.sizeDelta.y);
        }
	}
	
    void Update()
    {
        Building building = gameObject.GetComponent<Building>();

        Vector2 pos = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0.0f, Height, 0.0f));
        float percent = Mathf.Clamp(Value / MaxValue, 0.0f, 1.0f);

        if (building != null && building.IsBuilding)
        {
            percent = Mathf.Min(building.PercentBuilt(), percent);
        }

        if (HealthBar != null)
        {
            
            HealthBar.value = percent;
            
            RectTransform rt = HealthBar.GetComponent<RectTransform>();
            rt.position = new Vector3(pos.x, pos.y, rt.position.z);

            Image[] imgs = HealthBar.GetComponentsInChildren<Image>();
            if (imgs.Length > 1)
            {
                Image img = imgs[1];

                img.color = new Color(Mathf.Lerp(0.5f, 0.0f, percent), Mathf.Lerp(0.0f, 0.5f, percent), 0.0f, img.color.a);
            }
        }
    }

	public void ReceiveDamage(int amount)
	{
        Value -= amount;

        if (Value <= 0)
        {
            GameManager.Instance.Remove(gameObject);
            Movable movable = GetComponent<Movable>();

            if (movable != null)
            {
                Character main = Camera.main.GetComponent<Character>();
                Character ch = GetComponent<Character>();

                // Dead stops the reward being paid twice if damage lands again during the 2.5 s
                // before destruction. An enemy with EnergyCost 150 yields 15 score and 75 energy,
                // by integer division.
                if (main.Team != ch.Team && !Dead)
                {
                    GameManager.Instance.IncrScore(ch.EnergyCost / 10);
                    GameManager.Instance.Energy += ch.EnergyCost / 2;
                    Dead = true;
                }

                movable.SetDead();

                if (HealthBar != null)
                {
                    Destroy(HealthBar.gameObject, 2.5f);
                }
                Destroy(gameObject, 2.5f);
            }
            else
            {
                if (HealthBar != null)
                {
                    Destroy(HealthBar.gameObject);
                }
                Destroy(gameObject);
            }

            Impact impact = GetComponent<Impact>();

            if (impact != null)
            {
                impact.Hide();
            }
        }
        else
        {
            Impact impact = GetComponent<Impact>();

            if (impact != null)
            {
                impact.Show();
            }
        }
	}

	public float GetPercent()
	{
		return Value / MaxValue;
	}

	public void IncrValue(float value)
	{
		Value += value;
	}
}
