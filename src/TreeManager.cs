/*
 * Scatters pooled trees on both sides of the road ahead of the car. Awake fills the pool and
 * plants a first batch, and Start then repeats plantTrees every treeCreationInterval after
 * firstTreeCreationTime. Each batch picks a random count per side and rerolls positions that lie
 * near the same side's new trees or any collider. TreeDespawner hands each tree to DeSpawnTree six
 * seconds after it spawns, which parks it at (1000, 1000, 1000) on the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeManager : MonoBehaviour
{
    public GameObject[] trees;
    public Transform car;

    public float upperSideMaxX;
    public float upperSideMinX;

    public float upperSideMaxZ;
    public float upperSideMinZ;

    public float upperSideMaxTreeCount;
    public float upperSideMinTreeCount;


    public float downSideMaxX;
    public float downSideMinX;

    public float downSideMaxZ;
    public float downSideMinZ;

    public float downSideMaxTreeCount;
    public float downSideMinTreeCount;

    public float outsideOfTheCameraSize;

    public float firstTreeCreationTime;
    public float treeCreationInterval;

    public int treeStackSize;

    #region pooling

    Stack<GameObject> treeStack = new Stack<GameObject>();


    #endregion


    /// <summary>
    /// Positions accepted so far for the side being planted; a new list starts for each side.
    /// </summary>
    List<Vector3> latestPositions;

    #region monoBehaviour events

    /// <summary>
    /// Fills the pool before the first plantTrees call, so the first batch uses pooled trees; car
    /// must already be set.
    /// </summary>
    void Awake()
    {

		for (int i = 0; i < treeStackSize; i++)
		{
			GameObject go = Instantiate(trees[Random.Range(0, trees.Length)]) as GameObject;
			go.transform.parent = transform;
			go.transform.position = new Vector3(1000, 1000, 1000);
            go.GetComponent<TreeDespawner>().manager = this;
            treeStack.Push(go);
		}


		plantTrees();

    }

    // Use this for initialization
    void Start()
    {

        InvokeRepeating("plantTrees", firstTreeCreationTime, treeCreationInterval);

    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion

    public void plantTrees()
    {

        // Float Random.Range includes its max, so the cast gives counts from min to max; e.g. min
        // 2 and max 4 pick from 2 to 5 and truncate, with 5 only at the exact endpoint.
        int upperSideCount = (int)Random.Range(upperSideMinTreeCount, upperSideMaxTreeCount + 1);
        latestPositions = new List<Vector3>();
        for (int t = 0; t < upperSideCount; t++)
        {
            Vector3 pos = getTreePosition(true);
            int attempts = 10;
            // Tries up to 10 rerolls to find a free spot; when they all fail, attempts ends at -1
            // and this side stops planting.
            while (searchTreePosition(pos) && attempts-- > 0)
            {
                pos = getTreePosition(true);
            }

            if (attempts < 0)
                break;
            latestPositions.Add(pos);
            GameObject go = SpawnTree();
            go.transform.position = pos;
        }


        int downSideCount = (int)Random.Range(downSideMinTreeCount, downSideMaxTreeCount + 1);
        // A fresh list means down-side trees are spaced only against each other and against
        // colliders.
        latestPositions = new List<Vector3>();
        for (int t = 0; t < downSideCount; t++)
        {
            Vector3 pos = getTreePosition(false);
            int attempts = 10;
            while (searchTreePosition(pos) && attempts-- > 0)
            {
                pos = getTreePosition(false);
            }

            if (attempts < 0)
                break;
            latestPositions.Add(pos);
            GameObject go = SpawnTree();
            go.transform.position = pos;
        }
    }

    /// <summary>
    /// True when pos is taken: it lies within 10 units of a tree planted on this side in this
    /// batch, or within 15 units of any collider.
    /// </summary>
    bool searchTreePosition(Vector3 pos)
    {
        foreach (Vector3 p in latestPositions)
        {
            if (Vector3.Distance(pos, p) < 10f)
            {
                return true;
            }
        }

        if (Physics.CheckSphere(pos, 15f))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// X comes straight from the side's range, while z is an offset past the car plus
    /// outsideOfTheCameraSize; e.g. car z 200, an offset of 50 and a range of 0..30 give z 250 to
    /// 280.
    /// </summary>
    Vector3 getTreePosition(bool upper)
    {

        Vector3 position = Vector3.zero;

        if (upper)
        {
            position.x = Random.Range(upperSideMinX, upperSideMaxX);
            position.z = Random.Range(upperSideMinZ, upperSideMaxZ);
        }
        else
        {
            position.x = Random.Range(downSideMinX, downSideMaxX);
            position.z = Random.Range(downSideMinZ, downSideMaxZ);
        }

        position.y = 0;

        position.z += car.position.z + outsideOfTheCameraSize;
       

        return position;
    }

	/// <summary>
	/// Makes a new random tree when the pool is empty, then starts the returned tree's six-second
	/// timer.
	/// </summary>
	public GameObject SpawnTree()
	{
		if (treeStack.Count == 0)
		{
			GameObject go = Instantiate(trees[Random.Range(0, trees.Length)]) as GameObject;
			go.transform.parent = transform;
			go.transform.position = new Vector3(1000, 1000, 1000);
            go.GetComponent<TreeDespawner>().manager = this;
            treeStack.Push(go);
		}
		GameObject result = treeStack.Pop();
        result.GetComponent<TreeDespawner>().Spawned();
		return result;
	}

	public void DeSpawnTree(GameObject go)
	{
		go.transform.position = new Vector3(1000, 1000, 1000);

		treeStack.Push(go);
	}
}
