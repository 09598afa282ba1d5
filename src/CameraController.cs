using UnityEngine;
using System;

/// <summary>
/// Battle camera: blends toward a zoom point between player and target when close, otherwise
/// follows the player, and shakes during events and power-ups.
/// </summary>
public class CameraController : MonoBehaviour {

    public Transform player;
    CharacterActions playerActions;
    CharacterStats playerStats;
    Transform target;
    CharacterActions targetActions;
    CharacterStats targetStats;
    public float transitionSpeed = 1;
    public float followDistance = 15;

    Vector3 defaultPos;
    Vector3 followPos;
    Vector3 endPos;
    // targetIndicator
    GameObject targetIndicator;
    Vector3 targetIndicatorPosition;

    //pointToTarget
    GameObject pointToTarget;
    Vector3 pointToTargetPosition;
    Quaternion pointToTargetDirection;

    public static Transform eventTarget;
    bool canvasFloorLimitReached = false;


    // Use this for initialization
    void Start () {
        player = GameObject.FindWithTag("Player").transform;
        playerActions = player.GetComponent<CharacterActions>();
        playerStats = player.GetComponent<CharacterStats>();

        // Point Target Indicator
        targetIndicator = Instantiate(Resources.Load("UI/Target-Indicator")) as GameObject;

        pointToTarget = Instantiate(Resources.Load("UI/Target-Direction-Indicator")) as GameObject;
        pointToTarget.transform.localScale = player.transform.localScale;
    }
	
	// Update is called once per frame
	void Update () {
        // Set the default position, as long as the canvas limit has not been reached
        if (!canvasFloorLimitReached) {
            // Once the floor limit is reached defaultPos stays frozen, so the camera stops
            // following the player down at game over.
            defaultPos = new Vector3(player.position.x, player.position.y, -6);
        }


        if (eventTarget == null) {
            // If the characters are within a certain distance, the camera will move forward or backwards
            if (playerActions.target != null) {
                target = playerActions.target;
                targetActions = target.GetComponent<CharacterActions>();
                targetStats = target.GetComponent<CharacterStats>();

                // The followPos moves forward halfway between the target and the player. the plus one should adjust to the track
                // target.transform.localScale.y * player.transform.localScale.y; is to ensure that the distance between both characters is zoomed into
                followPos = (target.position + player.position) / 2 - Vector3.forward * (playerActions.TargetDistance() + (target.localScale.y * player.localScale.y) + 1);
                if (!StageController.gameOver) {
                    if (playerActions.TargetDistance() < followDistance) {
                        endPos = followPos;
                        targetStats.TriggerUIHub(true);
                        pointToTarget.SetActive(false);
                        targetIndicator.SetActive(true);
                    } else {
                        endPos = defaultPos;
                        targetStats.TriggerUIHub(false);
                        pointToTarget.SetActive(true);
                        targetIndicator.SetActive(false);
                    }
                } else {
                    // The gameClose camera view
                    targetStats.TriggerUIHub(false);
                    pointToTarget.SetActive(false);
                    endPos = defaultPos;
                    CameraCanvasLimitationsHandler();
                }

                // Pointing the direction and Positioning of the CharacterWorldCanvas
                pointToTargetPosition = playerActions.characterPosition;
                pointToTargetDirection = Quaternion.LookRotation(playerActions.TargetDirection());
                pointToTarget.transform.rotation = pointToTargetDirection;

                // Targetting Indicator
                targetIndicatorPosition = target.position + (Vector3.up * (target.localScale.y * .6f));



                Debug.DrawLine(transform.position, (target.position + player.position) / 2);
            } else {
                target = null;
                targetActions = null;
                targetStats = null;

                // Hides the Target Indicator
                targetIndicator.SetActive(false);

                pointToTarget.SetActive(false);

                endPos = defaultPos;
            }
        } else {
            // eventTarget is static, so any script can set it to hijack the camera; it is dropped
            // once the event ends or the game is over.
            if (StageController.triggerEvent && !StageController.gameOver) {
                endPos = new Vector3(eventTarget.position.x, eventTarget.position.y, -6);
                // This jitter is added in Update and then partly pulled back by the Lerp in
                // LateUpdate.
                transform.localPosition += UnityEngine.Random.insideUnitSphere * 5 * Time.deltaTime;
            } else {
                eventTarget = null;
            }
        }
    }

    void LateUpdate() {
        // Update camera, adjusting for the delta position
        transform.position = Vector3.Lerp(transform.position, endPos, transitionSpeed * Time.deltaTime);

        // Any Pointing Indicator things goes here
        pointToTarget.transform.position = pointToTargetPosition;
        targetIndicator.transform.position = targetIndicatorPosition;

        if (target != null) {
            // If the target character is stronger, shake while the target powers up, else shake while the player powers up
            if (targetStats.currentPowerLevel > playerStats.currentPowerLevel) {
                if (targetActions.poweringUp) {
                    transform.localPosition += UnityEngine.Random.insideUnitSphere * (5 * targetStats.energyLevel) * Time.deltaTime;
                }
            } else {
                if (playerActions.poweringUp) {
                    transform.localPosition += UnityEngine.Random.insideUnitSphere * (5 * playerStats.energyLevel) * Time.deltaTime;
                }
            }

        }
        // If there is no target, only shake on powerup
        else {
            if (playerActions.poweringUp) {
                transform.localPosition += UnityEngine.Random.insideUnitSphere * (5 * playerStats.energyLevel) * Time.deltaTime;
            }
        }

    }

    /// <summary>
    /// Stops following the player down once the camera nears the stage floor
    /// </summary>
    void CameraCanvasLimitationsHandler() {
        float extraPadding = 2f;
        // The 2-unit pad makes the limit engage slightly above borderFloor.
        if (transform.position.y - extraPadding < StageController.borderFloor) {
            canvasFloorLimitReached = true;
        }
    }
}
