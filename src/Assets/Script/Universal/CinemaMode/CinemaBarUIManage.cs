/*
 * Keeps the Animator's "IsCinema" bool in step with the Gesture_system's AutoPath flag each frame.
 * Start applies CinemaOnStart first, but the first Update then replaces it with AutoPath.
 */
using UnityEngine;

public class CinemaBarUIManage : MonoBehaviour
{
    Gesture_system gesture_System;
    Animator animator;

    public bool CinemaOnStart;

    private void Start()
    {
        // Update reads this every frame, so the scene needs a Gesture_system.
        gesture_System = FindObjectOfType<Gesture_system>();
        animator = GetComponent<Animator>();

        if (CinemaOnStart)
        {
            animator.SetBool("IsCinema", true);
        }
        else
        {
            animator.SetBool("IsCinema", false);
        }
    }

    private void Update()
    {
        if (gesture_System.AutoPath == true)
        {
            // SetBool is only called when the value differs from AutoPath.
            if (animator.GetBool("IsCinema") == false)
            {
                animator.SetBool("IsCinema", true);
            }
        }
        else
        {
            if (animator.GetBool("IsCinema") == true)
            {
                animator.SetBool("IsCinema", false);
            }
        }
    }
}
