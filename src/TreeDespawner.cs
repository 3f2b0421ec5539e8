/*
 * Returns its tree to the manager's pool six seconds after each spawn.
 */
using UnityEngine;

public class TreeDespawner : MonoBehaviour
{

	public TreeManager manager;

	public void Spawned()
	{
		Invoke("DeSpawn", 6f);
	}

	void DeSpawn()
	{
		manager.DeSpawnTree(gameObject);
	}

}
