/*
 * Passes each destination on to the NavMeshAgent assigned to agent.
 */
using UnityEngine;
using UnityEngine.AI;

public class ControllerPetZoo : MonoBehaviour {
	public NavMeshAgent agent;

	public void SetDestination (Vector3 position) {
		agent.SetDestination (position);
	}
}
