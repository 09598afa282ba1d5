/*
 * Keeps a per-character list of opposing transforms ordered nearest first. At start, a non-player
 * object adds the object tagged Player to its own list and registers itself on the player's list,
 * so both sides see each other. Each frame, destroyed entries are dropped one at a time before
 * sorting resumes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterTargeting : MonoBehaviour
{
	public List<Transform> targets = new List<Transform> ();
	private Transform thisTransform;
	private bool isPlayer;

	void Start ()
	{
		if (gameObject.tag == "Player")
		{
			isPlayer = true;
		}
		else
		{
			isPlayer = false;
		}

		thisTransform = transform;

		if (!isPlayer)
		{
			Transform player = GameObject.FindWithTag ("Player").transform;
			targets.Add (player);
			player.GetComponent<CharacterTargeting> ().AddTarget (transform);
		}
	}

	void Update ()
	{
		// Check for destroyed gameObject targets
		if (targets.Contains (null))
		{
			// Destroyed transforms compare equal to null. Remove drops one per frame, and the sort
			// waits until none remain.
			targets.Remove (null);
		}
		else if (!GetComponent<CharacterActions> ().dead)
			SortTargetsByDistance ();
	}

	void AddAllEnemies ()
	{
		GameObject[] enemies;
		if (isPlayer)
			enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		else
			enemies = GameObject.FindGameObjectsWithTag ("Player");

		if (enemies != null)
		{
			foreach (GameObject enemy in enemies)
			{
				AddTarget (enemy.transform);
			}
		}
	}

	public void AddTarget (Transform _target)
	{
		targets.Add (_target);
	}

	public void RemoveTarget (Transform _target)
	{
		targets.Remove (_target);
	}

	public void SortTargetsByDistance ()
	{
		targets.Sort (delegate (Transform t1, Transform t2) {
			return Vector3.Distance (t1.position, thisTransform.position).CompareTo (Vector3.Distance (t2.position, thisTransform.position));
		});
	}
}
