/*
 * Helper actions for LevelController. They copy the scene's tagged lock, key, energy, artefact and
 * arrow objects back into its data arrays, rebuild the level, or wipe every generated object and
 * the maze floor. Each Update method handles one tag, and UpdateAll runs the same five steps in
 * turn. Clear followed by Recreate gives a fresh build, because BuildLevel alone adds to what is
 * already in the scene.
 */
using UnityEngine;

public class LevelControllerHelper : MonoBehaviour
{
    public LevelController lvlController;
    /// <summary>
    /// Not read by any method here.
    /// </summary>
    public FirebaseDataManager jsonTest;

    public GameObject[] locks;
    public GameObject[] keys;
    public GameObject[] energy;
    public GameObject[] artefacts;
    public GameObject[] arrows;


    public void UpdateLocks()
    {
       // Takes a new snapshot of every object tagged Lock each time, so objects added or removed
       // by hand are picked up.
       locks = GameObject.FindGameObjectsWithTag("Lock");
        // locksData must already exist, because its Length is read before any reallocation. The
        // array is replaced only when the count changes. Otherwise the existing entries are
        // overwritten in place.
        if(lvlController.locksData.Length != locks.Length)
        {
            lvlController.locksData = new LevelController.objClass[locks.Length];
        }
        for (int i = 0; i < locks.Length; i++)
        {
            // A freshly allocated array holds only nulls, so each slot gets an entry before it is
            // written.
            if (lvlController.locksData[i] == null) lvlController.locksData[i] = new LevelController.objClass();
            lvlController.locksData[i].position = locks[i].transform.position;
            // The cast drops the fraction: a Y angle of 89.7 is stored as 89.
            lvlController.locksData[i].orientation = (int)locks[i].transform.eulerAngles.y;

        }


    }

    public void UpdateKeys()
    {
        // Same rules as UpdateLocks for the Key tag. LevelController places keys without rotation,
        // but the angle is still recorded.
        keys = GameObject.FindGameObjectsWithTag("Key");
        if (lvlController.keyData.Length != keys.Length)
        {
            lvlController.keyData = new LevelController.objClass[keys.Length];
        }
        for (int i = 0; i < keys.Length; i++)
        {
            if (lvlController.keyData[i] == null) lvlController.keyData[i] = new LevelController.objClass();
            lvlController.keyData[i].position = keys[i].transform.position;
            lvlController.keyData[i].orientation = (int)keys[i].transform.eulerAngles.y;

        }
    }

    public void UpdateEnergy()
    {
        // Same rules as UpdateLocks for the Energy tag. The count decides whether energyData is
        // reallocated.
        energy = GameObject.FindGameObjectsWithTag("Energy");
        if (lvlController.energyData.Length != energy.Length)
        {
            lvlController.energyData = new LevelController.objClass[energy.Length];
        }
        for (int i = 0; i < energy.Length; i++)
        {
            if (lvlController.energyData[i] == null) lvlController.energyData[i] = new LevelController.objClass();
            lvlController.energyData[i].position = energy[i].transform.position;
            lvlController.energyData[i].orientation = (int)energy[i].transform.eulerAngles.y;

        }
    }

    public void UpdateArtefacts()
    {
        // Same rules as UpdateLocks for the Artefact tag, the one Collisions counts on pickup.
        artefacts = GameObject.FindGameObjectsWithTag("Artefact");
        if (lvlController.artefactData.Length != artefacts.Length)
        {
            lvlController.artefactData = new LevelController.objClass[artefacts.Length];
        }
        for (int i = 0; i < artefacts.Length; i++)
        {
            if (lvlController.artefactData[i] == null) lvlController.artefactData[i] = new LevelController.objClass();
            lvlController.artefactData[i].position = artefacts[i].transform.position;
            lvlController.artefactData[i].orientation = (int)artefacts[i].transform.eulerAngles.y;

        }
    }

    public void UpdateArrows()
    {
        // Arrows use the GroundArrow tag, the same tag Collisions reacts to when the player passes
        // over one.
        arrows = GameObject.FindGameObjectsWithTag("GroundArrow");
        if (lvlController.arrowData.Length != arrows.Length)
        {
            lvlController.arrowData = new LevelController.objClass[arrows.Length];
        }
        for (int i = 0; i < arrows.Length; i++)
        {
            if (lvlController.arrowData[i] == null) lvlController.arrowData[i] = new LevelController.objClass();
            lvlController.arrowData[i].position = arrows[i].transform.position;
            lvlController.arrowData[i].orientation = (int)arrows[i].transform.eulerAngles.y;
        }
    }

