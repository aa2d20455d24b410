/*
 * Plays one randomly chosen hit particle effect on demand and deactivates each effect object once
 * its particle system stops. Hide turns all of them off at start and on death.
 */
using UnityEngine;
using System.Collections.Generic;

public class Impact : MonoBehaviour {

    public List<GameObject> Impacts;

    void Start()
    {
        Hide();
    }

    void Update()
    {
        foreach (GameObject impact in Impacts)
        {
            if (impact.GetComponent<ParticleSystem>().isStopped)
            {
                impact.SetActive(false);
            }
        }
    }

    public void Show()
    {
        GameObject impact = Impacts[Random.Range(0, Impacts.Count)];

        impact.SetActive(true);
        impact.GetComponent<ParticleSystem>().Play();
    }

    public void Hide()
    {
        foreach (GameObject impact in Impacts)
        {
            impact.SetActive(false);
        }
    }
}
