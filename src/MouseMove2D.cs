/*
 * Moves the player piece in FixedUpdate while LevelEngine.LevelEnded is false. It either heads
 * toward the pressed screen point or follows device tilt. A coroutine measures speed each frame
 * and feeds it to the mesh animator. OnHitEndColl ends the level and makes the piece glide onto
 * the exit, and goToStart makes it glide back to where it began.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MouseMove2D : MonoBehaviour
{

    public float moveSpeed = 0.1f;
    Vector3 mousePosition;
    Vector3 posToMove;
    public bool tiltControls;
    public bool spinCam;
    public float tiltSpeed;
    public Transform EndObject;
    public Transform RotationObject;
    public Animator MeshAnimator;
    private float actualRotation;
    private bool EndReached;
    private float startPosY;
    public Transform Effect;
    /// <summary>
    /// Grid size for the snapped effect marker; 1 snaps to whole units.
    /// </summary>
    public float snapValue = 1;
    public float depth;
    Vector3 oldEffectPos;
    public bool goToStart;
    public Vector3 StartPosition;
    public Vector3 tiltCenter;

    void Start()
    {
        // This height pins pointer targets to the starting plane.
        startPosY = transform.position.y;
        StartPosition = transform.position;

        oldEffectPos = Effect.transform.position;
        StartCoroutine(CalcVelocity());
    }

    Vector3 prevPos;
    Vector3 currVel;
    /// <summary>
    /// Samples the position before and after the end of each frame. Only the magnitude, divided by
    /// 5, reaches the animator, so the sign of the difference does not matter.
    /// </summary>
    IEnumerator CalcVelocity()
    {
        while (Application.isPlaying)
        {
            prevPos = transform.position;
            yield return new WaitForEndOfFrame();
            currVel = (prevPos - transform.position) / Time.deltaTime;
            MeshAnimator.SetFloat("moveSpeed", currVel.magnitude/5);
        }
    }

    private void FixedUpdate()
    {
        if (!LevelEngine.LevelEnded && !EndReached && !goToStart)
        {
            if (!tiltControls)
            {
                if (Input.GetMouseButton(0) || Input.touchCount > 0)
                {
                    mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // Keeps the pointer's world X and Z but replaces Y with the start height, so
                    // the piece never climbs toward the camera.
                    posToMove = new Vector3(mousePosition.x, startPosY, mousePosition.z);

                    RotationObject.LookAt(posToMove);
                    // moveSpeed is a distance per physics step, not per second.
                    transform.position = Vector3.MoveTowards(transform.position, posToMove, moveSpeed);


                    // Rounds to the snap grid: with snapValue 0.5, inverse is 2, so an x of 1.3
                    // becomes 2.6, rounds to 3, and ends as 1.5.
                    float inverse = 1f / snapValue;
                    float x, y, z;
                    x = Mathf.Round(transform.position.x * inverse) / inverse;
                    y = -0.4f;
                    z = Mathf.Round(transform.position.z * inverse) / inverse;

                    Effect.transform.position = new Vector3(x, y, z);
                    // Fires the trigger only when the marker enters a new cell, not on every step.
                    if (oldEffectPos != Effect.transform.position)
                    {
                        Effect.GetComponent<Animator>().SetTrigger("Effect");
                        oldEffectPos = Effect.transform.position;
                    }
                }
            }
            else
            {
                Vector3 dir = Vector3.zero;

                // Tilt is measured from the calibrated center, scaled by 10 and capped at length
                // 1. The +0.6 matches the offset ResetTilt stores, so holding the device as it was
                // at calibration gives zero.
                dir.x = (Input.acceleration.x - tiltCenter.x) * 10f;
                dir.z = (Input.acceleration.y +0.6f - tiltCenter.y)* 10f;
                if (dir.sqrMagnitude > 1)
                    dir.Normalize();

                // Inside FixedUpdate, Time.deltaTime is the fixed timestep.
                dir *= Time.deltaTime;

                transform.Translate(dir * tiltSpeed);
                if (spinCam)
                {
                    if (dir != Vector3.zero)
                    {
                        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime);
                    }
                }
                if (dir != Vector3.zero)
                {
                    RotationObject.transform.rotation = Quaternion.Slerp(RotationObject.transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 10);
                }
            }
        }

        // Runs even though LevelEnded is now true, moving 1.5 times faster toward the exit point
        // set by OnHitEndColl.
        if (EndReached)
        {
            transform.position = Vector3.MoveTowards(transform.position, posToMove, moveSpeed * 1.5f);

            RotationObject.LookAt(posToMove);
        }

        if (goToStart)
        {
            transform.position = Vector3.MoveTowards(transform.position, StartPosition, moveSpeed);

            RotationObject.LookAt(StartPosition);

            // Stops within 0.2 units, so the piece never has to land exactly on the start.
            if (Vector3.Distance(transform.position, StartPosition) < .2f)
            {
                goToStart = false;
            }
        }
    }

    public void ResetTilt()
    {
        Debug.Log("tilted");
        // Stores the current reading as neutral, adding the same 0.6 to Y that FixedUpdate adds.
        tiltCenter = new Vector3(Input.acceleration.x, Input.acceleration.y + 0.6f, Input.acceleration.z);
    }

    public void OnHitEndColl()
    {
        // The static flag stops input here and the timer in LevelEngine, while EndReached drives
        // the glide in FixedUpdate.
        LevelEngine.LevelEnded = true;
        posToMove = new Vector3(EndObject.transform.position.x, startPosY, EndObject.transform.position.z);
        EndReached = true;
        MeshAnimator.SetBool("Ended", true);
    }
}
