/*
 * Moves a person between random objects tagged "enemyWalkPoint" and makes it flee the nearest
 * object tagged "zombie" once that comes within afraidDist. Fleeing spawns a "peoplePoint" marker
 * and navigates there through ControllerPetZoo. While target is set, the wander and flee checks
 * stop, and every half second the code tests whether the person has arrived.
 */
using UnityEngine;

public class people : MonoBehaviour {

    public float afraidDist;
    public float runDist;

    float timeTempNav;

    Transform target;

    Transform targetWalk;

    public Animator ani;

    GameObject zombie;

    public float turnCD;

    float timeTemp_turn;

    GameObject[] enemyWalkPoint;

    GameObject closest;

    // Use this for initialization
    void Start() {

        ani.SetInteger("afraid", 0);
        ani.SetTrigger("run");

        enemyWalkPoint = GameObject.FindGameObjectsWithTag("enemyWalkPoint");

        targetWalk = enemyWalkPoint[Random.Range(0, enemyWalkPoint.Length)].transform;

        // Jitters the next turn time, e.g. turnCD 10 picks a new walk point 5 to 15 seconds from
        // now.
        timeTemp_turn = Time.time + turnCD + Random.Range(-turnCD/2, turnCD/2);

    }

    void FixedUpdate() {
        if (!target) {

            zombie = FindClosestEnemy();

            if (zombie) {

                if (Vector3.Distance(zombie.transform.position, transform.position) < afraidDist) {

                    transform.LookAt(zombie.transform);

                    // The marker copies the rotation just set by LookAt, so moving it back in its
                    // own space carries it away from the zombie.
                    Transform temp = Instantiate(Resources.Load("peoplePoint") as GameObject, transform.position, transform.rotation).transform;

                    // Flee distance is runDist give or take 3, e.g. runDist 10 gives 7 to 13
                    // units.
                    temp.Translate(Vector3.back * Random.Range(runDist - 3, runDist + 3));

                    target = temp;

                    ani.SetInteger("afraid", 0);

                    ani.SetTrigger("run");


                    GetComponent<ControllerPetZoo>().SetDestination(target.position);


                    // Delays the first arrival check by half a second.
                    timeTempNav = Time.time + 0.5f;

                    zombie = null;
                    return;

                }
                if (Time.time > timeTemp_turn) {
                    ani.SetInteger("afraid", 0);

                    ani.SetTrigger("run");

                    targetWalk = enemyWalkPoint[Random.Range(0, enemyWalkPoint.Length)].transform;

                    timeTemp_turn = Time.time + turnCD + Random.Range(-turnCD/2, turnCD/2);

                }

                // Wandering only runs while at least one zombie exists; with none, the person
                // keeps its last destination.
                if (targetWalk) {
                    GetComponent<ControllerPetZoo>().SetDestination(targetWalk.position);

                }

            }
        } else if (Time.time > timeTempNav) {

            if (Vector3.Distance(transform.position, target.position) < 1) {

                // The integer Random.Range excludes 4, so one of three afraid animations 1, 2 or 3
                // is picked.
                ani.SetInteger("afraid", Random.Range(1, 4));


            }

            timeTempNav = Time.time + 0.5f;

        }

    }



    /// <summary>
    /// Compares squared distances, which keeps the same order without square roots. closest is a
    /// field, so with no tagged objects it returns the last one found.
    /// </summary>
    public GameObject FindClosestEnemy() {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag("zombie");
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject go in gos) {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance) {
                closest = go;
                distance = curDistance;
            }
        }
        return closest;
    }

}