    /// <summary>
    /// Repeats the five single-tag updates in the same order and with the same rules, so a change
    /// to one of the Update methods has to be repeated here too.
    /// </summary>
    public void UpdateAll()
    {
        locks = GameObject.FindGameObjectsWithTag("Lock");
        if (lvlController.locksData.Length != locks.Length)
        {
            lvlController.locksData = new LevelController.objClass[locks.Length];
        }
        for (int i = 0; i < locks.Length; i++)
        {
            if (lvlController.locksData[i] == null) lvlController.locksData[i] = new LevelController.objClass();
            lvlController.locksData[i].position = locks[i].transform.position;
            lvlController.locksData[i].orientation = (int)locks[i].transform.eulerAngles.y;

        }

        keys = GameObject.FindGameObjectsWithTag("Key");
        if (lvlController.keyData.Length != keys.Length)
        {
            lvlController.keyData = new LevelController.objClass[keys.Length];
        }
        for (int i = 0; i < keys.Length; i++)
        {
            if (lvlController.keyData[i] == null) lvlController.keyData[i] = new LevelController.objClass();
            lvlController.keyData[i].position = keys[i].transform.position;
            lvlController.keyData[i].orientation = (int)keys[i].transform.eulerAngles.y;

        }

        energy = GameObject.FindGameObjectsWithTag("Energy");
        if (lvlController.energyData.Length != energy.Length)
        {
            lvlController.energyData = new LevelController.objClass[energy.Length];
        }
        for (int i = 0; i < energy.Length; i++)
        {
            if (lvlController.energyData[i] == null) lvlController.energyData[i] = new LevelController.objClass();
            lvlController.energyData[i].position = energy[i].transform.position;
            lvlController.energyData[i].orientation = (int)energy[i].transform.eulerAngles.y;

        }

        artefacts = GameObject.FindGameObjectsWithTag("Artefact");
        if (lvlController.artefactData.Length != artefacts.Length)
        {
            lvlController.artefactData = new LevelController.objClass[artefacts.Length];
        }
        for (int i = 0; i < artefacts.Length; i++)
        {
            if (lvlController.artefactData[i] == null) lvlController.artefactData[i] = new LevelController.objClass();
            lvlController.artefactData[i].position = artefacts[i].transform.position;
            lvlController.artefactData[i].orientation = (int)artefacts[i].transform.eulerAngles.y;

        }

        arrows = GameObject.FindGameObjectsWithTag("GroundArrow");
        if (lvlController.arrowData.Length != arrows.Length)
        {
            lvlController.arrowData = new LevelController.objClass[arrows.Length];
        }
        for (int i = 0; i < arrows.Length; i++)
        {
            if (lvlController.arrowData[i] == null) lvlController.arrowData[i] = new LevelController.objClass();
            lvlController.arrowData[i].position = arrows[i].transform.position;
            lvlController.arrowData[i].orientation = (int)arrows[i].transform.eulerAngles.y;
        }
    }

    public void Recreate()
    {
        // Builds through the LevelController on this GameObject, which need not be the one in
        // lvlController.
        GetComponent<LevelController>().BuildLevel();
    }

    public void Clear()
    {
        // DestroyImmediate removes objects at once, which edit mode requires, so later searches
        // and the next build no longer find them.
        locks = GameObject.FindGameObjectsWithTag("Lock");
        foreach(GameObject lo in locks)
        {
            DestroyImmediate(lo);
        }

        keys = GameObject.FindGameObjectsWithTag("Key");
        foreach (GameObject lo in keys)
        {
            DestroyImmediate(lo);
        }

        energy = GameObject.FindGameObjectsWithTag("Energy");
        foreach (GameObject lo in energy)
        {
            DestroyImmediate(lo);
        }

        artefacts = GameObject.FindGameObjectsWithTag("Artefact");
        foreach (GameObject lo in artefacts)
        {
            DestroyImmediate(lo);
        }

        arrows = GameObject.FindGameObjectsWithTag("GroundArrow");
        foreach (GameObject lo in arrows)
        {
            DestroyImmediate(lo);
        }

        // Obstacles and maze pieces are found by their own tags. No method here copies obstacle
        // positions into obstacleData.
        GameObject[] obstacles = GameObject.FindGameObjectsWithTag("Obstacle");
        foreach (GameObject lo in obstacles)
        {
            DestroyImmediate(lo);
        }

        GameObject[] mazes = GameObject.FindGameObjectsWithTag("mazeElement");
        foreach(GameObject ma in mazes)
        {
            DestroyImmediate(ma);
        }

        // Floor removal is left to the mazeManager on this same GameObject.
        GetComponent<mazeManager>().deleteFloor();


    }
}
